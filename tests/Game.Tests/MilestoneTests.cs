/*
 * Tests the milestone view reached from the lobby banner. Each test starts a fresh Play, logs in,
 * opens the view, switches groups by tapping their labels, and checks three kinds of state: cell
 * texts and badges on screen, the client's GsGameData, and the server's player. Cell and CellText
 * index children of the scroll content, so they rely on the view having built its three cells.
 * Open and OpenGroup wait for that before any test reads a cell.
 */
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class MilestoneTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/";
    const string View = "bottomCanvas/MilestoneView/";
    const string Cells = View + "cellPanel/scrollView/content";

    /// <summary>
    /// Throws if the cell content is not shown, so call it only after Open or OpenGroup has
    /// returned.
    /// </summary>
    static Transform Cell(int index)
    {
        return StandIn.Find(Cells).transform.GetChild(index);
    }

    static string CellText(int index, string child)
    {
        return Cell(index).Find(child).GetComponent<Text>().text;
    }

    /// <summary>Opens the milestones from the lobby banner; they show the first group.</summary>
    static void Open(Play play)
    {
        play.Tap(Lobby + "milestone");
        // Both checks are needed because the content can be found before its three cells exist.
        play.Until(() => StandIn.Find(Cells) != null && StandIn.Find(Cells).transform.childCount == 3, "the first group");
    }

    static void OpenGroup(Play play, int group, string progress)
    {
        play.Tap(View + "label_list/Content/lable_" + group);
        // A count of three alone would already hold for the previous group's cells. Also requiring
        // the first cell's progress text, for example "7/6" for group 2, proves the new group has
        // replaced them.
        play.Until(() => StandIn.Find(Cells).transform.childCount == 3 && CellText(0, "lab_progress") == progress, "group " + group);
    }

    [Fact]
    public void MilestonesShowTheAccountsProgress()
    {
        using (var play = new Play())
        {
            play.Login();
            // Waiting for the lobby badge means the account's milestone state has arrived before
            // the view opens. The claim test later checks that this badge goes away.
            play.Until(() => StandIn.Find(Lobby + "new") != null, "the milestone badge");
            Open(play);
            Assert.Equal("闯荡江湖", Play.Text(View + "label_list/Content/lable_1/Text"));
            Assert.Equal("通过3个关卡", CellText(0, "lab_title"));
            // The second cell of group 1 shows 2 against a goal of 6, which matches
            // mileProgress[1] checked below.
            Assert.Equal("2/6", CellText(1, "lab_progress"));
            Assert.Equal("0%", Play.Text(View + "topPanel/Slider/Text"));
            Assert.NotNull(StandIn.Find(View + "label_list/Content/lable_2/new"));
            Assert.Equal(2, Play.Data.mileProgress[1]);

            // Group 2's first milestone shows 7 against a goal of 6, so it is reached but
            // unclaimed. Its third cell shows 7 against 10.
            OpenGroup(play, 2, "7/6");
            Assert.Equal("7/10", CellText(2, "lab_progress"));
            Assert.Equal("33%", Play.Text(View + "topPanel/Slider/Text"));
            // The reward object under the first cell is named by its milestone. The claim test
            // taps it by this name.
            Assert.Equal("202_2", Cell(0).Find("202_2").name);
            // The client knows post 2_1 as unclaimed (hasget 0) and has no entry at all for 2_2.
            Assert.Equal(0, Play.Data.milePostMap["2_1"].hasget);
            Assert.False(Play.Data.milePostMap.ContainsKey("2_2"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void GroupRewardShowsClaimedForItsOwnGroupOnly()
    {
        // The setup runs before the server starts, so hero begins with posts 101 to 104 and 202 to
        // 204 claimed, but not 201.
        using (var play = new Play(server => server.World.FindAccount("hero").player.mileposts.AddRange(new[] { 101, 102, 103, 104, 202, 203, 204 })))
        {
            play.Login();
            Open(play);
            // Every group-1 post is claimed, so group 1's top reward button shows the claimed
            // text.
            Assert.Equal("已领取", Play.Text(View + "topPanel/btn_get/Text"));

            OpenGroup(play, 2, "7/6");
            // Group 2 lacks 201. Its top reward is named "201_2" and its text stays empty, so
            // group 1's claimed state does not carry over to group 2.
            Transform top = StandIn.Find(View + "topPanel").transform.GetChild(0);
            Assert.Equal("201_2", top.name);
            Assert.Equal("", top.Find("Text").GetComponent<Text>().text);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ReachedMilestoneRewardIsClaimedOnce()
    {
        using (var play = new Play())
        {
            play.Login();
            Open(play);
            OpenGroup(play, 2, "7/6");
            // The target is found through a Transform rather than a path, so StandIn taps it
            // directly. The following Frame lets the tap be handled.
            StandIn.Tap(Cell(0).Find("202_2").gameObject);
            play.Frame();
            // Silver goes from the seeded 100000 to 103000, matching the 3000 reward shown below.
            play.Until(() => Play.Data.GameProperty.GetIntValue("silver") == 103000, "the reward");
            Assert.True(Play.Shows("领取成功"));
            Assert.True(Play.Shows("获得银两：3000"));
            play.Until(() => CellText(0, "btn_get/Text") == "已领取", "the cell claimed");
            Assert.Equal("103000", Play.Text(Lobby + "top_panel/bg/sliverText"));
            // Once the only reached milestone is claimed, neither the lobby badge nor group 2's
            // label badge remains.
            Assert.Null(StandIn.Find(Lobby + "new"));
            Assert.Null(StandIn.Find(View + "label_list/Content/lable_2/new"));
            Player hero = play.Server.World.FindAccount("hero").player;
            Assert.Equal(103000, hero.silver);
            // The server records exactly the one claimed post, 202.
            Assert.Equal(new[] { 202 }, hero.mileposts);

            // the next milestone (8 members) is not reached: its button claims nothing
            StandIn.Tap(Cell(1).Find("btn_get").gameObject);
            // Waiting a second lets any request complete. The unchanged posts and silver then show
            // that nothing was claimed.
            play.Wait(1);
            Assert.Equal(new[] { 202 }, hero.mileposts);
            Assert.Equal(103000, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
