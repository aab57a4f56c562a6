using System.Collections.Generic;
using Newtonsoft.Json;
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
}
