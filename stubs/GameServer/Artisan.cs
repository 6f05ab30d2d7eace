// Stand-in for the game's server: the artisan (protocol.md 2.C synthetic). A mould's recipe is its
// row of the modesynthetic table: its silver and materials are taken, and it succeeds with the
// row's rate (thousandths of a percent); a failure answers 10017, which the client passes on.
using LitJson;

namespace GameServer
{
    public static class Artisan
    {
        public const int Failed = 10017;

        /// <summary>
        /// code is the mould's property code, which the player must own. etype 2 makes a piece of
        /// equipment (sent back as equiment), anything else an item.
        /// </summary>
        [Action("synthetic")]
        public static JsonData Synthetic(Call call)
        {
            Player player = call.Player;
            int code = call.Int("code");
            JsonData row = call.Server.Tables.Row("modesynthetic", "code", code);
            if (row == null || !player.items.Exists(i => i.code == code && i.num > 0)) throw new GameError(Errors.BadRequest);
            JsonData list = row["list"];
            for (int i = 0; i < list.Count; i++)
            {
                if (Count(player, list[i]) < J.Int(list[i], "num")) throw new GameError(Errors.BadRequest);
            }
            int silver = J.Int(row, "silver");
            if (player.silver < silver) throw new GameError(Members.NoSilver);

            player.silver -= silver;
            for (int i = 0; i < list.Count; i++) Take(player, list[i]);
            JsonData json = J.Obj();
            if (call.World.random.Next(100000) >= J.Int(row, "rate"))
            {
                call.Code = Failed;
                return json;
            }
            int ecode = J.Int(row, "ecode");
            if (J.Int(row, "etype") == 2)
            {
                Equip equip = new Equip { id = call.World.NextId(), code = ecode };
                player.equips.Add(equip);
                json["equiment"] = Rules.EquipJson(call.Server, equip);
            }
            else
            {
                player.AddItem(call.World, ecode, 1);
            }
            return json;
        }

        /// <summary>
        /// How many of a material the player has: objtype 1 items, otherwise pieces in the bag.
        /// </summary>
        private static int Count(Player player, JsonData material)
        {
            int code = J.Int(material, "objid");
            if (J.Int(material, "objtype") == 1)
            {
                Item item = player.items.Find(i => i.code == code);
                return item == null ? 0 : item.num;
            }
            return player.equips.FindAll(e => e.code == code && e.member == 0).Count;
        }

        private static void Take(Player player, JsonData material)
        {
            int code = J.Int(material, "objid");
            int num = J.Int(material, "num");
            if (J.Int(material, "objtype") == 1)
            {
                player.TakeItem(player.items.Find(i => i.code == code), num);
                return;
            }
            for (int n = 0; n < num; n++)
            {
                player.equips.Remove(player.equips.Find(e => e.code == code && e.member == 0));
            }
        }
    }
}
