using System;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.StandIn;
using WebSocketSharp;
using Xunit;

/// <summary>
/// Area 1, messages: the mailbox and mail details, the chat room, red envelopes and the chat rows.
/// </summary>
public class MessageTests
{
    // Logs in (some data files replaced) and closes the unread notice over the main screen.
    static void Home(params string[] fileAndJson)
    {
        // The arguments are path and JSON pairs under data/, written over the fresh copy before
        // the game starts, so a test can make one server answer fail.
        Game.Login(fileAndJson);
        Game.CloseNotice();
    }

    // Opens the mailbox at its System tab, then the given tab, and waits for a mail of it.
    static string Mailbox(string tab = null, string shows = null)
    {
        // The click's own result is not checked; the wait on the System mail's title is what fails
        // the test if the mailbox never opens.
        Game.Run("click mailBox");
        string screen = Game.WaitFor("冬季版本维护补偿");
        // When a tab is given, shows must be given too: WaitFor passes it to string.Contains,
        // which throws on null.
        if (tab != null)
        {
            Game.Do("click " + tab);
            screen = Game.WaitFor(shows);
        }
        return screen;
    }

    // Opens the n-th mail of the list shown.
    static string Read(int n)
    {
        // Do retries for a few seconds until the row exists and takes the tap; the wait on
        // subjectText confirms that the details scene has opened over the list.
        Game.Do("click MailTouchArea(Clone)#" + n);
        return Game.WaitFor("MailDetailsSceneController/subjectText");
    }

    /// <summary>
    /// Returns nothing; callers read Host.Screen or wait for their own text afterwards.
    /// </summary>
    static void GuildTown()
    {
        Game.Run("click guild");
        // (after the info tab has its guild: a tap on the town while that request runs can get lost)
        Game.WaitFor("会   长 ：");
        Game.Do("click guildTownButton");
        // the red envelope button, added last, hooks itself up a frame later
        Game.WaitFor("quitAndStartQuestButton");
        Host.Wait(0.25f);
    }

    /// <summary>
    /// Cuts out the single dump line of one tab's toggle, so a count such as "(1)" is checked on
    /// that tab and not on another. If the tab is not on the screen, IndexOf gives -1 and Substring
    /// throws, which fails the test.
    /// </summary>
    static string Tab(string screen, string tab) => screen.Substring(screen.IndexOf("MailSceneController/" + tab + "  ")).Split('\n')[0];

    [Fact]
    public void MailboxShowsTheTabsWithUnreadCountsAndPagesThroughTheList()
    {
        Home();
        string screen = Mailbox();
        // The number in brackets is the tab's unread count, and only the current tab is "on":
        // System has 2 unread, Guild has 1.
        Assert.Contains("[toggle \"(2)\" on]", Tab(screen, "itemSystemMail"));
        Assert.Contains("[toggle \"(1)\" off]", Tab(screen, "itemGuildMail"));
        Assert.Contains("\"[系统]\"", screen);
        Assert.Contains("\"冬季版本维护补偿\"", screen);
        Assert.Contains("\"欢迎来到大陆\"", screen);
        Assert.DoesNotContain("服务器合并公告", screen);
        Assert.Contains("delAllButton  [button \"\"]", screen);

        // scrolling to the end of the list fetches the next page after the rows shown
        Host.Wait(2);
        Game.Do("drag row3 row0");
        screen = Game.WaitFor("服务器合并公告");
        Assert.Contains("实名认证提醒", screen);
        Assert.Contains("冬季版本维护补偿", screen);
        // start=4 is the number of System rows already in the list, so the next page starts after
        // them.
        Assert.Contains("GET /mail/list?start=4&type=System -> 200", Game.Requests);

        // another tab shows only its own mails; the delete buttons work on System and Guild only
        Game.Do("click itemRewardMail");
        screen = Game.WaitFor("竞技场排名奖励");
        Assert.DoesNotContain("冬季版本维护补偿", screen);
        Assert.Contains("[toggle \"(2)\" off]", Tab(screen, "itemSystemMail"));
        Assert.Contains("[toggle \"(1)\" on]", Tab(screen, "itemRewardMail"));
        Assert.Contains("delAllButton  [button \"\" disabled]", screen);
        Assert.Contains("delButton  [button \"\" disabled]", screen);
        Game.Do("click backButton");
        Assert.DoesNotContain("MailSceneController", Game.WaitFor("== MainSceneController"));
    }

    [Fact]
    public void ReadingAMailShowsItAndCountsItReadOnce()
    {
        Home();
        Mailbox();
        string screen = Read(1);
        Assert.Contains("recipientText  \"来自：系统\"", screen);
        Assert.Matches("dateText  \"日期：2026/12/13 \\d\\d:20:00\"", screen);
        Assert.Contains("subjectText  \"主题：冬季版本维护补偿\"", screen);
        Assert.Contains("亲爱的勇者，维护已完成，补偿钻石已发放到你的账户。", screen);
        // Opening the first unread mail drops System from (2) to (1); while the details scene is
        // open, the tab toggles are disabled.
        Assert.Contains("[toggle \"(1)\" on disabled]", Tab(screen, "itemSystemMail"));

        Game.Do("click MailDetailsSceneController/closeButton");
        Game.WaitUntilGone("== MailDetailsSceneController");
        Read(1);
        Game.Do("click MailDetailsSceneController/closeButton");
        screen = Game.WaitUntilGone("== MailDetailsSceneController");
        // The second reading of the same mail leaves the count at (1), so a mail is counted read
        // only once, and the toggles are enabled again.
        Assert.Contains("[toggle \"(1)\" on]", Tab(screen, "itemSystemMail"));
        // a plain mail stays in the list
        Assert.Contains("冬季版本维护补偿", screen);
    }

    [Fact]
    public void BidsFinesAndRewardsAreReceivedAndLeaveTheList()
    {
        Home();
        Mailbox("itemBidMail", "竞拍成功");
        Read(1);
        Game.Do("click 领取");
        string screen = Game.WaitUntilGone("== MailDetailsSceneController");
        Assert.DoesNotContain("竞拍成功", screen);
        // With no unread bid mail left, the tab's label drops its bracket and becomes empty.
        Assert.Contains("[toggle \"\" on]", Tab(screen, "itemBidMail"));

        // too few guild coins for the fine: the code's own message, and the mail stays open
        screen = Read(2);
        Assert.Contains("需缴纳罚金 800 公会贡献币", screen);
        Game.Do("click 缴纳罚金");
        Game.WaitFor("公会贡献币不足！");
        Game.Do("click confirmButton");
        screen = Game.WaitUntilGone("== AlertSceneController");
        Assert.Contains("== MailDetailsSceneController", screen);
        Game.Do("click MailDetailsSceneController/closeButton");
        Game.WaitUntilGone("== MailDetailsSceneController");

        Read(1);
        Game.Do("click 缴纳罚金");
        screen = Game.WaitUntilGone("== MailDetailsSceneController");
        // Two fine mails were listed; paying 302 removes it, and the unpaid 303 stays, so exactly
        // one is counted.
        Assert.Equal(1, Game.Count(screen, "竞拍违约罚金"));

        Game.Do("click itemRewardMail");
        Game.WaitFor("连胜奖励");
        Read(1);
        Game.Do("click 领取奖励");
        screen = Game.WaitUntilGone("== MailDetailsSceneController");
        Assert.Contains("连胜奖励", screen);
        Assert.Contains("[toggle \"\" on]", Tab(screen, "itemRewardMail"));
        string log = Game.Requests;
        Assert.Contains("GET /mail/receive-bid?id=301 -> 200", log);
        Assert.Contains("GET /mail/pay-bid-fine?id=303 -> 200", log);
        Assert.Contains("GET /mail/pay-bid-fine?id=302 -> 200", log);
        Assert.Contains("GET /mail/receive-reward?id=401 -> 200", log);
        // Counts the rows still shown on the reward tab after the claim.
        Assert.Equal(2, Game.Count(Host.Screen(), "MailTouchArea"));
    }

    [Fact]
    public void GuildApplicationsAndAllyInvitationsAreAnswered()
    {
        Home();
        Mailbox("itemGuildMail", "入会申请");
        string screen = Read(1);
        Assert.Contains("玩家赵云（身价980）申请加入公会苍穹之翼！", screen);
        Game.Do("click 批准");
        Game.WaitFor("已批准！");
        Game.Do("click confirmButton");
        screen = Game.WaitUntilGone("== MailDetailsSceneController");
        // Approving removes the application from the list once the alert is confirmed and the
        // details close.
        Assert.DoesNotContain("入会申请", screen);

        screen = Read(1);
        Assert.Contains("公会星辰公会（公会总身价56000）邀请你加入公会！", screen);
        Game.Do("click 拒绝");
        Game.WaitFor("已拒绝！");
        Game.Do("click confirmButton");
        screen = Game.WaitUntilGone("== MailDetailsSceneController");
        Assert.DoesNotContain("公会邀请", screen);

        // the ally's gift, then the cost to accept (from the config); cancelling sends nothing
        screen = Read(1);
        Assert.Contains("如果接受同盟请求，你的公会将会获赠以下资源", screen);
        Assert.Contains("\"x 300\"", screen);
        Game.Do("click 接受");
        screen = Game.WaitFor("加入同盟需要花费如下资源");
        Assert.Contains("加入同盟需要花费如下资源", screen);
        Game.Do("click 取消");
        Game.WaitUntilGone("== GuildResourceUseSceneController");
        Assert.DoesNotContain("invite-ally-accept", Game.Requests);
        Game.Do("click 接受");
        Game.WaitFor("加入同盟需要花费如下资源");
        Game.Do("click 确定");
        Game.WaitFor("已接受！");
        Game.Do("click confirmButton");
        screen = Game.WaitUntilGone("== MailDetailsSceneController");
        Assert.DoesNotContain("同盟邀请", screen);
        // With the application, invitation and ally mail gone, the guild list now shows the daily
        // expenses mail.
        Assert.Contains("公会每日支出", screen);

        string log = Game.Requests;
        Assert.Contains("GET /guild/approve-join?id=31&mailId=201 -> 200", log);
        Assert.Contains("GET /guild/reject-invite?id=32&mailId=202 -> 200", log);
        Assert.Contains("GET /war/invite-ally-accept?id=203 -> 200", log);
    }

    [Theory]
    [InlineData("war/invite-ally-accept.json", "{\"status\":4}", "click 确定", "公会资源不足，无法接受！")]
    [InlineData("war/invite-ally-reject.json", "{\"status\":1}", null, "权限不足！")]
    public void AFailedAllyAnswerKeepsTheInvitationOpen(string file, string json, string confirm, string message)
    {
        Home(file, json);
        Mailbox("itemGuildMail", "入会申请");
        // The ally invitation is the third guild mail in the default data, after the application
        // and the guild invitation.
        Read(3);
        Game.Do(confirm == null ? "click 拒绝" : "click 接受");
        if (confirm != null)
        {
            Game.WaitFor("加入同盟需要花费如下资源");
            Game.Do(confirm);
        }
        Game.WaitFor(message);
        Game.Do("click confirmButton");
        string screen = Game.WaitUntilGone("== AlertSceneController");
        Assert.Contains("subjectText  \"主题：同盟邀请\"", screen);
    }

    [Fact]
    public void ExpensesResourcesAndAmbushMailsShowTheirData()
    {
        Home();
        Mailbox("itemGuildMail", "入会申请");
        // The fourth and fifth guild mails are the expenses and resources reports; each is closed
        // before the next is read.
        string screen = Read(4);
        Assert.Contains("苏晴会长，今日公会收集了", screen);
        Assert.Contains("\"x 1200\"", screen);
        Assert.Contains("公会支出工资为       x 350   （其中有12人完成了每日公会任务", screen);
        Game.Do("click MailDetailsSceneController/closeButton");
        Game.WaitUntilGone("== MailDetailsSceneController");
        screen = Read(5);
        Assert.Contains("\"x 150\"", screen);
        Game.Do("click MailDetailsSceneController/closeButton");
        Game.WaitUntilGone("== MailDetailsSceneController");

        Game.Do("click itemSystemMail");
        Game.WaitFor("埋伏战报");
        screen = Read(3);
        Assert.Contains("\"战利品：\"", screen);
        Assert.Contains("\"×120\"", screen);
        Game.Do("click 领取");
        // Unlike a bid, a claimed ambush reward keeps the details open and turns its button into a
        // disabled "已领取".
        screen = Game.WaitFor("[button \"已领取\" disabled]");
        Assert.Contains("== MailDetailsSceneController", screen);
        Assert.Contains("GET /mine/receive-ambush-reward?id=103 -> 200", Game.Requests);
    }

    [Fact]
    public void TickedMailsOrTheWholeTabAreDeleted()
    {
        Home();
        Mailbox();
        // nothing ticked: the code's message, and nothing is sent
        Game.Do("click delButton");
        Game.Do("click 确定");
        Game.WaitFor("没有邮件可删除！");
        Game.Do("click confirmButton");
        Game.WaitUntilGone("== AlertSceneController");

        Game.Do("click MailTick(Clone)");
        // Ticks the first and fourth rows; the request body lists their ids in row order,
        // [101,104].
        Game.Do("click MailTick(Clone)#4");
        Game.Do("click delButton");
        Game.Do("click 确定");
        Game.WaitFor("删除成功！");
        Game.Do("click confirmButton");
        string screen = Game.WaitUntilGone("== AlertSceneController");
        Assert.DoesNotContain("冬季版本维护补偿", screen);
        Assert.DoesNotContain("欢迎来到大陆", screen);
        Assert.Contains("埋伏战报", screen);
        // one of the two was unread
        Assert.Contains("[toggle \"(1)\" on]", Tab(screen, "itemSystemMail"));
        Assert.Contains("POST /mail/del-user-mails -> 200 jsonMsg=[101,104]", Game.Requests);

        // a cancelled confirm does nothing; a confirmed one empties the tab and its count
        Game.Do("click delAllButton");
        Game.Do("click 取消");
        Game.WaitUntilGone("== ConfirmSceneController");
        Assert.Contains("埋伏战报", Host.Screen());
        Game.Do("click delAllButton");
        Game.Do("click 确定");
        Game.WaitFor("删除成功！");
        Game.Do("click confirmButton");
        screen = Game.WaitUntilGone("== AlertSceneController");
        Assert.DoesNotContain("MailTouchArea", screen);
        Assert.Contains("[toggle \"\" on]", Tab(screen, "itemSystemMail"));
        string log = Game.Requests;
        Assert.Contains("GET /mail/del-all-by-type?type=System -> 200", log);
        // Each delete request was sent exactly once: neither the empty delete nor the cancelled
        // delete-all reached the server.
        Assert.Equal(1, Game.Count(log, "del-all-by-type"));
        Assert.Equal(1, Game.Count(log, "del-user-mails"));
    }

    [Fact]
    public void AFailedDeleteSaysSoAndKeepsTheRows()
    {
        // A status of 1 for delete-all makes the delete fail. The rows stay, and so does the
        // System count of (2).
        Home("mail/del-all-by-type.json", "{\"status\":1}");
        Mailbox();
        Game.Do("click delAllButton");
        Game.Do("click 确定");
        Game.WaitFor("删除失败！");
        Game.Do("click confirmButton");
        string screen = Game.WaitUntilGone("== AlertSceneController");
        Assert.Contains("冬季版本维护补偿", screen);
        Assert.Contains("[toggle \"(2)\" on]", Tab(screen, "itemSystemMail"));
    }

    [Fact]
    public void ChatShowsTheHistoryAndSendsALine()
    {
        Home();
        // The main screen's two chat lines put the newest line first and cut long contents with
        // "..."; Alice's line is the newest of the history.
        string screen = Game.WaitFor("chatText1  \"Alice: Anyo...\"");
        Assert.Contains("chatText2  \"老王: 收到...\"", screen);
        Game.Do("click openButton");
        screen = Game.WaitFor("contentText  \"Anyone up for the dungeon run?\"");
        // the history, oldest first, one MessageBox row each
        int su = screen.IndexOf("nameText  \"苏晴\""), wang = screen.IndexOf("nameText  \"老王\""), alice = screen.IndexOf("nameText  \"Alice\"");
        // IndexOf is above 0 only when the name is present, so this checks both presence and
        // oldest-first order: 苏晴, then 老王, then Alice.
        Assert.True(su > 0 && su < wang && wang < alice, screen);
        Assert.Contains("contentText  \"Anyone up for the dungeon run?\"", screen);

        Game.Do("type inputField 大家好");
        Game.Do("click sendButton");
        screen = Game.WaitFor("contentText  \"大家好\"");
        Assert.Contains("nameText  \"林风\"", screen);
        Assert.Contains("inputField  [input \"\"]", screen);
        // The request log records chat frames as "chat" followed by the JSON sent, here of type 0.
        Assert.Contains("chat {\"type\":0,\"data\":\"大家好\"}", Game.Requests);

        Game.Do("click ChatSceneController/closeButton");
        screen = Game.WaitUntilGone("== ChatSceneController");
        // The own line becomes the newest, so chatText1 shows it in full and Alice's line moves
        // down to chatText2.
        Assert.Contains("chatText1  \"林风: 大家好\"", screen);
        Assert.Contains("chatText2  \"Alice: Anyo...\"", screen);
    }

    [Fact]
    public void TwoPlayersLinesOfTheSameMomentBothShow()
    {
        // Both history entries carry the same date value, so neither line may replace the other in
        // the room.
        Home("chat/history.json", "[{\"date\": 1797192000000, \"sender\": \"苏晴\", \"content\": \"集合！\"}, {\"date\": 1797192000000, \"sender\": \"老王\", \"content\": \"来了\"}]");
        Game.Do("click openButton");
        string screen = Game.WaitFor("contentText  \"来了\"");
        Assert.Contains("contentText  \"集合！\"", screen);
    }

    [Fact]
    public void AnotherPlayersLineArrivesAndADroppedChatReconnectsOnResume()
    {
        Home();
        Game.Do("click openButton");
        Game.WaitFor("contentText  \"Anyone up for the dungeon run?\"");
        // A second client on the server's /chat path with its own credentials plays another
        // player; the room shows that client's user name as the sender.
        using (WebSocket other = new WebSocket("ws://127.0.0.1:" + Game.Port + "/chat"))
        {
            other.SetCredentials("u20002", "t", true);
            other.Connect();
            other.Send("{\"type\":0,\"data\":\"有人组队吗\"}");
            string screen = Game.WaitFor("contentText  \"有人组队吗\"");
            Assert.Contains("nameText  \"u20002\"", screen);

            // the connection drops while the game is in the background; resuming reconnects
            // (at most once in 5 s)
            FieldInfo wsField = typeof(ChatRoomEngine).GetField("ws", BindingFlags.NonPublic | BindingFlags.Static);
            ((WebSocket)wsField.GetValue(null)).Close();
            // lastConnectTime is compared with DateTime.UtcNow in real time, not game time. The
            // test sleeps until 5.2 s after the last connect, so the once-in-5-s limit lets the
            // reconnect through.
            DateTime last = (DateTime)typeof(ChatRoomEngine).GetField("lastConnectTime", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            TimeSpan left = last.AddSeconds(5.2) - DateTime.UtcNow;
            if (left > TimeSpan.Zero)
            {
                Thread.Sleep(left);
            }
            // Pausing and resuming the host is the background and resume that reconnects the chat;
            // the loop then waits up to ten game seconds for the new socket to be alive.
            Host.Pause(true);
            Host.Pause(false);
            for (int i = 0; i < 40 && !((WebSocket)wsField.GetValue(null)).IsAlive; i++)
            {
                Host.Wait(0.25f);
            }
            Game.Do("type inputField 我回来了");
            Game.Do("click sendButton");
            screen = Game.WaitFor("contentText  \"我回来了\"");
            Assert.Contains("chat {\"type\":0,\"data\":\"我回来了\"}", Game.Requests);
        }
    }

    [Fact]
    public void TheGuildTownsRedEnvelopeIsGrabbedAndItsGrabbersRefresh()
    {
        Home();
        GuildTown();
        Game.Do("click redEnvelopebutton");
        string screen = Game.WaitFor("rechargeDescText");
        // Grabbing the envelope takes its button away and opens the envelope scene.
        Assert.DoesNotContain("redEnvelopebutton", screen);
        Assert.Contains("rechargeUserText  \"苏晴\"", screen);
        Assert.Contains("rechargeDescText  \"购买680套餐，向公会派送钻石红包\"", screen);
        Assert.Contains("receivedDiamondText  \"恭贺您抢到了: 20 x\"", screen);
        Assert.Contains("苏晴 抢到了 35钻石", screen);
        Assert.Contains("老王 抢到了 12钻石", screen);
        Assert.DoesNotContain("林风 抢到了", screen);
        // the own share is credited to the diamonds once
        Assert.Contains("GuildBuildingSceneController/rechargeSprite/text  \"540\"", screen);
        Assert.Contains("GET /redEnvelope/grab?id=7 -> 200", Game.Requests);

        // The later check-details request brings Alice's grab, which was not in the first list.
        screen = Game.WaitFor("Alice 抢到了 8钻石");
        Assert.Contains("GuildBuildingSceneController/rechargeSprite/text  \"540\"", screen);
        Assert.Contains("GET /redEnvelope/check-details?id=7 -> 200", Game.Requests);
        Game.Do("click RedEnvelopeSceneController/canvas");
        Game.WaitUntilGone("== RedEnvelopeSceneController");
    }

    [Theory]
    [InlineData(2, "您非公会:苍穹之翼 成员, 无法领取红包")]
    [InlineData(3, "您已经领取红包了")]
    [InlineData(4, "手慢了")]
    public void ARedEnvelopeNotGrabbedSaysWhy(int status, string message)
    {
        Home("redEnvelope/grab.json", "{\"status\":" + status + "}");
        GuildTown();
        Game.Do("click redEnvelopebutton");
        Game.WaitFor(message);
        Game.Do("click confirmButton");
        string screen = Game.WaitUntilGone("== AlertSceneController");
        Assert.DoesNotContain("redEnvelopebutton", screen);
        Assert.DoesNotContain("== RedEnvelopeSceneController", screen);
    }

    [Fact]
    public void NoRedEnvelopeButtonWithoutAnEnvelope()
    {
        // With the check answered as status 1, the town shows no envelope button at all.
        Home("redEnvelope/check.json", "{\"status\":1,\"data\":7}");
        GuildTown();
        string screen = Host.Screen();
        Assert.DoesNotContain("redEnvelopebutton", screen);
    }
}
