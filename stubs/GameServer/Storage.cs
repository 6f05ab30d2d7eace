// Stand-in for the game's server: the storage tab's actions (protocol.md 2.C, 2.D): selling and
// dismantling equipment, growing a bag with expansion cards and buying the cards, learning skill
// books or turning them into silver, dismissing a member, and selling or using items.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public static class Storage
    {
        public const int NoSilver = 10051;
        public const int SkillKnown = 10026;

        /// <summary>
        /// The expansion card (property 260122), what extendedPackage spends and buyExtendcard buys
        /// for 10 acer each; iron ore (260101) and strengthen stones (260125), what dismantling
        /// gives back.
        /// </summary>
        private const int Card = 260122;
        private const int CardPrice = 10;
        private const int Ore = 260101;
        private const int Stone = 260125;

        
        /// <summary>
        /// {id}: one bag piece (type 1, the client has removed it already); {qualityids: "2,4"}:
        /// every unlocked bag piece of those qualities (type 2, the client reloads the bag). Each
        /// sells for the equipment table's sellprice.
        /// </summary>
        [Action("sellEquipment")]
        public static JsonData SellEquipment(Call call)
        {
            Player player = call.Player;
            List<Equip> pieces = Pick(call, player);
            int silver = 0;
            foreach (Equip equip in pieces)
            {
                silver += J.Int(call.Server.Tables.Row("equipment", "code", equip.code), "sellprice");
                player.equips.Remove(equip);
            }
            player.silver += silver;
            JsonData json = J.Obj();
            json["type"] = call.Has("id") ? 1 : 2;
            json["silver"] = silver;
            json["sellnum"] = pieces.Count;
            return json;
        }

        /// <summary>
        /// The same choice of pieces as sellEquipment; each gives iron ore by its quality and back
        /// the strengthen stones its +N levels took (the strengthen table).
        /// </summary>
        [Action("disassembleEquipment")]
        public static JsonData DisassembleEquipment(Call call)
        {
            Player player = call.Player;
            List<Equip> pieces = Pick(call, player);
            Dictionary<int, int> gains = new Dictionary<int, int>();
            foreach (Equip equip in pieces)
            {
                int quality = J.Int(call.Server.Tables.Row("equipment", "code", equip.code), "quality_id");
                Gain(gains, Ore, quality);
                JsonData rows = call.Server.Tables.Rows("strengthen");
                for (int i = 0; i < rows.Count; i++)
                {
                    if (J.Int(rows[i], "quality_id") == quality && J.Int(rows[i], "level") <= equip.strengthen) Gain(gains, Stone, J.Int(rows[i], "stonenum"));
                }
                player.equips.Remove(equip);
            }
            JsonData plist = J.Arr();
            foreach (KeyValuePair<int, int> gain in gains)
            {
                player.AddItem(call.World, gain.Key, gain.Value);
                JsonData p = J.Obj();
                p["code"] = gain.Key;
                p["num"] = gain.Value;
                plist.Add(p);
            }
            JsonData json = J.Obj();
            json["num"] = pieces.Count;
            json["type"] = call.Has("id") ? 1 : 2;
            json["plist"] = plist;
            return json;
        }

        /// <summary>
        /// {num, type: equipment|skill|member}: grows that bag by num places, spending the cards
        /// the packextend table asks for each new place (row No = the place's number).
        /// </summary>
        [Action("extendedPackage")]
        public static JsonData ExtendedPackage(Call call)
        {
            Player player = call.Player;
            int num = call.Int("num");
            string type = call.Str("type");
            string column = type == "equipment" ? "equipmentnum" : type == "skill" ? "skillnum" : type == "member" ? "playernum" : null;
            if (column == null || num < 1) throw new GameError(Errors.BadRequest);
            int size = type == "equipment" ? player.equipmentNum : type == "skill" ? player.wxNum : player.playerNum;
            int cost = 0;
            for (int i = 1; i <= num; i++)
            {
                JsonData row = call.Server.Tables.Row("packextend", "No", size + i);
                if (row == null) throw new GameError(Errors.BadRequest);
                cost += J.Int(row, column);
            }
            Item cards = player.items.Find(i => i.code == Card);
            if (cards == null || cards.num < cost) throw new GameError(Errors.BadRequest);
            player.TakeItem(cards, cost);
            if (type == "equipment") player.equipmentNum += num;
            else if (type == "skill") player.wxNum += num;
            else player.playerNum += num;
            return J.Obj();
        }

        /// <summary>
        /// {num}: num expansion cards for 10 acer each.
        /// </summary>
        [Action("buyExtendcard")]
        public static JsonData BuyExtendcard(Call call)
        {
            Player player = call.Player;
            int num = call.Int("num");
            if (num < 1) throw new GameError(Errors.BadRequest);
            if (player.acer < num * CardPrice) throw new GameError(Errors.NoAcer);
            player.acer -= num * CardPrice;
            player.AddItem(call.World, Card, num);
            return J.Obj();
        }

        /// <summary>
        /// {id}: the main member studies one skill book (a type-5 item; property_value is the skill
        /// code). The book is spent either way; the skills table's success_rate (in 1/1000 %)
        /// decides whether the skill is learned, else the answer is 10025.
        /// </summary>
        [Action("studySkill")]
        public static JsonData StudySkill(Call call)
        {
            Player player = call.Player;
            Item book = Book(call, player, call.Int("id"));
            int code = J.Int(call.Server.Tables.Row("property", "code", book.code), "property_value");
            Member main = player.FindMember(player.playerid);
            if (main.skills.Exists(s => s.code == code)) throw new GameError(SkillKnown);
            player.TakeItem(book, 1);
            JsonData json = J.Obj();
            if (call.World.random.Next(100000) >= J.Int(call.Server.Tables.Row("skills", "code", code), "success_rate"))
            {
                call.Code = 10025;
                return json;
            }
            Skill skill = new Skill { id = call.World.NextId(), code = code };
            main.skills.Add(skill);
            json["skill"] = Rules.SkillJson(skill);
            return json;
        }

        /// <summary>
        /// {id}: one skill book for its sellprice; {qualityids}: every skill book of those
        /// qualities.
        /// </summary>
        [Action("zenSkill")]
        public static JsonData ZenSkill(Call call)
        {
            Player player = call.Player;
            int silver = 0;
            if (call.Has("id"))
            {
                Item book = Book(call, player, call.Int("id"));
                silver = J.Int(call.Server.Tables.Row("property", "code", book.code), "sellprice");
                player.TakeItem(book, 1);
            }
            else
            {
                List<int> qualities = Qualities(call);
                foreach (Item item in player.items.ToArray())
                {
                    JsonData row = call.Server.Tables.Row("property", "code", item.code);
                    if (J.Int(row, "type") != 5 || !qualities.Contains(J.Int(row, "quality_id"))) continue;
                    silver += J.Int(row, "sellprice") * item.num;
                    player.items.Remove(item);
                }
            }
            player.silver += silver;
            JsonData json = J.Obj();
            json["silver"] = silver;
            return json;
        }

        /// <summary>
        /// {id}: a reserve member (place 0) leaves for good; what it wore goes back to the bag.
        /// </summary>
        [Action("hidePlayerMember")]
        public static JsonData HidePlayerMember(Call call)
        {
            Player player = call.Player;
            Member member = player.FindMember(call.Int("id"));
            if (member == null || member.place != 0) throw new GameError(Errors.BadRequest);
            player.members.Remove(member);
            foreach (Equip equip in player.equips)
            {
                if (equip.member == member.id) equip.member = 0;
            }
            return J.Obj();
        }

        /// <summary>
        /// {code, num, type, playerid} from storage: type 2 sells num of the item for its sellprice
        /// each ({silver}); type 1 uses num of a usable item (property table canused 1): a gift pack
        /// gives its contents ({plist}), property 20 adds chivalry up to 200 ({property,
        /// propertyvalue}: the total). Pills on a member (DanyaoPanel) go to Members.UsePill.
        /// </summary>
        [Action("reduceProperty")]
        public static JsonData ReduceProperty(Call call)
        {
            Player player = call.Player;
            int code = call.Int("code");
            int num = call.Int("num");
            int type = call.Int("type");
            Item item = player.items.Find(i => i.code == code);
            if (item == null || num < 1 || num > item.num || (type != 1 && type != 2)) throw new GameError(Errors.BadRequest);
            JsonData row = call.Server.Tables.Row("property", "code", code);
            if (type == 1 && J.Int(row, "type") == 4) return Members.UsePill(call);
            JsonData json = J.Obj();
            if (type == 2)
            {
                json["silver"] = J.Int(row, "sellprice") * num;
                player.silver += J.Int(row, "sellprice") * num;
            }
            else if (J.Int(row, "canused") != 1)
            {
                throw new GameError(Errors.BadRequest);
            }
            else if (row.ContainsKey("gift"))
            {
                Gift gift = new Gift();
                for (int i = 0; i < row["gift"].Count; i++)
                {
                    gift.plist.Add(new Item { code = (int)row["gift"][i]["code"], num = (int)row["gift"][i]["num"] * num });
                }
                json["plist"] = Rules.Give(call, player, gift);
            }
            else if (J.Int(row, "property") == 20)
            {
                json["property"] = 20;
                json["propertyvalue"] = J.Int(row, "property_value") * num;
                player.chivalrous = Math.Min(200, player.chivalrous + J.Int(row, "property_value") * num);
            }
            else
            {
                throw new GameError(Errors.BadRequest);
            }
            player.TakeItem(item, num);
            return json;
        }

        /// <summary>
        /// The bag pieces a sell or dismantle request names: {id} or {qualityids}, unlocked only.
        /// </summary>
        private static List<Equip> Pick(Call call, Player player)
        {
            if (call.Has("id"))
            {
                int id = call.Int("id");
                Equip equip = player.equips.Find(e => e.id == id && e.member == 0);
                if (equip == null || equip.locked == 1) throw new GameError(Errors.BadRequest);
                return new List<Equip> { equip };
            }
            List<int> qualities = Qualities(call);
            return player.equips.FindAll(e => e.member == 0 && e.locked == 0
                && qualities.Contains(J.Int(call.Server.Tables.Row("equipment", "code", e.code), "quality_id")));
        }

        /// <summary>
        /// "2,4,5" → 2, 4, 5; "" → none.
        /// </summary>
        private static List<int> Qualities(Call call)
        {
            List<int> qualities = new List<int>();
            foreach (string part in call.Str("qualityids").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int quality;
                if (!int.TryParse(part, out quality)) throw new GameError(Errors.BadRequest);
                qualities.Add(quality);
            }
            return qualities;
        }

        private static Item Book(Call call, Player player, int id)
        {
            Item book = player.items.Find(i => i.id == id);
            if (book == null || J.Int(call.Server.Tables.Row("property", "code", book.code), "type") != 5) throw new GameError(Errors.BadRequest);
            return book;
        }

        private static void Gain(Dictionary<int, int> gains, int code, int num)
        {
            if (num <= 0) return;
            int had;
            gains.TryGetValue(code, out had);
            gains[code] = had + num;
        }
    }
}
