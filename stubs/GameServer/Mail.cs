// Stand-in for the game's server: mail (protocol.md 2.G). The mailbox, reading, claiming an
// attachment, deleting, and writing to another player; a new mail reaches its receiver at once as
// the getmail push when he is online. A mail is kept 7 days.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class Player
    {
        public List<Mail> mails = new List<Mail>();
    }

    /// <summary>
    /// zMail. msgtype 0 is the system's, 2 a player's; attach a comma list of p:code_n (items),
    /// e:code_n (equipment), a:n (acer), s:n (silver), w:n (prestige), "" for none; astatus 1 once
    /// read. A seed mail's createtime 0 is set when the mailbox is first listed.
    /// </summary>
    public partial class Mail
    {
        public int msgid;
        public int msgtype;
        public string nickname = string.Empty;
        public string msg = string.Empty;
        public string attach = string.Empty;
        public int hasget;
        public int astatus;
        public int createtime;
    }

    public static class Mails
    {
        const int Keep = 7 * 24 * 3600;

        /// <summary>
        /// Puts a mail in the receiver's box and pushes it to him (getmail).
        /// </summary>
        public static Mail Send(Server server, Player to, int msgtype, string nickname, string msg, string attach)
        {
            int last = 0;
            foreach (Account account in server.World.accounts)
            {
                if (account.player == null) continue;
                foreach (Mail m in account.player.mails) last = Math.Max(last, m.msgid);
            }
            Mail mail = new Mail { msgid = last + 1, msgtype = msgtype, nickname = nickname, msg = msg, attach = attach, createtime = Now() };
            to.mails.Add(mail);
            JsonData json = J.Obj();
            json["mail"] = MailJson(mail);
            server.Push(to, "getmail", json);
            return mail;
        }

        /// <summary>
        /// The mails after maxid (0: all); maxid answers the newest mail's id.
        /// </summary>
        [Action("maillist")]
        public static JsonData MailList(Call call)
        {
            Player player = call.Player;
            int maxid = call.Int("maxid");
            int now = Now();
            foreach (Mail mail in player.mails)
            {
                if (mail.createtime == 0) mail.createtime = now;
            }
            player.mails.RemoveAll(m => now - m.createtime >= Keep);
            JsonData list = J.Arr();
            int newest = maxid;
            foreach (Mail mail in player.mails)
            {
                if (mail.msgid <= maxid) continue;
                list.Add(MailJson(mail));
                newest = Math.Max(newest, mail.msgid);
            }
            JsonData json = J.Obj();
            json["maxid"] = newest;
            json["maillist"] = list;
            return json;
        }

        [Action("readMail")]
        public static JsonData ReadMail(Call call)
        {
            Player player = call.Player;
            Find(player, call.Str("id")).astatus = 1;
            return J.Obj();
        }

        /// <summary>
        /// Gives what the mail holds, once: acer and silver added, plist the items, elist a
        /// piece of equipment each.
        /// </summary>
        [Action("getMailAttach")]
        public static JsonData GetMailAttach(Call call)
        {
            Player player = call.Player;
            Mail mail = Find(player, call.Int("id").ToString());
            if (mail.attach == string.Empty || mail.hasget == 1) throw new GameError(Errors.BadRequest);
            int acer = 0, silver = 0;
            JsonData plist = J.Arr();
            JsonData elist = J.Arr();
            foreach (string entry in mail.attach.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] tag = entry.Split(':');
                string[] codeNum = tag[1].Split('_');
                switch (tag[0])
                {
                    case "p":
                        player.AddItem(call.World, int.Parse(codeNum[0]), int.Parse(codeNum[1]));
                        JsonData p = J.Obj();
                        p["code"] = int.Parse(codeNum[0]);
                        p["num"] = int.Parse(codeNum[1]);
                        plist.Add(p);
                        break;
                    case "e":
                        for (int i = 0; i < int.Parse(codeNum[1]); i++)
                        {
                            player.equips.Add(new Equip { id = call.World.NextId(), code = int.Parse(codeNum[0]) });
                            JsonData e = J.Obj();
                            e["code"] = int.Parse(codeNum[0]);
                            elist.Add(e);
                        }
                        break;
                    case "a":
                        acer += int.Parse(tag[1]);
                        break;
                    case "s":
                        silver += int.Parse(tag[1]);
                        break;
                    case "w":
                        player.prestige += int.Parse(tag[1]);
                        break;
                }
            }
            player.acer += acer;
            player.silver += silver;
            mail.hasget = 1;
            JsonData json = J.Obj();
            json["acer"] = acer;
            json["silver"] = silver;
            json["plist"] = plist;
            json["elist"] = elist;
            return json;
        }

        /// <summary>
        /// ids: a comma list, e.g. "12,15,".
        /// </summary>
        [Action("delMail")]
        public static JsonData DelMail(Call call)
        {
            Player player = call.Player;
            List<int> ids = new List<int>();
            foreach (string id in call.Str("ids").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) ids.Add(int.Parse(id));
            player.mails.RemoveAll(m => ids.Contains(m.msgid));
            return J.Obj();
        }

        /// <summary>
        /// A player's mail (msgtype 2) to the player whose uid is toid, signed with the writer's
        /// nickname.
        /// </summary>
        [Action("sendMail")]
        public static JsonData SendMail(Call call)
        {
            Player player = call.Player;
            int msgtype = call.Int("msgtype");
            Player to = call.World.FindPlayer(call.Int("toid"));
            if (to == null) throw new GameError(Errors.NoSuchPlayer);
            Send(call.Server, to, msgtype, player.nickname, call.Str("msg"), string.Empty);
            return J.Obj();
        }

        static Mail Find(Player player, string id)
        {
            Mail mail = player.mails.Find(m => m.msgid.ToString() == id);
            if (mail == null) throw new GameError(Errors.BadRequest);
            return mail;
        }

        static JsonData MailJson(Mail mail)
        {
            JsonData json = J.Obj();
            json["msgid"] = mail.msgid;
            json["msgtype"] = mail.msgtype;
            json["nickname"] = mail.nickname;
            json["msg"] = mail.msg;
            json["attach"] = mail.attach;
            json["hasget"] = mail.hasget;
            json["astatus"] = mail.astatus;
            json["createtime"] = mail.createtime;
            return json;
        }

        static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
