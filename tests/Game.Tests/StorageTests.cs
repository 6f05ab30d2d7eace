/*
 * Drives the client through the storage tab against a seeded server and checks each bag's listing,
 * sorting, selling, dismantling, expanding, skill study and item use. Every test starts from
 * Storage, which logs in, opens the tab and waits until both the equipment bag and the reserve
 * members have loaded, so that later taps find their panels. Assertions read three places: the
 * on-screen texts through Play.Text and StandIn.Find, the client's Play.Data, and the server's
 * account through play.Seeded, so each change is checked on both sides. Most tests end by
 * asserting that StandIn.Errors is empty.
 */
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The storage tab (cangku_panel, PlayerStorage): its four bags and what their slots and buttons
/// open (J32-J41). The seed account "hero" holds ten bag pieces (204-213, 210 locked), three
/// expansion cards, two skill books (260503 for a skill not learned, 260502 for one learned) and
/// two reserves (106, 107).
/// </summary>
[Collection("Game")]
public class StorageTests
{
    /// <summary>
    /// Scene-object paths used by the taps and reads below; panels made at run time carry "(Clone)"
    /// in their names, and the bag paths are built on Cangku, so moving the tab changes them all
    /// together.
    /// </summary>
    const string Bar = "bottomCanvas/bottom_panel/bottom_main/";
    const string Cangku = "Canvas/container/cangku_panel/";
    const string EquipBag = Cangku + "content/EquipBagPanel(Clone)/";
    const string Details = "bottomCanvas/equipmentDetailsPanel/";
    const string Tips = "bottomCanvas/tips_panel(Clone)/content/";
    const string AllSell = "bottomCanvas/Allsell_panel(Clone)/";
    const string SkillBag = Cangku + "content/SkillBagPanel(Clone)/";
    const string MemberBag = Cangku + "content/MemberBagPanel(Clone)/";
    const string ItemBag = Cangku + "content/ItemBagPanel(Clone)/scrollView/content/";
    const string BuyPanel = "bottomCanvas/buyPanel(Clone)_equip/content/";
    const string BuyExpend = "bottomCanvas/buyExpend(Clone)/content/";
    const string SkillInfo = "bottomCanvas/wuxueInfo(Clone)/info_panel/";
    const string PropInfo = "bottomCanvas/propInfo(Clone)/info_panel/";

    /// <summary>
    /// The setup action goes to Play before Login, so any seed value it changes is what the client
    /// loads. The wait checks two things: "10/50", meaning ten pieces in a fifty-place bag, and
    /// member 106, a reserve, so tests that open the member bag find it filled.
    /// </summary>
    static Play Storage(System.Action<Server> setup = null)
    {
        Play play = new Play(setup).Login();
        play.Tap(Bar + "btn_cangku");
        play.Until(() => Play.Text(EquipBag + "bottom/num") == "10/50" && Play.Data.memberMap.ContainsKey(106), "the equipment bag and the reserves");
        return play;
    }

    /// <summary>
    /// Returns the InputField's displayed text rather than a parsed number, so the tests see what
    /// the panel's clamping wrote back into the field.
    /// </summary>
    static string Count()
    {
        return StandIn.Find(PropInfo + "select_num").GetComponent<UnityEngine.UI.InputField>().text;
    }

    /// <summary>
    /// Sums num over every stack with the code, so split stacks count together and a code the
    /// player lacks gives 0.
    /// </summary>
    static int Held(int code)
    {
        return Play.Data.propList.Where(p => p.code == code).Sum(p => p.num);
    }

    /// <summary>The server's skills table with the success rate of 金钟罩 (code 17) set.</summary>
    static void StudyRate(Server server, int rate)
    {
        // Only the exact text "success_rate":60000 is replaced, and only in the server's copy; the
        // client's table is untouched, which is why the info panel still reads 60% in
        // LearnASkillFromABook. Since 60000 shows as 60%, a rate of 100000 makes study succeed and
        // 0 makes it fail in the tests below.
        string table = File.ReadAllText(Path.Combine(server.Tables.Dir, "skills.txt"));
        server.SetTable("skills", "1", table.Replace("\"success_rate\":60000", "\"success_rate\":" + rate));
    }

    [Fact]
    public void BrowseAndSortTheBags()
    {
        using (var play = Storage())
        {
            // The bag lays out one slot per place of capacity, so equi_10 exists but is empty,
            // while the ten seed pieces fill equi_0 to equi_9.
            Assert.NotNull(StandIn.Find(EquipBag + "scrollView/content/equi_9/obj/icon"));
            Assert.Null(StandIn.Find(EquipBag + "scrollView/content/equi_10/obj/icon"));
            // Each sort opens sortPanel_1 through btnSort_0 first. Sorting by score puts 213 first
            // and leaves grades non-increasing; sorting by part leaves pos non-decreasing.
            play.Tap(EquipBag + "bottom/btnSort_0");
            play.Tap(EquipBag + "bottom/sortPanel_1/movePanel/btn_score");
            Assert.Equal(213, Play.Data.equipmentList[0].id);
            Assert.True(Play.Data.equipmentList.Zip(Play.Data.equipmentList.Skip(1), (a, b) => a.grade >= b.grade).All(x => x));
            play.Tap(EquipBag + "bottom/btnSort_0");
            play.Tap(EquipBag + "bottom/sortPanel_1/movePanel/btn_part");
            Assert.True(Play.Data.equipmentList.Zip(Play.Data.equipmentList.Skip(1), (a, b) => a.pos <= b.pos).All(x => x));

            // btn_2 opens the skill bag: two books, each icon sprite named after its book code
            // (DJ260502 in skill_1), and nothing past skill_1.
            play.Tap(Cangku + "top/btn_panel/btn_2");
            string skillBag = Cangku + "content/SkillBagPanel(Clone)/";
            Assert.Equal("2/50", Play.Text(skillBag + "bottom/num"));
            Assert.NotNull(StandIn.Find(skillBag + "scrollView/content/skill_1/obj/icon"));
            Assert.Equal("DJ260502", StandIn.Find(skillBag + "scrollView/content/skill_1/obj/icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Null(StandIn.Find(skillBag + "scrollView/content/skill_2/obj/icon"));

            play.Tap(Cangku + "top/btn_panel/btn_3");
            string memberBag = Cangku + "content/MemberBagPanel(Clone)/";
            Assert.Equal("6/50", Play.Text(memberBag + "bottom/num"));
            play.Tap(memberBag + "bottom/btnSort_0");
            // Sorting by level gives this order of names; member_0 carries the on-duty label and
            // member_4 carries none.
            play.Tap(memberBag + "bottom/sortPanel_1/movePanel/btn_level");
            Assert.Equal(new[] { "铁无心", "白露", "韩三石", "温如玉", "方小鱼", "陈阿牛" },
                Enumerable.Range(0, 6).Select(i => Play.Text(memberBag + "scrollView/content/member_" + i + "/name")).ToArray());
            Assert.Equal("上阵中", Play.Text(memberBag + "scrollView/content/member_0/Text"));
            Assert.Null(Play.Text(memberBag + "scrollView/content/member_4/Text"));

            // The item bag shows ten stacks, with the three expansion cards in prop_0.
            play.Tap(Cangku + "top/btn_panel/btn_4");
            string itemBag = Cangku + "content/ItemBagPanel(Clone)/scrollView/content/";
            Assert.Equal("3", Play.Text(itemBag + "prop_0/obj/num"));
            Assert.Equal(10, StandIn.Find(itemBag).transform.childCount);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void SellEquipmentOneOrAllOfAQuality()
    {
        using (var play = Storage())
        {
            // Tapping a slot opens the details panel, whose buttons carry the piece id
            // (btnSell_204). Confirming the tip sells it: silver goes from 100000 to 100900, the
            // count from 10/50 to 9/50, and the details panel closes.
            play.Tap(EquipBag + "scrollView/content/equi_0");
            play.Tap(Details + "btn_panel_2/btnSell_204");
            Assert.Equal("确定卖出物品,获得900银两?", Play.Text(Tips + "title"));
            play.Tap(Tips + "btnSave");
            play.Until(() => Play.Shows("出售了1件装备,获得了900银两"), "the sale");
            Assert.Equal(100900, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.DoesNotContain(Play.Data.equipmentList, e => e.id == 204);
            Assert.Equal("9/50", Play.Text(EquipBag + "bottom/num"));
            Assert.Null(StandIn.Find(Details));

            // The one-click sale lists qualities as item_N; item_1 sells four pieces for 400 in
            // total, so silver goes from 100900 to 101300 and five pieces remain. The bag count is
            // awaited on its own because the toast can show before the bag reloads, and the
            // lobby's silver text is checked after switching tabs.
            play.Tap(EquipBag + "bottom/btnSale_sell");
            Assert.Equal("一键卖出", Play.Text(AllSell + "bg_panel_mid/label"));
            play.Tap(AllSell + "content/item_1");
            play.Tap(AllSell + "btnOk");
            play.Until(() => Play.Shows("出售了4件装备,获得了400银两"), "the sale of the plain pieces");
            play.Until(() => Play.Text(EquipBag + "bottom/num") == "5/50", "the bag reloaded");
            Assert.Equal(101300, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal(new[] { 205, 206, 208, 210, 213 }, Play.Data.equipmentList.Select(e => e.id).ToArray());
            Assert.Equal(101300, play.Seeded().silver);
            play.Tap(Bar + "btn_shouye");
            Assert.Equal("101300", Play.Text(Play.Lobby + "/shouyeContainer/top_panel/bg/sliverText"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void DismantleEquipmentOneOrAllOfAQuality()
    {
        using (var play = Storage())
        {
            // equi_1 holds piece 205, a +1 quality-4 piece. Dismantling it gives four 260101 and
            // four 260125, taking the seed's 6 and 20 to 10 and 24.
            play.Tap(EquipBag + "scrollView/content/equi_1");
            play.Tap(Details + "btn_panel_2/btnResolver_205");
            Assert.Equal("确定分解装备,获得材料?", Play.Text(Tips + "title"));
            play.Tap(Tips + "btnSave");
            play.Until(() => Play.Shows("铁矿石*4") && Play.Shows("强化石*4") && Held(260101) == 10 && Held(260125) == 24, "the materials of a +1 quality-4 piece");
            Assert.DoesNotContain(Play.Data.equipmentList, e => e.id == 205);

            // The one-click dismantle of item_2 removes only piece 208 and adds two 260101, so ore
            // goes from 10 to 12 and the bag from 9 to 8 pieces.
            play.Tap(EquipBag + "bottom/btnDisassembled_resolve");
            Assert.Equal("一键拆解", Play.Text(AllSell + "bg_panel_mid/label"));
            play.Tap(AllSell + "content/item_2");
            play.Tap(AllSell + "btnOk");
            play.Until(() => Play.Shows("铁矿石*2") && Play.Text(EquipBag + "bottom/num") == "8/50" && Held(260101) == 12, "the quality-2 piece dismantled");
            Assert.DoesNotContain(Play.Data.equipmentList, e => e.id == 208);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void LockedPieceIsNeitherSoldNorDismantled()
    {
        using (var play = Storage())
        {
            // equi_6 holds the locked piece 210. Selling it shows the locked toast on the details
            // panel, and dismantling does nothing; after play.Wait(1) the piece is still on client
            // and server, and silver is still 100000.
            play.Tap(EquipBag + "scrollView/content/equi_6");
            play.Tap(Details + "btn_panel_2/btnSell_210");
            play.Tap(Tips + "btnSave");
            Assert.Equal("装备被锁定", Play.Text(Details + "toast/Text"));
            play.Tap(Details + "btn_panel_2/btnResolver_210");
            play.Tap(Tips + "btnSave");
            play.Wait(1);
            Assert.Contains(Play.Data.equipmentList, e => e.id == 210);
            Assert.Contains(play.Seeded().equips, e => e.id == 210);
            Assert.Equal(100000, Play.Data.GameProperty.GetIntValue("silver"));
        }
    }

    [Fact]
    public void TickedTipsAreNotAskedAgain()
    {
        using (var play = Storage())
        {
            // Ticking the tips box before confirming clears Config.Instance.Tips_Sell. The next
            // sale then goes through with no tip; that is 205, now in equi_0 because 204 has left.
            // Silver ends at 100000 + 900 + 1600.
            play.Tap(EquipBag + "scrollView/content/equi_0");
            play.Tap(Details + "btn_panel_2/btnSell_204");
            play.Tap(Tips + "tips");
            play.Tap(Tips + "btnSave");
            Assert.False(Config.Instance.Tips_Sell);
            play.Tap(EquipBag + "scrollView/content/equi_0");
            play.Tap(Details + "btn_panel_2/btnSell_205");
            Assert.Null(StandIn.Find(Tips));
            play.Until(() => Play.Data.GameProperty.GetIntValue("silver") == 100000 + 900 + 1600, "both sales");

            // The same holds for dismantling through Tips_Resolve. Pieces 206 and 207 add 5 and 1
            // ore to the seed's 6, giving 12, and four pieces are gone, leaving 10 - 4 = 6.
            play.Tap(EquipBag + "scrollView/content/equi_0");
            play.Tap(Details + "btn_panel_2/btnResolver_206");
            play.Tap(Tips + "tips");
            play.Tap(Tips + "btnSave");
            Assert.False(Config.Instance.Tips_Resolve);
            play.Tap(EquipBag + "scrollView/content/equi_0");
            play.Tap(Details + "btn_panel_2/btnResolver_207");
            Assert.Null(StandIn.Find(Tips));
            play.Until(() => Held(260101) == 6 + 5 + 1, "both pieces dismantled");
            Assert.Equal(6, Play.Data.equipmentList.Count);
        }
    }

    [Fact]
    public void ExpandABagWithCards()
    {
        using (var play = Storage())
        {
            // The expansion panel starts at one card, and btnAdd makes it two. Confirming raises
            // capacity from 50 to 52, with one slot object per place, and spends cards from 3 down
            // to 1; the server stores 52 as equipmentNum.
            play.Tap(EquipBag + "bottom/bt_expend_equip");
            Assert.Equal("消耗扩展卡增加装备仓库容量", Play.Text(BuyPanel + "description"));
            Assert.Equal("需要消耗1张扩展卡", Play.Text(BuyPanel + "cp_text"));
            play.Tap(BuyPanel + "select_num/btnAdd");
            Assert.Equal("需要消耗2张扩展卡", Play.Text(BuyPanel + "cp_text"));
            play.Tap(BuyPanel + "btnOk");
            play.Until(() => Play.Text(EquipBag + "bottom/num") == "10/52", "the bigger bag");
            Assert.Equal(52, Play.Data.GameProperty.GetIntValue("equipmentNum"));
            Assert.Equal(52, StandIn.Find(EquipBag + "scrollView/content").transform.childCount);
            play.Until(() => Held(260122) == 1, "the cards spent");
            Assert.Equal(52, play.Seeded().equipmentNum);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void TooFewCardsLeadToBuyingCards()
    {
        using (var play = Storage())
        {
            // Three btnAdd taps ask for 4 cards against the 3 held, and the count is shown in red.
            // OK then closes this panel and opens the card-purchase panel with a toast instead.
            play.Tap(EquipBag + "bottom/bt_expend_equip");
            for (int i = 0; i < 3; i++) play.Tap(BuyPanel + "select_num/btnAdd");
            Assert.Equal("需要消耗<color=red>4</color>张扩展卡", Play.Text(BuyPanel + "cp_text"));
            play.Tap(BuyPanel + "btnOk");
            Assert.Null(StandIn.Find(BuyPanel));
            Assert.Equal("扩展卡不足,请购买", Play.Text("bottomCanvas/buyExpend(Clone)/toast/Text"));

            // Each card costs 10 acer, so two cost 20: acer goes from 500 to 480 and cards from 3
            // to 5. Capacity stays 50, so buying cards does not expand the bag.
            Assert.Equal("需要消耗10元宝", Play.Text(BuyExpend + "cp_text"));
            play.Tap(BuyExpend + "select_num/btnAdd");
            Assert.Equal("需要消耗20元宝", Play.Text(BuyExpend + "cp_text"));
            play.Tap(BuyExpend + "btnOk");
            play.Until(() => Play.Shows("购买成功") && Held(260122) == 5, "two cards bought");
            Assert.Equal(480, Play.Data.GameProperty.GetIntValue("acer"));
            Assert.Equal(480, play.Seeded().acer);
            Assert.Equal(50, Play.Data.GameProperty.GetIntValue("equipmentNum"));
        }
    }

    [Fact]
    public void CardsNeedTheAcer()
    {
        // The seed holds 15 acer, below the 20 that two cards cost. The purchase is refused with a
        // prompt, its panel closes, and neither the cards nor the server's acer change.
        using (var play = Storage(s => Play.Seeded(s).acer = 15))
        {
            play.Tap(EquipBag + "bottom/bt_expend_equip");
            for (int i = 0; i < 3; i++) play.Tap(BuyPanel + "select_num/btnAdd");
            play.Tap(BuyPanel + "btnOk");
            play.Tap(BuyExpend + "select_num/btnAdd");
            play.Tap(BuyExpend + "btnOk");
            Assert.True(Play.Shows("元宝不足,请充值！"));
            Assert.Null(StandIn.Find(BuyExpend));
            play.Wait(1);
            Assert.Equal(3, Held(260122));
            Assert.Equal(15, play.Seeded().acer);
        }
    }

    [Fact]
    public void LearnASkillFromABook()
    {
        // skill_0 is book 260503, whose skill 17 is not yet learned. Success adds skill 17 to the
        // client and to member 101 on the server, uses up the book, and drops the bag from 2/50 to
        // 1/50.
        using (var play = Storage(s => StudyRate(s, 100000)))
        {
            play.Tap(Cangku + "top/btn_panel/btn_2");
            play.Tap(SkillBag + "scrollView/content/skill_0");
            Assert.Equal("<color=#0096FF>金钟罩秘籍</color>", Play.Text(SkillInfo + "itemName"));
            Assert.Equal("学习成功几率:60%\n【拳掌】", Play.Text(SkillInfo + "effect"));
            play.Tap(SkillInfo + "btnStudy");
            play.Until(() => Play.Shows("你学会一样新技能"), "the skill learned");
            Assert.True(Play.Data.skillData.ContainsKey(17));
            Assert.Equal(0, Held(260503));
            Assert.Equal("1/50", Play.Text(SkillBag + "bottom/num"));
            Assert.Contains(play.Seeded().FindMember(101).skills, k => k.code == 17);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void StudyFailsOrIsRefused()
    {
        // At rate 0 the study fails, yet book 260503 is still spent on both sides. skill_0 then
        // holds 260502, whose skill is already known, so that study is refused and the book stays.
        using (var play = Storage(s => StudyRate(s, 0)))
        {
            play.Tap(Cangku + "top/btn_panel/btn_2");
            play.Tap(SkillBag + "scrollView/content/skill_0");
            play.Tap(SkillInfo + "btnStudy");
            play.Until(() => Play.Shows("习武失败"), "the failed study (10025)");
            Assert.False(Play.Data.skillData.ContainsKey(17));
            Assert.Equal(0, Held(260503));
            Assert.DoesNotContain(play.Seeded().items, i => i.code == 260503);

            play.Tap(SkillBag + "scrollView/content/skill_0");
            play.Tap(SkillInfo + "btnStudy");
            play.Until(() => Play.Shows("已经学会这门武学"), "a known skill refused");
            Assert.Equal(1, Held(260502));
            Assert.Contains(play.Seeded().items, i => i.code == 260502);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void TurnSkillBooksIntoSilver()
    {
        using (var play = Storage())
        {
            // btnLearn on the skill info sells the book for 1000 silver, taking silver from 100000
            // to 101000 and the bag to 1/50. The bag's own btnLearn_learn opens the one-click
            // panel, where item_2 turns the remaining books into 500 more: 101500 on client and
            // server.
            play.Tap(Cangku + "top/btn_panel/btn_2");
            play.Tap(SkillBag + "scrollView/content/skill_0");
            play.Tap(SkillInfo + "btnLearn");
            Assert.Equal("确定卖出物品,获得1000银两?", Play.Text(Tips + "title"));
            play.Tap(Tips + "btnSave");
            play.Until(() => Play.Shows("获得1000银两") && Play.Text(SkillBag + "bottom/num") == "1/50", "one book turned into silver");
            Assert.Equal(101000, Play.Data.GameProperty.GetIntValue("silver"));

            play.Tap(SkillBag + "bottom/btnLearn_learn");
            play.Tap(AllSell + "content/item_2");
            play.Tap(AllSell + "btnOk");
            play.Until(() => Play.Shows("获得500银两") && Play.Text(SkillBag + "bottom/num") == "0/50", "the quality-2 books turned into silver");
            Assert.Equal(101500, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal(101500, play.Seeded().silver);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void DismissAReserveMember()
    {
        using (var play = Storage())
        {
            // The panel opened from member 102's head shows no delete button. Member 106 in
            // member_4 does have one; confirming its tip removes it from client and server, and
            // the count goes from 6/50 to 5/50.
            play.Tap(Cangku + "top/btn_panel/btn_3");
            play.Tap(MemberBag + "scrollView/content/member_0/headPanel/head(Clone)_102");
            Assert.Null(StandIn.Find("bottomCanvas/moreProPanel/btn_delete_102"));
            play.Tap("bottomCanvas/moreProPanel/btn_close");

            play.Tap(MemberBag + "scrollView/content/member_4/headPanel/head(Clone)_106");
            Assert.Equal("方小鱼", Play.Text("bottomCanvas/moreProPanel/name_text"));
            play.Tap("bottomCanvas/moreProPanel/btn_delete_106");
            Assert.Equal("归隐成员，成员将永久消失，是否继续?", Play.Text(Tips + "title"));
            play.Tap(Tips + "btnSave");
            play.Until(() => Play.Shows("归隐成功"), "the member dismissed");
            Assert.False(Play.Data.memberMap.ContainsKey(106));
            Assert.Equal("5/50", Play.Text(MemberBag + "bottom/num"));
            Assert.Null(play.Seeded().FindMember(106));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void SellItems()
    {
        using (var play = Storage())
        {
            // prop_2 is ore 260101, with 6 held, priced 20 and without a use button. Each btn_max
            // tap raised the count by one from 1, so two taps sell 3 for 60 silver and leave a
            // stack of 3.
            play.Tap(Cangku + "top/btn_panel/btn_4");
            play.Tap(ItemBag + "prop_2");
            Assert.Equal("价格:20", Play.Text(PropInfo + "price/Text"));
            Assert.Null(StandIn.Find(PropInfo + "btnUse"));
            play.Tap(PropInfo + "select_num/btn_max");
            play.Tap(PropInfo + "select_num/btn_max");
            play.Tap(PropInfo + "btnSell");
            play.Until(() => Play.Shows("获得60银两") && Play.Text(ItemBag + "prop_2/obj/num") == "3", "three ores sold");
            Assert.Equal(100060, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal(3, play.Seeded().items.Find(i => i.code == 260101).num);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ItemCountStaysWithinTheStack()
    {
        using (var play = Storage())
        {
            // The count is held within 1 to 6 for this stack: a typed 9 becomes 6, btn_max stops
            // at 6, and btn_min stops at 1. Non-numeric text gives a toast and leaves the count at
            // 1. Selling with an empty field keeps the panel open and sells nothing, so the seed's
            // 6 remain.
            play.Tap(Cangku + "top/btn_panel/btn_4");
            play.Tap(ItemBag + "prop_2");
            play.Type(PropInfo + "select_num", "9");
            Assert.Equal("6", Count());
            play.Tap(PropInfo + "select_num/btn_max");
            Assert.Equal("6", Count());
            play.Type(PropInfo + "select_num", "1");
            play.Tap(PropInfo + "select_num/btn_min");
            Assert.Equal("1", Count());
            play.Type(PropInfo + "select_num", "x");
            Assert.Equal("请输入数字", Play.Text("bottomCanvas/propInfo(Clone)/toast/Text"));
            play.Tap(PropInfo + "select_num/btn_min");
            Assert.Equal("1", Count());
            play.Type(PropInfo + "select_num", "");
            play.Tap(PropInfo + "btnSell");
            Assert.NotNull(StandIn.Find(PropInfo));
            play.Wait(1);
            Assert.Equal(6, Held(260101));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void UseChivalryTokenAndGiftPack()
    {
        using (var play = Storage())
        {
            // prop_8 is a stack of two tokens. An empty count uses nothing; a count of 1 adds 30
            // to chivalrous, taking it from 100 to 130 on both sides, and leaves one token.
            play.Tap(Cangku + "top/btn_panel/btn_4");
            play.Tap(ItemBag + "prop_8");
            Assert.Equal("<color=#00FF00>侠义令</color>", Play.Text(PropInfo + "itemName"));
            play.Type(PropInfo + "select_num", "");
            play.Tap(PropInfo + "btnUse");
            Assert.NotNull(StandIn.Find(PropInfo));
            play.Type(PropInfo + "select_num", "1");
            play.Tap(PropInfo + "btnUse");
            play.Until(() => Play.Shows("获得30点侠义值") && Play.Text(ItemBag + "prop_8/obj/num") == "1", "the token used");
            Assert.Equal(130, Play.Data.GameProperty.GetIntValue("chivalrous"));
            Assert.Equal(130, play.Seeded().chivalrous);

            // prop_9 is the gift 260402. Opening it spends the gift and adds five 260125 (20 to
            // 25) and two 260301, bringing that stack to 7.
            play.Tap(ItemBag + "prop_9");
            play.Tap(PropInfo + "btnUse");
            play.Until(() => Play.Shows("强化石*5") && Play.Shows("小还丹*2"), "the gift opened");
            play.Until(() => Held(260125) == 25 && Held(260301) == 7 && Held(260402) == 0, "the gift's contents");
            Assert.Empty(StandIn.Errors);
        }
    }
}
