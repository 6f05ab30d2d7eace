/*
 * Checks the mail form through the client against the seeded mailbox: reading, claiming
 * attachments, deleting, writing and a mail pushed during a session. OpenMail logs in, taps the
 * lobby's mail button and waits until mail 2's sender shows, so both seeded rows exist before a
 * test starts. Rows sit under content and are named by mail id. A row path with its trailing slash
 * trimmed names the row node itself, which is what gets tapped to open the mail. Assertions
 * compare the UI, Play.Data and the server's Player.mails.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The mail form from the lobby's btn_mail (J50-J53). The seed: hero has a system mail (id 1)
/// with items, equipment, silver, acer and prestige attached, and a letter from his friend 苏晚晴
/// (id 2).
/// </summary>
[Collection("Game")]
public class MailTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/scrollView/";
    const string Panel = "bottomCanvas/MailPanel/";
    const string Mail1 = Panel + "scrollView/content/1/";
    const string Mail2 = Panel + "scrollView/content/2/";

    static Play OpenMail()
    {
        Play play = new Play().Login();
        play.Tap(Lobby + "btn_mail");
        play.Until(() => Play.Active(Mail2 + "sender"), "the mail list");
        return play;
    }

    [Fact]
    public void ReadMail()
    {
        using (var play = OpenMail())
        {
            Assert.Equal("系统", Play.Text(Mail1 + "sender"));
            Assert.Equal("未领取", Play.Text(Mail1 + "btn_get/Text"));
            Assert.Equal("苏晚晴", Play.Text(Mail2 + "sender"));
            // The friend's letter has no claim button; maxid equals 2, the higher of the two
            // seeded mail ids.
            Assert.Equal("剩余7天", Play.Text(Mail2 + "timer"));
            Assert.False(Play.Active(Mail2 + "btn_get"));
            Assert.Equal(2, Play.Data.maxid);

            play.Tap(Mail2.TrimEnd('/'));
            Assert.Equal("明日一同去闯荡如何?", Play.Text(Panel + "MailInfoPanel/mailInfo0/Text"));
            // Opening a mail sets its astatus to 1 on the server.
            Assert.Equal(1, play.Seeded("hero").mails.Find(m => m.msgid == 2).astatus);

            play.Tap(Panel + "MailInfoPanel/bt_close");
            play.Tap(Mail1.TrimEnd('/'));
            Assert.Equal("少侠初入江湖,略备薄礼,望笑纳。", Play.Text(Panel + "MailInfoPanel/mailInfo1/Text"));
            Assert.True(Play.Active(Panel + "MailInfoPanel/btn"));
            // The system mail lists two attachment items and shows an amount line of x 500.
            Assert.Equal(2, StandIn.Find(Panel + "MailInfoPanel/itemList/content").transform.childCount);
            Assert.True(Play.Shows("attachList/content/lab_num(Clone)/text: x 500"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void AMailToOnesOwnAccountArrivesAsAPush()
    {
        using (var play = new Play().Login())
        {
            Player hero = play.Seeded("hero");
            // Sends while holding the world's lock, so the send does not run alongside other code
            // that locks the same world. The mail then arrives by push, so mailData holds only
            // this one and newMail is 1.
            lock (play.Server.World) Mails.Send(play.Server, hero, 2, hero.nickname, "自勉", string.Empty);
            play.Until(() => Play.Data.mailData.Count == 1, "the pushed mail");
            Assert.True(Play.Shows("有一封新的邮件"));
            Assert.Equal(1, Play.Data.NewMessageFlag.GetIntValue("newMail"));

            // The lobby's badges follow the next newMessage, here the one after collecting chivalry.
            play.Tap(Lobby + "content/btn_friend");
            play.Tap("bottomCanvas/FriendsPanel/friendPage/scrollView/content/FriendItem_1/btn_get");
            play.Until(() => Play.Active(Lobby + "btn_mail/new"), "the mail badge");

            // Opening the list shows the new mail as row 3, after seeded mails 1 and 2, and clears
            // both the flag and the badge.
            play.Tap(Lobby + "btn_mail");
            play.Until(() => Play.Active(Panel + "scrollView/content/3/mailInfo"), "the mail list");
            Assert.Equal("自勉", Play.Text(Panel + "scrollView/content/3/mailInfo"));
            Assert.Equal(0, Play.Data.NewMessageFlag.GetIntValue("newMail"));
            Assert.False(Play.Active(Lobby + "btn_mail/new"));
        }
    }

    [Fact]
    public void ClaimAnAttachment()
    {
        using (var play = OpenMail())
        {
            // Claiming leaves acer at 520 and silver at 100500, adds one equipment and brings prop
            // 260125 to 22. Prestige goes from the seed's 120 to 130.
            int bag = Play.Data.equipmentList.Count;
            play.Tap(Mail1 + "btn_get");
            Assert.True(Play.Shows("附件领取成功"));
            Assert.Equal("已领取", Play.Text(Mail1 + "btn_get/Text"));
            Assert.Equal(520, Play.Data.GameProperty.GetIntValue("acer"));
            Assert.Equal(100500, Play.Data.GameProperty.GetIntValue("silver"));
            play.Until(() => Play.Data.equipmentList.Count == bag + 1, "the new equipment");
            Assert.Equal(22, Play.Data.propList.Find(p => p.code == 260125).num);
            Assert.Equal(130, play.Seeded("hero").prestige);

            // Once claimed, the mail's info view hides its claim button.
            play.Tap(Mail1.TrimEnd('/'));
            Assert.False(Play.Active(Panel + "MailInfoPanel/btn"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void DeleteMail()
    {
        using (var play = OpenMail())
        {
            // Delete with nothing selected removes no mail on either side.
            play.Tap(Panel + "bottom/delete");
            Assert.Equal(2, Play.Data.mailData.Count);
            Assert.Equal(2, play.Seeded("hero").mails.Count);

            // Selecting mail 2 deletes only that mail; selectall then deletes the rest and empties
            // the server's list.
            play.Tap(Mail2 + "Toggle");
            play.Tap(Panel + "bottom/delete");
            play.Until(() => !Play.Active(Mail2 + "sender"), "the row gone");
            Assert.True(Play.Shows("邮件删除成功"));
            Assert.Equal(new[] { 1 }, Play.Data.mailData.Keys);

            play.Tap(Panel + "bottom/selectall");
            play.Tap(Panel + "bottom/delete");
            play.Until(() => !Play.Active(Mail1 + "sender"), "the list empty");
            Assert.Empty(play.Seeded("hero").mails);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void WriteAMailToAFriend()
    {
        using (var play = OpenMail())
        {
            const string Write = Panel + "SendMailPanel/";
            play.Tap(Panel + "bottom/sendMail");
            play.Tap(Write + "btn_tolist");
            play.Tap(Write + "toList/content/苏晚晴_1003");
            Assert.Equal("苏晚晴", Play.Text(Write + "btn_tolist/Text"));
            // The padded text is stored trimmed. The friend's copy also carries the sender's
            // nickname and msgtype 2.
            play.Type(Write + "InputField", " 明日见 ");
            play.Tap(Write + "btn");
            Assert.True(Play.Shows("邮件发送成功"));
            play.Until(() => !Play.Active(Write.TrimEnd('/')), "the form closed");
            Mail sent = play.Seeded("friend").mails.Single();
            Assert.Equal("明日见", sent.msg);
            Assert.Equal("萧逸风", sent.nickname);
            Assert.Equal(2, sent.msgtype);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void SendingWithoutAReceiverIsRefused()
    {
        using (var play = OpenMail())
        {
            // Without a chosen receiver the send is refused, the form stays open and nothing is
            // delivered.
            play.Tap(Panel + "bottom/sendMail");
            play.Type(Panel + "SendMailPanel/InputField", "无人收");
            play.Tap(Panel + "SendMailPanel/btn");
            Assert.True(Play.Shows("请选择收件人"));
            Assert.True(Play.Active(Panel + "SendMailPanel"));
            Assert.Empty(play.Seeded("friend").mails);
        }
    }
}
