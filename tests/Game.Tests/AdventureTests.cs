/*
 * End-to-end tests of the adventure tab and its chat, run through Play against the server objects
 * the tests can reach directly. Each test taps paths under the map, battle and bottom panels,
 * waits on conditions with Until, and checks the screen against both the server's Player record
 * and the client's Play.Data. Open logs in as hero, applying an optional change to the hero's
 * Player first. It also swaps in a StringWriter as the server log, so Requests can count answered
 * actions, and waits for the map. Most tests end by asserting that StandIn.Errors is empty.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class AdventureTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/scrollView/";
    const string Page = "Canvas/container/chuangdang_panel/";
    const string Map = Page + "chuangdangContainer/map_panel/scrollview/content/";
    const string Chivalry = Page + "chuangdangContainer/info_panel/top_intfo/text";
    const string Bottom = Page + "chuangdangContainer/info_panel/bottom_info/";
    const string Chat = Bottom + "chat_panel/";
    const string Buttons = Bottom + "battleBtnGroup/";
    /// <summary>
    /// "(Clone)" is the name Unity gives an instantiated prefab, so the battle, tips and settings
    /// paths exist only while those panels are open.
    /// </summary>
    const string Battle = Page + "chuangdangContainer/attack_panel/attack(Clone)/";
    const string Tips = "bottomCanvas/tips_panel(Clone)/";
    const string Settings = "bottomCanvas/battle_set_panel(Clone)/content/";

    /// <summary>Logs in as hero (after setup on the hero's player), opens the adventure tab and logs the server's requests.</summary>
    static Play Open(Action<Player> setup = null)
    {
        // The lambda forwards to setup only when one is given; a null setup leaves the seeded
        // world as it is.
        var play = new Play(s => { if (setup != null) setup(s.World.FindAccount("hero").player); });
        // Set before Login, so the log holds the requests from login on and Requests counts within
        // this session only.
        play.Server.Log = new StringWriter();
        play.Login();
        play.Tap("bottomCanvas/bottom_panel/bottom_main/btn_chuangdang");
        play.Until(() => StandIn.Find(Map + "1") != null, "the map");
        // One more frame after chapter 1's node appears, so the first tap of a test does not land
        // in the same frame the map was built.
        play.Frame();
        return play;
    }

    /// <summary>Hero's chapter 2 reached: chapter 1's node is unlocked, with its sweep.</summary>
    static void Chapter2(Player hero)
    {
        // The same state ChapterIsClearedByItsLastBarrier reaches by winning 10006: maxwarcode
        // 10007 and stat group 2, which shows the sweep button under map node 2.
        hero.maxwarcode = hero.lastwarcode = 10007;
        hero.pass_num = 0;
        hero.stat = new Stat { groupid = 2 };
    }

    static Player Player(Play play, string user = "hero")
    {
        return play.Server.World.FindAccount(user).player;
    }

    /// <summary>How many requests of the action the server has answered.</summary>
    static int Requests(Play play, string action)
    {
        // Matches the action name followed by a space at the start of a line, so a longer action
        // name that starts with the same letters is not counted too.
        return play.Server.Log.ToString().Split('\n').Count(line => line.StartsWith(action + " "));
    }

    static void Showing(string text)
    {
        // On failure the message carries the screen dump and the logged errors, so a missing text
        // can be diagnosed from the test output alone.
        Assert.True(Play.Shows(text), "Not shown: " + text + "\n" + StandIn.Screen() + string.Join("\n", StandIn.Errors));
    }

    static GsBattle Fight
    {
        // Null while Play.Data.atkObj is null, otherwise the GsBattle on it; each access reads the
        // battle afresh.
        get { return Play.Data.atkObj == null ? null : Play.Data.atkObj.GetComponent<GsBattle>(); }
    }

    static string[] Lines(string layoutGroup)
    {
        // The texts of every Text under the layout group, in the order GetComponentsInChildren
        // gives; used for the battle log and the chat lines.
        return StandIn.Find(layoutGroup).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    [Fact]
    public void RankAndWulinAreNotOpen()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Tap(Lobby + "btn_rank");
            Showing("UIManager/toast/Text: 未开放");
            // The 2.1-second wait lets the first toast's time pass, so the second Showing is not
            // met by a leftover toast.
            play.Wait(2.1f);
            play.Tap(Lobby + "content/btn_wulin");
            Showing("UIManager/toast/Text: 未开放");
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void StageIsFoughtAndReplayedToItsResult()
    {
        using (var play = Open())
        {
            // Fresh hero: stage 10003 shows one of three passes, chivalry is at 100%, and node 2's
            // first instance is greyed.
            Assert.Equal("1/3", Play.Text(Map + "1/ins_10003/instance_count/count_text"));
            Assert.Equal("100%", Play.Text(Chivalry));
            Assert.Equal(Color.gray, StandIn.Find(Map + "2/instance_1").GetComponent<Image>().color);
            play.Tap(Map + "1/ins_10003");
            // Waits for a fight that exists and is still playing, so the checks below see the
            // running battle: the attack marker on the stage and the battle map.
            play.Until(() => Fight != null && !Fight.isOver, "the battle playing");
            Assert.NotNull(StandIn.Find(Map + "1/ins_10003/att_ani"));
            Assert.NotNull(StandIn.Find(Battle + "itemPanel/img_bg_1/battle_map_2(Clone)"));
            Assert.Equal(25 + 5 + 2, StandIn.Find(Battle + "itemPanel").transform.childCount);

            // A second stage tapped mid-fight is refused on the client, with no new request:
            // getWarLog is still counted once.
            play.Tap(Map + "1/ins_10002");
            Showing("上一场战斗还在持续着....");
            Assert.Equal(1, Requests(play, "getWarLog"));

            // The larger limit passed to Until gives the replay room to finish.
            play.Until(() => Fight.isOver, "the battle's end", 300);
            Player hero = Player(play);
            Assert.NotNull(StandIn.Find(Battle + "warResult/winner"));
            Assert.Null(StandIn.Find(Map + "1/ins_10003/att_ani"));
            // One win moves passes from 1 to 2 on screen, in GameProperty and on the server, and
            // costs 5 chivalry: 100 becomes 95.
            Assert.Equal("2/3", Play.Text(Map + "1/ins_10003/instance_count/count_text"));
            Assert.Equal(2, Play.Data.GameProperty.GetIntValue("pass_num"));
            Assert.Equal(2, hero.pass_num);
            Assert.Equal("95%", Play.Text(Chivalry));
            Assert.Equal(95, hero.chivalrous);
            // Client and server agree on silver and on member 102's experience after the rewards.
            Assert.Equal(hero.silver, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.True(hero.silver > 100000);
            Assert.Equal(hero.members.Find(m => m.id == 102).exp, Play.Data.memberMap[102].exp);
            string[] log = Lines(Bottom + "log_panel/log_scrollView/layoutGroup");
            Assert.Contains(log, line => line.Contains("使用了普通攻击对"));
            Assert.Contains("<color=green>你获的了胜利</color>", log);
            play.Tap(Battle + "btnClose");
            // Closing the result removes the battle panel and the bottom bar's mask.
            Assert.Null(StandIn.Find(Battle));
            Assert.Null(StandIn.Find("bottomCanvas/bottom_panel/bottom_main/mask"));
            Assert.Empty(StandIn.Errors);

            // Two more wins pass the barrier: the next one opens.
            for (int i = 0; i < 2; i++)
            {
                play.Tap(Map + "1/ins_10003");
                play.Until(() => Fight.isOver, "the battle's end", 300);
            }
            // Three wins on 10003 fill its 3 passes and move maxwarcode to 10004, whose stage on
            // node 2 starts at 0/3.
            Assert.Equal(10004, Play.Data.GameProperty.GetIntValue("maxwarcode"));
            Assert.Equal(10004, hero.maxwarcode);
            Assert.Equal("0/3", Play.Text(Map + "2/ins_10004/instance_count/count_text"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChapterIsClearedByItsLastBarrier()
    {
        using (var play = Open(hero =>
        {
            // Two passes on 10006 make this single win the third, as in the loop of
            // StageIsFoughtAndReplayedToItsResult, which clears the chapter.
            hero.maxwarcode = hero.lastwarcode = 10006;
            hero.pass_num = 2;
            hero.stat = new Stat { type1num = 3, type2num = 1, type3num = 1, groupid = 1 };
        }))
        {
            Assert.NotNull(StandIn.Find(Map + "2/lock/lock"));
            // Bag size before the fight; clearing adds one equip, which is checked against the
            // server's newest equip.
            int bag = Play.Data.equipData.Count;
            play.Tap(Map + "2/ins_10006");
            play.Until(() => Fight.isOver, "the battle's end", 300);
            Player hero = Player(play);
            Assert.Equal(10007, Play.Data.GameProperty.GetIntValue("maxwarcode"));
            Assert.Equal(10007, hero.maxwarcode);
            Assert.Equal(2, hero.stat.groupid);
            // The lock on node 2 gives way to its sweep button.
            Assert.Null(StandIn.Find(Map + "2/lock/lock"));
            Assert.NotNull(StandIn.Find(Map + "2/lock/unlock/saodang_1"));
            Assert.Equal("0/3", Play.Text(Map + "3/ins_10007/instance_count/count_text"));
            Equip piece = hero.equips.Last();
            Assert.Equal(bag + 1, Play.Data.equipData.Count);
            Assert.Equal(piece.code, Play.Data.equipData[piece.id].code);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ClearedChapterMovesTheMapWindowOn()
    {
        // Play is built directly rather than through Open, because the map tables must be extended
        // after login but before the tab opens.
        using (var play = new Play(s =>
        {
            Player hero = s.World.FindAccount("hero").player;
            hero.maxwarcode = hero.lastwarcode = 10024;
            hero.pass_num = 3;
            hero.stat = new Stat { type1num = 3, type2num = 1, type3num = 1, groupid = 4 };
        }))
        {
            play.Login();
            // Six chapters: the three of the tables again as chapters 4 to 6.
            foreach (var b in Play.Data.barrierCfgMap.Values.ToList())
            {
                Play.Data.barrierCfgMap.Add(b.code + 18, new Assets.Scripts.Game.Framework.zBarrier { code = b.code + 18, groupid = b.groupid + 3, name = b.name, icon = b.icon, pass_num = b.pass_num, type = b.type });
                Play.Data.barrierGroupCfgMap[b.groupid + 3] = Play.Data.barrierGroupCfgMap[b.groupid];
            }
            play.Tap("bottomCanvas/bottom_panel/bottom_main/btn_chuangdang");
            play.Until(() => StandIn.Find(Map + "12") != null, "chapter 6 on the map");
            play.Frame();
            Transform content = StandIn.Find(Map.TrimEnd('/')).transform;
            // Ten nodes, named 12 down to 3 (Range(3, 10) reversed), so with six chapters the
            // window has moved off the first two nodes.
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(k => k.ToString()), Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name));
            // The client moves maxwarcode from the hero's fully passed 10024 on to 10025.
            Assert.Equal(10025, Play.Data.GameProperty.GetIntValue("maxwarcode"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void StageWithNobodyInTheLineupEndsAtOnceLost()
    {
        // With every member's place at 0 the lineup is empty.
        using (var play = Open(hero => hero.members.ForEach(m => m.place = 0)))
        {
            play.Tap(Map + "1/ins_10003");
            play.Until(() => Fight != null && Fight.isOver, "the battle's end");
            Assert.NotNull(StandIn.Find(Battle + "warResult/failurer"));
            // A loss leaves the pass count at 1/3.
            Assert.Equal("1/3", Play.Text(Map + "1/ins_10003/instance_count/count_text"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void StageNeedsChivalryAndACooldown()
    {
        // 10 chivalry covers two fights at 5 each, traced below: 10 to 5, a server refusal, then 5
        // to 0.
        using (var play = Open(hero => hero.chivalrous = 10))
        {
            play.Tap(Map + "1/ins_10003");
            play.Until(() => Fight.isOver, "the battle's end", 300);
            Assert.Equal("5%", Play.Text(Chivalry));

            // Spent elsewhere: the server answers 10082.
            Player(play).chivalrous = 0;
            play.Tap(Map + "1/ins_10003");
            Showing("UIManager/toast/Text: 侠义值不够,你该休息了,明日再来吧!");
            // The refusal also plays the clip named failure on the page's AudioSource.
            Assert.Equal("failure", StandIn.Find(Page).GetComponent<AudioSource>().clip.name);
            // A tap straight after the refusal hits the cooldown and sends nothing: getWarLog
            // stays at 2, the won fight and the refused one.
            play.Tap(Map + "1/ins_10003");
            Showing("战斗冷却中。。。");
            Assert.Equal(2, Requests(play, "getWarLog"));

            // Restoring 5 on the server and waiting one second lets the cooldown lapse before the
            // next fight.
            Player(play).chivalrous = 5;
            play.Wait(1);
            play.Tap(Map + "1/ins_10003");
            play.Until(() => Fight.isOver, "the battle's end", 300);
            Assert.Equal("0%", Play.Text(Chivalry));
            // With 0% shown, the client refuses on its own: the same toast, but getWarLog stays at
            // 3.
            play.Tap(Map + "1/ins_10003");
            Showing("UIManager/toast/Text: 侠义值不够,你该休息了,明日再来吧!");
            Assert.Equal(3, Requests(play, "getWarLog"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChapterIsSweptForItsAcerCost()
    {
        using (var play = Open(Chapter2))
        {
            play.Tap(Map + "2/lock/unlock/saodang_1");
            // The first sweep costs 20, shown in the confirmation dialog.
            Assert.Equal("你将花费20元宝,是否继续?", Play.Text(Tips + "content/title"));
            play.Tap(Tips + "content/btnSave");
            Player hero = Player(play);
            Showing("花费20元宝");
            Showing("获得银两：520");
            // 480 acer are left after paying 20, on client and server, and one sweep is counted.
            Assert.Equal(480, Play.Data.GameProperty.GetIntValue("acer"));
            Assert.Equal(480, hero.acer);
            Assert.Equal(1, hero.quickfightnum);
            Assert.Equal(hero.silver, Play.Data.GameProperty.GetIntValue("silver"));
            Equip piece = hero.equips.Last();
            Assert.Equal(piece.code, Play.Data.equipData[piece.id].code);

            play.Tap(Map + "2/lock/unlock/saodang_1");
            // The next sweep of the chapter costs 25, 5 more than the first.
            Assert.Equal("你将花费25元宝,是否继续?", Play.Text(Tips + "content/title"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void SweepNeedsMoreAcerThanItsCost()
    {
        // Exactly the 20 the first sweep costs, which is refused: the check needs more than the
        // cost.
        using (var play = Open(hero => { Chapter2(hero); hero.acer = 20; }))
        {
            play.Tap(Map + "2/lock/unlock/saodang_1");
            // Ticks the dialog's tips toggle, so later sweeps skip the confirmation.
            play.Tap(Tips + "content/tips");
            play.Tap(Tips + "content/btnSave");
            Showing("元宝不足，请充值");
            play.Wait(2.1f);

            // Not asked again once ticked.
            play.Tap(Map + "2/lock/unlock/saodang_1");
            Assert.Null(StandIn.Find(Tips));
            Showing("元宝不足，请充值");
            // Neither attempt reached the server, and acer is untouched.
            Assert.Equal(0, Requests(play, "quickfight"));
            Assert.Equal(20, Player(play).acer);
        }
    }

    [Fact]
    public void EarningsAreCollectedOncePerHour()
    {
        using (var play = Open())
        {
            play.Tap(Buttons + "btnJianghu");
            // The first collection pays 80 experience and 800 silver: silver goes from 100000 to
            // 100800, and member 101's experience reaches 3080.
            Showing("获得经验：80");
            Showing("获得银两：800");
            Assert.Equal(100800, Play.Data.GameProperty.GetIntValue("silver"));
            Assert.Equal(100800, Player(play).silver);
            Assert.Equal(3080, Play.Data.memberMap[101].exp);
            // btnJianghu is gone after collecting; the later taps go to the Jianghu object.
            Assert.Null(StandIn.Find(Buttons + "btnJianghu"));

            play.Tap(Buttons + "Jianghu");
            Showing("请稍后再试!");
            play.Tap(Buttons + "Jianghu");
            // Three getprofit requests: the collection and both later taps reach the server, which
            // refuses the later two, so silver stays at 100800.
            Assert.Equal(3, Requests(play, "getprofit"));
            Assert.Equal(100800, Player(play).silver);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void BattleSettingsAreSavedAndShapeTheLog()
    {
        using (var play = Open())
        {
            play.Tap(Buttons + "btnBattleSet");
            Assert.Equal("战况", Play.Text(Settings + "logPanel/log_item1/name"));
            Assert.True(StandIn.Find(Settings + "logPanel/log_item1").GetComponent<Toggle>().isOn);
            // log_item1 (战况) starts on; the tap flips it off, and saving writes config 2 as
            // 0,1,1,1,1 on the server and in atkSetList, leaving config 1 all ones.
            play.Tap(Settings + "logPanel/log_item1");
            play.Tap(Settings + "btn_set_panel/btnSetSave");
            Assert.Null(StandIn.Find(Settings));
            Assert.Equal(new[] { 0, 1, 1, 1, 1 }, Player(play).config[2]);
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, Player(play).config[1]);
            Assert.Equal(new[] { 0, 1, 1, 1, 1 }, Play.Data.atkSetList[2]);

            play.Tap(Map + "1/ins_10003");
            play.Until(() => Fight.isOver, "the battle's end", 300);
            string[] log = Lines(Bottom + "log_panel/log_scrollView/layoutGroup");
            // With that item off the log has no normal-attack lines, yet the victory line is still
            // there.
            Assert.DoesNotContain(log, line => line.Contains("普通攻击"));
            Assert.Contains("<color=green>你获的了胜利</color>", log);

            play.Tap(Buttons + "btnBattleSet");
            // Reopened, the panel reads the saved state back.
            Assert.False(StandIn.Find(Settings + "logPanel/log_item1").GetComponent<Toggle>().isOn);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChapterGuideGiftComesWithTheFirstChapterUnlocked()
    {
        using (var play = Open(Chapter2))
        {
            Player hero = Player(play);
            // Reaching chapter group 2 gives guide 50 and its gift on the server at once; the
            // client's bag catches up later, hence the Until, and getGuideGift was asked once.
            Assert.Contains(50, hero.guidelist);
            Assert.Equal(23, hero.items.Find(i => i.code == 260125).num);
            play.Until(() => Play.Data.propData.Values.First(p => p.code == 260125).num == 23, "the gift in the bag");
            Assert.Equal(3, Play.Data.propData.Values.First(p => p.code == 260401).num);
            Assert.Equal(1, Requests(play, "getGuideGift"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChatCarriesMessagesAndNotices()
    {
        using (var play = Open())
        {
            Assert.True(Player(play).chat);
            play.Tap(Chat + "btn_chat");
            play.Wait(0.6f);
            // The chat button slides the panel to y 200 within 0.6 seconds and flips the arrow's y
            // scale to -1.
            Assert.Equal(200, StandIn.Find(Bottom + "chat_panel").transform.localPosition.y);
            Assert.Equal(-1, StandIn.Find(Chat + "btn_chat/arrowbtn").transform.localScale.y);

            play.Tap(Chat + "btn_chat_send");
            // An empty input sends nothing.
            Assert.Equal(0, Requests(play, "sendMsg"));
            play.Type(Chat + "chat_input", "大家好");
            play.Tap(Chat + "btn_chat_send");
            play.Until(() => Lines(Chat + "chat_scrollView/layoutGroup").Contains("大家好"), "the message back");
            // The input is cleared once the message comes back.
            Assert.Equal("", StandIn.Find(Chat + "chat_input").GetComponent<InputField>().text);
            Assert.Equal(" 萧逸风 :", Play.Text(Chat + "chat_scrollView/layoutGroup/chat_萧逸风/guild"));
            Assert.Equal("2", Play.Text(Chat + "chat_scrollView/layoutGroup/chat_萧逸风/vip/text"));

            // Say and Notice act on the server, pushing messages to the client as another player
            // or as the system.
            GameServer.Chat.Say(play.Server, Player(play, "rival"), "幸会");
            play.Until(() => Lines(Chat + "chat_scrollView/layoutGroup").Contains("幸会"), "rival's message");
            Assert.NotNull(StandIn.Find(Chat + "chat_scrollView/layoutGroup/chat_柳青云"));

            // The number after the notice text picks where it shows: 0 only in the chat, 1 only in
            // the scrolling bar, 2 in both.
            GameServer.Chat.Notice(play.Server, "今晚维护", 0, 1);
            play.Until(() => Lines(Chat + "chat_scrollView/layoutGroup").Contains("[系统公告]:今晚维护"), "the notice in the chat");
            Assert.Null(StandIn.Find("UIManager/roll_notice"));
            GameServer.Chat.Notice(play.Server, "开服活动", 1, 1);
            play.Until(() => Play.Text("UIManager/roll_notice/Text") == "开服活动", "the scrolling notice");
            Assert.DoesNotContain("[系统公告]:开服活动", Lines(Chat + "chat_scrollView/layoutGroup"));
            // The scrolling bar is gone 8.1 seconds later.
            play.Wait(8.1f);
            Assert.Null(StandIn.Find("UIManager/roll_notice"));
            GameServer.Chat.Notice(play.Server, "双倍经验", 2, 1);
            play.Until(() => Play.Text("UIManager/roll_notice/Text") == "双倍经验", "the notice scrolling");
            Assert.Contains("[系统公告]:双倍经验", Lines(Chat + "chat_scrollView/layoutGroup"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void FriendRequestFromAChatName()
    {
        using (var play = Open())
        {
            play.Type(Chat + "chat_input", "在吗");
            play.Tap(Chat + "btn_chat_send");
            GameServer.Chat.Say(play.Server, Player(play, "rival"), "幸会");
            play.Until(() => StandIn.Find(Chat + "chat_scrollView/layoutGroup/chat_柳青云") != null, "rival's message");

            // Tapping one's own name opens no dialog; another player's name asks whether to add
            // them.
            play.Tap(Chat + "chat_scrollView/layoutGroup/chat_萧逸风");
            Assert.Null(StandIn.Find("UIManager/AlertView"));
            play.Tap(Chat + "chat_scrollView/layoutGroup/chat_柳青云");
            Assert.Equal("是否加柳青云为好友", Play.Text("UIManager/AlertView/content/info"));
            play.Tap("UIManager/AlertView/content/btnOK");
            Showing("申请发送成功");
            // rival's friendwait then holds 1001.
            Assert.Contains(1001, Player(play, "rival").friendwait);
            Assert.Empty(StandIn.Errors);
        }
    }
}
