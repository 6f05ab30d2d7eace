/*
 * Exercises the tavern panel opened from the lobby: the recruit list, its free and paid refreshes,
 * recruiting a candidate, and the candidate detail. Candidate cards npc_1 to npc_3 match the
 * server's recruits[0] to recruits[2]. RecruitButton waits until a card's fifth child is its
 * btn_recruit_ button, which marks the list as loaded. The refresh button's suffix counts
 * refreshes: btn_flush_0 is free, and later ones cost 20 acer and ask first unless the tip was
 * ticked.
 */
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class TavernTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/scrollView/content/btn_jiuguan";
    const string Tavern = "bottomCanvas/jiuguan_panel/";

    /// <summary>The recruit button of a candidate card (its fifth child), once the list shows.</summary>
    static GameObject RecruitButton(Play play, int slot)
    {
        // The wait checks that the card exists and that its fifth child has the btn_recruit_ name,
        // then returns that child. The name ends in the slot and the candidate's id, which the
        // tests compare with the server's list.
        play.Until(() => StandIn.Find(Tavern + "npc_" + slot) != null && StandIn.Find(Tavern + "npc_" + slot).transform.GetChild(4).name.StartsWith("btn_recruit_"), "candidate " + slot);
        return StandIn.Find(Tavern + "npc_" + slot).transform.GetChild(4).gameObject;
    }

    [Fact]
    public void RecruitListRefreshesFreeThenForTwentyAcer()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby);
            string name = RecruitButton(play, 1).name;
            Assert.Equal("btn_recruit_1_" + play.Seeded().recruits[0].id, name);
            Assert.Equal("人来人往，总有合客官心意的。", Play.Text(Tavern + "dialog/Text"));

            int first = play.Seeded().recruits[0].id;
            // The free refresh replaces the server's first candidate and turns the button into
            // btn_flush_1, the acer one; acer stays 500 until a paid refresh.
            play.Tap(Tavern + "btn_flush_0");
            play.Until(() => StandIn.Find(Tavern + "btn_flush_1") != null, "the free refresh");
            Assert.NotEqual(first, play.Seeded().recruits[0].id);
            play.Until(() => RecruitButton(play, 1).name == "btn_recruit_1_" + play.Seeded().recruits[0].id, "the new candidates");
            Assert.Equal("元宝刷新", Play.Text(Tavern + "btn_flush_1/Text"));
            Assert.Equal("客官里边请，今日来了几位好汉。", Play.Text(Tavern + "dialog/Text"));
            Assert.Equal(500, play.Seeded().acer);

            // The paid refresh asks first. After confirming, acer goes from 500 to 480 on the
            // client, in the lobby's top bar and on the server, and the button becomes
            // btn_flush_2.
            play.Tap(Tavern + "btn_flush_1");
            Assert.Equal("是否花费20元宝进行刷新?", Play.Text("bottomCanvas/tips_panel(Clone)/content/title"));
            play.Tap("bottomCanvas/tips_panel(Clone)/content/btnSave");
            Assert.True(Play.Shows("花费20元宝"));
            play.Until(() => Play.Data.GameProperty.GetIntValue("acer") == 480, "the paid refresh");
            Assert.Equal("480", Play.Text("Canvas/container/shouye_panel/shouyeContainer/top_panel/bg/goldText"));
            Assert.Equal(480, play.Seeded().acer);
            Assert.NotNull(StandIn.Find(Tavern + "btn_flush_2"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void RecruitedCandidateJoinsTheReserves()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby);
            GameObject button = RecruitButton(play, 2);
            int id = play.Seeded().recruits[1].id;
            // The button object is tapped directly, then one frame passes so that the alert shows
            // before it is checked. Confirming adds the candidate at place 0 on both sides, brings
            // the server's member count to 8, and greys the card to a red channel of 0.
            StandIn.Tap(button);
            play.Frame();
            Assert.True(Play.Shows("确定招募该成员?"));
            play.Tap("UIManager/AlertView/content/btnOK");
            play.Until(() => Play.Data.memberMap.ContainsKey(id), "the recruit");

            Assert.True(Play.Shows("招募成员成功"));
            Assert.Equal(0, Play.Data.memberMap[id].place);
            Assert.Equal(play.Seeded().recruits[1].nickname, Play.Data.memberMap[id].nickname);
            Member member = play.Seeded().FindMember(id);
            Assert.Equal(0, member.place);
            Assert.Equal(8, play.Seeded().members.Count);
            play.Until(() => RecruitButton(play, 2).GetComponent<Image>().color.r == 0, "the recruited card greyed");
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void PaidRefreshAsksUntilTickedAndNeedsTwentyAcer()
    {
        // The seed holds 30 acer. After the free refresh, the ticked paid refresh costs 20, leaves
        // 10 and clears Tips_JiuGuan. The next paid refresh asks nothing and is refused for lack
        // of acer, so the server keeps 10 acer and a recruitflash of 2, one for each refresh made.
        using (var play = new Play(server => server.World.FindAccount("hero").player.acer = 30))
        {
            play.Login();
            play.Tap(Lobby);
            play.Tap(Tavern + "btn_flush_0");
            play.Tap(Tavern + "btn_flush_1");
            play.Tap("bottomCanvas/tips_panel(Clone)/content/tips");
            play.Tap("bottomCanvas/tips_panel(Clone)/content/btnSave");
            play.Until(() => Play.Data.GameProperty.GetIntValue("acer") == 10, "the paid refresh");
            Assert.False(Singleton<Config>.Instance.Tips_JiuGuan);

            play.Tap(Tavern + "btn_flush_2");
            Assert.Null(StandIn.Find("bottomCanvas/tips_panel(Clone)"));
            Assert.True(Play.Shows("元宝不足"));
            play.Frame();
            Assert.Equal(10, play.Seeded().acer);
            Assert.Equal(2, play.Seeded().recruitflash);
        }
    }

    [Fact]
    public void CardTappedBeforeItsCandidateShowsOpensNothing()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby);
            // Tapping npc_3 before its candidate loads opens no detail panel and raises no error;
            // once RecruitButton sees the card, the same tap shows the candidate's nickname.
            play.Tap(Tavern + "npc_3");
            Assert.Null(StandIn.Find(Tavern + "FriendsInfo"));
            Assert.Empty(StandIn.Errors);

            RecruitButton(play, 3);
            play.Tap(Tavern + "npc_3");
            Assert.Equal(play.Seeded().recruits[2].nickname, Play.Text(Tavern + "FriendsInfo/scrollView/scrollContent/property/name_text"));
        }
    }

    [Fact]
    public void CandidateDetailShowsItsStats()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby);
            RecruitButton(play, 3);
            // recruits[2] is the server's candidate behind npc_3, whose nickname and hp the detail
            // panel shows.
            Recruit recruit = play.Seeded().recruits[2];
            play.Tap(Tavern + "npc_3");
            const string Info = Tavern + "FriendsInfo/";
            Assert.Equal(recruit.nickname, Play.Text(Info + "scrollView/scrollContent/property/name_text"));
            Assert.Equal(recruit.hp.ToString(), Play.Text(Info + "scrollView/scrollContent/property/hp/val_text"));

            // The head asks the server for the member's equipment; a candidate is nobody's member
            // yet, so the server refuses and the panel stays as it is.
            play.Tap(Info + "playerPanel/ProMember_0/headItem/head(Clone)_0");
            play.Frame();
            Assert.Equal(recruit.nickname, Play.Text(Info + "scrollView/scrollContent/property/name_text"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
