/*
 * Tests startup and entry into the game. The Play constructor runs the version check and table
 * loading up to the login form, unless told not to. The tests then log in the seeded account,
 * register a new one, or log in an account without a player. Other tests change the server's
 * version or tables before it starts to check the download paths. The Lobby helper waits until the
 * lobby is filled before assertions read it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class StartTests
{
    const string Top = Play.Lobby + "/shouyeContainer/top_panel/";
    const string Create = "Canvas/create_panel/";

    /// <summary>Runs until MainPage has filled the lobby and its newMessage reply is handled.</summary>
    static void Lobby(Play play)
    {
        play.Until(() => !string.IsNullOrEmpty(Play.Text(Top + "PlayerName")), "the lobby filled");
        play.Frame();
    }

    [Fact]
    public void StartChecksVersionAndTablesThenSeededAccountLogsInToTheLobby()
    {
        using (var play = new Play())
        {
            // Before any login: the check has run, no Android call was made, no configversion file
            // was written while the tables are unchanged, and the error table is loaded.
            Assert.True(Play.Data.isCheck);
            Assert.Empty(StandIn.AndroidCalls);
            Assert.False(File.Exists(Path.Combine(play.DataPath, "configversion.txt")));
            Assert.Equal("密码错误", Play.Data.errorCfgMap["10002"].msg);

            play.Login();
            // Hero's seeded lobby shows 500 acer, 100000 silver and VIP 2.
            Assert.Equal("萧逸风", Play.Text(Top + "PlayerName"));
            Assert.Equal("500", Play.Text(Top + "bg/goldText"));
            Assert.Equal("100000", Play.Text(Top + "bg/sliverText"));
            Assert.Equal("2", Play.Text(Top + "player/vipText"));
            Assert.Equal("3299", Play.Text(Top + "player/combatText"));
            Assert.NotNull(StandIn.Find(Top + "player/headPanel/head(Clone)"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void NewAccountCreatesItsPlayerAndEntersTheLobby()
    {
        using (var play = new Play())
        {
            play.Type(Play.LoginForm + "/account", "newcomer");
            play.Type(Play.LoginForm + "/password", "abc123");
            play.Tap(Play.LoginForm + "/btn_register");
            play.Until(() => StandIn.Find(Create + "lifeView") != null, "the create-player form");
            play.Frame();
            // Dragging left by 100 moves the life choice. The Wait after each step lets the view
            // settle before buttons are checked.
            StandIn.Drag(Create + "lifeView", -100, 0);
            play.Wait(1);
            // At this end the up button is hidden. Two taps on down reach the other end, where
            // down is hidden, and one tap up shows down again.
            Assert.Null(StandIn.Find(Create + "lifeView/btn_up"));
            play.Tap(Create + "lifeView/btn_down");
            play.Wait(1);
            play.Tap(Create + "lifeView/btn_down");
            play.Wait(1);
            Assert.Null(StandIn.Find(Create + "lifeView/btn_down"));
            play.Tap(Create + "lifeView/btn_up");
            play.Wait(1);
            Assert.NotNull(StandIn.Find(Create + "lifeView/btn_down"));
            play.Type(Create + "nameInput", "林少侠");
            // The face is read before confirming, so the lobby can be checked to show the same
            // sprite.
            string face = StandIn.Find(Create + "headPanel/head(Clone)/faceImg").GetComponent<Image>().sprite.name;
            play.Tap(Create + "btn_confirm");
            Lobby(play);

            Assert.Equal("林少侠", Play.Text(Top + "PlayerName"));
            Assert.Equal(face, StandIn.Find(Top + "player/headPanel/head(Clone)/faceImg").GetComponent<Image>().sprite.name);
            // The server stores life 2 for the new player's first member, the choice left after
            // the steps above.
            Assert.Equal(2, play.Server.World.FindAccount("newcomer").player.members[0].life);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void AccountWithoutPlayerGoesToCreatePlayer()
    {
        using (var play = new Play())
        {
            play.Type(Play.LoginForm + "/account", "fresh");
            play.Type(Play.LoginForm + "/password", "123456");
            play.Tap(Play.LoginForm + "/btn_login");
            play.Until(() => StandIn.Find(Create + "nameInput") != null, "the create-player form");
        }
    }

    [Fact]
    public void OtherClientVersionAsksForTheDownloadAndGoesNoFurther()
    {
        // A server version of "2.0" makes the client ask for a download. toLogin is false because
        // the login form never appears.
        using (var play = new Play(server => server.Version = "2.0", false))
        {
            play.Until(() => StandIn.AndroidCalls.Count > 0, "the download call");
            play.Wait(2);
            // Exactly one Android call, the download with the client's apk URL, is made, and no
            // error table is loaded.
            Assert.Equal("download(" + Play.Data.apkDownLoadUrl + ")", Assert.Single(StandIn.AndroidCalls));
            Assert.Null(StandIn.Find(Play.LoginForm));
            Assert.Empty(Play.Data.errorCfgMap);
        }
    }

    [Fact]
    public void ChangedTableIsDownloadedSavedAndUsed()
    {
        // The property table is served at version "2" with one name changed. The client must use
        // the new name, save the file, and record the version in configversion.txt.
        using (var play = new Play(server => server.SetTable("property", "2", File.ReadAllText(Path.Combine(server.Tables.Dir, "property.txt")).Replace("铁矿石", "玄铁矿石"))))
        {
            Assert.Equal("玄铁矿石", Play.Data.propCfgMap[260101].name);
            Assert.True(File.Exists(Path.Combine(play.DataPath, "property.txt")));
            Assert.Contains("\"2\"", File.ReadAllText(Path.Combine(play.DataPath, "configversion.txt")));
        }
    }

    [Fact]
    public void RefusedLoginShowsTheErrorTablesText()
    {
        using (var play = new Play())
        {
            play.Type(Play.LoginForm + "/account", "hero");
            play.Type(Play.LoginForm + "/password", "654321");
            play.Tap(Play.LoginForm + "/btn_login");
            // One frame after the tap is enough for the refusal text from the error table to show,
            // and the login form stays.
            play.Frame();
            Assert.True(Play.Shows("密码错误"));
            Assert.NotNull(StandIn.Find(Play.LoginForm));
        }
    }

    [Fact]
    public void LobbyLightsTheFriendBadgeForAWaitingRequest()
    {
        // A waiting friend request from 1002 lights the friend badge, while the mail badge stays
        // off.
        using (var play = new Play(server => server.World.FindAccount("hero").player.friendwait.Add(1002)))
        {
            play.Login();
            Lobby(play);
            Assert.NotNull(StandIn.Find(Play.Lobby + "/shouyeContainer/scrollView/content/btn_friend/new"));
            Assert.Null(StandIn.Find(Play.Lobby + "/shouyeContainer/scrollView/btn_mail/new"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
