// Stand-in for the game's server: the activities (protocol.md 2.I activitylist, activity), read
// from Data/activity.json.
using System.IO;
using LitJson;

namespace GameServer
{
    public static class Activity
    {
        /// <summary>
        /// Each activity's id, title and dates.
        /// </summary>
        [Action("activitylist")]
        public static JsonData ActivityList(Call call)
        {
            JsonData activities = Activities(call);
            JsonData list = J.Arr();
            for (int i = 0; i < activities.Count; i++)
            {
                JsonData a = J.Obj();
                foreach (string key in new[] { "id", "title", "begintime", "endtime" }) a[key] = activities[i][key];
                list.Add(a);
            }
            JsonData json = J.Obj();
            json["list"] = list;
            return json;
        }

        [Action("activity")]
        public static JsonData ActivityById(Call call)
        {
            JsonData activities = Activities(call);
            int id = call.Int("id");
            for (int i = 0; i < activities.Count; i++)
            {
                if ((int)activities[i]["id"] != id) continue;
                JsonData json = J.Obj();
                json["activity"] = activities[i];
                return json;
            }
            throw new GameError(Errors.BadRequest);
        }

        /// <summary>
        /// The activities, for a player in the game (call.Player answers 10005/10006 otherwise).
        /// </summary>
        private static JsonData Activities(Call call)
        {
            Player player = call.Player;
            string file = Path.Combine(call.Server.Root, "stubs", "GameServer", "Data", "activity.json");
            return JsonMapper.ToObject(File.ReadAllText(file))["activities"];
        }
    }
}
