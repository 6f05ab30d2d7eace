// Stand-in for the game's server: the battles (protocol.md 2.J, 2.L). BattleLog.Fight is the
// battle-log generator the barrier battles (getWarLog) and the duels share; the war actions
// getWarLog, quickfight and getprofit, and the battle settings (saveClintConfig).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// One fighter of a battle: its term No, its side (0 or 1), its grid cell (x, y 0..4), its stats
    /// and its equipped attack and defence skills (rows of the skills table, null for none).
    /// Member is set for a player's member, code is the member id or the enemy code.
    /// </summary>
    public class Fighter
    {
        public int No;
        public int side;
        public int x;
        public int y;
        public int code;
        public Member member;
        public int weapontype;
        public int hp;
        public int mp;
        public int min_attack;
        public int max_attack;
        public int defense;
        public int speed;
        public int hit;
        public int dodge;
        public int crit;
        public int critchance;
        public int attack_skill_rate;
        public int defend_skill_rate;
        public JsonData attackSkill;
        public JsonData defendSkill;
        internal int life;
        internal int power;
    }

    /// <summary>
    /// A fight's records ("a,...", "k,...", ...; Log joins them with '@') and its result. Fight
    /// writes only the records both replays take (a, s, k, b, o); the barrier battle adds its
    /// drop (d) and exp (e) records to Records itself.
    /// </summary>
    public class BattleLog
    {
        public const int MaxRounds = 20;

        public readonly List<string> Records = new List<string>();
        /// <summary>
        /// True when side 0 is standing and side 1 is not; a fight that runs out of rounds is
        /// lost by side 0.
        /// </summary>
        public bool Won;

        public string Log
        {
            get { return string.Join("@", Records); }
        }

        /// <summary>
        /// Fights until one side is down or MaxRounds have passed. Each round every standing
        /// fighter acts in order of speed (then No) against the first standing opponent: an
        /// equipped attack skill when it has the MP and its chance (attack_skill_rate x the skill's
        /// success_rate), else a plain attack the target may dodge (its dodge against the hit), may
        /// crit (crit %, critchance per mille of damage) and may double (half the speed lead, %).
        /// A target that survives a plain attack may counter with its defence skill
        /// (defend_skill_rate %). Damage is a roll between min_attack and max_attack less the
        /// defence, at least 1, and half as much again for a skill.
        /// </summary>
        public static BattleLog Fight(List<Fighter> fighters, Random random)
        {
            BattleLog log = new BattleLog();
            foreach (Fighter f in fighters)
            {
                f.life = f.hp;
                f.power = f.mp;
            }
            for (int round = 0; round < MaxRounds && log.Standing(fighters, 0) != null && log.Standing(fighters, 1) != null; round++)
            {
                List<Fighter> order = fighters.FindAll(f => f.life > 0);
                order.Sort((a, b) => a.speed != b.speed ? b.speed - a.speed : a.No - b.No);
                foreach (Fighter f in order)
                {
                    Fighter target = log.Standing(fighters, 1 - f.side);
                    if (f.life <= 0) continue;
                    if (target == null) break;
                    log.Act(fighters, f, target, random);
                }
            }
            log.Won = log.Standing(fighters, 0) != null && log.Standing(fighters, 1) == null;
            return log;
        }

        private Fighter Standing(List<Fighter> fighters, int side)
        {
            return fighters.Find(f => f.side == side && f.life > 0);
        }

        private void Act(List<Fighter> fighters, Fighter f, Fighter target, Random random)
        {
            JsonData skill = f.attackSkill;
            if (skill != null && f.power >= J.Int(skill, "mp") && Roll(random, f.attack_skill_rate * J.Int(skill, "success_rate") / 100000))
            {
                List<Fighter> targets = fighters.FindAll(o => o.side != f.side && o.life > 0);
                targets.Remove(target);
                targets.Insert(0, target);
                targets = targets.GetRange(0, Math.Min(targets.Count, Math.Max(1, J.Int(skill, "attack_num"))));
                UseSkill(f, skill, 0, targets, random);
                return;
            }
            int dodge = target.dodge * 100 / (target.dodge + f.hit + 100);
            if (Roll(random, dodge))
            {
                Records.Add("a," + f.No + "," + target.No + ",0,0,0");
                Records.Add("s," + target.No + ",4,0");
                return;
            }
            int damage = Damage(f, target, random);
            int crit = Roll(random, f.crit) ? 1 : 0;
            if (crit == 1) damage = damage * Math.Max(f.critchance, 1000) / 1000;
            int twice = Roll(random, (f.speed - target.speed) / 2) ? 1 : 0;
            if (twice == 1) damage *= 2;
            Records.Add("a," + f.No + "," + target.No + "," + damage + "," + crit + "," + twice);
            Hurt(target, damage);
            JsonData counter = target.defendSkill;
            if (target.life > 0 && counter != null && target.power >= J.Int(counter, "mp") && Roll(random, target.defend_skill_rate))
            {
                UseSkill(target, counter, 1, new List<Fighter> { f }, random);
            }
        }

        /// <summary>
        /// k,caster,skill,1,mp,counter,targets... then one b record with each target's damage
        /// (effect 23, no icon, once), then the deaths.
        /// </summary>
        private void UseSkill(Fighter f, JsonData skill, int counter, List<Fighter> targets, Random random)
        {
            int cost = J.Int(skill, "mp");
            f.power -= cost;
            List<string> nos = targets.ConvertAll(t => t.No.ToString());
            Records.Add("k," + f.No + "," + J.Int(skill, "code") + ",1," + cost + "," + counter + "," + string.Join(",", nos));
            List<string> hits = new List<string>();
            foreach (Fighter t in targets)
            {
                int damage = Damage(f, t, random) * 3 / 2;
                hits.Add(t.No + ",0,23," + (-damage) + ",0,1");
                t.life -= damage;
            }
            Records.Add("b," + string.Join(";", hits));
            foreach (Fighter t in targets)
            {
                if (t.life <= 0) Records.Add("o," + t.No);
            }
        }

        private void Hurt(Fighter target, int damage)
        {
            target.life -= damage;
            if (target.life <= 0) Records.Add("o," + target.No);
        }

        private static int Damage(Fighter f, Fighter target, Random random)
        {
            int roll = random.Next(f.min_attack, Math.Max(f.min_attack, f.max_attack) + 1);
            return Math.Max(1, roll - target.defense);
        }

        private static bool Roll(Random random, int percent)
        {
            return random.Next(100) < percent;
        }
    }

    public partial class Player
    {
        /// <summary>
        /// Unix seconds of the last Jianghu earnings collected (getprofit), 0 = never.
        /// </summary>
        public long profittime;
    }

    public static class Battle
    {
        /// <summary>
        /// Chivalry a barrier battle costs (the client needs at least this much to fight).
        /// </summary>
        public const int Chivalry = 5;
        public const int ChivalryLow = 10082;
        /// <summary>
        /// Earnings accrue per whole hour since the last collection, for at most this many hours.
        /// </summary>
        public const int ProfitHours = 8;

        /// <summary>
        /// The stats a fighter takes from a member (with its equipment) or an enemy row (0 where
        /// the row has none).
        /// </summary>
        private static readonly string[] Stats = { "hp", "mp", "min_attack", "max_attack", "defense", "speed", "hit", "dodge", "crit", "critchance", "attack_skill_rate", "defend_skill_rate" };

        /// <summary>
        /// The player's lineup (places 1..5) as fighters numbered from firstNo, standing on the
        /// formation's cells: side 0 on rows 3 and 4, side 1 mirrored on rows 1 and 0. A member
        /// the formation does not place takes the next free cell.
        /// </summary>
        public static List<Fighter> Lineup(Server server, Player player, int side, int firstNo)
        {
            List<Fighter> fighters = new List<Fighter>();
            List<int> cells = new List<int>();
            foreach (Member m in Members(player))
            {
                int cell = Array.IndexOf(player.formation, m.place);
                for (int i = 0; cell < 0 || cells.Contains(cell); i++) cell = i;
                cells.Add(cell);
                Fighter f = new Fighter { No = firstNo + fighters.Count, side = side, x = cell % 5, y = side == 0 ? 3 + cell / 5 : 1 - cell / 5, code = m.id, member = m };
                foreach (string stat in Stats) typeof(Fighter).GetField(stat).SetValue(f, Rules.MemberStat(server, player, m, stat));
                foreach (Equip e in player.equips)
                {
                    JsonData row = server.Tables.Row("equipment", "code", e.code);
                    if (e.member == m.id && J.Int(row, "pos") == 1) f.weapontype = J.Int(row, "weapontype");
                }
                Skill attack = m.skills.Find(s => s.attack_place > 0);
                Skill defend = m.skills.Find(s => s.defend_place > 0);
                if (attack != null) f.attackSkill = server.Tables.Row("skills", "code", attack.code);
                if (defend != null) f.defendSkill = server.Tables.Row("skills", "code", defend.code);
                fighters.Add(f);
            }
            return fighters;
        }

        /// <summary>
        /// The lineup, by place.
        /// </summary>
        public static List<Member> Members(Player player)
        {
            List<Member> members = player.members.FindAll(m => m.place > 0);
            members.Sort((a, b) => a.place - b.place);
            return members;
        }

        /// <summary>
        /// Adds exp to the member, raising its level each time exp reaches levelexp (400 a level);
        /// EXPINFO {playerid, levelnum, exp}.
        /// </summary>
        public static JsonData GiveExp(Member member, int exp)
        {
            JsonData json = J.Obj();
            json["playerid"] = member.id;
            json["levelnum"] = GameServer.Members.AddExp(member, exp);
            json["exp"] = exp;
            return json;
        }

        /// <summary>
        /// A barrier battle: the lineup against the barrier's enemies (enemy rows 1..5 of row 1,
        /// then row 0). Costs 5 chivalry (10082 when less is left). A win gives silver (20 a level
        /// of the enemies, credited by a "d,3" record), exp to each member (10 a level), drops
        /// ("d,2" records) and progress.
        /// </summary>
        [Action("getWarLog")]
        public static JsonData GetWarLog(Call call)
        {
            Player p = call.Player;
            int code = call.Int("code");
            JsonData barrier = call.Server.Tables.Row("barrier", "code", code);
            if (barrier == null || code > p.maxwarcode) throw new GameError(Errors.BadRequest);
            JsonData json = J.Obj();
            if (p.chivalrous < Chivalry)
            {
                call.Code = ChivalryLow;
                return json;
            }
            p.chivalrous -= Chivalry;
            p.lastwarcode = code;

            List<Fighter> fighters = Lineup(call.Server, p, 0, 1);
            JsonData term = J.Arr();
            foreach (Fighter f in fighters) term.Add(Term(f, "member"));
            int[] columns = { 2, 1, 3, 0, 4 };
            int level = 0;
            JsonData enemies = barrier["enemies"];
            for (int i = 0; i < enemies.Count; i++)
            {
                JsonData enemy = call.Server.Tables.Row("enemy", "code", (int)enemies[i]);
                Fighter f = new Fighter { No = fighters.Count + 1, side = 1, x = columns[i % 5], y = 1 - i / 5, code = (int)enemies[i] };
                foreach (string stat in Stats) typeof(Fighter).GetField(stat).SetValue(f, J.Int(enemy, stat));
                level += J.Int(enemy, "level");
                fighters.Add(f);
                term.Add(Term(f, "conf_enemy"));
            }

            BattleLog log = BattleLog.Fight(fighters, call.World.random);
            JsonData warlog = J.Obj();
            JsonData expinfo = J.Arr();
            int exp = log.Won ? level * 10 : 0;
            int silver = 0;
            if (log.Won)
            {
                foreach (Member m in Members(p)) expinfo.Add(GiveExp(m, exp));
                silver = Reward(call, p, barrier, warlog);
                for (int i = 0; i < warlog["elist"].Count && (int)warlog["canAddequipment"] == 1; i++) log.Records.Add("d,2," + i);
                log.Records.Add("d,3," + silver);
                log.Records.Add("e");
                Progress(call.Server, p, barrier);
            }
            else
            {
                warlog["canAddequipment"] = 0;
                warlog["elist"] = J.Arr();
                warlog["plist"] = J.Arr();
            }
            warlog["term"] = term;
            warlog["warlog"] = log.Log;
            warlog["exp"] = exp;
            warlog["silver"] = silver;
            warlog["isWin"] = log.Won ? 1 : 0;
            warlog["expinfo"] = expinfo;
            json["chivalrous"] = p.chivalrous;
            json["warlog"] = warlog;
            return json;
        }

        /// <summary>
        /// Sweeps an earlier group (one whose last barrier is behind maxwarcode): every barrier of
        /// it counts as won, for its silver and drops, without exp or progress. Costs 20 + 5 acer a
        /// sweep already made (quickfightnum).
        /// </summary>
        [Action("quickfight")]
        public static JsonData QuickFight(Call call)
        {
            Player p = call.Player;
            int groupid = call.Int("groupid");
            if (groupid < 1 || groupid >= Group(call.Server, p.maxwarcode)) throw new GameError(Errors.BadRequest);
            int cost = 20 + 5 * p.quickfightnum;
            if (p.acer < cost) throw new GameError(Errors.NoAcer);
            p.acer -= cost;
            p.quickfightnum++;
            JsonData warlog = J.Obj();
            List<JsonData> barriers = new List<JsonData>();
            JsonData rows = call.Server.Tables.Rows("barrier");
            for (int i = 0; i < rows.Count; i++)
            {
                if (J.Int(rows[i], "groupid") == groupid) barriers.Add(rows[i]);
            }
            warlog["silver"] = Reward(call, p, barriers, warlog);
            JsonData json = J.Obj();
            json["warlog"] = warlog;
            return json;
        }

        /// <summary>
        /// Whole hours of earnings waiting since the last collection, at most ProfitHours
        /// (getAllProperty's cangetprofit is 1 while some wait).
        /// </summary>
        public static int ProfitHoursDue(Player p)
        {
            return (int)Math.Min(ProfitHours, (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - p.profittime) / 3600);
        }

        /// <summary>
        /// Jianghu earnings: per whole hour since the last collection (at most ProfitHours), 100
        /// silver and 10 exp to each member a group reached. Within the hour the reply has no
        /// warlog (the client says to try later).
        /// </summary>
        [Action("getprofit")]
        public static JsonData GetProfit(Call call)
        {
            Player p = call.Player;
            int hours = ProfitHoursDue(p);
            JsonData json = J.Obj();
            if (hours < 1) return json;
            p.profittime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int group = Group(call.Server, p.maxwarcode);
            int exp = hours * 10 * group;
            JsonData warlog = J.Obj();
            JsonData expinfo = J.Arr();
            foreach (Member m in Members(p)) expinfo.Add(GiveExp(m, exp));
            warlog["silver"] = hours * 100 * group;
            warlog["exp"] = exp;
            warlog["expinfo"] = expinfo;
            p.silver += hours * 100 * group;
            json["warlog"] = warlog;
            return json;
        }

        /// <summary>
        /// The battle settings {jsonData: "{p:[6], e:[6], l:[5]}"} (a JSON text of 0/1 switches:
        /// kung-fu qualities, equipment qualities, log lines), kept as getAllProperty's config.
        /// </summary>
        [Action("saveClintConfig")]
        public static JsonData SaveClientConfig(Call call)
        {
            Player p = call.Player;
            JsonData data = JsonMapper.ToObject(call.Str("jsonData"));
            p.config = new int[][] { Switches(data, "p", 6), Switches(data, "e", 6), Switches(data, "l", 5) };
            return J.Obj();
        }

        private static int[] Switches(JsonData data, string key, int count)
        {
            JsonData list = data.IsObject && data.ContainsKey(key) ? data[key] : null;
            if (list == null || !list.IsArray || list.Count != count) throw new GameError(Errors.BadRequest);
            int[] switches = new int[count];
            for (int i = 0; i < count; i++)
            {
                if (!list[i].IsInt || ((int)list[i] != 0 && (int)list[i] != 1)) throw new GameError(Errors.BadRequest);
                switches[i] = (int)list[i];
            }
            return switches;
        }

        /// <summary>
        /// TERM of the barrier battle: {No, code (member id or enemy code), hp, mp, type, x, y,
        /// weapontype}.
        /// </summary>
        private static JsonData Term(Fighter f, string type)
        {
            JsonData json = J.Obj();
            json["No"] = f.No;
            json["code"] = f.code;
            json["hp"] = f.hp;
            json["mp"] = f.mp;
            json["type"] = type;
            json["x"] = f.x;
            json["y"] = f.y;
            json["weapontype"] = f.weapontype;
            return json;
        }

        private static int Group(Server server, int barrier)
        {
            return J.Int(server.Tables.Row("barrier", "code", barrier), "groupid");
        }

        private static int Reward(Call call, Player p, JsonData barrier, JsonData warlog)
        {
            return Reward(call, p, new List<JsonData> { barrier }, warlog);
        }

        /// <summary>
        /// The spoils of won barriers, into warlog's canAddequipment, elist and plist: 20 silver a
        /// level of each enemy; from each boss (type 3) a piece of equipment of a quality up to the
        /// group, from each elite (type 2) a material (property type 1) half the time. The pieces
        /// go into the bag only when they all fit (canAddequipment 1). Returns the silver, added.
        /// </summary>
        private static int Reward(Call call, Player p, List<JsonData> barriers, JsonData warlog)
        {
            Tables tables = call.Server.Tables;
            List<Equip> drops = new List<Equip>();
            JsonData plist = J.Arr();
            int silver = 0;
            foreach (JsonData barrier in barriers)
            {
                JsonData enemies = barrier["enemies"];
                for (int i = 0; i < enemies.Count; i++)
                {
                    JsonData enemy = tables.Row("enemy", "code", (int)enemies[i]);
                    silver += J.Int(enemy, "level") * 20;
                    if (J.Int(enemy, "type") == 3)
                    {
                        JsonData piece = Pick(call.World.random, tables.Rows("equipment"), r => J.Int(r, "quality_id") <= J.Int(barrier, "groupid"));
                        if (piece != null) drops.Add(new Equip { id = call.World.NextId(), code = J.Int(piece, "code") });
                    }
                    if (J.Int(enemy, "type") == 2 && call.World.random.Next(2) == 0)
                    {
                        JsonData prop = Pick(call.World.random, tables.Rows("property"), r => J.Int(r, "type") == 1);
                        if (prop == null) continue;
                        p.AddItem(call.World, J.Int(prop, "code"), 1);
                        JsonData q = J.Obj();
                        q["code"] = J.Int(prop, "code");
                        q["num"] = 1;
                        plist.Add(q);
                    }
                }
            }
            bool fits = p.equips.FindAll(e => e.member == 0).Count + drops.Count <= p.equipmentNum;
            JsonData elist = J.Arr();
            foreach (Equip e in drops)
            {
                if (fits) p.equips.Add(e);
                elist.Add(Rules.EquipJson(call.Server, e));
            }
            p.silver += silver;
            warlog["canAddequipment"] = fits ? 1 : 0;
            warlog["elist"] = elist;
            warlog["plist"] = plist;
            return silver;
        }

        private static JsonData Pick(Random random, JsonData rows, Predicate<JsonData> match)
        {
            List<JsonData> found = new List<JsonData>();
            for (int i = 0; i < rows.Count; i++)
            {
                if (match(rows[i])) found.Add(rows[i]);
            }
            return found.Count == 0 ? null : found[random.Next(found.Count)];
        }

        /// <summary>
        /// A win's progress, as the client keeps it (ChuangDangPage.updateMap, canUnLockMap): a
        /// win at maxwarcode counts toward its pass_num and then moves on, except at a group's
        /// last barrier; a win in the current group counts toward its type (stat); the group is
        /// cleared when its last barrier has its passes and the types meet barriercfg.
        /// </summary>
        private static void Progress(Server server, Player p, JsonData barrier)
        {
            int code = J.Int(barrier, "code");
            int group = Group(server, p.maxwarcode);
            if (p.stat.groupid != group) p.stat = new Stat { groupid = group };
            if (J.Int(barrier, "groupid") == group)
            {
                int type = J.Int(barrier, "type");
                if (type == 1) p.stat.type1num++;
                if (type == 2) p.stat.type2num++;
                if (type == 3) p.stat.type3num++;
            }
            if (code != p.maxwarcode) return;
            p.pass_num++;
            bool last = (code - 10000) % 6 == 0;
            if (p.pass_num < J.Int(barrier, "pass_num")) return;
            JsonData need = server.Tables.Row("barriercfg", "groupId", group);
            if (last && (need == null || p.stat.type1num < J.Int(need, "type1num") || p.stat.type2num < J.Int(need, "type2num") || p.stat.type3num < J.Int(need, "type3num"))) return;
            if (server.Tables.Row("barrier", "code", code + 1) == null) return;
            p.maxwarcode = code + 1;
            p.pass_num = 0;
            if (last) p.stat = new Stat { groupid = group + 1 };
        }
    }
}
