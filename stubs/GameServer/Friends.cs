// Stand-in for the game's server: friends (protocol.md 2.F). The friend list and the requests
// waiting for an answer, the player search, approving, rejecting and deleting, the chivalry a
// friend gives once a day and collects, and the switch that refuses requests. A request itself
// (addfriend) belongs to the chat area; Friends.Ask holds its rules.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>
        /// One row per friend; both sides keep a row with the same id (zFriend.id).
        /// </summary>
        public List<Friend> friends = new List<Friend>();
        /// <summary>
        /// 1 refuses friend requests, 0 takes them (setaddfriendconf).
        /// </summary>
        public int canaddfriend;
        /// <summary>
        /// The uids given chivalry on chivalrousday (yyyy-MM-dd): each friend once a day.
        /// </summary>
        public string chivalrousday = string.Empty;
        public List<int> chivalroussent = new List<int>();
    }

    public partial class Friend
    {
        public int id;
        public int uid;
    }

    public static class Friends
    {
        public const int AlreadySent = 10061;
        public const int NothingToCollect = 10062;
        public const int Refused = 10063;
        public const int AlreadyFriends = 10064;
        /// <summary>
        /// The chivalry a collected gift adds, and the most a player can hold.
        /// </summary>
        const int Gift = 5;
        const int MaxChivalrous = 200;

        /// <summary>
        /// A request from one player to another: refused when the other does not take requests
        /// or they are friends already; otherwise it waits in the other's friendwait.
        /// </summary>
        public static void Ask(Player from, Player to)
        {
            if (from == to) throw new GameError(Errors.BadRequest);
            if (from.friends.Exists(f => f.uid == to.uid)) throw new GameError(AlreadyFriends);
            if (to.canaddfriend == 1) throw new GameError(Refused);
            if (!to.friendwait.Contains(from.uid)) to.friendwait.Add(from.uid);
        }

        [Action("myFriendlist")]
        public static JsonData MyFriendlist(Call call)
        {
            Player player = call.Player;
            JsonData list = J.Arr();
            foreach (Friend friend in player.friends)
            {
                Player other = call.World.FindPlayer(friend.uid);
                if (other != null) list.Add(FriendJson(call, player, other, friend.id));
            }
            JsonData json = J.Obj();
            json["list"] = list;
            return json;
        }

        /// <summary>
        /// The requests waiting for an answer; a request's id is the asking player's uid.
        /// </summary>
        [Action("myFriendlistForwait")]
        public static JsonData MyFriendlistForwait(Call call)
        {
            Player player = call.Player;
            JsonData list = J.Arr();
            foreach (int uid in player.friendwait)
            {
                Player other = call.World.FindPlayer(uid);
                if (other != null) list.Add(FriendJson(call, player, other, uid));
            }
            JsonData json = J.Obj();
            json["list"] = list;
            json["canaddfriend"] = player.canaddfriend;
            return json;
        }

        [Action("setaddfriendconf")]
        public static JsonData SetAddFriendConf(Call call)
        {
            Player player = call.Player;
            int conf = call.Int("canaddfriend");
            if (conf != 0 && conf != 1) throw new GameError(Errors.BadRequest);
            player.canaddfriend = conf;
            return J.Obj();
        }

        /// <summary>
        /// A player by nickname.
        /// </summary>
        [Action("findfriendinfo")]
        public static JsonData FindFriendInfo(Call call)
        {
            Player player = call.Player;
            Player other = call.World.FindPlayerByName(call.Str("key").Trim());
            if (other == null) throw new GameError(Errors.NoSuchPlayer);
            JsonData json = J.Obj();
            json["uid"] = other.uid;
            json["diyface"] = J.Ints(other.diyface);
            json["nickname"] = other.nickname;
            json["orgname"] = string.Empty;
            json["termforce"] = Rules.TermForce(call.Server, other);
            json["online"] = call.Server.Online(other) ? 1 : 0;
            return json;
        }

        /// <summary>
        /// Status 1 makes the asking player (id = his uid) a friend, 2 drops his request.
        /// </summary>
        [Action("auditfriend")]
        public static JsonData AuditFriend(Call call)
        {
            Player player = call.Player;
            int status = call.Int("status");
            int uid = call.Int("id");
            if ((status != 1 && status != 2) || !player.friendwait.Remove(uid)) throw new GameError(Errors.BadRequest);
            Player other = call.World.FindPlayer(uid);
            if (status == 1 && other != null && !player.friends.Exists(f => f.uid == uid))
            {
                int id = NextFriendId(call.World);
                player.friends.Add(new Friend { id = id, uid = uid });
                other.friends.Add(new Friend { id = id, uid = player.uid });
                other.friendwait.Remove(player.uid);
            }
            return J.Obj();
        }

        /// <summary>
        /// Ends the friendship on both sides, with the chivalry not yet collected.
        /// </summary>
        [Action("delfriend")]
        public static JsonData DelFriend(Call call)
        {
            Player player = call.Player;
            Friend friend = FindFriend(call, player);
            player.friends.Remove(friend);
            player.chivalrousin.Remove(friend.uid);
            Player other = call.World.FindPlayer(friend.uid);
            if (other != null)
            {
                other.friends.RemoveAll(f => f.id == friend.id);
                other.chivalrousin.Remove(player.uid);
            }
            return J.Obj();
        }

        /// <summary>
        /// Gives the friend chivalry to collect, once a friend a day; sendchivalrousnum counts
        /// today's gifts.
        /// </summary>
        [Action("sendChivalrous")]
        public static JsonData SendChivalrous(Call call)
        {
            Player player = call.Player;
            Friend friend = FindFriend(call, player);
            Player other = call.World.FindPlayer(friend.uid);
            if (other == null) throw new GameError(Errors.NoSuchPlayer);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (player.chivalrousday != today)
            {
                player.chivalrousday = today;
                player.chivalroussent.Clear();
            }
            if (player.chivalroussent.Contains(friend.uid)) throw new GameError(AlreadySent);
            player.chivalroussent.Add(friend.uid);
            if (!other.chivalrousin.Contains(player.uid)) other.chivalrousin.Add(player.uid);
            JsonData json = J.Obj();
            json["sendchivalrousnum"] = player.chivalroussent.Count;
            return json;
        }

        [Action("receiveChivalrous")]
        public static JsonData ReceiveChivalrous(Call call)
        {
            Player player = call.Player;
            Friend friend = FindFriend(call, player);
            if (!player.chivalrousin.Remove(friend.uid)) throw new GameError(NothingToCollect);
            player.chivalrous = Math.Min(MaxChivalrous, player.chivalrous + Gift);
            return J.Obj();
        }

        /// <summary>
        /// zFriend: getState 1 while the friend's gift waits to be collected, sendState 1 once
        /// today's gift to him is given; diyface comma-joined.
        /// </summary>
        static JsonData FriendJson(Call call, Player player, Player other, int id)
        {
            JsonData json = J.Obj();
            json["uid"] = other.uid;
            json["id"] = id;
            json["nickname"] = other.nickname;
            json["orgName"] = string.Empty;
            json["termforce"] = Rules.TermForce(call.Server, other);
            json["online"] = call.Server.Online(other) ? 1 : 0;
            bool sent = player.chivalrousday == DateTime.Now.ToString("yyyy-MM-dd") && player.chivalroussent.Contains(other.uid);
            json["sendState"] = sent ? 1 : 0;
            json["getState"] = player.chivalrousin.Contains(other.uid) ? 1 : 0;
            json["diyface"] = string.Join(",", other.diyface);
            return json;
        }

        static Friend FindFriend(Call call, Player player)
        {
            int id = call.Int("id");
            Friend friend = player.friends.Find(f => f.id == id);
            if (friend == null) throw new GameError(Errors.BadRequest);
            return friend;
        }

        static int NextFriendId(World world)
        {
            int last = 0;
            foreach (Account account in world.accounts)
            {
                if (account.player == null) continue;
                foreach (Friend friend in account.player.friends) last = Math.Max(last, friend.id);
            }
            return last + 1;
        }
    }
}
