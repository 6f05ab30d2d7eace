using UnityEngine;
using Xunit;

[Collection("Game")]
public class StartTests
{
    const string Top = "Canvas/container/shouye_panel/shouyeContainer/top_panel/";

    [Fact]
    public void SeededAccountLogsInToTheLobby()
    {
        using (var play = new Play())
        {
            play.Login();
            play.Until(() => !string.IsNullOrEmpty(Play.Text(Top + "PlayerName")), "the lobby filled");
            Assert.Equal("萧逸风", Play.Text(Top + "PlayerName"));
            Assert.Equal("500", Play.Text(Top + "bg/goldText"));
            Assert.Equal("100000", Play.Text(Top + "bg/sliverText"));
            Assert.Equal("2", Play.Text(Top + "player/vipText"));
            Assert.Equal("3299", Play.Text(Top + "player/combatText"));
            Assert.NotNull(StandIn.Find(Top + "player/headPanel/head(Clone)"));
            Assert.Empty(StandIn.Errors);
        }
    }
}
