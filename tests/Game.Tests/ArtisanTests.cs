/*
 * Drives the artisan panel from the lobby through crafting with a mould. Each test checks that the
 * panel text, the client's Play.Data cache and the server's player read through Seeded agree. Each
 * test builds its Play with a setup hook that edits the server before login. Roll pins the world's
 * random draw so that a craft's success is fixed in advance. LoadMould works only after the lobby
 * button has opened the panel, because it taps the mould slot inside the manufacture section.
 */
using GameServer;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ArtisanTests
{
    /// <summary>
    /// Lobby is the lobby button that opens the artisan panel, and Making is the manufacture
    /// section of that panel, where every craft control sits.
    /// </summary>
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/scrollView/content/btn_skillful";
    const string Panel = "bottomCanvas/ArtisanPanel/content_panel/panel/";
    const string Making = Panel + "Manufacture/";

    /// <summary>The server's dice, always rolling the same number.</summary>
    class Roll : System.Random
    {
        readonly int value;

        public Roll(int value)
        {
            this.value = value;
        }

        /// <summary>
        /// maxValue is ignored, so every draw the server makes through this object returns the
        /// fixed value whatever range it asks for.
        /// </summary>
        public override int Next(int maxValue)
        {
            return value;
        }
    }

    /// <summary>Loads the mould, once the animations let the mould slot be tapped.</summary>
    static void LoadMould(Play play, int code)
    {
        // The slot tap sits inside the condition, so it is repeated each time the condition is
        // checked; the label names what is being awaited.
        play.Until(() => { StandIn.Tap(Making + "mould_item"); return StandIn.Find(Panel + "scrollPanel") != null; }, "the mould list");
        play.Tap(Panel + "scrollPanel/scrollView/content/model_" + code);
    }

    [Fact]
    public void MouldMakesItsEquipmentFromTheMaterials()
    {
        // 79999 here and 80000 in the failure test lie on either side of the 80% rate the panel
        // shows, and the tests expect success and failure respectively.
        using (var play = new Play(server => server.World.random = new Roll(79999)))
        {
            play.Login();
            play.Tap(Lobby);
            LoadMould(play, 260201);
            Assert.Equal("5000", Play.Text(Making + "pricepanel/price"));
            Assert.Equal("成功率:80%", Play.Text(Making + "pricepanel/rate"));
            // Counts read as held/needed, with 6 ore for the 5 needed, so 6 - 5 = 1 remains after
            // the craft. The second material is consumed as well, checked below by the missing
            // unworn 110101.
            Assert.Equal("6/5", Play.Text(Making + "outCircle/drag_1/materitem(Clone)/text"));
            Assert.Equal("1/1", Play.Text(Making + "outCircle/drag_2/materitem(Clone)/text"));
            play.Tap(Making + "outCircle/drag_1/materitem(Clone)");
            Assert.Equal("<color=#FFFFFF>铁矿石</color>", Play.Text("UIManager/ItemInfo/info_panel/itemName"));
            play.Tap("UIManager/ItemInfo/bt_close");

            // Counting the pieces before crafting lets the new one be found at index pieces once
            // the list has grown by one.
            int pieces = Play.Data.equipmentList.Count;
            play.Tap(Making + "btnManufacture");
            play.Until(() => StandIn.Find(Making + "outCircle").transform.localEulerAngles.z != 0, "the outer circle turning");
            play.Until(() => Play.Shows("合成成功"), "the crafting");
            // A cost of 5000 leaves 95000, and the same figure must appear in the top bar and on
            // the server.
            Assert.Equal(95000, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal("95000", Play.Text("Canvas/container/shouye_panel/shouyeContainer/top_panel/bg/sliverText"));
            Assert.Equal(pieces + 1, Play.Data.equipmentList.Count);
            Assert.Equal(110102, Play.Data.equipmentList[pieces].code);
            Assert.Equal(95000, play.Seeded().silver);
            Assert.Equal(1, play.Seeded().items.Find(i => i.code == 260101).num);
            Assert.Null(play.Seeded().equips.Find(e => e.code == 110101 && e.member == 0));
            Assert.NotNull(play.Seeded().equips.Find(e => e.code == 110102 && e.id == Play.Data.equipmentList[pieces].id));
            // The bag count is refreshed separately from the equipment list, so it gets its own
            // wait.
            play.Until(() => Play.Data.propList.Exists(p => p.code == 260101 && p.num == 1), "the bag refreshed");
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void FailedCraftStillTakesSilverAndMaterials()
    {
        using (var play = new Play(server => server.World.random = new Roll(80000)))
        {
            play.Login();
            play.Tap(Lobby);
            LoadMould(play, 260201);
            int pieces = Play.Data.equipmentList.Count;
            play.Tap(Making + "btnManufacture");
            play.Until(() => Play.Shows("合成失败"), "the failure");
            Assert.False(Play.Data.isSuccessSynth);
            Assert.Equal(95000, Play.Data.GameProperty.GetIntValue("silver"));
            // A failed craft adds no piece, yet the silver and ore are spent just as on success.
            Assert.Equal(pieces, Play.Data.equipmentList.Count);
            Assert.Equal(95000, play.Seeded().silver);
            Assert.Equal(1, play.Seeded().items.Find(i => i.code == 260101).num);
            Assert.Equal(1, play.Seeded().equips.FindAll(e => e.code == 110102).Count);

            // the panel unlocks: the mould can be loaded again, its materials now short
            LoadMould(play, 260201);
            // The red count marks the shortfall, with 1 ore left against the 5 needed after the
            // failed craft.
            Assert.Equal("<color=red>1</color>/5", Play.Text(Making + "outCircle/drag_1/materitem(Clone)/text"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void CraftNeedsAMouldItsMaterialsAndSilver()
    {
        using (var play = new Play(server =>
        {
            // Seeds 500 silver and 2 ore, so each refusal below has a known cause.
            Player hero = server.World.FindAccount("hero").player;
            hero.silver = 500;
            hero.items.Find(i => i.code == 260101).num = 2;
        }))
        {
            play.Login();
            play.Tap(Lobby);
            // With no mould loaded, the craft is refused before any other check.
            play.Tap(Making + "btnManufacture");
            Assert.True(Play.Shows("模具不存在"));

            LoadMould(play, 260201);
            Assert.Equal("<color=red>2</color>/5", Play.Text(Making + "outCircle/drag_1/materitem(Clone)/text"));
            play.Tap(Making + "btnManufacture");
            Assert.True(Play.Shows("所需材料不足"));

            // The second mould is refused for silver, since 500 falls short.
            LoadMould(play, 260202);
            play.Tap(Making + "btnManufacture");
            Assert.True(Play.Shows("银两不足"));
            play.Wait(6);
            // After the wait, the server still holds the seeded 500 silver and 5 units of 260103,
            // so the refused craft charged nothing.
            Assert.Equal(500, play.Seeded().silver);
            Assert.Equal(5, play.Seeded().items.Find(i => i.code == 260103).num);
        }
    }
}
