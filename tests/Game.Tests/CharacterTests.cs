/*
 * Exercises the lobby's character tab and the forms it opens: swapping members in and out, the
 * formation grid, wearing, changing, locking and strengthening equipment, skills, pills and
 * refining. Every test starts through Open, which seeds the server's player before login and waits
 * until the main member's weapon is drawn. Dice replaces the world's random draw in the strengthen
 * tests so that their outcome is fixed. Assertions check three views in turn: UI objects found by
 * path, the client's Play.Data cache and the server's player via Seeded. A change that updates
 * only one of these views fails the test.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The character tab (juese_panel, PlayerProperty) and the forms it opens, driven from the lobby.
/// </summary>
[Collection("Game")]
public class CharacterTests
{
    /// <summary>
    /// Path prefixes for the tab's UI objects. A trailing number such as item_3 or skill_item_2 is
    /// the slot position that also keys equipMap and skillMap, and Forms is the canvas that every
    /// popup form below opens under.
    /// </summary>
    const string Tab = "Canvas/container/juese_panel/";
    const string Prop = Tab + "scrollView/scrollContent/property/";
    const string Equip = Tab + "scrollView/scrollContent/eq_skill/equipment/";
    const string Slots = Equip + "equipment_item_panel/";
    const string SkillSlots = Tab + "scrollView/scrollContent/eq_skill/skill/skill_item_panel/";
    const string Forms = "bottomCanvas/";

    /// <summary>The server's dice made to always take (or always miss) a chance.</summary>
    class Dice : System.Random
    {
        readonly bool take;
        public Dice(bool take) { this.take = take; }
        /// <summary>
        /// With take set, Next returns max - 1, the top of any range; otherwise it returns 0. The
        /// strengthen tests expect success with true and failure with false.
        /// </summary>
        public override int Next(int max) { return take ? max - 1 : 0; }
    }

    /// <summary>Logs the hero in and opens the character tab, with the main member's things shown.</summary>
    static Play Open(Action<Player> seed = null, System.Random dice = null)
    {
        var play = new Play(server =>
        {
            // The seed runs in the server hook, so its edits are in place before Login; the
            // refusal tests rely on this to start short of silver, stones or acer.
            if (seed != null) seed(Play.Seeded(server));
            if (dice != null) server.World.random = dice;
        });
        play.Login();
        play.Tap("bottomCanvas/bottom_panel/bottom_main/btn_juese");
        // Waiting for member 101's slot-1 piece means each test begins with the main member
        // selected and his equipment drawn.
        play.Until(() => StandIn.Find(Slots + "item_1/equip_101_1") != null, "the main member's equipment");
        return play;
    }

    /// <summary>The names on the member cards of a list.</summary>
    static string[] Names(string list)
    {
        // Only active rows are read, so hidden cards are left out. The order is the child order,
        // which the swap tests compare against exact arrays.
        return StandIn.Find(list).transform.Cast<Transform>().Where(row => row.gameObject.activeSelf)
            .Select(row => row.Find("equip_name").GetComponent<UnityEngine.UI.Text>().text).ToArray();
    }

    [Fact]
    public void SelectingAMemberShowsHisStatsEquipmentAndSkills()
    {
        using (var play = Open())
        {
            Assert.Equal("萧逸风", Play.Text(Prop + "name_text"));
            // Head objects are named slot_member, so _2_102 is member 102 in formation slot 2,
            // matching the btnUp_106_2 and btnDown_102_2 buttons used later.
            play.Tap(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_102");
            play.Until(() => StandIn.Find(Slots + "item_1/equip_102_1") != null, "member 102's weapon");
            Assert.Equal("铁无心", Play.Text(Prop + "name_text"));
            // Experience, hp, combat power and strength all switch to member 102's values once his
            // equipment has loaded.
            Assert.Equal("2250/6000", Play.Text(Prop + "exp/val_text"));
            Assert.Equal("950", Play.Text(Prop + "hp/val_text"));
            Assert.Equal("693", Play.Text(Prop + "combat/Text"));
            Assert.Equal("力道:12", Play.Text(Prop + "bg4/strength"));
            // The headBox selection marker moves from the first card to member 102's card.
            Assert.NotNull(StandIn.Find(Tab + "playerPanel/ProMember_1/headBox"));
            Assert.Null(StandIn.Find(Tab + "playerPanel/ProMember_0/headBox"));
            Assert.NotNull(StandIn.Find(SkillSlots + "skill_item_1/skill_1_1_102_16"));
            Assert.NotNull(StandIn.Find(Equip + "1_2_102"));
            // The formation button is drawn only while member 101 is shown, and the formation test
            // opens it from that state.
            Assert.Null(StandIn.Find(Equip + "btn_formation"));
            // The client records that member 102's equipment was requested and caches his slot-1
            // piece.
            Assert.True(Play.Data.equipCallFlags.ContainsKey(102));
            Assert.Equal(110101, Play.Data.memberMap[102].equipMap[1].code);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void WithdrawingAMemberAndDeployingAReserve()
    {
        using (var play = Open())
        {
            play.Tap(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_102");
            // Tapping member 102's card in the equipment area opens the change form with him at
            // the top.
            play.Tap(Equip + "1_2_102");
            Assert.Equal("成员更换", Play.Text(Forms + "changePanel/bg_title/Text"));
            Assert.Equal("铁无心", Play.Text(Forms + "changePanel/top/member_item_panel/member_exist_item(Clone)/equip_name"));
            play.Tap(Forms + "changePanel/top/member_item_panel/member_exist_item(Clone)/btnDown_102_2");
            // A place of 0 means the member is in the reserves; his head leaves slot 2 and the
            // server agrees.
            play.Until(() => Play.Data.memberMap[102].place == 0, "the withdrawal");
            Assert.Null(StandIn.Find(Tab + "playerPanel/ProMember_1/headItem"));
            Assert.Equal(0, play.Seeded().FindMember(102).place);
            play.Tap(Forms + "changePanel/bt_close");

            // The empty slot's shadow opens the deploy form, which lists the reserves including
            // the member just withdrawn.
            play.Tap(Tab + "playerPanel/ProMember_1/headshadow_2");
            Assert.Equal("上阵成员", Play.Text(Forms + "changePanel/bg_title/Text"));
            Assert.Equal(new[] { "铁无心", "方小鱼", "陈阿牛" }, Names(Forms + "changePanel/bottom/scrollView/content"));
            // btnUp_106_2 deploys member 106 into slot 2, after which he tops the form and drops
            // out of the reserve list.
            play.Tap(Forms + "changePanel/bottom/scrollView/content/member_item(Clone)/btnUp_106_2");
            play.Until(() => StandIn.Find(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_106") != null, "the reserve's head in slot 2");
            Assert.Equal(2, Play.Data.memberMap[106].place);
            Assert.Equal(2, play.Seeded().FindMember(106).place);
            Assert.Equal("方小鱼", Play.Text(Forms + "changePanel/top/member_item_panel/member_exist_item(Clone)/equip_name"));
            Assert.Equal(new[] { "铁无心", "陈阿牛" }, Names(Forms + "changePanel/bottom/scrollView/content"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void DeployingOntoATakenSlotSendsItsMemberToTheReserves()
    {
        using (var play = Open())
        {
            play.Tap(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_102");
            play.Tap(Equip + "1_2_102");
            // Deploying 107 into slot 2 while 102 holds it needs no withdrawal first; the server
            // moves 102 to place 0.
            play.Tap(Forms + "changePanel/bottom/scrollView/content/member_item(Clone)/btnUp_107_2");
            play.Until(() => StandIn.Find(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_107") != null, "the reserve's head in slot 2");
            Assert.Equal(0, Play.Data.memberMap[102].place);
            Assert.Equal(0, play.Seeded().FindMember(102).place);
            Assert.Equal(2, play.Seeded().FindMember(107).place);
            Assert.Equal("陈阿牛", Play.Text(Forms + "changePanel/top/member_item_panel/member_exist_item(Clone)/equip_name"));
            // The displaced member is listed after the reserve who was already waiting.
            Assert.Equal(new[] { "方小鱼", "铁无心" }, Names(Forms + "changePanel/bottom/scrollView/content"));
            // The property section switches to the newly deployed member only after a delay, so it
            // is awaited.
            play.Until(() => Play.Text(Prop + "name_text") == "陈阿牛", "the new member's stats");
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void DraggingInTheFormationSavesTheGridOnClose()
    {
        using (var play = Open())
        {
            play.Tap(Equip + "btn_formation");
            Assert.Equal("萧逸风", Play.Text(Forms + "formationPanel/formation/drag_1/head(Clone)/name"));
            // Dragging the first grid cell 200 units sideways and dropping it on the second moves
            // the main member's head one cell over.
            StandIn.Drag(Forms + "formationPanel/formation/drag_1", 200, 0, Forms + "formationPanel/formation/drag_2");
            play.Frame();
            Assert.Equal("萧逸风", Play.Text(Forms + "formationPanel/formation/drag_2/head(Clone)/name"));
            // The client's grid already shows the move with 1 at index 1, while the server keeps
            // the old layout with 1 at index 0 until the form closes.
            Assert.Equal(new[] { 0, 1, 2, 0, 3, 4, 0, 5, 0, 0 }, Play.Data.myFormation);
            Assert.Equal(new[] { 1, 0, 2, 0, 3, 4, 0, 5, 0, 0 }, play.Seeded().formation);
            play.Tap(Forms + "formationPanel/btnClose");
            play.Frame();
            Assert.Null(StandIn.Find(Forms + "formationPanel"));
            // Closing the form is what sends the grid to the server.
            Assert.Equal(new[] { 0, 1, 2, 0, 3, 4, 0, 5, 0, 0 }, play.Seeded().formation);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void EquippingAPieceFromTheBag()
    {
        using (var play = Open())
        {
            // img_3 is the placeholder of empty slot 3; tapping it opens the choice of bag pieces
            // for that slot.
            play.Tap(Slots + "item_3/img_3");
            Assert.Equal("<color=#FFFFFF>布帽</color>", Play.Text(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_207/equip_name"));
            // btnUp_207_3 wears piece 207 in slot 3.
            play.Tap(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_207/btnUp_207_3");
            // The hat raises member 101's hp to 1330 once the server answers.
            play.Until(() => Play.Text(Prop + "hp/val_text") == "1330", "the hat's hp");
            Assert.True(Play.Shows("装备成功"));
            Assert.NotNull(StandIn.Find(Slots + "item_3/equip_101_3"));
            Assert.Null(StandIn.Find(Slots + "item_3/img_3"));
            // The worn hat moves to the top of the choice form and leaves the bag list below, and
            // the slot shows the piece instead of the placeholder.
            Assert.NotNull(StandIn.Find(Forms + "equipSelectPanel/top/equip_item_panel/equip_exist_item(Clone)/btnDown_3_207_3"));
            Assert.Null(StandIn.Find(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_207"));
            Assert.Equal(207, Play.Data.memberMap[101].equipMap[3].id);
            Assert.DoesNotContain(Play.Data.equipmentList, e => e.id == 207);
            // The server records the hat as owned by member 101, and the client drops it from the
            // bag list.
            Assert.Equal(101, play.Seeded().equips.Find(e => e.id == 207).member);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ARingInTheChoiceShowsItsHitRate()
    {
        using (var play = Open())
        {
            play.Tap(Slots + "item_2/img_2");
            // The ring's third stat row is its hit line, shown even when the value is 0.
            Assert.Equal("命中:0", Play.Text(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_210/text_3"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChangingAWornPieceSendsTheOldOneToTheBag()
    {
        using (var play = Open())
        {
            play.Tap(Slots + "item_1/equip_101_1");
            // Change on the details of worn piece 201 opens the choice form for slot 1, with that
            // piece at the top.
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnChange_1_201");
            Assert.Equal("<color=#00FF00>青钢剑</color>", Play.Text(Forms + "equipSelectPanel/top/equip_item_panel/equip_exist_item(Clone)/equip_name"));
            // Wearing 206 in slot 1 swaps it in; 201 returns to the bag with member 0 on the
            // server and reappears in the choice list.
            play.Tap(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_206/btnUp_206_1");
            play.Until(() => Play.Data.memberMap[101].equipMap[1].id == 206, "the fan worn");
            Assert.Equal("<color=#FF9600>铁骨扇</color>", Play.Text(Forms + "equipSelectPanel/top/equip_item_panel/equip_exist_item(Clone)/equip_name"));
            Assert.Contains(Play.Data.equipmentList, e => e.id == 201);
            Assert.NotNull(StandIn.Find(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_201"));
            Assert.Equal(0, play.Seeded().equips.Find(e => e.id == 201).member);
            Assert.Equal(101, play.Seeded().equips.Find(e => e.id == 206).member);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void TakingOffAWornPiece()
    {
        using (var play = Open())
        {
            play.Tap(Slots + "item_4/equip_101_4");
            // Taking off piece 202 closes the details form, brings back the slot-4 placeholder and
            // removes key 4 from the member's equipMap.
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnDown_3_202_4");
            play.Until(() => StandIn.Find(Slots + "item_4/img_4") != null, "slot 4 empty");
            Assert.Null(StandIn.Find(Forms + "equipmentDetailsPanel"));
            Assert.Null(StandIn.Find(Slots + "item_4/equip_101_4"));
            Assert.False(Play.Data.memberMap[101].equipMap.ContainsKey(4));
            Assert.Contains(Play.Data.equipmentList, e => e.id == 202);
            Assert.Equal(0, play.Seeded().equips.Find(e => e.id == 202).member);
            // Without the coat, hp falls to 1200.
            play.Until(() => Play.Text(Prop + "hp/val_text") == "1200", "the hp without the coat");
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void OneKeyWearsTheBestPieceOfEachSlot()
    {
        using (var play = Open())
        {
            play.Tap(Equip + "btn_quickchange");
            play.Until(() => StandIn.Find(Slots + "item_6/equip_101_6") != null, "the bracers worn");
            var worn = Play.Data.memberMap[101].equipMap;
            // Slots 1 to 6 and 9 each receive a piece. The ids are listed in slot order.
            Assert.Equal(new[] { 206, 210, 207, 208, 209, 213, 212 }, new[] { 1, 2, 3, 4, 5, 6, 9 }.Select(pos => worn[pos].id));
            // The sorted leftovers include 201 and 202, which member 101 wore before, so one key
            // also replaces pieces already worn.
            Assert.Equal(new[] { 201, 202, 204, 205, 211 }, Play.Data.equipmentList.Select(e => e.id).OrderBy(id => id));
            // The server's member-101 pieces and the client's worn set must match as sets, so
            // their order is ignored.
            Assert.Equal(play.Seeded().equips.Where(e => e.member == 101).Select(e => e.id).OrderBy(id => id), worn.Values.Select(e => e.id).OrderBy(id => id));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void LockingAWornPieceFromItsDetails()
    {
        using (var play = Open())
        {
            play.Tap(Slots + "item_1/equip_101_1");
            // Tapping the icon in the details form toggles the lock, and the first tap waits for
            // the server's reply.
            play.Tap(Forms + "equipmentDetailsPanel/equipment_panel/iconPanel/IconItem(Clone)_1_201");
            play.Until(() => Play.Shows("操作成功！"), "the lock's answer");
            Assert.Equal(1, Play.Data.memberMap[101].equipMap[1].locked);
            Assert.Equal(1, play.Seeded().equips.Find(e => e.id == 201).locked);
            // The lock mark shows both on the slot and in the details form.
            Assert.NotNull(StandIn.Find(Slots + "item_1/equip_101_1/iconLock"));
            Assert.NotNull(StandIn.Find(Forms + "equipmentDetailsPanel/equipment_panel/iconPanel/IconItem(Clone)_1_201/iconLock"));
            // A second tap unlocks the piece; one frame is enough before the server shows 0 and
            // the unlocked icon appears.
            play.Tap(Forms + "equipmentDetailsPanel/equipment_panel/iconPanel/IconItem(Clone)_1_201");
            play.Frame();
            Assert.Equal(0, play.Seeded().equips.Find(e => e.id == 201).locked);
            Assert.Null(StandIn.Find(Slots + "item_1/equip_101_1/iconLock"));
            Assert.NotNull(StandIn.Find(Forms + "equipmentDetailsPanel/equipment_panel/iconPanel/IconItem(Clone)_1_201/iconunLock"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ABagPieceFromTheChoiceShowsItsStatsOnly()
    {
        using (var play = Open())
        {
            play.Tap(Slots + "item_1/equip_101_1");
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnChange_1_201");
            // Tapping the body of a choice row, not its wear button, opens the details of that bag
            // piece.
            play.Tap(Forms + "equipSelectPanel/bottom/scrollView/content/equipItem_204");
            Assert.Equal("<color=#0096FF>齐眉棍</color>", Play.Text(Forms + "equipmentDetailsPanel/equipment_name"));
            Assert.Equal("评分:55", Play.Text(Forms + "equipmentDetailsPanel/score"));
            // Details of a bag piece reached from the choice form have neither button panel, so
            // the piece cannot be changed, removed or strengthened from there.
            Assert.Null(StandIn.Find(Forms + "equipmentDetailsPanel/btn_panel_1"));
            Assert.Null(StandIn.Find(Forms + "equipmentDetailsPanel/btn_panel_2"));
            string[] rows = StandIn.Find(Forms + "equipmentDetailsPanel/contentbg/scrollView/content").transform.Cast<Transform>()
                .Select(row => row.Find("text").GetComponent<UnityEngine.UI.Text>().text).ToArray();
            // Each bonus row carries an empty colour tag; the range row shows its +1 bonus, and
            // the hit row comes last without a tag.
            Assert.Equal(new[] { "最小攻击:25<color=#56f42c></color>", "最大攻击:40<color=#56f42c></color>", "闪避:15<color=#56f42c></color>", "攻击范围(不计算评分)<color=#00FF00>+1</color><color=#56f42c></color>", "命中:8" }, rows);
            // Tap returns false because the icon of a bag piece takes no tap, so it cannot be
            // locked from here.
            Assert.False(StandIn.Tap(Forms + "equipmentDetailsPanel/equipment_panel/iconPanel/IconItem(Clone)_1_204"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void StrengtheningAWornPiece()
    {
        using (var play = Open(dice: new Dice(true)))
        {
            play.Tap(Slots + "item_1/equip_101_1");
            // The strengthen button replaces the details form with the strengthen form, one frame
            // later.
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnstrengthen_1");
            play.Frame();
            Assert.Null(StandIn.Find(Forms + "equipmentDetailsPanel"));
            const string Form = Forms + "equipStrengthPanel/";
            Assert.Equal("<color=#00FF00>青钢剑 (+2)</color>", Play.Text(Form + "equipment_name"));
            // At +2 the form asks for level 3, 4 stones and 3000 silver; after the rise to +3 each
            // figure goes up by one step, to 4, 5 and 4000.
            Assert.Equal(new[] { "3", "4", "3000" }, new[] { "strenge", "stone", "silver" }.Select(c => Play.Text(Form + "contentbg2/" + c + "/text")));
            play.Tap(Form + "btn_strengthen");
            play.Until(() => Play.Shows("强化成功"), "the strengthen");
            Assert.Equal("<color=#00FF00>青钢剑 (+3)</color>", Play.Text(Form + "equipment_name"));
            Assert.Equal(new[] { "4", "5", "4000" }, new[] { "strenge", "stone", "silver" }.Select(c => Play.Text(Form + "contentbg2/" + c + "/text")));
            var piece = Play.Data.memberMap[101].equipMap[1];
            Assert.Equal(3, piece.strengthenlevel);
            // The piece's grade must equal the server's own Rules.EquipForce for the strengthened
            // piece, so client and server agree on the score.
            Assert.Equal(Rules.EquipForce(play.Server, play.Seeded().equips.Find(e => e.id == 201)), piece.grade);
            Assert.Equal("评分:" + piece.grade, Play.Text(Form + "score"));
            // 97000 is what remains after the 3000 cost.
            Assert.Equal(97000, Play.Data.GameProperty.GetIntValue("silver"));
            // The stones fall from 20, the count the refusal test below finds untouched, by 4 to
            // 16.
            play.Until(() => Play.Data.propList.Find(p => p.code == 260125).num == 16, "the stones spent");
            Assert.Equal(97000, play.Seeded().silver);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void AFailedStrengthenStillCostsItsStonesAndSilver()
    {
        using (var play = Open(dice: new Dice(false)))
        {
            play.Tap(Slots + "item_1/equip_101_1");
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnstrengthen_1");
            play.Tap(Forms + "equipStrengthPanel/btn_strengthen");
            play.Until(() => Play.Shows("强化失败"), "the failure");
            Assert.Equal("<color=#00FF00>青钢剑 (+2)</color>", Play.Text(Forms + "equipStrengthPanel/equipment_name"));
            // The client's strengthenlevel and the server's strengthen field both stay at 2, yet
            // the 3000 silver and 4 stones are gone.
            Assert.Equal(2, Play.Data.memberMap[101].equipMap[1].strengthenlevel);
            Assert.Equal(2, play.Seeded().equips.Find(e => e.id == 201).strengthen);
            Assert.Equal(97000, Play.Data.GameProperty.GetIntValue("silver"));
            play.Until(() => Play.Data.propList.Find(p => p.code == 260125).num == 16, "the stones spent");
            Assert.Equal(97000, play.Seeded().silver);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void StrengthenNeedsStonesSilverAndRoomBelowTheLimit()
    {
        // Three separate plays each lack one thing: 3 stones for the 4 needed, 2999 silver for the
        // 3000 needed, then a piece already at 5.
        using (var play = Open(hero => hero.items.Find(i => i.code == 260125).num = 3))
        {
            play.Tap(Slots + "item_1/equip_101_1");
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnstrengthen_1");
            play.Tap(Forms + "equipStrengthPanel/btn_strengthen");
            Assert.True(Play.Shows("强化石数量不足"));
            Assert.Equal(2, play.Seeded().equips.Find(e => e.id == 201).strengthen);
        }
        using (var play = Open(hero => hero.silver = 2999))
        {
            play.Tap(Slots + "item_1/equip_101_1");
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnstrengthen_1");
            play.Tap(Forms + "equipStrengthPanel/btn_strengthen");
            Assert.True(Play.Shows("银两不足"));
            // A refusal for silver leaves all 20 stones on the server.
            Assert.Equal(20, play.Seeded().items.Find(i => i.code == 260125).num);
        }
        using (var play = Open(hero => hero.equips.Find(e => e.id == 201).strengthen = 5))
        {
            play.Tap(Slots + "item_1/equip_101_1");
            play.Tap(Forms + "equipmentDetailsPanel/btn_panel_1/btnstrengthen_1");
            // At level 5 the details form shows a toast and never opens the strengthen form.
            Assert.Equal("以强化至当前装备品质的最高等级", Play.Text(Forms + "equipmentDetailsPanel/toast/Text"));
            Assert.Null(StandIn.Find(Forms + "equipStrengthPanel"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void WearingAndRemovingASkill()
    {
        using (var play = Open())
        {
            const string Form = Forms + "skillSelectPanel/";
            // skill_0_2 marks empty skill slot 2, so the form starts with no current skill at the
            // top.
            play.Tap(SkillSlots + "skill_item_2/skill_0_2");
            Assert.Null(StandIn.Find(Form + "top/skill_item_panel/skill_item"));
            // Tapping the only candidate puts it at the top with a wear button.
            play.Tap(Form + "scrollView/content/IconItem(Clone)");
            Assert.Equal("<color=#00FF00>疾风剑法</color>", Play.Text(Form + "top/skill_item_panel/skill_item/equip_name"));
            Assert.Equal("穿戴", Play.Text(Form + "top/skill_item_panel/skill_item/btn_uload/Text"));
            play.Tap(Form + "top/skill_item_panel/skill_item/btn_uload");
            // A worn skill is named skill_1_slot_member_code, here skill 14 of member 101 in slot
            // 2.
            play.Until(() => StandIn.Find(SkillSlots + "skill_item_2/skill_1_2_101_14") != null, "the skill in slot 2");
            Assert.Equal("卸下", Play.Text(Form + "top/skill_item_panel/skill_item/btn_uload/Text"));
            Assert.Null(StandIn.Find(Form + "scrollView/content/IconItem(Clone)"));
            Assert.Equal(14, Play.Data.memberMap[101].skillMap[2].code);
            Assert.True(Play.Data.skillData[14].used);
            // The server stores the slot as the skill's attack_place; 0 below means it is not
            // worn.
            Assert.Equal(2, play.Seeded().FindMember(101).skills.Find(s => s.code == 14).attack_place);

            // The same button now removes the skill, which returns to the candidate list.
            play.Tap(Form + "top/skill_item_panel/skill_item/btn_uload");
            play.Until(() => StandIn.Find(SkillSlots + "skill_item_2/skill_0_2") != null, "slot 2 empty");
            Assert.False(Play.Data.memberMap[101].skillMap.ContainsKey(2));
            Assert.False(Play.Data.skillData[14].used);
            Assert.Equal(0, play.Seeded().FindMember(101).skills.Find(s => s.code == 14).attack_place);
            Assert.NotNull(StandIn.Find(Form + "scrollView/content/IconItem(Clone)"));

            // sort_-2 opens the filter menu, and the waits let it move in and out. Filter 1 leaves
            // no candidate.
            play.Tap(Form + "sort_-2");
            play.Wait(1);
            play.Tap(Form + "bottomMask/movePanel/sort_1");
            play.Wait(1);
            Assert.Equal(1, Play.Data.filterType);
            Assert.Equal("刀", Play.Text(Form + "bottomMask/movePanel/sort_1/Label"));
            Assert.Null(StandIn.Find(Form + "scrollView/content/IconItem(Clone)"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ASkillTakesTheSlotOfASelfCreatedOne()
    {
        // Seeding attack_place 2 on the first entry of zcskills places that skill in slot 2, drawn
        // as skill_2_2_101_1.
        using (var play = Open(hero => hero.zcskills[0].attack_place = 2))
        {
            const string Form = Forms + "skillSelectPanel/";
            play.Tap(SkillSlots + "skill_item_2/skill_2_2_101_1");
            Assert.Equal("<color=#FFFFFF>逸风剑意</color>", Play.Text(Form + "top/skill_item_panel/skill_item/equip_name"));
            play.Tap(Form + "scrollView/content/IconItem(Clone)");
            play.Tap(Form + "top/skill_item_panel/skill_item/btn_uload");
            play.Until(() => StandIn.Find(SkillSlots + "skill_item_2/skill_1_2_101_14") != null, "the skill in slot 2");
            Assert.Equal(14, Play.Data.memberMap[101].skillMap[2].code);
            // Wearing skill 14 in that slot moves the self-created skill out, to attack_place 0 on
            // the server.
            Assert.Equal(0, play.Seeded().zcskills[0].attack_place);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void AnotherMembersSkillShowsItsDetails()
    {
        using (var play = Open())
        {
            play.Tap(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_102");
            // Another member's worn skill opens the read-only info form, not the select form.
            play.Tap(SkillSlots + "skill_item_1/skill_1_1_102_16");
            Assert.Equal("<color=#0096FF>狂风刀法</color>", Play.Text(Forms + "skillInfoPanel/skillName"));
            Assert.Contains("【刀】", Play.Text(Forms + "skillInfoPanel/scroll/description"));
            Assert.StartsWith("目标数:", Play.Text(Forms + "skillInfoPanel/textTargetNum"));
            Assert.NotNull(StandIn.Find(Forms + "skillInfoPanel/itemPanel/skillIcon(Clone)_16/obj/skillIncon_16"));
            play.Tap(Forms + "skillInfoPanel/bt_close");
            play.Frame();
            Assert.Null(StandIn.Find(Forms + "skillInfoPanel"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void MoreAttributesOfTheSelectedMember()
    {
        using (var play = Open())
        {
            // The more-attributes form shows the selected member, here 101, with a head and no
            // delete button.
            play.Tap(Equip + "bt_more_property");
            const string Form = Forms + "moreProPanel/";
            const string Rows = Form + "scrollPanel/scrollView/content/";
            Assert.Equal("萧逸风", Play.Text(Form + "name_text"));
            Assert.Equal("20", Play.Text(Form + "lv_text"));
            Assert.Equal("906", Play.Text(Form + "combat/combat_text"));
            Assert.Equal("根骨:11", Play.Text(Rows + "bg1/root_bone/val_text"));
            Assert.Equal("攻击力:97 - 156", Play.Text(Rows + "bg0/max_atk/val_text"));
            Assert.Equal("会心倍率:101%", Play.Text(Rows + "bg9/knowing_rat/val_text"));
            Assert.Null(StandIn.Find(Form + "btn_delete"));
            Assert.NotNull(StandIn.Find(Form + "head/head(Clone)"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void TakingPills()
    {
        using (var play = Open())
        {
            const string Top = Forms + "danyao_panel/top/top_panel/";
            // btnlunhui opens the pill form; Item(Clone)_307 selects a pill, which the client keys
            // by 307 and the server by item code 260301.
            play.Tap(Prop + "btnlunhui");
            play.Tap(Forms + "danyao_panel/bottom/scrollView/content/Item(Clone)_307");
            Assert.Equal("小还丹", Play.Text(Top + "name"));
            // The count starts at 1, so two taps make 3.
            play.Tap(Top + "num/add");
            play.Tap(Top + "num/add");
            Assert.Equal("3", StandIn.Find(Top + "num/InputFile").GetComponent<UnityEngine.UI.InputField>().text);
            play.Tap(Top + "btn_use");
            play.Until(() => Play.Text(Prop + "exp/val_text") == "4500/8000", "the experience");
            Assert.True(Play.Shows("获得1500点经验"));
            // The pill counter rises by the three taken, and the form's stack and both stores drop
            // to 2.
            Assert.Equal("6/100", Play.Text(Prop + "danyao/val_text"));
            Assert.Equal("2", Play.Text(Top + "IconItem/num"));
            Assert.Equal(2, Play.Data.propData[307].num);
            Assert.Equal(2, play.Seeded().items.Find(i => i.code == 260301).num);

            // A single strength pill adds 2 strength and brings the counter from 6 to 7.
            play.Tap(Forms + "danyao_panel/bottom/scrollView/content/Item(Clone)_308");
            play.Tap(Top + "btn_use");
            play.Until(() => Play.Text(Prop + "bg4/strength") == "力道:17", "the strength");
            Assert.True(Play.Shows("永久力道属性 +2"));
            Assert.Equal(17, play.Seeded().FindMember(101).lidao_points);
            Assert.Equal(7, Play.Data.memberMap[101].userdanyaonum);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void PillFormAsksForAPillAndKeepsTheCountWithinTheStack()
    {
        using (var play = Open())
        {
            const string Top = Forms + "danyao_panel/top/top_panel/";
            play.Tap(Prop + "btnlunhui");
            // Changing the count before choosing a pill only shows a toast.
            play.Tap(Top + "num/add");
            Assert.Equal("请先选择丹药", Play.Text(Forms + "danyao_panel/toast/Text"));
            play.Tap(Forms + "danyao_panel/bottom/scrollView/content/Item(Clone)_308");
            // Typing 9 is clamped to 3, and add cannot go past it.
            play.Type(Top + "num/InputFile", "9");
            Assert.Equal("3", StandIn.Find(Top + "num/InputFile").GetComponent<UnityEngine.UI.InputField>().text);
            play.Tap(Top + "num/add");
            Assert.Equal("3", StandIn.Find(Top + "num/InputFile").GetComponent<UnityEngine.UI.InputField>().text);
            // Typing 0 and then tapping reduce leaves 1, so the count never falls below one.
            play.Type(Top + "num/InputFile", "0");
            play.Tap(Top + "num/reduce");
            Assert.Equal("1", StandIn.Find(Top + "num/InputFile").GetComponent<UnityEngine.UI.InputField>().text);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void RefiningAndDealingThePointsAgain()
    {
        // Level 100 lets member 101 reach the first refine, which sets reincarnation to 1 and
        // deals 100 points.
        using (var play = Open(hero => hero.FindMember(101).level = 100))
        {
            play.Tap(Prop + "btnzhuansheng");
            Assert.Equal("炼体", Play.Text(Forms + "reincarn_panel/bg_title/Text"));
            play.Tap(Forms + "reincarn_panel/btn");
            // The panel switches to the point form once the 100 points arrive; client and server
            // hold the same array.
            play.Until(() => Play.Data.memberMap[101].lianti_points.Sum() == 100, "the refining points");
            Assert.Null(StandIn.Find(Forms + "reincarn_panel"));
            Assert.Equal("【1重】可随机分配100点基础属性", Play.Text(Forms + "lianti_panel/scrollView/title"));
            Assert.Equal(1, Play.Data.memberMap[101].reincarnation);
            Assert.Equal(play.Seeded().FindMember(101).points, Play.Data.memberMap[101].lianti_points);
            // The first refine leaves silver at 100000.
            Assert.Equal(100000, Play.Data.GameProperty.GetIntValue("silver"));

            // Re-dealing asks to confirm 50 acer, and acer then reads 450 on client and server
            // with a fresh array.
            play.Tap(Forms + "lianti_panel/btn_rebuild");
            Assert.Equal("确认花费50元宝重新分配属性?", Play.Text("UIManager/AlertView/content/info"));
            play.Tap("UIManager/AlertView/content/btnOK");
            play.Until(() => Play.Data.GameProperty.GetIntValue("acer") == 450, "the re-deal");
            Assert.Equal(450, play.Seeded().acer);
            Assert.Equal(play.Seeded().FindMember(101).points, Play.Data.memberMap[101].lianti_points);
            play.Tap(Forms + "lianti_panel/bt_close");
            int[] points = Play.Data.memberMap[101].lianti_points;
            // points[3] is shown beside root bone and points[0] beside strength, as +n, and
            // nothing when 0.
            Assert.Equal(points[3] > 0 ? "+" + points[3] : null, Play.Text(Prop + "bg1/root_bone/points"));
            Assert.Equal(points[0] > 0 ? "+" + points[0] : null, Play.Text(Prop + "bg4/strength/points"));
            // After one refine the pill cap reads 300.
            Assert.Equal("3/300", Play.Text(Prop + "danyao/val_text"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void RefiningNeedsLevelSilverAndAcer()
    {
        using (var play = Open(hero =>
        {
            // Member 101 at level 200 and stage 1 faces a second refine costing 200000, and 199999
            // silver is one short. Acer 40 is below the 50 a re-deal costs.
            hero.FindMember(101).level = 200;
            hero.FindMember(101).reincarnation = 1;
            hero.FindMember(102).level = 100;
            hero.FindMember(102).reincarnation = 1;
            hero.silver = 199999;
            hero.acer = 40;
        }))
        {
            play.Tap(Prop + "btnzhuansheng");
            play.Tap(Forms + "reincarn_panel/btn");
            Assert.Equal("确认花费200000银两进行(2重)炼体?", Play.Text("UIManager/AlertView/content/info"));
            play.Tap("UIManager/AlertView/content/btnOK");
            Assert.True(Play.Shows("银两不足"));
            // The refusal opens no point form and leaves reincarnation at 1 on the server.
            Assert.Null(StandIn.Find(Forms + "lianti_panel"));
            Assert.Equal(1, play.Seeded().FindMember(101).reincarnation);

            play.Tap(Tab + "playerPanel/ProMember_1/headItem/head(Clone)_2_102");
            // Member 102, already at stage 1, opens straight to the point form, whose re-deal is
            // refused for acer.
            play.Tap(Prop + "btnzhuansheng");
            play.Tap(Forms + "lianti_panel/btn_rebuild");
            play.Tap("UIManager/AlertView/content/btnOK");
            Assert.Equal("元宝不足", Play.Text(Forms + "lianti_panel/toast/Text"));
            Assert.Equal(40, play.Seeded().acer);

            play.Tap(Forms + "lianti_panel/bt_close");
            play.Tap(Tab + "playerPanel/ProMember_2/headItem/head(Clone)_3_103");
            play.Tap(Prop + "btnzhuansheng");
            // Member 103, left at his seeded level, opens neither form.
            Assert.Null(StandIn.Find(Forms + "reincarn_panel"));
            Assert.Null(StandIn.Find(Forms + "lianti_panel"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
