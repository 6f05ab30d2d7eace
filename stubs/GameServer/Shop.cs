// Stand-in for the game's server: buying in the shop (protocol.md 2.E); getshopitem is in
// Session.cs.
using LitJson;

namespace GameServer
{
    public static class Shop
    {
        /// <summary>
        /// {id}: buys the shopitem row id on offer for its price (pricetype 1 silver, 2 acer): the
        /// goods go to the items and the row leaves the offer. tolacer/tolsliver are what this
        /// purchase cost, reduceAcer/reduceSliver all that was spent in the shop.
        /// </summary>
        [Action("buyshopitem")]
        public static JsonData BuyShopItem(Call call)
        {
            Player player = call.Player;
            int id = call.Int("id");
            JsonData row = call.Server.Tables.Row("shopitem", "id", id);
            if (row == null || !player.shopitems.Contains(id)) throw new GameError(Errors.BadRequest);
            int price = J.Int(row, "price");
            int acer = 0, silver = 0;
            if (J.Int(row, "pricetype") == 1)
            {
                if (player.silver < price) throw new GameError(Storage.NoSilver);
                silver = price;
            }
            else
            {
                if (player.acer < price) throw new GameError(Errors.NoAcer);
                acer = price;
            }
            player.silver -= silver;
            player.acer -= acer;
            player.shopsilver += silver;
            player.shopacer += acer;
            player.AddItem(call.World, J.Int(row, "code"), J.Int(row, "num"));
            player.shopitems.Remove(id);
            JsonData json = J.Obj();
            json["reduceAcer"] = player.shopacer;
            json["reduceSliver"] = player.shopsilver;
            json["shopitems"] = string.Join(",", player.shopitems);
            json["tolacer"] = acer;
            json["tolsliver"] = silver;
            return json;
        }
    }
}
