/*
 * Drives the duel screen through the client, then checks both the UI and the server's world state.
 * Open taps the lobby's PvP button and waits for the opponent rows. Challenge taps one row's
 * challenge button and, through WatchToTheEnd, waits until the replay shows a result. Each test
 * builds its own Play, logs in and disposes it at the end of its using block. Server setup is the
 * lambda handed to the Play constructor, ahead of the Login call. Every path is built from the
 * Ground and Rows prefixes, so renaming a UI node breaks every test that reaches it.
 */
using System;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class DuelTests
{
    /// <summary>
    /// Paths name nodes in the scene hierarchy; under Rows, each opponent row is playeritem(Clone)_
    /// followed by that opponent's uid.
    /// </summary>
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/scrollView/content/btn_pvp";
    const string Ground = "bottomCanvas/DuelGround/";
    const string Rows = Ground + "challengerscrollview/content/";

    static void Open(Play play)
    {
        play.Tap(Lobby);
        // Only row 1002 is awaited here, yet tests read or tap row 1003 right after Open returns.
        play.Until(() => StandIn.Find(Rows + "playeritem(Clone)_1002") != null, "the opponents");
    }

    /// <summary>Challenges the opponent and runs the replay to its result.</summary>
    static void Challenge(Play play, int uid)
    {
        play.Tap(Rows + "playeritem(Clone)_" + uid + "/btnchallenge");
        WatchToTheEnd(play, Ground);
    }

    /// <summary>
    /// A result is one of two nodes, winner or failurer, under parent's attack(Clone) view: parent
    /// is Ground for a live challenge and the history log for a replay.
    /// </summary>
    static void WatchToTheEnd(Play play, string parent)
    {
        play.Until(() => StandIn.Find(parent + "attack(Clone)/warResult/winner") != null || StandIn.Find(parent + "attack(Clone)/warResult/failurer") != null, "the duel's result", 900);
    }

    [Fact]
    public void DuelGroundShowsTodaysOpponents()
    {
        using (var play = new Play())
        {
            play.Login();
            Open(play);
            Assert.Equal("苏晚晴", Play.Text(Rows + "playeritem(Clone)_1003/name"));
            Assert.Equal("柳青云", Play.Text(Rows + "playeritem(Clone)_1002/name"));
            // The row's force must equal the figure the server's Rules.TermForce computes for
            // player 1002.
            Assert.Equal(Rules.TermForce(play.Server, play.Server.World.FindPlayer(1002)).ToString(), Play.Text(Rows + "playeritem(Clone)_1002/combat/text"));
            Assert.Equal("胜率:0%", Play.Text(Rows + "playeritem(Clone)_1002/winrate"));
            Assert.Equal("威望:120", Play.Text(Ground + "infoPanel/weiwang"));
            Assert.Equal("挑战剩余:5", Play.Text(Ground + "infoPanel/remain"));
            Assert.Equal("胜:0", Play.Text(Ground + "infoPanel/win"));
            Assert.Equal(1.5f, StandIn.Find(Ground + "levelscrollview/content/level_1/levelimage").transform.localScale.x);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChallengeIsFoughtAndReplayed()
    {
        // Seeding the world's random with 1 fixes the outcome, but the asserts read the winner
        // from the stored record and accept either result.
        using (var play = new Play(server => server.World.random = new System.Random(1)))
        {
            play.Login();
            Open(play);
            Challenge(play, 1003);
            Player hero = play.Seeded();
            Player friend = play.Server.World.FindPlayer(1003);
            PkRecord duel = play.Server.World.pks[0];
            // Hero starts at 120 prestige, so a win gives 140 and a loss 110; the opponent ends at
            // 30 or 60. Both sides therefore follow the rule that the winner gains 20 and the
            // loser drops 10.
            bool won = duel.winid == 1001;
            Assert.Equal(won, StandIn.Find(Ground + "attack(Clone)/warResult/winner") != null);
            Assert.Equal(won ? "胜:1" : "败:1", Play.Text(Ground + "infoPanel/" + (won ? "win" : "failure")));
            Assert.Equal(won ? 140 : 110, hero.prestige);
            Assert.Equal(won ? 30 : 60, friend.prestige);
            Assert.Equal("威望:" + hero.prestige, Play.Text(Ground + "infoPanel/weiwang"));
            Assert.Equal("挑战剩余:4", Play.Text(Ground + "infoPanel/remain"));
            // One of the 5 free tries is used, leaving 4; the exp check shows that member 101's
            // gain reached the client's memberMap.
            Assert.Equal(1, hero.pkwarnum);
            Assert.Equal(play.Seeded().FindMember(101).exp, Play.Data.memberMap[101].exp);

            // fought: the row no longer challenges
            play.Tap(Ground + "attack(Clone)/btnClose");
            // The row is tapped directly after the view closes; one frame later pks still holds
            // one record, so a row already fought starts no second duel.
            StandIn.Tap(Rows + "playeritem(Clone)_1003/btnchallenge");
            play.Frame();
            Assert.Single(play.Server.World.pks);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void HistoryListsTheDuelAndReplaysIt()
    {
        using (var play = new Play())
        {
            play.Login();
            Open(play);
            Challenge(play, 1002);
            play.Tap(Ground + "attack(Clone)/btnClose");
            PkRecord duel = play.Server.World.pks[0];

            play.Tap(Ground + "infoPanel/logattack");
            const string Log = Ground + "DuelAttackLog/";
            const string Row = Log + "logscrollview/content/logitem(Clone)/";
            play.Until(() => StandIn.Find(Row + "replay_" + duel.id) != null, "the history");
            Assert.Equal("萧逸风", Play.Text(Row + "player_1/name"));
            Assert.Equal("柳青云", Play.Text(Row + "player_2/name"));
            // The history row shows the challenger's prestige change: +20 on a win, -10 otherwise.
            Assert.Equal(duel.iswin == 1 ? "威望:20" : "威望:-10", Play.Text(Row + "weiwang"));

            // A replay plays the stored log under the DuelAttackLog view, and pks staying single
            // shows that a replay records no new duel.
            play.Tap(Row + "replay_" + duel.id);
            WatchToTheEnd(play, Log);
            Assert.Equal(duel.iswin == 1, StandIn.Find(Log + "attack(Clone)/warResult/winner") != null);
            Assert.Single(play.Server.World.pks);
            Assert.Empty(StandIn.Errors);
        }
    }

    /// <summary>A duel term for the player's main member, standing at (2, y).</summary>
    static LitJson.JsonData Term(int no, Player owner, int y)
    {
        // Looks up the member whose id equals the player's id and copies its hp and mp into the
        // fighter, with weapontype fixed at 2; Duel.Term then turns it into the JSON for one side.
        Member m = owner.FindMember(owner.playerid);
        return Duel.Term(new Fighter { No = no, code = m.id, hp = m.hp, mp = m.mp, x = 2, y = y, member = m, weapontype = 2 }, owner);
    }

    [Fact]
    public void ReplayGoesOnPastAnOddStatAnUntypedSkillAndADeadCastersSkill()
    {
        using (var play = new Play(server =>
        {
            // Stores duel 9001 with the rival as winner and iswin 0, built from two terms (hero at
            // row 3, rival at row 1) and a hand-written warlog; the replay must still reach
            // failurer.
            Player hero = Play.Seeded(server);
            Player rival = Play.Seeded(server, "rival");
            LitJson.JsonData term = J.Arr();
            term.Add(Term(1, hero, 3));
            term.Add(Term(2, rival, 1));
            server.World.pks.Add(new PkRecord
            {
                id = 9001, uid = hero.uid, touid = rival.uid, iswin = 0, winprestige = Duel.WinPrestige, lostprestige = Duel.LostPrestige,
                term = term, winid = rival.uid, warlog = "a,2,1,300,0,0@s,1,1,0@k,2,14,0,20,0,1@a,2,1,2000,0,0@o,1@k,1,14,1,20,0,2"
            });
        }))
        {
            play.Login();
            Open(play);
            play.Tap(Ground + "infoPanel/logattack");
            const string Log = Ground + "DuelAttackLog/";
            play.Tap(Log + "logscrollview/content/logitem(Clone)/replay_9001");
            WatchToTheEnd(play, Log);
            Assert.NotNull(StandIn.Find(Log + "attack(Clone)/warResult/failurer"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void NoFreeTriesLeftChallengeCostsFiveAcer()
    {
        using (var play = new Play(server =>
        {
            Player hero = server.World.FindAccount("hero").player;
            hero.acer = 7;
            // pkday is today's day count (ticks divided by ticks per day), so the 5 used tries
            // count as today's and remaining shows 0.
            hero.pkwarnum = 5;
            hero.pkday = DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay;
        }))
        {
            play.Login();
            Open(play);
            Assert.Equal("挑战剩余:0", Play.Text(Ground + "infoPanel/remain"));
            play.Tap(Rows + "playeritem(Clone)_1003/btnchallenge");
            // With no free tries, the challenge waits for the tipPanel's btnOK before it is
            // fought.
            play.Tap(Ground + "tipPanel/content/btnOK");
            WatchToTheEnd(play, Ground);
            // 7 acer minus the cost of 5 leaves 2, and this is checked in client data, in the
            // lobby's gold text and on the server.
            Assert.Equal(2, Play.Data.GameProperty.GetIntValue("acer"));
            Assert.Equal("2", Play.Text("Canvas/container/shouye_panel/shouyeContainer/top_panel/bg/goldText"));
            Assert.Equal(2, play.Seeded().acer);
            play.Tap(Ground + "attack(Clone)/btnClose");

            // A second paid challenge with only 2 acer is refused. The notice shows and the tip
            // panel closes. pks keeps one record and pkwarnum stays at 6 from the first paid try.
            play.Tap(Rows + "playeritem(Clone)_1002/btnchallenge");
            play.Tap(Ground + "tipPanel/content/btnOK");
            Assert.True(Play.Shows("元宝不足"));
            Assert.Null(StandIn.Find(Ground + "tipPanel"));
            play.Frame();
            Assert.Single(play.Server.World.pks);
            Assert.Equal(6, play.Seeded().pkwarnum);
        }
    }
}
