// Stand-in for the game's server: top-up (protocol.md getpayitem, getpaynotice). The items on sale
// are the payitem table's rows. The payment itself happens outside the game: the billing plugin
// pays and the payment provider tells the server; PayNotice stands in for that notice and only a
// test's own call makes it (nothing in the client or the server calls it).
using LitJson;

namespace GameServer
{
    public static class Pay
    {
        [Action("getpayitem")]
        public static JsonData GetPayItem(Call call)
        {
            Player player = call.Player;
            JsonData rows = call.Server.Tables.Rows("payitem");
            string[] codes = new string[rows.Count];
            for (int i = 0; i < rows.Count; i++) codes[i] = rows[i]["code"].ToString();
            JsonData json = J.Obj();
            json["items"] = string.Join(",", codes);
            return json;
        }

        /// <summary>
        /// The payment provider's notice that the account paid for the pay item: its acer and
        /// money go to the player, vip becomes the highest vipconfig level the total money reaches,
        /// and the player's client is told (getpaynotice).
        /// </summary>
        public static void PayNotice(this Server server, string username, int code)
        {
            lock (server.World)
            {
                Player player = server.World.FindAccount(username).player;
                JsonData item = server.Tables.Row("payitem", "code", code);
                int acer = (int)item["acer"];
                int money = (int)item["amount"];
                player.acer += acer;
                player.tolmoney += money;
                if (acer == 888) player.onetimeticketcode = 1;
                JsonData levels = server.Tables.Rows("vipconfig");
                for (int i = 0; i < levels.Count; i++)
                {
                    int level = (int)levels[i]["viplevel"];
                    if ((int)levels[i]["tolmoney"] <= player.tolmoney && level > player.vip) player.vip = level;
                }
                JsonData json = J.Obj();
                json["acer"] = acer;
                json["money"] = money;
                json["vip"] = player.vip;
                server.Push(player, "getpaynotice", json);
            }
        }
    }
}
