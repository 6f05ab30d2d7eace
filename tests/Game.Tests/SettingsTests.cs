/*
 * Tests the settings panel, opened by tapping the lobby's avatar image. The tests cover the music
 * and sound switches and how they survive closing and reopening the panel, gift codes whose
 * rewards arrive by mail, going back to the login form, the back key's quit dialog, and rebirth
 * into a new character. Each test logs in as hero, and one then logs in as rival. Besides the
 * screen, the tests check GsGameData and the server's player.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class SettingsTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/";
    const string Settings = "bottomCanvas/SystemSet/";

    /// <summary>
    /// Throws if the settings panel is not shown, so open it first.
    /// </summary>
    static Toggle Switch(string name)
    {
        return StandIn.Find(Settings + name).GetComponent<Toggle>();
    }

    [Fact]
    public void MusicAndSoundSwitchesAreRemembered()
    {
        using (var play = new Play())
        {
            play.Login();
            // the lobby's music, as the scene's camera plays it
            AudioSource music = GameObject.Find("Main Camera").GetComponent<AudioSource>();
            music.clip = Resources.Load<AudioClip>("Sound/attack_back");
            music.Play();
            play.Tap(Lobby + "top_panel/bg/Image");
            // Hero's player number is 1001, and music starts switched on.
            Assert.Equal("我的编号：1001", Play.Text(Settings + "playerID/text"));
            Assert.True(Switch("musicswitch").isOn);

            play.Tap(Settings + "musicswitch");
            play.Tap(Settings + "soundswitch");
            // Switching both off stops the music and clears both flags in GsGameData.
            Assert.False(music.isPlaying);
            Assert.False(Play.Data.bgmSwitch);
            Assert.False(Play.Data.effetMusicSwitch);
            Assert.NotNull(StandIn.Find(Settings + "soundswitch/offimage"));

            // Closing destroys the panel. It is then reopened, and one more frame lets it set its
            // toggles from the saved flags before they are read.
            play.Tap(Settings + "btnClose");
            Assert.Null(StandIn.Find(Settings + "btnClose"));
            play.Tap(Lobby + "top_panel/bg/Image");
            play.Frame();
            Assert.False(Switch("musicswitch").isOn);
            Assert.False(Switch("soundswitch").isOn);
            Assert.NotNull(StandIn.Find(Settings + "musicswitch/offimage"));

            // Switching music back on resumes playback and removes the off image again.
            play.Tap(Settings + "musicswitch");
            Assert.True(music.isPlaying);
            Assert.True(Play.Data.bgmSwitch);
            Assert.Null(StandIn.Find(Settings + "musicswitch/offimage"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void GiftCodeSendsItsRewardByMail()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "top_panel/bg/Image");
            // The code is typed with spaces around it and is still accepted, as the mail below
            // shows.
            play.Type(Settings + "InputField", " WULIN2016 ");
            play.Tap(Settings + "btnGet");
            // The get button is gone right after submitting.
            Assert.Null(StandIn.Find(Settings + "btnGet"));
            play.Until(() => Play.Shows("注意查收邮件"), "the answer");
            // The reward arrives as an unclaimed mail with attachment "a:100,s:5000". The client
            // raises its newMail flag and the server holds the same mail with hasget 0.
            Assert.Contains(Play.Data.mailData.Values, m => m.attach == "a:100,s:5000" && m.msgtype == 0);
            Assert.Equal(1, Play.Data.NewMessageFlag.GetIntValue("newMail"));
            Assert.Contains(play.Server.World.FindAccount("hero").player.mails, m => m.attach == "a:100,s:5000" && m.hasget == 0);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void GiftCodeMustBeGivenRightAndOnlyOnce()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "top_panel/bg/Image");
            // An input of blanks only is refused with a prompt, and the get button stays, so no
            // request is needed to answer it.
            play.Type(Settings + "InputField", "   ");
            play.Tap(Settings + "btnGet");
            Assert.True(Play.Shows("请输入兑换码"));
            Assert.NotNull(StandIn.Find(Settings + "btnGet"));

            play.Type(Settings + "InputField", "NOSUCHCODE");
            play.Tap(Settings + "btnGet");
            play.Until(() => Play.Shows("兑换码无效"), "the wrong code answer");
            // No mail arrives for an unknown code.
            Assert.Empty(Play.Data.mailData);

            // The panel is reopened before each try. The second redemption of the same code is
            // refused as used, so exactly one mail exists.
            for (int i = 0; i < 2; i++)
            {
                play.Tap(Lobby + "top_panel/bg/Image");
                play.Type(Settings + "InputField", "XIAKE666");
                play.Tap(Settings + "btnGet");
            }
            play.Until(() => Play.Shows("该兑换码已使用"), "the used code answer");
            Assert.Single(Play.Data.mailData);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void BackToLoginAndInAgain()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "top_panel/bg/Image");
            play.Tap(Settings + "btnlogin");
            play.Until(() => StandIn.Find(Play.LoginForm) != null, "the login form");
            // Going back to login destroys the lobby container and empties memberMap, so the next
            // account's data does not mix with hero's.
            Assert.Null(StandIn.Find("Canvas/container"));
            Assert.Empty(Play.Data.memberMap);
            play.Login("rival");
            play.Until(() => Play.Text(Lobby + "top_panel/PlayerName") == "柳青云", "the other player's lobby");
            // Rival's lobby shows rival's own acer, 300.
            Assert.Equal("300", Play.Text(Lobby + "top_panel/bg/goldText"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void BackKeyAsksToQuit()
    {
        const string Quit = "bottomCanvas/QuitGamePnael/";
        using (var play = new Play())
        {
            play.Login();
            // Two presses of the back key leave bottomCanvas with two children, so the second
            // press adds no second dialog. Cancelling brings it back to one.
            for (int i = 0; i < 2; i++)
            {
                StandIn.Key(KeyCode.Escape);
                play.Frame();
            }
            Transform bottom = GameObject.Find("bottomCanvas").transform;
            Assert.Equal(2, bottom.childCount);
            play.Tap(Quit + "content/btnCancel");
            Assert.Equal(1, bottom.childCount);
            Assert.False(StandIn.HasQuit);

            // A third press reopens the dialog, and confirming it quits the game.
            StandIn.Key(KeyCode.Escape);
            play.Frame();
            play.Tap(Quit + "content/btnSave");
            Assert.True(StandIn.HasQuit);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void RebirthCreatesANewCharacter()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "top_panel/bg/Image");
            play.Tap(Settings + "btnReincarnation");
            play.Tap("UIManager/AlertView/content/btnOK");
            play.Until(() => StandIn.Find("Canvas/create_panel/nameInput") != null, "the create-player form");
            // After rebirth is confirmed, the server has no player for hero until a new one is
            // created.
            Assert.Null(play.Seeded());

            play.Type("Canvas/create_panel/nameInput", "新侠客");
            play.Tap("Canvas/create_panel/btn_confirm");
            play.Until(() => Play.Text(Lobby + "top_panel/PlayerName") == "新侠客", "the new character's lobby");
            // The new character starts with exactly one member on both the server and the client.
            Assert.Single(play.Seeded().members);
            Assert.Single(Play.Data.memberMap);
            Assert.Empty(StandIn.Errors);
        }
    }
}
