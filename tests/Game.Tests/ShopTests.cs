/*
 * Tests the shop tab. OpenShop builds a Play, applies the optional server setup before the server
 * starts, logs in and opens the shop. Offer reads the row ids of the active rows, so a bought row
 * that is hidden drops out of the sequence. The tests compare the offer, the refresh button, and
 * acer and silver on both the client and the server.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop tab (shop_panel, GameShop): the offer, its refresh and buying (J42, J43). The seed
/// account "hero" is offered shopitem rows 1-6 and has not refreshed yet.
/// </summary>
[Collection("Game")]
public class ShopTests
{
    const string Shop = "Canvas/container/shop_panel/";
    const string Rows = Shop + "scrollView/content/";

    /// <summary>
    /// The setup runs before the server starts, so seeded values such as acer or shopflash are in
    /// place at login.
    /// </summary>
    static Play OpenShop(System.Action<Server> setup = null)
    {
        Play play = new Play(setup).Login();
        play.Tap("bottomCanvas/bottom_panel/bottom_main/btn_shop");
        play.Until(() => StandIn.Find(Rows + "shop_item_1") != null, "the shop");
        return play;
    }

    static int[] Offer()
    {
        // Each active child's name is split on underscores and its third part parsed, so
        // "shop_item_3" gives 3. Inactive rows are skipped.
        return Enumerable.Range(0, StandIn.Find(Rows).transform.childCount)
            .Select(i => StandIn.Find(Rows).transform.GetChild(i).gameObject)
            .Where(go => go.activeSelf).Select(go => int.Parse(go.name.Split('_')[2])).ToArray();
    }

    [Fact]
    public void BrowseAndRefreshTheShop()
    {
        using (var play = OpenShop())
        {
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Offer());
            Assert.Equal("<color=#00FF00>强化石</color>", Play.Text(Rows + "shop_item_1/name"));
            Assert.Equal("x5", Play.Text(Rows + "shop_item_1/num"));
            Assert.Equal("500银两", Play.Text(Rows + "shop_item_1/price"));
            Assert.Equal("10元宝", Play.Text(Rows + "shop_item_2/price"));
            Assert.Equal("免费刷新", Play.Text(Shop + "btn_refresh/Text"));

            play.Tap(Shop + "btn_refresh");
            // The first refresh costs nothing, after which the button offers a paid refresh for 50
            // acer. The offer becomes 7, 8, 1, 2, 3, 4 and acer stays at 500.
            play.Until(() => Play.Text(Shop + "btn_refresh/Text") == "50元宝刷新", "the free refresh");
            Assert.Equal(new[] { 7, 8, 1, 2, 3, 4 }, Offer());
            Assert.Equal(500, Play.Data.GameProperty.GetIntValue("acer"));

            play.Tap(Shop + "btn_refresh");
            // The second refresh costs 50, so acer drops from 500 to 450, and the offer becomes 5,
            // 6, 7, 8, 1, 2.
            play.Until(() => Play.Data.GameProperty.GetIntValue("acer") == 450, "the paid refresh");
            Assert.Equal(new[] { 5, 6, 7, 8, 1, 2 }, Offer());
            Assert.Equal(450, play.Seeded().acer);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void PaidRefreshNeedsTheAcer()
    {
        // shopflash 1 makes the next refresh the paid one, and 40 acer is below its cost of 50.
        using (var play = OpenShop(s => { Play.Seeded(s).acer = 40; Play.Seeded(s).shopflash = 1; }))
        {
            play.Tap(Shop + "btn_refresh");
            // The message is checked right after the tap. After a further second, the offer,
            // shopflash and acer are all unchanged.
            Assert.True(Play.Shows("元宝不足"));
            play.Wait(1);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Offer());
            Assert.Equal(1, play.Seeded().shopflash);
            Assert.Equal(40, Play.Data.GameProperty.GetIntValue("acer"));
        }
    }

    [Fact]
    public void BuyShopItems()
    {
        using (var play = OpenShop())
        {
            play.Tap(Rows + "shop_item_1/btn_buy");
            play.Until(() => Play.Shows("购买成功"), "the stones bought");
            // Row 1 costs 500 silver: 100000 - 500 = 99500. reduceSliver records the 500 spent,
            // and the bought row leaves the offer.
            Assert.Equal(99500, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal(500, Play.Data.reduceSliver);
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, Offer());

            play.Tap(Rows + "shop_item_2/btn_buy");
            // Row 2 costs 10 acer: 500 - 10 = 490.
            play.Until(() => Play.Data.GameProperty.GetIntValue("acer") == 490, "the card bought");
            Assert.Equal(10, Play.Data.reduceAcer);
            Assert.Equal(new[] { 3, 4, 5, 6 }, Offer());

            play.Tap("bottomCanvas/bottom_panel/bottom_main/btn_cangku");
            // Item 260125 goes from the seeded 20 to 25, the 5 bought with row 1, once the
            // warehouse tab has reloaded the items.
            play.Until(() => Play.Data.propList.Find(p => p.code == 260125).num == 25, "the items reloaded");
            play.Tap("Canvas/container/cangku_panel/top/btn_panel/btn_4");
            Assert.Equal("25", Play.Text("Canvas/container/cangku_panel/content/ItemBagPanel(Clone)/scrollView/content/prop_1/obj/num"));
            Assert.Equal("4", Play.Text("Canvas/container/cangku_panel/content/ItemBagPanel(Clone)/scrollView/content/prop_0/obj/num"));
            Assert.Equal(99500, play.Seeded().silver);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void PurchaseNeedsTheMoney()
    {
        // 100 silver is below row 1's 500, and 5 acer is below row 2's 10.
        using (var play = OpenShop(s => { Play.Seeded(s).silver = 100; Play.Seeded(s).acer = 5; }))
        {
            play.Tap(Rows + "shop_item_1/btn_buy");
            play.Until(() => Play.Shows("银两不足"), "too little silver");
            play.Tap(Rows + "shop_item_2/btn_buy");
            play.Until(() => Play.Shows("元宝不足"), "too little acer");
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Offer());
            Assert.Equal(100, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal(5, play.Seeded().acer);
            // The stones stay at their seeded 20 on the server.
            Assert.Equal(20, play.Seeded().items.Find(i => i.code == 260125).num);
        }
    }
}
