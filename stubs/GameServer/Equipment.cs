// Stand-in for the game's server: the character tab's equipment actions (protocol.md 2.C): putting
// pieces on and off a member, the one-key best choice, locking, and strengthening.
using LitJson;

namespace GameServer
{
    public static class Equipment
    {
        public const int Stone = 260125;
        public const int NoStones = 10052;
        public const int StrengthenFailed = 10055;

        private static int Pos(Server server, Equip equip)
        {
            return J.Int(server.Tables.Row("equipment", "code", equip.code), "pos");
        }

        private static Equip Find(Call call)
        {
            Equip equip = call.Player.equips.Find(e => e.id == call.Int("id"));
            if (equip == null) throw new GameError(Errors.BadRequest);
            return equip;
        }

        /// <summary>
        /// type 1 puts a bag piece on the member (what he wore in its slot goes to the bag), type 3
        /// takes a worn one off.
        /// </summary>
        [Action("changeEquipPos")]
        public static JsonData ChangeEquipPos(Call call)
        {
            Member member = Members.Own(call, "playerid");
            Equip equip = Find(call);
            int type = call.Int("type");
            if (type == 1 && equip.member == 0)
            {
                Equip worn = call.Player.equips.Find(e => e.member == member.id && Pos(call.Server, e) == Pos(call.Server, equip));
                if (worn != null) worn.member = 0;
                equip.member = member.id;
            }
            else if (type == 3 && equip.member == member.id)
            {
                equip.member = 0;
            }
            else
            {
                throw new GameError(Errors.BadRequest);
            }
            return J.Obj();
        }

        /// <summary>
        /// Each slot gets the bag's highest scoring piece when it beats the worn one; the reply is
        /// the bag afterwards.
        /// </summary>
        [Action("oneKeyFacelift")]
        public static JsonData OneKeyFacelift(Call call)
        {
            Player player = call.Player;
            Member member = Members.Own(call, "playerid");
            for (int pos = 1; pos <= 10; pos++)
            {
                Equip worn = player.equips.Find(e => e.member == member.id && Pos(call.Server, e) == pos);
                Equip best = worn;
                foreach (Equip equip in player.equips)
                {
                    if (equip.member == 0 && Pos(call.Server, equip) == pos && (best == null || Rules.EquipForce(call.Server, equip) > Rules.EquipForce(call.Server, best))) best = equip;
                }
                if (best == worn) continue;
                if (worn != null) worn.member = 0;
                best.member = member.id;
            }
            return Session.GetEquipment(call);
        }

        [Action("equipmentlockOrunlock")]
        public static JsonData LockOrUnlock(Call call)
        {
            Equip equip = Find(call);
            equip.locked = 1 - equip.locked;
            return J.Obj();
        }

        /// <summary>
        /// One level up, up to the strengthenlimit of the piece's quality, for the next level's
        /// stones and silver (strengthen table), paid whether or not it takes. It takes with a chance
        /// of (limit - level) in limit: always from +0, ever less often nearer the limit.
        /// </summary>
        [Action("strengthenEquipment")]
        public static JsonData StrengthenEquipment(Call call)
        {
            Player player = call.Player;
            Equip equip = Find(call);
            int quality = J.Int(call.Server.Tables.Row("equipment", "code", equip.code), "quality_id");
            int limit = J.Int(call.Server.Tables.Row("strengthenlimit", "quality_id", quality), "strengthenlimit");
            JsonData rows = call.Server.Tables.Rows("strengthen");
            JsonData cost = null;
            for (int i = 0; i < rows.Count; i++)
            {
                if (J.Int(rows[i], "quality_id") == quality && J.Int(rows[i], "level") == equip.strengthen + 1) cost = rows[i];
            }
            if (cost == null || equip.strengthen >= limit) throw new GameError(Errors.BadRequest);
            Item stones = player.items.Find(i => i.code == Stone);
            if (stones == null || stones.num < J.Int(cost, "stonenum")) throw new GameError(NoStones);
            if (player.silver < J.Int(cost, "silver")) throw new GameError(Members.NoSilver);
            player.TakeItem(stones, J.Int(cost, "stonenum"));
            player.silver -= J.Int(cost, "silver");
            JsonData json = J.Obj();
            if (call.World.random.Next(limit) < equip.strengthen)
            {
                call.Code = StrengthenFailed;
                return json;
            }
            equip.strengthen++;
            json["combat"] = Rules.EquipForce(call.Server, equip);
            return json;
        }
    }
}
