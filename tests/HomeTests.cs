/*
 * Exercises the main screen and what surrounds it: each test starts the game against the local
 * test server, sometimes with answers or stored settings changed before entry, then checks screen
 * text, sent requests, the audio log, the Android call log and session fields. Several tests
 * restart the game with Play.Start on the same port to check what carries over between launches
 * (sound settings, hidden servers, a crash report); each restart first meets a network error
 * alert, which must be confirmed before the server options appear. Host.Platform and Host.Speed
 * are set back at the end of the tests that change them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Area 1, home: the main screen, task guide, notices, player info, Preface, dialogs, music and
/// sound, the ban alert, session timeout, crash reports and the Android SDK bridge.
/// </summary>
public class HomeTests
{
    /// <summary>
    /// Builds a msg/get answer holding one quest story whose task status is the given value; the
    /// tests pass UserTaskStatus values to choose the offer, guide or reward path.
    /// </summary>
    static string TaskAnswer(int status) =>
        "{\"status\":0,\"data\":{\"status\":" + status + ",\"questStory\":{\"id\":3,\"storyScenes\":[{\"title\":\"调查北方森林里的狼群\",\"map\":{\"id\":1},\"x\":5,\"y\":6,\"dialogs\":[]}]}}}";

    // From the main screen, once its gears have loaded.
    static string OpenPlayerInfo()
    {
        Game.CloseNotice();
        Game.Run("click CardAvatar");
        // Waits for the name input, which appears only once the profile is open.
        return Game.WaitFor("[input \"林风\"]");
    }

    [Fact]
    public void AvatarOpensThePlayersProfileAndBackReturnsToTheMainScreen()
    {
        Game.Login();
        string screen = OpenPlayerInfo();
        Assert.Contains("guildContribText  \"340\"", screen);
        Assert.Contains("cointText  \"12800\"", screen);
        Assert.Contains("\"86/150\"", screen);
        // gear effects for the player's own side summed from /gear/user-grids
        Assert.Contains("hpText  \"+ 8 %\"", screen);
        Assert.Contains("atkText  \"+ 10 %\"", screen);
        Game.Run("click backButton");
        // Back removes the profile controller and returns to the main screen.
        Assert.DoesNotContain("PlayerInfoSceneController", Game.WaitFor("== MainSceneController"));
    }

    [Theory]
    [InlineData("gate", "QuestSceneController")]
    [InlineData("arena", "ArenaListSceneController")]
    [InlineData("hotel", "HotelSceneController")]
    [InlineData("trainingCamp", "PartySceneController")]
    [InlineData("guild", "GuildSceneController")]
    [InlineData("summonStone", "SummonSceneController")]
    [InlineData("mailBox", "MailSceneController")]
    [InlineData("storeroom", "StoreroomSceneController")]
    public void TappingABuildingOpensItsScreen(string building, string scene)
    {
        Game.Login();
        Game.CloseNotice();
        Game.Run("click " + building);
        Game.WaitFor("== " + scene);
        // Only the gate sends quest/start; for every other building the request must be absent.
        Assert.Equal(building == "gate", Game.Requests.Contains("GET /quest/start -> 200"));
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(4, 5)]
    public void GuideStepsLetOnlyTheHighlightedBuildingThrough(int guideIndex, int indexAfterQuestStart)
    {
        // The guide index is set in the login answer and a started task makes the guide highlight
        // the gate.
        Game.Login("msg/get.json", TaskAnswer((int)UserTaskStatus.Started),
            "user/login.json", Game.Data("user/login.json", "\"userGuideIndex\": 9", "\"userGuideIndex\": " + guideIndex));
        Game.WaitFor("点击出城，开始执行任务！");
        // The guide mask lets touches through only on the gate, with the glove shown.
        Assert.Equal("gate", UnityEngine.Object.FindObjectOfType<UserGuideMask>().TouchSprite.name);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UserGuideGlove>());
        Game.Run("click storeroom");
        Host.Wait(1);
        // A click on another building is swallowed: after a second no storeroom screen has opened.
        Assert.DoesNotContain("Storeroom", Game.Run("screen"));
        Game.Run("click gate");
        Game.WaitFor("== QuestSceneController");
        // Traced: index 1 stays 1, while 4 moves on to 5 once the quest starts.
        Assert.Equal(indexAfterQuestStart, GameUserSession.Instance.sessionUser.userGuideIndex);
    }

    [Theory]
    [InlineData("{\"status\":0,\"data\":0}", null)]
    [InlineData("{\"status\":1,\"data\":0}", "出错了！")]
    public void ANewTaskIsOfferedAndAccepted(string acceptAnswer, string alert)
    {
        Game.Login("msg/get.json", TaskAnswer((int)UserTaskStatus.Ready), "task/accept.json", acceptAnswer);
        string screen = Game.WaitFor("\"新任务\"");
        Assert.Contains("调查北方森林里的狼群", screen);
        Game.Run("click 接受任务");
        Game.Received("GET /task/accept -> 200");
        if (alert == null)
        {
            // Accepted with status 0, the guide closes and the task's status becomes started.
            Game.WaitUntilGone("TaskGuideSceneController");
            Assert.Equal(UserTaskStatus.Started, QuestTaskDao.TASK.status);
        }
        else
        {
            // Any other status keeps the guide open under the alert.
            Assert.Contains("== TaskGuideSceneController", Game.WaitFor(alert));
        }
    }

    [Fact]
    public void AFinishedTaskShowsItsRewardsAddsThemAndCompletes()
    {
        Game.Login("msg/get.json", TaskAnswer((int)UserTaskStatus.Finished));
        string screen = Game.WaitFor("任务完成！你获得了以下奖励：");
        // Rewards are listed by the task's id, 3.
        Game.Received("GET /task-reward/list-json?taskId=3 -> 200");
        Assert.Contains("\"×50\"", screen);
        Assert.Contains("\"×20\"", screen);
        Assert.Contains("\"×10\"", screen);
        // diamonds 520 + 50 and stamina 86 + 20 on the main screen
        Assert.Contains("rechargeSprite/text  \"570\"", screen);
        Game.Run("click 确定");
        // completed: the task ends and the unread notice opens
        Assert.Contains("== NoticeSceneController", Game.WaitFor("冬季版本更新公告"));
        Game.Received("GET /task/complete-task -> 200");
        Game.CloseNotice();
        // Stamina 86 + 20 = 106 once the notice is closed.
        Game.WaitFor("\"106/150\"");
    }

    [Fact]
    public void NoticesPageAndReopenFromTheSmallMessageButton()
    {
        Game.Login();
        string screen = Game.WaitFor("\"1/3\"");
        // The first notice is marked new; paging to the second shows no mark.
        Assert.Contains("common_notice_new", screen);
        Game.Run("click nextButton");
        screen = Game.WaitFor("\"2/3\"");
        Assert.Contains("服务器维护通知", screen);
        Assert.DoesNotContain("common_notice_new", screen);
        Game.Run("click previousButton");
        Game.WaitFor("\"1/3\"");
        // paging stops at the first notice
        Game.Run("click previousButton");
        // Paging stops at the first notice: it still shows 1/3.
        Assert.Contains("\"1/3\"", Game.Run("screen"));
        Game.Run("click closeButton");
        Game.WaitUntilGone("NoticeSceneController");
        Game.Run("click smallMsgSprite");
        // The small message button reopens the notices.
        Assert.Contains("冬季版本更新公告", Game.WaitFor("== NoticeSceneController"));
    }

    [Fact]
    public void RenamingAgainAsksToPayDiamonds()
    {
        Game.Login();
        OpenPlayerInfo();
        Game.Run("type InputField 风之子");
        // The name was already changed once, so a rename asks for 100 diamonds.
        Assert.Contains("改名将会花费100钻石", Game.WaitFor("== ConfirmSceneController"));
        Game.Run("click closeButton");
        // Closing the confirmation restores the old name.
        Assert.Contains("[input \"林风\"]", Game.WaitUntilGone("ConfirmSceneController"));
        Game.Run("type InputField 风之子");
        Game.WaitFor("== ConfirmSceneController");
        Game.Run("click 确定");
        // Confirming takes 100 of the 520 diamonds, leaving 420, and the session takes the new
        // name.
        Assert.Contains("rechargeSprite/text  \"420\"", Game.WaitFor("[input \"风之子\"]"));
        Assert.Equal("风之子", GameUserSession.Instance.sessionUser.name);
    }

    [Theory]
    [InlineData(0, null)]
    [InlineData(1, "此名字已被占用！")]
    [InlineData(2, "钻石不足！")]
    public void TheFirstRenameIsFreeAndRefusalsAlert(int saveStatus, string alert)
    {
        // nameChanged false makes the first rename free; save status 1 is a taken name and 2 too
        // few diamonds.
        Game.Login("user/login.json", Game.Data("user/login.json", "\"nameChanged\": true", "\"nameChanged\": false"),
            "user/save-user-info.json", "{\"status\":" + saveStatus + ",\"data\":0}");
        OpenPlayerInfo();
        Game.Run("type InputField 风之子");
        string screen = Game.WaitFor(alert ?? "[input \"风之子\"]");
        Assert.DoesNotContain("ConfirmSceneController", screen);
        // No confirmation and no charge: diamonds stay at 520 whatever the answer.
        Assert.Contains("rechargeSprite/text  \"520\"", screen);
        Game.Received("POST /user/save-user-info -> 200 jsonMsg={\"name\":\"%e9%a3%8e%e4%b9%8b%e5%ad%90\"}");
        // The session marks the name changed only when the save succeeded.
        Assert.Equal(alert == null, GameUserSession.Instance.sessionUser.nameChanged);
        if (alert != null)
        {
            Game.Run("click confirmButton");
            // After a refusal the old name comes back.
            Assert.Contains("[input \"林风\"]", Game.WaitUntilGone(alert));
        }
    }

    [Fact]
    public void MusicAndSoundTogglesSwitchThemOffAndOnAcrossLaunches()
    {
        AudioLog.Entries.Clear();
        Game.Login();
        // one of each pair is on
        Assert.Contains("musicToggleOpen  [toggle \"\" on]", OpenPlayerInfo());
        Assert.Contains("play loading", AudioLog.Entries);
        Assert.Contains("play main_bg", AudioLog.Entries);
        Game.Run("click musicToggleClose");
        Assert.Equal("stop main_bg", AudioLog.Entries.Last());
        // Turning music off stops the main theme and stores 1 under musicDisabled.
        Assert.Equal("1", LomConfigFactory.Instance.getValue("musicDisabled"));
        Game.Run("click soundToggleClose");
        Assert.True(SoundManager.Instance.disable);
        // both stay off at the next launch: from the login on, nothing plays
        Play.Start("127.0.0.1:" + Game.Port);
        Game.WaitFor("网络错误!");
        Game.Run("click confirmButton");
        Game.WaitFor("options: stand-in");
        AudioLog.Entries.Clear();
        Game.Run("click enterButton");
        Game.WaitFor("== MainSceneController");
        string screen = OpenPlayerInfo();
        Assert.Empty(AudioLog.Entries);
        Assert.Contains("musicToggleOpen  [toggle \"\" off]", screen);
        Assert.Contains("musicToggleClose  [toggle \"\" on]", screen);
        Assert.Contains("soundToggleClose  [toggle \"\" on]", screen);
        // music back on: its click sound is not played while sound is off
        Game.Run("click musicToggleOpen");
        Assert.False(MusicManager.Instance.disable);
        // The music toggle's own click sound stays silent while sound is off.
        Assert.Empty(AudioLog.Entries);
        Game.Run("click soundToggleOpen");
        // Sound back on plays the click and stores 0 under soundDisabled.
        Assert.Equal("play one shot button_click2", AudioLog.Entries.Last());
        Assert.Equal("0", LomConfigFactory.Instance.getValue("soundDisabled"));
    }

    [Fact]
    public void TenTapsOnTheAvatarAskForThePasswordThatAddsTheHiddenServers()
    {
        Game.Login();
        OpenPlayerInfo();
        for (int i = 0; i < 9; i++)
        {
            Game.Run("click infoFrame/CardAvatar");
        }
        // Nine taps do nothing; the tenth asks for the password.
        Assert.DoesNotContain("你想做什么？", Game.Run("screen"));
        Game.Run("click infoFrame/CardAvatar");
        Game.WaitFor("你想做什么？");
        Game.Run("type 你想做什么？ <HIDDEN_SERVER_PASSWORD>");
        Game.Run("click 确定");
        Game.WaitUntilGone("PlayerInfoSceneController");
        // the next launch lists the hidden servers
        Play.Start("127.0.0.1:" + Game.Port);
        Game.WaitFor("网络错误!");
        Game.Run("click confirmButton");
        string screen = Game.WaitFor("options: ");
        Assert.Contains("埃拉西亚", screen);
        Assert.Contains("Dev", screen);
    }

    [Fact]
    public void TheGearButtonOpensTheEquipScreen()
    {
        Game.Login();
        OpenPlayerInfo();
        Game.Run("click gearButton");
        Game.WaitFor("== GearEquipSceneController");
    }

    [Fact]
    public void ANewUserSeesThePrefaceThenTheMainScreen()
    {
        Game.Start();
        // A token set before entry makes the server answer as a new user, who sees the Preface.
        LomConfigFactory.Instance.setValue(UserDao.USER_TOKEN_KEY, "newbie");
        AudioLog.Entries.Clear();
        Game.Enter();
        Game.WaitFor("== PrefaceSceneController");
        // Speed 16 runs through the Preface, then speed goes back to 4.
        Host.Speed = 16;
        string screen = Game.WaitFor("== MainSceneController");
        Host.Speed = 4;
        Assert.DoesNotContain("PrefaceSceneController", screen);
        // The main theme starts after the Preface.
        Assert.Equal("play main_bg", AudioLog.Entries.Last());
    }

    [Fact]
    public void ABanInTheLoginAnswerShowsTheBanAlertAndQuits()
    {
        Game.Start();
        // This token makes the login answer carry a ban; confirming the alert quits.
        LomConfigFactory.Instance.setValue(UserDao.USER_TOKEN_KEY, "banned");
        Game.Enter();
        string screen = Game.WaitFor("你已被禁止登陆，解封时间2027-01-01");
        Assert.Contains("== SplashSceneController", screen);
        Game.Run("click confirmButton");
        Assert.True(Host.Quitted);
    }

    [Fact]
    public void AShortPauseKeepsTheSessionAndALongOneEndsIt()
    {
        Game.Login();
        Game.CloseNotice();
        Host.Pause(true);
        Host.Pause(false);
        Host.Wait(0.5f);
        // A pause and resume at once keeps the session: no alert.
        Assert.DoesNotContain("AlertSceneController", Game.Run("screen"));

        Host.Pause(true);
        // Sets the private pauseTime of every scene controller 31 minutes back, so the resume sees
        // a long pause and ends the session.
        FieldInfo pauseTime = typeof(BaseSceneController).GetField("pauseTime", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (BaseSceneController controller in UnityEngine.Object.FindObjectsOfType<BaseSceneController>())
        {
            pauseTime.SetValue(controller, DateTime.UtcNow.AddMinutes(-31));
        }
        Host.Pause(false);
        Game.WaitFor("会话已过期，请重新登录!");
        Game.Run("click confirmButton");
        // back to the start
        Game.WaitFor("== SplashSceneController");
        Game.Enter();
        Game.WaitFor("== MainSceneController");
    }

    [Fact]
    public void AnErrorLogIsSentAtTheNextLaunch()
    {
        Game.Start();
        Game.WaitFor("网络错误!");
        Debug.LogError("测试崩溃");
        string crashLog = Game.CrashLogFile;
        // An error is written to the crash log file but not sent during this launch.
        Assert.Contains("测试崩溃", File.ReadAllText(crashLog));
        Assert.DoesNotContain("/report/crash", Game.Requests);
        Play.Start("127.0.0.1:" + Game.Port);
        Game.WaitFor("网络错误!");
        Game.Received("POST /report/crash -> 200 jsonMsg={\"exception\":\"测试崩溃");
        // The next launch posts the log to the server and deletes the file.
        Assert.False(File.Exists(crashLog));
    }

    [Fact]
    public void OnAndroidTheSdkSignsInAndExits()
    {
        AndroidLog.Calls.Clear();
        // The platform is set back in finally so later tests do not run as Android.
        Host.Platform = RuntimePlatform.Android;
        try
        {
            Game.Start();
            Game.WaitFor("网络错误!");
            Game.Run("click confirmButton");
            // The SDK's init is the first Android call, made once the network alert is confirmed.
            Assert.Equal("com/velrivio/sdk/SdkLib.unityInit", AndroidLog.Calls[0].method);
            Game.WaitFor("options: stand-in");
            Game.Run("click enterButton");
            Host.Wait(1);
            // sign-in never succeeds by itself; a refusal lets the player try again
            Assert.Contains("enterButton  [button \"\" disabled]", Game.Run("screen"));
            // Status 1 from the SDK login is a refusal; the enter button is enabled again.
            SdkAnswer("login", "{\"status\":1,\"loginType\":\"UC\",\"token\":\"\"}");
            Game.WaitFor("enterButton  [button \"\"]");
            Game.Run("click enterButton");
            SdkAnswer("login", "{\"status\":0,\"loginType\":\"Apple\",\"token\":\"sdk-token\"}");
            Game.WaitFor("== MainSceneController");
            var postLogin = AndroidLog.Calls.Last(c => c.method.EndsWith(".postLogin"));
            // After login the game passes the player's data, including the name, to postLogin.
            Assert.Contains("\"name\":\"林风\"", (string)postLogin.args[0]);

            Host.PressKey(KeyCode.Escape);
            Game.WaitFor("确定要退出游戏吗？");
            Game.Run("click 确定");
            // Escape and confirm call the SDK's exit; the game quits only once its callback is
            // answered.
            SdkAnswer("exit", "");
            Host.Wait(0.5f);
            Assert.True(Host.Quitted);
        }
        finally
        {
            Host.Platform = null;
        }
    }

    // Answers the last SDK call of that name through the callback it was given.
    static void SdkAnswer(string method, string data)
    {
        // Finds the last SDK call whose method ends with the given name and calls its first
        // argument, a Java proxy, with invoke and the data, as the SDK would answer.
        var call = AndroidLog.Calls.Last(c => c.method.EndsWith("." + method));
        ((AndroidJavaProxy)call.args[0]).Invoke("invoke", new object[] { data });
    }
}
