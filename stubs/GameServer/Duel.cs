// Stand-in for the game's server: the duel ground (protocol.md 2.J getPklist, pk, getpkhistory,
// pkPlayback). Today's opponents are the other players nearest in prestige, drawn again every two
// hours (even hours, as the client counts down); five challenges a day are free, each further one
// costs 5 acer. A duel is fought by the battle-log generator (BattleLog.Fight): the challenger's
// lineup against the opponent's; the winner gains prestige, the loser loses some (not below 0).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// One of today's opponents; iswin -1 until fought, then 1 won or 0 lost.
    /// </summary>
    public class PkFoe
    {
        public int uid;
        public int iswin;
    }

    /// <summary>
    /// A duel fought: uid challenged touid; iswin 1 when the challenger won. term, winid and
    /// warlog are the replay.
    /// </summary>
    public class PkRecord
    {
        public int id;
        public int uid;
        public int touid;
        public int iswin;
        public int winprestige;
        public int lostprestige;
        public JsonData term;
        public int winid;
        public string warlog;
    }

    public partial class Player
    {
        public int pkwinnum;
        public int pklostnum;
        /// <summary>
        /// Challenges made on pkday; the opponents drawn in the two-hour slot pkslot.
        /// </summary>
        public int pkwarnum;
        public long pkday;
        public long pkslot;
        public List<PkFoe> pklist = new List<PkFoe>();
    }

    public partial class World
    {
        public List<PkRecord> pks = new List<PkRecord>();
    }

    public static class Duel
    {
        public const int Foes = 5;
        public const int FreeWars = 5;
        public const int WarAcer = 5;
        public const int WinPrestige = 20;
        public const int LostPrestige = -10;
        public const int WinExp = 100;
        public const int LostExp = 20;

        [Action("getPklist")]
        public static JsonData GetPkList(Call call)
        {
            Player p = call.Player;
            Today(call.World, p);
            JsonData pklist = J.Arr();
            foreach (PkFoe foe in p.pklist)
            {
                Player other = call.World.FindPlayer(foe.uid);
                JsonData f = J.Obj();
                f["uid"] = other.uid;
                f["nickname"] = other.nickname;
                f["termforce"] = Rules.TermForce(call.Server, other);
                f["winRate"] = WinRate(other);
                f["winnum"] = other.pkwinnum;
                f["lostnum"] = other.pklostnum;
                f["diyface"] = J.Ints(other.diyface);
                f["iswin"] = foe.iswin;
                pklist.Add(f);
            }
            JsonData json = J.Obj();
            json["winnum"] = p.pkwinnum;
            json["lostnum"] = p.pklostnum;
            json["prestige"] = p.prestige;
            json["warnum"] = p.pkwarnum;
            json["pklist"] = pklist;
            return json;
        }

        /// <summary>
        /// Challenges one of today's opponents not fought yet. acer (the new total) is in the
        /// reply when the challenge was paid.
        /// </summary>
        [Action("pk")]
        public static JsonData Pk(Call call)
        {
            Player p = call.Player;
            Today(call.World, p);
            int touid = call.Int("touid");
            PkFoe foe = p.pklist.Find(f => f.uid == touid);
            if (foe == null || foe.iswin != -1) throw new GameError(Errors.BadRequest);
            JsonData json = J.Obj();
            if (p.pkwarnum >= FreeWars)
            {
                if (p.acer < WarAcer) throw new GameError(Errors.NoAcer);
                p.acer -= WarAcer;
                json["acer"] = p.acer;
            }
            p.pkwarnum++;

            Player other = call.World.FindPlayer(touid);
            List<Fighter> fighters = Battle.Lineup(call.Server, p, 0, 1);
            int mine = fighters.Count;
            fighters.AddRange(Battle.Lineup(call.Server, other, 1, mine + 1));
            BattleLog log = BattleLog.Fight(fighters, call.World.random);
            JsonData term = J.Arr();
            foreach (Fighter f in fighters) term.Add(Term(f, f.side == 0 ? p : other));

            Player winner = log.Won ? p : other;
            Player loser = log.Won ? other : p;
            winner.pkwinnum++;
            loser.pklostnum++;
            winner.prestige += WinPrestige;
            loser.prestige = Math.Max(0, loser.prestige + LostPrestige);
            foe.iswin = log.Won ? 1 : 0;
            PkRecord record = new PkRecord
            {
                id = call.World.NextId(), uid = p.uid, touid = touid, iswin = foe.iswin, winprestige = WinPrestige,
                lostprestige = LostPrestige, term = term, winid = winner.uid, warlog = log.Log
            };
            call.World.pks.Add(record);

            int exp = log.Won ? WinExp : LostExp;
            JsonData expinfo = J.Arr();
            foreach (Member m in Battle.Members(p)) expinfo.Add(Battle.GiveExp(m, exp));
            JsonData warlog = Replay(record);
            warlog["expinfo"] = expinfo;
            warlog["exp"] = exp;
            warlog["winprestige"] = WinPrestige;
            warlog["lostprestige"] = LostPrestige;
            json["warlog"] = warlog;
            return json;
        }

        /// <summary>
        /// The duels the player fought or was challenged in, newest first.
        /// </summary>
        [Action("getpkhistory")]
        public static JsonData GetPkHistory(Call call)
        {
            Player p = call.Player;
            JsonData list = J.Arr();
            for (int i = call.World.pks.Count - 1; i >= 0; i--)
            {
                PkRecord r = call.World.pks[i];
                if (r.uid != p.uid && r.touid != p.uid) continue;
                Player from = call.World.FindPlayer(r.uid);
                Player to = call.World.FindPlayer(r.touid);
                JsonData row = J.Obj();
                row["id"] = r.id;
                row["uid"] = r.uid;
                row["nickname"] = from.nickname;
                row["tonickname"] = to.nickname;
                row["diyface"] = J.Ints(from.diyface);
                row["todiyface"] = J.Ints(to.diyface);
                row["iswin"] = r.iswin;
                row["winprestige"] = r.winprestige;
                row["lostprestige"] = r.lostprestige;
                list.Add(row);
            }
            JsonData json = J.Obj();
            json["list"] = list;
            return json;
        }

        [Action("pkPlayback")]
        public static JsonData PkPlayback(Call call)
        {
            Player p = call.Player;
            int id = call.Int("id");
            PkRecord record = call.World.pks.Find(r => r.id == id && (r.uid == p.uid || r.touid == p.uid));
            if (record == null) throw new GameError(Errors.BadRequest);
            JsonData json = J.Obj();
            json["warlog"] = Replay(record);
            return json;
        }

        /// <summary>
        /// A new day frees the challenges; a new two-hour slot draws the opponents again: the
        /// other players nearest in prestige.
        /// </summary>
        private static void Today(World world, Player p)
        {
            DateTime now = DateTime.Now;
            long day = now.Date.Ticks / TimeSpan.TicksPerDay;
            long slot = day * 12 + now.Hour / 2;
            if (p.pkday != day) p.pkwarnum = 0;
            p.pkday = day;
            if (p.pkslot == slot && p.pklist.Count > 0) return;
            p.pkslot = slot;
            List<Player> others = new List<Player>();
            foreach (Account a in world.accounts)
            {
                if (a.player != null && a.player != p) others.Add(a.player);
            }
            others.Sort((a, b) => Math.Abs(a.prestige - p.prestige) != Math.Abs(b.prestige - p.prestige) ? Math.Abs(a.prestige - p.prestige) - Math.Abs(b.prestige - p.prestige) : a.uid - b.uid);
            p.pklist.Clear();
            foreach (Player o in others.GetRange(0, Math.Min(Foes, others.Count))) p.pklist.Add(new PkFoe { uid = o.uid, iswin = -1 });
        }

        private static int WinRate(Player p)
        {
            return p.pkwinnum + p.pklostnum == 0 ? 0 : p.pkwinnum * 100 / (p.pkwinnum + p.pklostnum);
        }

        /// <summary>
        /// TERM of a duel: {No, code, hp, mp, x, y, life, weapontype, type, name, termName (the
        /// owner's uid), diyface}.
        /// </summary>
        public static JsonData Term(Fighter f, Player owner)
        {
            JsonData json = J.Obj();
            json["No"] = f.No;
            json["code"] = f.code;
            json["hp"] = f.hp;
            json["mp"] = f.mp;
            json["x"] = f.x;
            json["y"] = f.y;
            json["life"] = f.member.life;
            json["weapontype"] = f.weapontype;
            json["type"] = "member";
            json["name"] = f.member.nickname;
            json["termName"] = owner.uid.ToString();
            json["diyface"] = J.Ints(f.member.diyface);
            return json;
        }

        private static JsonData Replay(PkRecord record)
        {
            JsonData json = J.Obj();
            json["term"] = record.term;
            json["winid"] = record.winid;
            json["warlog"] = record.warlog;
            return json;
        }
    }
}
