// Stand-in for the game's server: the character tab's member actions (protocol.md 2.B): a member's
// stats and what he wears, the lineup and the formation grid, refining, and pills taken by a member.
using System;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class World
    {
        /// <summary>
        /// The server's dice (strengthening, refining points); a test may put in a seeded one.
        /// </summary>
        public Random random = new Random();
    }

    public static class Members
    {
        public const int NoSilver = 10051;
        public const int PillLimit = 10053;

        /// <summary>
        /// One of the player's own members, by the id under the request's key.
        /// </summary>
        public static Member Own(Call call, string key)
        {
            Member member = call.Player.FindMember(call.Int(key));
            if (member == null) throw new GameError(Errors.BadRequest);
            return member;
        }

        /// <summary>
        /// Experience; each level takes level*400 of it.
        /// </summary>
        /// <summary>
        /// Adds exp; each level takes level*400. Returns the levels gained.
        /// </summary>
        public static int AddExp(Member member, int exp)
        {
            int levels = 0;
            member.exp += exp;
            while (member.levelexp > 0 && member.exp >= member.levelexp)
            {
                member.exp -= member.levelexp;
                member.level++;
                member.levelexp = member.level * 400;
                levels++;
            }
            return levels;
        }

        [Action("getPlayerInfo")]
        public static JsonData GetPlayerInfo(Call call)
        {
            Member member = Own(call, "playerid");
            JsonData json = J.Obj();
            json["termforce"] = Rules.TermForce(call.Server, call.Player);
            json["player"] = Rules.MemberOwnJson(call.Server, call.Player, member, false);
            return json;
        }

        /// <summary>
        /// What a member wears (EQUIP) and his skills with their slots (skilltype 1 learned, 2 the
        /// player's self-created ones on the main member); he may be another player's (friend view).
        /// </summary>
        [Action("getMemberEquip")]
        public static JsonData GetMemberEquip(Call call)
        {
            int id = call.Int("playerid");
            Account account = call.World.accounts.Find(a => a.player != null && a.player.FindMember(id) != null);
            if (account == null) throw new GameError(Errors.BadRequest);
            Player owner = account.player;
            JsonData elist = J.Arr();
            foreach (Equip equip in owner.equips)
            {
                if (equip.member == id) elist.Add(Rules.EquipJson(call.Server, equip));
            }
            JsonData slist = J.Arr();
            foreach (Skill skill in owner.FindMember(id).skills)
            {
                JsonData s = Rules.SkillJson(skill);
                s["skilltype"] = 1;
                slist.Add(s);
            }
            foreach (ZcSkill skill in owner.zcskills)
            {
                if (id != owner.playerid) break;
                JsonData s = Rules.SkillJson(skill);
                s["skilltype"] = 2;
                s["name"] = skill.name;
                s["attack_range"] = skill.attack_range;
                s["attack_num"] = skill.attack_num;
                s["player_id"] = owner.uid;
                s["state"] = skill.state;
                s["skills"] = J.Arr();
                slist.Add(s);
            }
            JsonData json = J.Obj();
            json["elist"] = elist;
            json["slist"] = slist;
            return json;
        }

        /// <summary>
        /// A reserve takes lineup place pos (2..5); whoever held it goes to the reserves.
        /// </summary>
        [Action("formationUp")]
        public static JsonData FormationUp(Call call)
        {
            Player player = call.Player;
            Member member = Own(call, "id");
            int pos = call.Int("pos");
            Member holder = player.members.Find(m => m.place == pos);
            if (member.place != 0 || pos < 2 || pos > 5) throw new GameError(Errors.BadRequest);
            if (holder != null) holder.place = 0;
            member.place = pos;
            return J.Obj();
        }

        [Action("formationDown")]
        public static JsonData FormationDown(Call call)
        {
            Member member = Own(call, "id");
            if (member.place < 2) throw new GameError(Errors.BadRequest);
            member.place = 0;
            return J.Obj();
        }

        /// <summary>
        /// The formation grid rearranged: the same ten cells in another order.
        /// </summary>
        [Action("changePos")]
        public static JsonData ChangePos(Call call)
        {
            Player player = call.Player;
            JsonData pos = call.Has("pos") ? call.Json["pos"] : null;
            if (pos == null || !pos.IsArray || pos.Count != 10) throw new GameError(Errors.BadRequest);
            int[] grid = new int[10];
            for (int i = 0; i < 10; i++)
            {
                if (!pos[i].IsInt) throw new GameError(Errors.BadRequest);
                grid[i] = (int)pos[i];
            }
            if (!grid.OrderBy(p => p).SequenceEqual(player.formation.OrderBy(p => p))) throw new GameError(Errors.BadRequest);
            player.formation = grid;
            return J.Obj();
        }

        /// <summary>
        /// Refining: one more tier for each 100 levels; the first is free, a later one costs
        /// level/100*100000 silver. The tier's 100*tier*tier points are dealt at random.
        /// </summary>
        [Action("rebuiding")]
        public static JsonData Rebuilding(Call call)
        {
            Player player = call.Player;
            Member member = Own(call, "playerid");
            if (member.level / 100 <= member.reincarnation) throw new GameError(Errors.BadRequest);
            int cost = member.reincarnation == 0 ? 0 : member.level / 100 * 100000;
            if (player.silver < cost) throw new GameError(NoSilver);
            player.silver -= cost;
            member.reincarnation++;
            JsonData json = Deal(call.World, member);
            json["reincarnation"] = member.reincarnation;
            return json;
        }

        /// <summary>
        /// The refining points dealt again, for 50 acer.
        /// </summary>
        [Action("reallocation")]
        public static JsonData Reallocation(Call call)
        {
            Player player = call.Player;
            Member member = Own(call, "playerid");
            if (member.reincarnation == 0) throw new GameError(Errors.BadRequest);
            if (player.acer < 50) throw new GameError(Errors.NoAcer);
            player.acer -= 50;
            return Deal(call.World, member);
        }

        private static JsonData Deal(World world, Member member)
        {
            member.points = new int[4];
            for (int i = 0; i < 100 * member.reincarnation * member.reincarnation; i++)
            {
                member.points[world.random.Next(4)]++;
            }
            JsonData json = J.Obj();
            json["points"] = J.Ints(member.points);
            return json;
        }

        /// <summary>
        /// Using items (type 1) on a member: here the pills (item type 4), experience (property 1)
        /// or a lasting attribute (2 根骨, 3 身法, 4 内功, 5 力道), property_value each; a member takes
        /// at most reincarnation*200+100 pills. Storage's reduceProperty hands pills on to here.
        /// </summary>
        public static JsonData UsePill(Call call)
        {
            Player player = call.Player;
            int code = call.Int("code");
            int num = call.Int("num");
            Item item = player.items.Find(i => i.code == code);
            JsonData row = call.Server.Tables.Row("property", "code", code);
            if (call.Int("type") != 1 || J.Int(row, "type") != 4 || item == null || num < 1 || item.num < num) throw new GameError(Errors.BadRequest);
            Member member = Own(call, "playerid");
            if (member.userdanyaonum + num > member.reincarnation * 200 + 100) throw new GameError(PillLimit);
            int property = J.Int(row, "property");
            int value = J.Int(row, "property_value");
            switch (property)
            {
                case 1: AddExp(member, value * num); break;
                case 2: member.gengu_points += value * num; break;
                case 3: member.shenfa_points += value * num; break;
                case 4: member.neigong_points += value * num; break;
                case 5: member.lidao_points += value * num; break;
                default: throw new GameError(Errors.BadRequest);
            }
            member.userdanyaonum += num;
            player.TakeItem(item, num);
            JsonData json = J.Obj();
            json["property"] = property;
            json["propertyvalue"] = value;
            return json;
        }
    }
}
