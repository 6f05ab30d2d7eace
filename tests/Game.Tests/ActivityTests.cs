/*
 * Logs in, opens the activity list from the home screen and waits for three entries. It checks two
 * entries' texts, then opens the second entry's detail panel and checks its title, dates and
 * description. A tap on the panel then closes it, and no errors may be logged.
 */
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ActivityTests
{
    [Fact]
    public void ActivitiesListAndShowTheirDetails()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap("Canvas/container/shouye_panel/shouyeContainer/scrollView/btn_active");
            const string Panel = "bottomCanvas/ActivityPanel/";
            const string List = Panel + "activityPanel/scrollView/content/";
            play.Until(() => StandIn.Find(List + "activity_3") != null, "the activities");
            Assert.Equal("活动1:新人登录礼", Play.Text(List + "activity_1/label"));
            Assert.Equal("活动时间:2024-05-10-2024-06-10", Play.Text(List + "activity_2/date"));

            play.Tap(List + "activity_2");
            play.Until(() => Play.Text(Panel + "infoPanel/title") == "论剑之巅", "the activity");
            Assert.Equal("2024-05-10-2024-06-10", Play.Text(Panel + "infoPanel/date"));
            Assert.StartsWith("决斗场中威望排名前十", Play.Text(Panel + "infoPanel/scrollView/info"));

            // A tap on the detail panel itself closes it, so its path no longer resolves
            // afterwards.
            play.Tap(Panel + "infoPanel");
            Assert.Null(StandIn.Find(Panel + "infoPanel"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
