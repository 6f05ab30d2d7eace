// Stand-in for the game's server: the milestones (protocol.md 2.H milepost, getMilepostgift) from
// the achievement table. A milestone's progress comes from the account: its row's count (a field
// only the server reads) is "pass" for the barriers passed or "member" for the members; a group's
// own row (subid 0) counts the group's milestones claimed. A milestone is reached when its
// progress meets its target, and its reward can then be claimed once.
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>
        /// The achievement ids whose rewards were claimed.
        /// </summary>
        public List<int> mileposts = new List<int>();

        // newMessage's milestone badge: a reward waits to be claimed.
        partial void MilepostFlag(Server server, ref int hasmilepost)
        {
            hasmilepost = Milestones.Claimable(server, this).Count > 0 ? 1 : 0;
        }
    }

    public static class Milestones
    {
        public const int NotReached = 10101;
        public const int Claimed = 10102;

        /// <summary>
        /// The group's reached milestones {groupid, subid, hasget, id}, its progress, and the
        /// groups with a reward to claim.
        /// </summary>
        [Action("milepost")]
        public static JsonData Milepost(Call call)
        {
            Player player = call.Player;
            int groupid = call.Int("groupid");
            JsonData rows = call.Server.Tables.Rows("achievement");
            JsonData list = J.Arr();
            int progress = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                JsonData row = rows[i];
                if (J.Int(row, "groupid") != groupid) continue;
                if (J.Int(row, "subid") != 0) progress = Progress(call.Server, player, row);
                if (!Reached(call.Server, player, row)) continue;
                JsonData post = J.Obj();
                post["groupid"] = groupid;
                post["subid"] = J.Int(row, "subid");
                post["hasget"] = player.mileposts.Contains(J.Int(row, "id")) ? 1 : 0;
                post["id"] = J.Int(row, "id");
                list.Add(post);
            }
            List<int> groups = new List<int>();
            foreach (JsonData row in Claimable(call.Server, player))
            {
                if (!groups.Contains(J.Int(row, "groupid"))) groups.Add(J.Int(row, "groupid"));
            }
            JsonData json = J.Obj();
            json["groupids"] = string.Join(",", groups);
            json["list"] = list;
            json["progress"] = progress;
            return json;
        }

        /// <summary>
        /// id is the achievement id as a string. Goods "0" give silver, "1" acer, else the comma
        /// list of item codes with the counts in nums.
        /// </summary>
        [Action("getMilepostgift")]
        public static JsonData GetMilepostgift(Call call)
        {
            Player player = call.Player;
            int id;
            if (!int.TryParse(call.Str("id"), out id)) throw new GameError(Errors.BadRequest);
            JsonData row = call.Server.Tables.Row("achievement", "id", id);
            if (row == null) throw new GameError(Errors.BadRequest);
            if (player.mileposts.Contains(id)) throw new GameError(Claimed);
            if (!Reached(call.Server, player, row)) throw new GameError(NotReached);
            player.mileposts.Add(id);

            Gift gift = new Gift();
            string goods = (string)row["goods"];
            string[] nums = ((string)row["nums"]).Split(',');
            if (goods == "0") gift.silver = int.Parse(nums[0]);
            else if (goods == "1") gift.acer = int.Parse(nums[0]);
            else
            {
                string[] codes = goods.Split(',');
                for (int i = 0; i < codes.Length; i++) gift.plist.Add(new Item { code = int.Parse(codes[i]), num = int.Parse(nums[i]) });
            }
            JsonData json = J.Obj();
            json["plist"] = Rules.Give(call, player, gift);
            json["acer"] = gift.acer;
            json["silver"] = gift.silver;
            return json;
        }

        /// <summary>
        /// The achievement rows reached and not yet claimed.
        /// </summary>
        public static List<JsonData> Claimable(Server server, Player player)
        {
            List<JsonData> found = new List<JsonData>();
            JsonData rows = server.Tables.Rows("achievement");
            for (int i = 0; i < rows.Count; i++)
            {
                if (!player.mileposts.Contains(J.Int(rows[i], "id")) && Reached(server, player, rows[i])) found.Add(rows[i]);
            }
            return found;
        }

        private static bool Reached(Server server, Player player, JsonData row)
        {
            return Progress(server, player, row) >= J.Int(row, "target");
        }

        private static int Progress(Server server, Player player, JsonData row)
        {
            JsonData rows = server.Tables.Rows("achievement");
            int count = 0;
            if (J.Int(row, "subid") == 0)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    if (J.Int(rows[i], "groupid") == J.Int(row, "groupid") && J.Int(rows[i], "subid") != 0 && player.mileposts.Contains(J.Int(rows[i], "id"))) count++;
                }
                return count;
            }
            switch ((string)row["count"])
            {
                case "pass":
                    JsonData barriers = server.Tables.Rows("barrier");
                    for (int i = 0; i < barriers.Count; i++)
                    {
                        if (J.Int(barriers[i], "code") < player.maxwarcode) count++;
                    }
                    return count;
                case "member":
                    return player.members.Count;
                default:
                    return 0;
            }
        }
    }
}
