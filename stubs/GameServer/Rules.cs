// Stand-in for the game's server: the rules for stats and force (score), and the record shapes the
// replies share (protocol.md 2, "Shared record shapes").
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public static class Rules
    {
        /// <summary>
        /// A member's stats with the equipment table's name of each where it differs.
        /// </summary>
        private static readonly string[][] Stats =
        {
            new[] { "min_attack", "min_attack" }, new[] { "max_attack", "max_attack" }, new[] { "defense", "defense" },
            new[] { "hp", "hp" }, new[] { "mp", "mp" }, new[] { "speed", "speed" }, new[] { "exert", "exert" },
            new[] { "crit", "crit" }, new[] { "critchance", "critchance" }, new[] { "hit", "hit" },
            new[] { "dodge", "dodge" }, new[] { "unload", "unload" },
            new[] { "attack_skill_rate", "attack_rate" }, new[] { "defend_skill_rate", "defend_rate" },
        };

        /// <summary>
        /// A piece's stat: its table value plus its attached bonus, raised 10% per strengthen level.
        /// </summary>
        public static int EquipStat(Server server, Equip equip, string key)
        {
            int bonus;
            equip.attach.TryGetValue(key, out bonus);
            int value = J.Int(server.Tables.Row("equipment", "code", equip.code), key) + bonus;
            return value * (10 + equip.strengthen) / 10;
        }

        /// <summary>
        /// The score of a piece (EQUIP.force).
        /// </summary>
        public static int EquipForce(Server server, Equip equip)
        {
            int force = 0;
            foreach (string[] stat in Stats)
            {
                force += Score(stat[1], EquipStat(server, equip, stat[1]));
            }
            return force;
        }

        /// <summary>
        /// A member's stat: its own value plus what its worn equipment adds.
        /// </summary>
        public static int MemberStat(Server server, Player player, Member member, string key)
        {
            string[] stat = System.Array.Find(Stats, s => s[0] == key);
            int value = (int)typeof(Member).GetField(key).GetValue(member);
            foreach (Equip equip in player.equips)
            {
                if (equip.member == member.id) value += EquipStat(server, equip, stat[1]);
            }
            return value;
        }

        /// <summary>
        /// A member's force (combat): ten per level plus the score of its stats.
        /// </summary>
        public static int MemberForce(Server server, Player player, Member member)
        {
            int force = member.level * 10;
            foreach (string[] stat in Stats)
            {
                force += Score(stat[0], MemberStat(server, player, member, stat[0]));
            }
            return force;
        }

        /// <summary>
        /// The player's force (termforce): the lineup's forces added up.
        /// </summary>
        public static int TermForce(Server server, Player player)
        {
            int force = 0;
            foreach (Member member in player.members)
            {
                if (member.place > 0) force += MemberForce(server, player, member);
            }
            return force;
        }

        private static int Score(string key, int value)
        {
            switch (key)
            {
                case "hp":
                case "mp":
                    return value / 10;
                case "critchance":
                    return value / 100;
                case "min_attack":
                case "max_attack":
                    return value / 2;
                default:
                    return value;
            }
        }

        /// <summary>
        /// EQUIP: {code, id, force, strengthenlimit (the +N level), locked, attach}.
        /// </summary>
        public static JsonData EquipJson(Server server, Equip equip)
        {
            JsonData json = J.Obj();
            json["code"] = equip.code;
            json["id"] = equip.id;
            json["force"] = EquipForce(server, equip);
            json["strengthenlimit"] = equip.strengthen;
            json["locked"] = equip.locked;
            JsonData attach = J.Obj();
            foreach (KeyValuePair<string, int> bonus in equip.attach) attach[bonus.Key] = bonus.Value;
            json["attach"] = attach;
            return json;
        }

        /// <summary>
        /// ZSKILL: {id, code, attack_place, defend_place}.
        /// </summary>
        public static JsonData SkillJson(Skill skill)
        {
            JsonData json = J.Obj();
            json["id"] = skill.id;
            json["code"] = skill.code;
            json["attack_place"] = skill.attack_place;
            json["defend_place"] = skill.defend_place;
            return json;
        }

        /// <summary>
        /// The fields MEMBER_OWN and MEMBER_OTHER share.
        /// </summary>
        private static JsonData MemberJson(Server server, Player player, Member member)
        {
            JsonData json = J.Obj();
            json["id"] = member.id;
            json["nickname"] = member.nickname;
            json["place"] = member.place;
            json["level"] = member.level;
            foreach (string[] stat in Stats)
            {
                json[stat[0]] = MemberStat(server, player, member, stat[0]);
            }
            json["shenfa_points"] = member.shenfa_points;
            json["lidao_points"] = member.lidao_points;
            json["gengu_points"] = member.gengu_points;
            json["neigong_points"] = member.neigong_points;
            json["force"] = MemberForce(server, player, member);
            json["reincarnation"] = member.reincarnation;
            json["diyface"] = J.Ints(member.diyface);
            json["points"] = J.Ints(member.points);
            return json;
        }

        /// <summary>
        /// MEMBER_OWN (the player's own members); withSkills adds slist, as getAllMember does for
        /// the main member.
        /// </summary>
        public static JsonData MemberOwnJson(Server server, Player player, Member member, bool withSkills)
        {
            JsonData json = MemberJson(server, player, member);
            json["life"] = member.life;
            json["userdanyaonum"] = member.userdanyaonum;
            json["exp"] = member.exp;
            json["levelexp"] = member.levelexp;
            if (withSkills)
            {
                JsonData slist = J.Arr();
                foreach (Skill skill in member.skills) slist.Add(SkillJson(skill));
                json["slist"] = slist;
            }
            return json;
        }

        /// <summary>
        /// MEMBER_OTHER (another player's member): its skills, worn equipment and, for the main
        /// member, the player's self-created skills.
        /// </summary>
        public static JsonData MemberOtherJson(Server server, Player player, Member member)
        {
            JsonData json = MemberJson(server, player, member);
            JsonData slist = J.Arr();
            foreach (Skill skill in member.skills) slist.Add(SkillJson(skill));
            json["slist"] = slist;
            JsonData elist = J.Arr();
            foreach (Equip equip in player.equips)
            {
                if (equip.member != member.id) continue;
                JsonData e = J.Obj();
                e["code"] = equip.code;
                e["id"] = equip.id;
                elist.Add(e);
            }
            json["elist"] = elist;
            if (member.id == player.playerid)
            {
                JsonData zcslist = J.Arr();
                foreach (ZcSkill skill in player.zcskills)
                {
                    JsonData z = SkillJson(skill);
                    z["name"] = skill.name;
                    z["attack_range"] = skill.attack_range;
                    z["attack_num"] = skill.attack_num;
                    z["uid"] = player.uid;
                    z["state"] = skill.state;
                    zcslist.Add(z);
                }
                json["zcslist"] = zcslist;
            }
            return json;
        }

        /// <summary>
        /// PROPQ list {code, num} of what a gift holds.
        /// </summary>
        public static JsonData Give(Call call, Player player, Gift gift)
        {
            JsonData plist = J.Arr();
            foreach (Item item in gift.plist)
            {
                player.AddItem(call.World, item.code, item.num);
                JsonData p = J.Obj();
                p["code"] = item.code;
                p["num"] = item.num;
                plist.Add(p);
            }
            player.silver += gift.silver;
            player.acer += gift.acer;
            return plist;
        }
    }
}
