// Stand-in for the game's server: world chat (canReceiveMsg, sendMsg and the getmsg push), system
// notices (the getnotice push, raised with Chat.Notice) and the friend request sent from a chat
// name (addfriend).
using LitJson;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>
        /// True once the player has asked for world chat (canReceiveMsg).
        /// </summary>
        public bool chat;
    }

    public static class Chat
    {
        /// <summary>
        /// Lower bounds of the prestige levels 2..10 (level 1 below 300).
        /// </summary>
        private static readonly int[] PrestigeLevels = { 300, 750, 1400, 2500, 4000, 6300, 10000, 15000, 23000 };

        /// <summary>
        /// The adventure page asks for world chat when it opens. The client has no case for the
        /// reply.
        /// </summary>
        [Action("canReceiveMsg")]
        public static JsonData CanReceiveMsg(Call call)
        {
            call.Player.chat = true;
            return J.Obj();
        }

        /// <summary>
        /// {msg}: said to everyone online who receives chat, the sender too (the message shows only
        /// through the push).
        /// </summary>
        [Action("sendMsg")]
        public static JsonData SendMsg(Call call)
        {
            string msg = call.Str("msg");
            if (msg == string.Empty) throw new GameError(Errors.BadRequest);
            Say(call.Server, call.Player, msg);
            return J.Obj();
        }

        /// <summary>
        /// Pushes getmsg {msg: {nickname, msg, vip, orgName, prestigeLevel}} from the player to
        /// every player who receives chat.
        /// </summary>
        public static void Say(Server server, Player from, string msg)
        {
            JsonData said = J.Obj();
            said["nickname"] = from.nickname;
            said["msg"] = msg;
            said["vip"] = from.vip;
            said["orgName"] = string.Empty;
            int level = 1;
            foreach (int bound in PrestigeLevels)
            {
                if (from.prestige >= bound) level++;
            }
            said["prestigeLevel"] = level;
            JsonData json = J.Obj();
            json["msg"] = said;
            lock (server.World)
            {
                foreach (Account account in server.World.accounts)
                {
                    if (account.player != null && account.player.chat) server.Push(account.player, "getmsg", json);
                }
            }
        }

        /// <summary>
        /// A system notice to every player online: getnotice {notice: {runnum, content, place}};
        /// place 0 shows it in the chat, 1 scrolls it runnum times across the top, any other both.
        /// </summary>
        public static void Notice(Server server, string content, int place, int runnum)
        {
            JsonData notice = J.Obj();
            notice["runnum"] = runnum;
            notice["content"] = content;
            notice["place"] = place;
            JsonData json = J.Obj();
            json["notice"] = notice;
            lock (server.World)
            {
                foreach (Account account in server.World.accounts)
                {
                    if (account.player != null) server.Push(account.player, "getnotice", json);
                }
            }
        }

        /// <summary>
        /// {friend: nickname}: the request waits in that player's friendwait until answered
        /// (Friends.Ask: unless he refuses requests or they are friends already).
        /// </summary>
        [Action("addfriend")]
        public static JsonData AddFriend(Call call)
        {
            Player p = call.Player;
            Player other = call.World.FindPlayerByName(call.Str("friend"));
            if (other == null) throw new GameError(Errors.NoSuchPlayer);
            Friends.Ask(p, other);
            return J.Obj();
        }
    }
}
