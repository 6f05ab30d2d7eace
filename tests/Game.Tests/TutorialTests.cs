/*
 * Checks that the tutorial tied to guide 1 shows on the first tap of the bar's btn_chuangdang and
 * never again once it is done.
 */
using UnityEngine;
using Xunit;

[Collection("Game")]
public class TutorialTests
{
    const string Bar = "bottomCanvas/bottom_panel/bottom_main/";
    const string Tutorial = "bottomCanvas/TutorialPanel/";

    [Fact]
    public void TutorialShowsOnTheFirstVisitOnly()
    {
        // Removing 1 from the server's guidelist makes the account new to this guide. The client
        // keeps guide ids as strings and the server as ints, hence "1" here and 1 below.
        using (var play = new Play(s => s.World.FindAccount("hero").player.guidelist.Remove(1)))
        {
            play.Login();
            Assert.DoesNotContain("1", Play.Data.guideList);
            play.Tap(Bar + "btn_chuangdang");
            play.Until(() => StandIn.Find(Tutorial + "btn_done") != null, "the tutorial");
            Assert.Equal("少侠初入江湖,点击关卡即可开始闯荡。", Play.Text(Tutorial + "Text"));
            Assert.NotNull(StandIn.Find(Tutorial + "Panel/cat"));
            Assert.NotNull(StandIn.Find(Tutorial + "Panel/target"));
            Assert.NotNull(StandIn.Find(Tutorial + "Panel/arrow"));
            Assert.Null(StandIn.Find(Tutorial + "btn_close"));

            // btn_done closes the tutorial and records guide 1 on both sides; the panel offers no
            // btn_close.
            play.Tap(Tutorial + "btn_done");
            Assert.Null(StandIn.Find(Tutorial + "btn_done"));
            Assert.Contains("1", Play.Data.guideList);
            Assert.Contains(1, play.Server.World.FindAccount("hero").player.guidelist);

            // Leaving the tab and returning with the guide recorded shows no tutorial.
            play.Tap(Bar + "btn_shouye");
            play.Tap(Bar + "btn_chuangdang");
            play.Wait(1);
            Assert.Null(StandIn.Find(Tutorial + "btn_done"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
