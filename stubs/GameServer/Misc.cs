// Stand-in for the game's server: gift codes (protocol.md exchange). The codes are the server's
// own data (Data/server.json cdkeys); each account may redeem a code once, and the reward comes as
// a system mail (Mails.Send) whose attachment the player collects from the mailbox.
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ServerData
    {
        public List<CdKey> cdkeys = new List<CdKey>();
    }

    /// <summary>
    /// A gift code: the mail text and its attachment (the mail attach grammar, e.g. "a:100,s:5000").
    /// </summary>
    public class CdKey
    {
        public string code;
        public string msg;
        public string attach;
    }

    public partial class Player
    {
        /// <summary>
        /// The gift codes this player has redeemed.
        /// </summary>
        public List<string> cdkeys = new List<string>();
    }

    public static class Misc
    {
        public const int NoCdKey = 10090;
        public const int CdKeyUsed = 10091;

        [Action("exchange")]
        public static JsonData Exchange(Call call)
        {
            Player player = call.Player;
            string code = call.Str("code").Trim();
            CdKey key = call.Server.Data.cdkeys.Find(k => k.code == code);
            if (key == null) throw new GameError(NoCdKey);
            if (player.cdkeys.Contains(code)) throw new GameError(CdKeyUsed);
            player.cdkeys.Add(code);
            Mails.Send(call.Server, player, 0, string.Empty, key.msg, key.attach);
            return J.Obj();
        }
    }
}
