using Newtonsoft.Json;
using UnityEngine.StandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoginShowsTheMainScreenWithTheServersData()
    {
        string screen = Game.Login();
        // stamina from /quest/user-props against the limit from /config/user-vars
        Assert.Contains("\"86/150\"", screen);
        // the unread-mail count from /mail/unread-size, and the small chat room's history
        Assert.Contains("mail_red_spot", screen);
        Assert.Contains("\"5\"", screen);
        Assert.Contains("Alice", Game.WaitFor("Alice"));
        // task status End: the unread notice opens over the main screen
        Assert.Contains("== NoticeSceneController", Game.WaitFor("冬季版本更新公告"));
    }

    [Fact]
    public void TheServerListPutsTheHiddenServersFirstAndTheLastUsedAheadOfAll()
    {
        Game.Start();
        LomServer hidden = new LomServer { name = "hidden", game = "127.0.0.1:1" };
        LomConfigFactory.Instance.setValue(ServerUtils.HIDDEN_LOGIN_SERVER, JsonConvert.SerializeObject(hidden));
        hidden.name = "hidden2";
        LomConfigFactory.Instance.setValue(ServerUtils.HIDDEN_LOGIN_SERVER2, JsonConvert.SerializeObject(hidden));
        string cached = "stand-in 127.0.0.1:" + Game.Port;
        Assert.Contains("options: hidden2 | hidden | " + cached + "]", ServerList());

        // the next launch, after logging in to the cached server
        LomConfigFactory.Instance.setValue(ServerUtils.LAST_LOGIN_SERVER_NAME, cached);
        Host.Start(typeof(SplashSceneController).Name);
        // (List.Sort is unstable: the others may change places)
        Assert.Contains("options: " + cached + " | hidden", ServerList());
    }

    // Past the alert of the fixed server-list url, which can't be reached: the cached list shows.
    static string ServerList()
    {
        Game.WaitFor("网络错误!");
        Game.Run("click confirmButton");
        return Game.WaitFor("stand-in");
    }

    [Fact]
    public void ARequestWithoutTheSessionCookieEndsTheSession()
    {
        Game.Login();
        Game.CloseNotice();
        LomWebHandler.lastSessionID = null;
        Game.Run("click mailBox");
        Game.WaitFor("会话已过期，请重新登录!");
        Game.Run("click confirmButton");
        Game.WaitFor("== SplashSceneController");
    }

    [Fact]
    public void AnAnswerThatIsNotJsonIsAServerErrorAndRestartsTheGame()
    {
        Game.Start("quest/teleporters.json", "busy");
        Game.Enter();
        Game.WaitFor("服务器错误!");
        Game.Run("click confirmButton");
        Assert.DoesNotContain("== MainSceneController", Game.WaitFor("网络错误!"));
    }
}
