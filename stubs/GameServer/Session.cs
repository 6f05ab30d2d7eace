// Stand-in for the game's server: session and boot actions (protocol.md 2.A) and the requests the
// client sends on entering the game (getAllProperty and its fan-out, newMessage).
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public static class Session
    {
        /// <summary>
        /// Sent on every connect with the stored account; binds the connection when the account
        /// exists and the sign is its password. The client has no case for the reply.
        /// </summary>
        [Action("clientBind")]
        public static JsonData ClientBind(Call call)
        {
            if (call.Has("username") && call.Has("sign"))
            {
                Account account = call.World.FindAccount(call.Str("username"));
                if (account != null && account.password == call.Str("sign")) call.Server.Bind(call.Connection, account);
            }
            return J.Obj();
        }

        [Action("getversion")]
        public static JsonData GetVersion(Call call)
        {
            JsonData json = J.Obj();
            json["version"] = call.Server.Version;
            return json;
        }

        [Action("getconfigversion")]
        public static JsonData GetConfigVersion(Call call)
        {
            JsonData list = J.Arr();
            foreach (KeyValuePair<string, string> version in call.Server.Tables.Versions())
            {
                JsonData entry = J.Obj();
                entry["table"] = version.Key;
                entry["value"] = version.Value;
                list.Add(entry);
            }
            JsonData json = J.Obj();
            json["configversion"] = list;
            return json;
        }

        /// <summary>
        /// {table, ...the table's content}: the client saves the whole reply as the table's file.
        /// </summary>
        [Action("getconfig")]
        public static JsonData GetConfig(Call call)
        {
            string table = call.Str("table");
            if (!call.Server.Tables.Versions().Exists(v => v.Key == table)) throw new GameError(Errors.BadRequest);
            JsonData content = call.Server.Tables.Parse(table);
            JsonData json = J.Obj();
            json["table"] = table;
            if (content.IsObject)
            {
                foreach (string key in content.Keys) json[key] = content[key];
            }
            return json;
        }

        [Action("reg")]
        public static JsonData Reg(Call call)
        {
            string username = call.Str("username");
            string password = call.Str("password");
            if (username.Trim() == string.Empty || password == string.Empty) throw new GameError(Errors.BadRequest);
            if (call.World.FindAccount(username) != null) throw new GameError(Errors.AccountExists);
            Account account = new Account { username = username, password = password };
            if (call.Has("Device")) account.device = call.Str("Device");
            call.World.accounts.Add(account);
            call.Server.Bind(call.Connection, account);
            return J.Obj();
        }

        [Action("login")]
        public static JsonData Login(Call call)
        {
            Account account = call.World.FindAccount(call.Str("username"));
            if (account == null) throw new GameError(Errors.NoAccount);
            if (account.password != call.Str("sign")) throw new GameError(Errors.WrongPassword);
            if (call.Has("Device")) account.device = call.Str("Device");
            call.Server.Bind(call.Connection, account);
            Player player = account.player;
            JsonData json = J.Obj();
            json["createPlayer"] = player == null ? 0 : 1;
            json["guidelist"] = player == null ? string.Empty : string.Join(",", player.guidelist);
            json["acer"] = player == null ? 0 : player.acer;
            return json;
        }

        /// <summary>
        /// Creates the account's player and its main member from the server's templates, with
        /// the request's nickname, diyface (at most 7 sprite indexes) and life (head background).
        /// </summary>
        [Action("createPlayer")]
        public static JsonData CreatePlayer(Call call)
        {
            Account account = call.Account;
            if (account.player != null) throw new GameError(Errors.PlayerExists);
            string nickname = call.Str("nickname").Trim();
            int life = call.Int("life");
            JsonData face = call.Has("diyface") ? call.Json["diyface"] : null;
            if (nickname == string.Empty || face == null || !face.IsArray || face.Count > 7) throw new GameError(Errors.BadRequest);
            if (call.World.FindPlayerByName(nickname) != null) throw new GameError(Errors.NicknameExists);
            int[] diyface = new int[7];
            for (int i = 0; i < face.Count; i++)
            {
                if (!face[i].IsInt || (int)face[i] < 0) throw new GameError(Errors.BadRequest);
                diyface[i] = (int)face[i];
            }

            Player player = JsonMapper.ToObject<Player>(JsonMapper.ToJson(call.Server.Data.newplayer));
            player.uid = call.World.NextUid();
            player.nickname = nickname;
            player.diyface = diyface;
            Member member = JsonMapper.ToObject<Member>(JsonMapper.ToJson(call.Server.Data.newmember));
            member.id = call.World.NextId();
            member.nickname = nickname;
            member.place = 1;
            member.life = life;
            member.diyface = (int[])diyface.Clone();
            player.playerid = member.id;
            player.members.Add(member);
            account.player = player;
            return J.Obj();
        }

        /// <summary>
        /// Rebirth (重生): takes the account's character away, its player with its members and
        /// bags, and the other players' ties to it (friends, requests, chivalry, duel opponents and
        /// records), so that the account creates a new one, now and at its next login.
        /// </summary>
        [Action("reincarnation")]
        public static JsonData Reincarnation(Call call)
        {
            Player player = call.Player;
            call.Account.player = null;
            foreach (Account account in call.World.accounts)
            {
                Player other = account.player;
                if (other == null) continue;
                other.friends.RemoveAll(f => f.uid == player.uid);
                other.friendwait.Remove(player.uid);
                other.chivalrousin.Remove(player.uid);
                other.pklist.RemoveAll(f => f.uid == player.uid);
            }
            call.World.pks.RemoveAll(r => r.uid == player.uid || r.touid == player.uid);
            return J.Obj();
        }

        /// <summary>
        /// The starting gift for the request's type, given once. The client has no case for the
        /// reply.
        /// </summary>
        [Action("getInitGift")]
        public static JsonData GetInitGift(Call call)
        {
            Player player = call.Player;
            int type = call.Int("type");
            Gift gift = call.Server.Data.initgift.Find(g => g.type == type);
            JsonData json = J.Obj();
            if (player.initgift == 0 && gift != null)
            {
                json["plist"] = Rules.Give(call, player, gift);
                player.initgift = 1;
            }
            return json;
        }

        /// <summary>
        /// A tutorial's gift (code 50: the first chapter unlocked), given once: the code joins
        /// the guide list. plist is present only when something was given.
        /// </summary>
        [Action("getGuideGift")]
        public static JsonData GetGuideGift(Call call)
        {
            Player player = call.Player;
            int code = call.Int("code");
            JsonData json = J.Obj();
            if (!player.guidelist.Contains(code))
            {
                player.guidelist.Add(code);
                Gift gift = call.Server.Data.guidegift.Find(g => g.code == code);
                if (gift != null) json["plist"] = Rules.Give(call, player, gift);
            }
            return json;
        }

        [Action("updateguide")]
        public static JsonData UpdateGuide(Call call)
        {
            Player player = call.Player;
            int code = call.Int("code");
            if (!player.guidelist.Contains(code)) player.guidelist.Add(code);
            return J.Obj();
        }

        [Action("newMessage")]
        public static JsonData NewMessage(Call call)
        {
            Player player = call.Player;
            JsonData json = J.Obj();
            json["hasChivalrous"] = player.chivalrousin.Count > 0 ? 1 : 0;
            json["friendforwait"] = player.friendwait.Count > 0 ? 1 : 0;
            json["hasmilepost"] = player.HasMilepost(call.Server);
            return json;
        }

        [Action("getAllProperty")]
        public static JsonData GetAllProperty(Call call)
        {
            Player p = call.Player;
            JsonData user = J.Obj();
            user["termforce"] = Rules.TermForce(call.Server, p);
            user["onetimeticketcode"] = p.onetimeticketcode;
            user["acer"] = p.acer;
            user["nickname"] = p.nickname;
            user["uid"] = p.uid;
            user["playerid"] = p.playerid;
            user["silver"] = p.silver;
            user["maxwarcode"] = p.maxwarcode;
            user["lastwarcode"] = p.lastwarcode;
            user["quickfightnum"] = p.quickfightnum;
            JsonData stat = J.Obj();
            stat["type1num"] = p.stat.type1num;
            stat["type2num"] = p.stat.type2num;
            stat["type3num"] = p.stat.type3num;
            stat["groupid"] = p.stat.groupid;
            user["stat"] = stat;
            user["pass_num"] = p.pass_num;
            user["equipmentNum"] = p.equipmentNum;
            user["playerNum"] = p.playerNum;
            user["wxNum"] = p.wxNum;
            user["tolacer"] = p.tolacer;
            user["tolsilver"] = p.tolsilver;
            user["vip"] = p.vip;
            user["chivalrous"] = p.chivalrous;
            user["tolmoney"] = p.tolmoney;
            user["prestige"] = p.prestige;
            user["diyface"] = J.Ints(p.diyface);
            JsonData config = J.Arr();
            foreach (int[] switches in p.config) config.Add(J.Ints(switches));
            user["config"] = config;
            user["formation"] = J.Ints(p.formation);
            JsonData json = J.Obj();
            json["user"] = user;
            json["cangetprofit"] = Battle.ProfitHoursDue(p) > 0 ? 1 : 0;
            return json;
        }

        /// <summary>
        /// The lineup (place 1..5): the player's own, the main member with its skills; or, for
        /// another uid, that player's in the shape the friend view reads.
        /// </summary>
        [Action("getAllMember")]
        public static JsonData GetAllMember(Call call)
        {
            Player player = call.Player;
            int uid = call.Has("uid") ? call.Int("uid") : 0;
            JsonData mlist = J.Arr();
            JsonData json = J.Obj();
            if (uid != 0)
            {
                Player other = call.World.FindPlayer(uid);
                if (other == null) throw new GameError(Errors.NoSuchPlayer);
                foreach (Member member in other.members)
                {
                    if (member.place > 0) mlist.Add(Rules.MemberOtherJson(call.Server, other, member));
                }
                json["uid"] = uid;
            }
            else
            {
                foreach (Member member in player.members)
                {
                    if (member.place > 0) mlist.Add(Rules.MemberOwnJson(call.Server, player, member, member.id == player.playerid));
                }
            }
            json["mlist"] = mlist;
            return json;
        }

        /// <summary>
        /// The reserves (place 0).
        /// </summary>
        [Action("getOfflineMember")]
        public static JsonData GetOfflineMember(Call call)
        {
            Player player = call.Player;
            JsonData mlist = J.Arr();
            foreach (Member member in player.members)
            {
                if (member.place == 0) mlist.Add(Rules.MemberOwnJson(call.Server, player, member, false));
            }
            JsonData json = J.Obj();
            json["mlist"] = mlist;
            return json;
        }

        /// <summary>
        /// The equipment bag (pieces nobody wears).
        /// </summary>
        [Action("getEquipment")]
        public static JsonData GetEquipment(Call call)
        {
            Player player = call.Player;
            JsonData elist = J.Arr();
            foreach (Equip equip in player.equips)
            {
                if (equip.member == 0) elist.Add(Rules.EquipJson(call.Server, equip));
            }
            JsonData json = J.Obj();
            json["elist"] = elist;
            return json;
        }

        [Action("getallProplist")]
        public static JsonData GetPropList(Call call)
        {
            Player player = call.Player;
            JsonData plist = J.Arr();
            foreach (Item item in player.items)
            {
                JsonData p = J.Obj();
                p["id"] = item.id;
                p["code"] = item.code;
                p["num"] = item.num;
                plist.Add(p);
            }
            JsonData json = J.Obj();
            json["plist"] = plist;
            return json;
        }

        /// <summary>
        /// The shop's offer. flash 1 refreshes it with the next six of the shopitem table; the
        /// first refresh is free, each later one costs 50 acer.
        /// </summary>
        [Action("getshopitem")]
        public static JsonData GetShopItem(Call call)
        {
            Player player = call.Player;
            int flash = call.Int("flash");
            if (flash == 1)
            {
                if (player.shopflash > 0)
                {
                    if (player.acer < 50) throw new GameError(Errors.NoAcer);
                    player.acer -= 50;
                }
                player.shopflash++;
            }
            if (flash == 1 || player.shopitems.Count == 0)
            {
                JsonData rows = call.Server.Tables.Rows("shopitem");
                int last = player.shopitems.Count == 0 ? -1 : player.shopitems[player.shopitems.Count - 1];
                int start = 0;
                for (int i = 0; i < rows.Count; i++)
                {
                    if ((int)rows[i]["id"] == last) start = i + 1;
                }
                player.shopitems.Clear();
                for (int i = 0; i < System.Math.Min(6, rows.Count); i++)
                {
                    player.shopitems.Add((int)rows[(start + i) % rows.Count]["id"]);
                }
            }
            JsonData json = J.Obj();
            json["shopitems"] = string.Join(",", player.shopitems);
            json["reduceSliver"] = player.shopsilver;
            json["reduceAcer"] = player.shopacer;
            json["flash"] = player.shopflash;
            json["vipconfig"] = call.Server.Tables.Row("vipconfig", "viplevel", player.vip);
            return json;
        }
    }
}
