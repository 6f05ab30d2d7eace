/*
 * Exercises the friends form through the client against the seeded server, covering lists, search,
 * team view, request handling, deletion and chivalry gifts. OpenFriends builds a Play with an
 * optional server setup and logs in. It then taps the lobby's friend button and waits until the
 * first friend row's name is active, and the caller disposes the Play it returns. Each test checks
 * the UI, the client's Play.Data maps and, through Seeded, the server's Player records, so a
 * change has to keep all three in step.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The friends form from the lobby's btn_friend (J44-J49). The seed: hero (1001) is friends with
/// friend (1003, row id 1), whose chivalry waits to be collected, and rival (1002) asks to be his
/// friend.
/// </summary>
[Collection("Game")]
public class FriendsTests
{
    const string Lobby = "Canvas/container/shouye_panel/shouyeContainer/scrollView/";
    const string Panel = "bottomCanvas/FriendsPanel/";
    /// <summary>
    /// Friend rows are named by the friend's row id (FriendItem_1), while request rows are named by
    /// the requester's uid (FriendItem_1002).
    /// </summary>
    const string Friend1 = Panel + "friendPage/scrollView/content/FriendItem_1/";
    const string Request = Panel + "applyPage/scrollView/content/FriendItem_1002/";

    static Play OpenFriends(System.Action<Server> setup = null)
    {
        Play play = new Play(setup).Login();
        play.Tap(Lobby + "content/btn_friend");
        play.Until(() => Play.Active(Friend1 + "name"), "the friend list");
        return play;
    }

    [Fact]
    public void FriendListAndRequestsShowWithTheirBadges()
    {
        using (var play = OpenFriends())
        {
            // At open the lobby badge and both tab badges are on, for the pending chivalry and the
            // pending request.
            Assert.True(Play.Active(Lobby + "content/btn_friend/new"));
            Assert.Equal("苏晚晴", Play.Text(Friend1 + "name"));
            Assert.True(Play.Active(Friend1 + "btn_send"));
            Assert.True(Play.Active(Friend1 + "btn_get"));
            // friendMap is keyed by row id and applyFriendMap by uid, as these two lookups show.
            Assert.Equal(1003, Play.Data.friendMap[1].uid);
            Assert.True(Play.Active(Panel + "tabs/btn_friend/new"));
            Assert.True(Play.Active(Panel + "tabs/btn_apply/new"));

            play.Tap(Panel + "tabs/btn_apply");
            Assert.Equal("柳青云", Play.Text(Request + "name"));
            Assert.True(Play.Active(Request + "btn_agree"));
            Assert.Equal(1002, Play.Data.applyFriendMap[1002].uid);
            // The allow toggle starts on; RefuseFriendRequests checks turning it off.
            Assert.True(StandIn.Find(Panel + "applyPage/allowToggle").GetComponent<Toggle>().isOn);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void SecondRequestListWithTheSameIdsReplacesTheFirst()
    {
        using (var play = OpenFriends())
        {
            // Leaving the apply tab and returning loads the request list again. Since entries are
            // keyed by id, the repeat replaces them instead of adding, leaving one entry in each
            // map and one row under content.
            play.Tap(Panel + "tabs/btn_apply");
            play.Tap(Panel + "tabs/btn_friend");
            play.Tap(Panel + "tabs/btn_apply");
            Assert.Empty(StandIn.Errors);
            Assert.Single(Play.Data.applyFriendMap);
            Assert.Single(Play.Data.friendMap);
            Assert.Equal(1, StandIn.Find(Panel + "applyPage/scrollView/content").transform.childCount);
        }
    }

    [Fact]
    public void FindAPlayerAndViewHisTeam()
    {
        using (var play = OpenFriends())
        {
            play.Tap(Panel + "tabs/btn_find");
            play.Type(Panel + "findPage/keyInput", "柳青云");
            play.Tap(Panel + "findPage/btn_search");
            Assert.Equal("柳青云", Play.Text(Panel + "findPage/result/name"));
            Assert.Equal("离线", Play.Text(Panel + "findPage/result/online"));

            play.Tap(Panel + "findPage/result/btn_info");
            const string Info = Panel + "FriendsInfo/";
            Assert.Equal("柳青云", Play.Text(Info + "scrollView/scrollContent/property/name_text"));
            // Opening the info view fills dicmember with the found player's team, keyed exactly
            // 121 to 125.
            Assert.Equal(new[] { 121, 122, 123, 124, 125 }, Play.Data.dicmember.Keys.OrderBy(k => k));

            // Tapping the first head selects that member: the property name changes, headBox marks
            // the selection, and equipment from dicmember (122's slot 1 holds id 603) appears
            // under equip_1_1.
            play.Tap(Info + "playerPanel/ProMember_1/headItem/head(Clone)_1");
            Assert.Equal("秦烈", Play.Text(Info + "scrollView/scrollContent/property/name_text"));
            Assert.True(Play.Active(Info + "playerPanel/ProMember_1/headBox"));
            Assert.Equal(603, Play.Data.dicmember[122].equipMap[1].id);
            Assert.True(Play.Active(Info + "scrollView/scrollContent/eq_skill/equipment/equipment_item_panel/item_1/equip_1_1"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void FindingAnUnknownNameShowsTheError()
    {
        using (var play = OpenFriends())
        {
            play.Tap(Panel + "tabs/btn_find");
            play.Type(Panel + "findPage/keyInput", "无名氏");
            play.Tap(Panel + "findPage/btn_search");
            Assert.True(Play.Shows("该玩家不存在"));
            // For an unknown name the result panel stays hidden.
            Assert.False(Play.Active(Panel + "findPage/result"));
        }
    }

    [Fact]
    public void ApproveARequest()
    {
        using (var play = OpenFriends())
        {
            play.Tap(Panel + "tabs/btn_apply");
            play.Tap(Request + "btn_agree");
            // Waits for both effects of approval: a second entry in friendMap and the apply badge
            // switched off.
            play.Until(() => Play.Data.friendMap.Count == 2 && !Play.Active(Panel + "tabs/btn_apply/new"), "the new friend and the badge off");
            Assert.Empty(Play.Data.applyFriendMap);
            Assert.False(Play.Active(Request + "name"));
            // The link is also made on the requester's side, so rival's server friends now include
            // 1001.
            Assert.Contains(play.Seeded("rival").friends, f => f.uid == 1001);

            play.Tap(Panel + "tabs/btn_friend");
            Assert.Contains(Play.Data.friendMap.Values, f => f.uid == 1002);
            Assert.True(Play.Shows("柳青云"));
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void RejectARequest()
    {
        using (var play = OpenFriends())
        {
            play.Tap(Panel + "tabs/btn_apply");
            play.Tap(Request + "btn_refuse");
            // After a rejection the hero still has one friend, his friendwait is empty and rival
            // gains no friend.
            play.Until(() => Play.Data.friendMap.Count == 1, "the lists again");
            Assert.Empty(Play.Data.applyFriendMap);
            Assert.Empty(play.Seeded("hero").friendwait);
            Assert.Empty(play.Seeded("rival").friends);
        }
    }

    [Fact]
    public void DeleteAFriend()
    {
        using (var play = OpenFriends())
        {
            play.Tap(Friend1 + "btn_del");
            play.Until(() => !Play.Active(Friend1 + "name"), "the row gone");
            Assert.Empty(Play.Data.friendMap);
            // Deletion is two-sided: the friend's own list on the server is emptied too.
            Assert.Empty(play.Seeded("friend").friends);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void GiveAndCollectChivalry()
    {
        using (var play = OpenFriends())
        {
            // Giving sets sendchivalrousnum to 1, hides btn_send on that row and records 1001 in
            // the friend's chivalrousin.
            play.Tap(Friend1 + "btn_send");
            Assert.True(Play.Shows("赠送成功"));
            Assert.Equal(1, Play.Data.sendchivalrousnum);
            Assert.False(Play.Active(Friend1 + "btn_send"));
            Assert.Contains(1001, play.Seeded("friend").chivalrousin);

            // Collecting hides btn_get; once hasChivalrous drops to 0, the friend tab's badge goes
            // off.
            play.Tap(Friend1 + "btn_get");
            Assert.True(Play.Shows("收取成功"));
            Assert.False(Play.Active(Friend1 + "btn_get"));
            play.Until(() => Play.Data.NewMessageFlag.GetIntValue("hasChivalrous") == 0, "the badges again");
            Assert.False(Play.Active(Panel + "tabs/btn_friend/new"));
            Assert.Equal(105, play.Seeded("hero").chivalrous);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ChivalryCountsTodaysGiftsOnly()
    {
        // Adds rival as a second friend on both sides and fills chivalroussent with both uids,
        // under a chivalrousday earlier than today.
        System.Action<Server> yesterday = server =>
        {
            Player hero = server.World.FindAccount("hero").player;
            hero.friends.Add(new GameServer.Friend { id = 2, uid = 1002 });
            server.World.FindAccount("rival").player.friends.Add(new GameServer.Friend { id = 2, uid = 1001 });
            hero.chivalrousday = "2000-01-01";
            hero.chivalroussent.AddRange(new[] { 1002, 1003 });
        };
        using (var play = OpenFriends(yesterday))
        {
            const string Friend2 = Panel + "friendPage/scrollView/content/FriendItem_2/";
            // Both sends succeed and the count climbs from 1 to 2, so gifts logged under an
            // earlier day are not counted.
            play.Tap(Friend1 + "btn_send");
            Assert.Equal(1, Play.Data.sendchivalrousnum);
            play.Tap(Friend2 + "btn_send");
            Assert.Equal(2, Play.Data.sendchivalrousnum);
            Assert.False(Play.Active(Friend2 + "btn_send"));
        }
    }

    [Fact]
    public void RefuseFriendRequests()
    {
        using (var play = OpenFriends())
        {
            play.Tap(Panel + "tabs/btn_apply");
            // Turning the toggle off sets the client's canAddfriend to false and the server's
            // canaddfriend to 1, so 1 means requests are refused; reopening the tab keeps the
            // toggle off.
            play.Tap(Panel + "applyPage/allowToggle");
            Assert.False(Play.Data.canAddfriend);
            Assert.Equal(1, play.Seeded("hero").canaddfriend);

            play.Tap(Panel + "tabs/btn_friend");
            play.Tap(Panel + "tabs/btn_apply");
            Assert.False(StandIn.Find(Panel + "applyPage/allowToggle").GetComponent<Toggle>().isOn);
            Assert.Empty(StandIn.Errors);
        }
    }

    [Fact]
    public void ARequestIsRefusedByAPlayerWhoTakesNoneAndByAFriend()
    {
        // Sets rival's canaddfriend to 1, the refusing value, before login.
        using (var play = OpenFriends(server => server.World.FindAccount("rival").player.canaddfriend = 1))
        {
            play.Tap(Panel + "tabs/btn_find");
            play.Type(Panel + "findPage/keyInput", "柳青云");
            play.Tap(Panel + "findPage/btn_search");
            // The request to rival is refused, and nothing lands in his friendwait.
            play.Tap(Panel + "findPage/result/btn_add");
            Assert.True(Play.Shows("对方不接受好友申请"));
            Assert.Empty(play.Seeded("rival").friendwait);

            play.Type(Panel + "findPage/keyInput", "苏晚晴");
            play.Tap(Panel + "findPage/btn_search");
            // A request to an existing friend is refused as well, and it leaves his friendwait
            // empty.
            play.Tap(Panel + "findPage/result/btn_add");
            Assert.True(Play.Shows("你们已经是好友了"));
            Assert.Empty(play.Seeded("friend").friendwait);
        }
    }
}
