// Stand-in for the game's server: the tavern (protocol.md 2.B getRecruitList, recruit). Three
// candidates from the pool in Data/tavern.json; a refresh shows the next three, the first refresh
// is free and each later one costs 20 acer; a recruited candidate joins the team as a reserve.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServer
{
    public class Recruit : Member
    {
        /// <summary>
        /// 1 once recruited.
        /// </summary>
        public int hasget;
    }

    public partial class Player
    {
        /// <summary>
        /// The tavern's candidates on offer, the refreshes used and where the next list starts in
        /// the pool.
        /// </summary>
        public List<Recruit> recruits = new List<Recruit>();
        public int recruitflash;
        public int recruitnext;
    }

    public static class Tavern
    {
        private class TavernData
        {
            public List<Recruit> recruits = new List<Recruit>();
        }

        /// <summary>
        /// flash 1 refreshes the offer. flash and flashtime in the reply are the refreshes used:
        /// non-zero means the next one costs 20 acer.
        /// </summary>
        [Action("getRecruitList")]
        public static JsonData GetRecruitList(Call call)
        {
            Player player = call.Player;
            int flash = call.Int("flash");
            if (flash == 1)
            {
                if (player.recruitflash > 0)
                {
                    if (player.acer < 20) throw new GameError(Errors.NoAcer);
                    player.acer -= 20;
                }
                player.recruitflash++;
            }
            if (flash == 1 || player.recruits.Count == 0) NewRecruits(call, player);
            JsonData mlist = J.Arr();
            foreach (Recruit recruit in player.recruits)
            {
                JsonData m = Rules.MemberOwnJson(call.Server, player, recruit, true);
                m["hasget"] = recruit.hasget;
                mlist.Add(m);
            }
            JsonData json = J.Obj();
            json["flash"] = player.recruitflash;
            json["flashtime"] = player.recruitflash;
            json["mlist"] = mlist;
            return json;
        }

        /// <summary>
        /// The candidate joins the team as a reserve, keeping its id.
        /// </summary>
        [Action("recruit")]
        public static JsonData RecruitMember(Call call)
        {
            Player player = call.Player;
            int id = call.Int("id");
            Recruit recruit = player.recruits.Find(r => r.id == id);
            if (recruit == null || recruit.hasget != 0) throw new GameError(Errors.BadRequest);
            Member member = JsonMapper.ToObject<Member>(JsonMapper.ToJson(recruit));
            member.place = 0;
            player.members.Add(member);
            recruit.hasget = 1;
            JsonData json = J.Obj();
            json["playerid"] = member.id;
            return json;
        }

        private static void NewRecruits(Call call, Player player)
        {
            string file = Path.Combine(call.Server.Root, "stubs", "GameServer", "Data", "tavern.json");
            List<Recruit> pool = JsonMapper.ToObject<TavernData>(File.ReadAllText(file)).recruits;
            player.recruits.Clear();
            for (int i = 0; i < 3; i++)
            {
                Recruit recruit = pool[(player.recruitnext + i) % pool.Count];
                recruit.id = call.World.NextId();
                foreach (Skill skill in recruit.skills) skill.id = call.World.NextId();
                player.recruits.Add(recruit);
            }
            player.recruitnext = (player.recruitnext + 3) % pool.Count;
        }
    }
}
