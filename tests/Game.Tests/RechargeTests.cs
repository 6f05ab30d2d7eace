/*
 * Tests the recharge panel: its six pay items, the VIP display and the payment path. A payment is
 * simulated in two separate steps: StandIn.SendMessage plays the billing plugin's success
 * callback, and Server.PayNotice plays the provider's notice to the server. Acer and the VIP level
 * change only after the server's notice. Other tests edit the pay table before the server starts,
 * buy the one-time offer, and list the VIP privileges.
 */
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class RechargeTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/";
    const string Panel = "bottomCanvas/RechargePanel/";
    /// <summary>
    /// Appending a number to this path addresses one of the numbered recharge cells, for example
    /// "rechargeCell3".
    /// </summary>
    const string Cells = Panel + "cellPanel/scrollView/content/rechargeCell";

    [Fact]
    public void TopUpPaysOnlyWhenThePaymentSucceeds()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "scrollView/btn_recharge");
            // The cells are known to be filled once the sixth shows its acer amount.
            play.Until(() => Play.Text(Cells + "6/acer") == "888", "the pay items");
            Assert.Equal(":98", Play.Text(Cells + "3/price"));
            Assert.Equal("980", Play.Text(Cells + "3/acer"));
            // Hero starts at VIP 2, with level 3 next and the slider at 20%.
            Assert.Equal("2", Play.Text(Panel + "infoPanel/vipText"));
            Assert.Equal("3", Play.Text(Panel + "topPanel/nextVipText"));
            Assert.Equal("20%", Play.Text(Panel + "topPanel/Slider/Text"));
            // Each privilege ends with a newline, so VIP 2 shows two lines. The refilled form
            // below is checked to show three.
            Assert.Equal("1.商店购物享受九五折\n2.每日可领取银两\n", Play.Text(Panel + "infoPanel/scrollView/vipInfo"));

            // the billing plugin answers unpaid: nothing changes
            play.Tap(Cells + "3");
            // StandIn records every Android call. Tapping cell 3 asks the plugin to pay 98 for
            // item code 1003 on behalf of hero.
            Assert.Equal("startPayActivity(FENDETIA, 98, s1, hero, 元宝, 1003)", StandIn.AndroidCalls.Last());
            play.Wait(1);
            // With no success callback, acer stays at 500 on both the client and the server.
            Assert.Equal(500, Play.Data.GameProperty.GetIntValue("acer"));
            Assert.Equal(500, play.Server.World.FindAccount("hero").player.acer);

            // the plugin's success callback, then the payment provider's notice to the server
            StandIn.SendMessage("RechargePanel", "RecvRechargeLife", "1003");
            Assert.True(Play.Shows("充值成功,请耐心等待"));
            // After the server's notice, acer goes from 500 to 1480 (500 + 980, item 1003's
            // amount) and the VIP level rises to 3.
            play.Server.PayNotice("hero", 1003);
            play.Until(() => Play.Text(Lobby + "top_panel/player/vipText") == "3", "the new vip level");
            Assert.True(Play.Shows("充值成功"));
            Assert.Equal(1480, Play.Data.GameProperty.GetIntValue("acer"));
            Assert.Equal(158, Play.Data.GameProperty.GetIntValue("tolmoney"));
            Assert.Equal("1480", Play.Text(Lobby + "top_panel/bg/goldText"));
            play.Until(() => Play.Text(Panel + "infoPanel/vipText") == "3", "the recharge form refilled");
            Assert.Equal("4", Play.Text(Panel + "topPanel/nextVipText"));
            // Splitting on newlines and subtracting one counts the newline-terminated privilege
            // lines: three at VIP 3, up from two.
            Assert.Equal(3, Play.Text(Panel + "infoPanel/scrollView/vipInfo").Split('\n').Length - 1);
            Assert.Equal(1480, play.Server.World.FindAccount("hero").player.acer);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void FewerThanSixPayItemsFillTheirCells()
    {
        // Replaces the payitem table at version "2" with the seeded file minus the code-1005 row,
        // leaving one item fewer.
        using (var play = new Play(server => server.SetTable("payitem", "2",
            File.ReadAllText(Path.Combine(server.Tables.Dir, "payitem.txt")).Replace("{\"code\":1005,\"acer\":3280,\"amount\":328,\"icon\":5,\"place\":5},", ""))))
        {
            play.Login();
            play.Tap(Lobby + "scrollView/btn_recharge");
            play.Until(() => Play.Text(Cells + "6/acer") == "888", "the pay items");
            // Even without item 1005, the sixth cell still shows 888 and cell 4 shows 1980.
            Assert.Equal("1980", Play.Text(Cells + "4/acer"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void TheOneTimeOfferHidesTheRechargeBanner()
    {
        using (var play = new Play())
        {
            play.Login();
            // The banner is shown before the one-time offer is bought, and tapping it opens the
            // same recharge panel.
            Assert.NotNull(StandIn.Find(Lobby + "image"));
            play.Tap(Lobby + "image");
            play.Until(() => Play.Text(Cells + "6/acer") == "888", "the pay items");
            // A server notice for code 1006 alone, with no plugin call, hides the banner and sets
            // onetimeticketcode to 1 on both sides.
            play.Server.PayNotice("hero", 1006);
            play.Until(() => StandIn.Find(Lobby + "image") == null, "the banner hidden");
            Assert.Equal(1, Play.Data.GameProperty.GetIntValue("onetimeticketcode"));
            Assert.Equal(1, play.Server.World.FindAccount("hero").player.onetimeticketcode);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void VipPrivilegesListEveryLevel()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "scrollView/btn_recharge");
            play.Tap(Panel + "infoPanel/Button");
            Transform content = StandIn.Find(Panel + "VIPPanel/vipCellPanel/content").transform;
            // Ten levels are listed. The first shows level "1" with one privilege line.
            Assert.Equal(10, content.childCount);
            Assert.Equal("1", content.GetChild(0).Find("vip").GetComponent<Text>().text);
            Assert.Equal("1.商店购物享受九五折\n", content.GetChild(0).Find("info/text").GetComponent<Text>().text);
            Assert.Equal(":", content.GetChild(9).Find("vip").GetComponent<Text>().text);
            Assert.Equal("vip_3", content.GetChild(9).Find("icon").GetComponent<Image>().sprite.name);
            play.Tap(Panel + "VIPPanel/bt_close");
            // Closing the VIP list leaves the recharge panel and its own close button in place.
            Assert.Null(StandIn.Find(Panel + "VIPPanel"));
            Assert.NotNull(StandIn.Find(Panel + "bt_close"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
