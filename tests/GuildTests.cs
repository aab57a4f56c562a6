/*
 * Drives the game's guild area end to end: each test logs in with some server answers replaced
 * (file name then JSON, in pairs, passed on to Game.Login), opens the guild screen or the guild
 * town, clicks and types through Game.Run, and checks the rendered screen text and the requests
 * the game sent. Guild, Town and Workshop chain into each other, so every town test passes through
 * the guild screen first. Click pairs a command with the text whose appearance ends the wait.
 * Game.Answer swaps a server answer mid-test, and it must come before the click that triggers that
 * request.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Area 7: the guild screen (the president 林风 of 苍穹之翼, a member, a player without a guild),
/// the guild town, its buildings, garrisons and the guild war, from the main screen's guild.
/// </summary>
public class GuildTests
{
    /// <summary>
    /// Reads the screen text again on each access, so a string taken before a click does not show
    /// later changes.
    /// </summary>
    static string Screen => Host.Screen();

    // From the main screen's guild to the guild screen's first tab (info, or the list of guilds).
    static string Guild(params string[] fileAndJson)
    {
        Game.Login(fileAndJson);
        // Login leaves the notice dialog open, so it is closed before the guild building is
        // clicked.
        Game.CloseNotice();
        Game.Run("click guild");
        // Waits for the guild's name, which the tests expect both on the info tab and in the guild
        // list, so the same helper serves members and players without a guild.
        return Game.WaitFor("苍穹之翼");
    }

    /// <summary>
    /// Acts and waits in one call: returns the screen text once the given text appears, so the next
    /// step sees the result of this one.
    /// </summary>
    static string Click(string target, string shows)
    {
        Game.Run("click " + target);
        return Game.WaitFor(shows);
    }

    // The guild town, through the guild screen's town button.
    static string Town(params string[] fileAndJson)
    {
        Guild(fileAndJson);
        Game.Run("click guildTownButton");
        // The trailing space ends the object name, so the wait matches Guardhouse2 but would not
        // match a name such as Guardhouse20.
        return Game.WaitFor("canvas/Guardhouse2 ");
    }

    /// <summary>
    /// Server answer files, used both to replace an answer at login and as the base that Game.Data
    /// edits into variants.
    /// </summary>
    const string GUILD = "guild/get-user-guild.json", WAR = "war/get-preparing-war.json", TOWN = "guild-building/enter-town.json", STOREROOM = "guild/get-storeroom.json";
    /// <summary>
    /// A user-guild answer with status 0 and no data, which the game shows as a player without a
    /// guild.
    /// </summary>
    const string NO_GUILD = "{\"status\": 0, \"data\": null}";

    // Keeps a button pressed for some game seconds, as a finger holds it.
    static void Hold(string button, float seconds)
    {
        // Pointer down, game time through Host.Wait, then pointer up on the same object: a button
        // that repeats while pressed only sees a hold this way, while a Run click is a single tap.
        GameObject held = GameObject.Find(button);
        ExecuteEvents.Execute(held, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        Host.Wait(seconds);
        ExecuteEvents.Execute(held, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
    }

    /// <summary>
    /// Confirms the alert dialog, so the next click reaches the screen underneath.
    /// </summary>
    static void Ok() => Game.Run("click AlertSceneController/confirmButton");

    // A text of a list row.
    static string Row(string row, string text) => row + "/normalText(Clone)  \"" + text + "\"";

    /// <summary>
    /// Checks each part on its own, so a failing test stops at the first text that is missing.
    /// </summary>
    static void Has(string screen, params string[] parts)
    {
        foreach (string part in parts)
        {
            Assert.Contains(part, screen);
        }
    }

    /// <summary>
    /// Amounts in the resource-cost dialog use the same text layout as list rows, under the dialog
    /// frame.
    /// </summary>
    static string Cost(string amount) => Row("BaseDialogFrame", amount);

    // A roster row's arena checkbox.
    static string Box(int row, bool on) => "memberRow" + row + "/common_checkbox  image:common_checkbox [toggle \"\" " + (on ? "on" : "off");

    [Fact]
    public void GuildScreenShowsThePresidentsTabsAndInfo()
    {
        string screen = Guild();
        // The president sees the info tab on, every guild tab, editable inputs and the
        // contribution and coin counts.
        Has(screen, "公会信息\" on", "成员列表\" off", "[toggle \"公会仓库", "[toggle \"拍卖", "[toggle \"投票", "[toggle \"战争", "[toggle \"退出公会",
            "coinText  \"12800\"", "guildContribText  \"340\"", "guildTownButton  [button \"\"]",
            "\"林风\"", "\"5230\"", "\"3\"", "[input \"123456789\"]", "[input \"每晚八点公会战，请准时上线！\"]",
            // the president may close applications: only the switch that changes the status is enabled
            "[button \"开启\" disabled]", "[button \"关闭\"]");
        // The guild-list tab appears only for a player without a guild.
        Assert.DoesNotContain("公会列表", screen);
    }

    [Fact]
    public void ThePresidentsEditsSendTheWholeGuild()
    {
        Guild();
        Game.Run("type 输入QQ群号码 987654");
        // Typing the group number posts at once; the JSON carries the guild id and the unchanged
        // notice along with the new number.
        Game.Received("POST /guild/president-edit -> 200 jsonMsg={\"id\":\"1\",\"qq\":\"987654\",\"notice\":\"%e6%af%8f");
        Game.Run("click 关闭");
        // Closing applications posts again with the number typed before, so each edit sends every
        // field the screen holds.
        Game.Received("\"qq\":\"987654\",\"notice\":\"%e6%af%8f");
        Game.Received("\"status\":\"ApplyDisabled\"}");
        // Once closed, the open switch is the one that is enabled.
        Assert.Contains("[button \"开启\"]", Screen);
    }

    [Fact]
    public void AMemberSeesTheInfoReadOnlyAndNoWarToDeclare()
    {
        // Game.Data replaces one id in the default user-guild answer, which the test uses to make
        // the player a plain member.
        string screen = Guild(GUILD, Game.Data(GUILD, "\"id\": 10001", "\"id\": 10009"));
        Assert.Contains("[input \"123456789\" disabled]", screen);
        Assert.DoesNotContain("开启", screen);
        // War status 3 is the answer for no war in progress; a member gets only a notice rather
        // than the list of guilds to declare on.
        Game.Answer(WAR, "{\"status\": 3}");
        Assert.Contains("\"公会没有进行中的战争！\"", Click("战争", "没有进行中"));
        // Members see the roster without delete buttons.
        Assert.DoesNotContain("删除", Click("成员列表", "memberRow4"));
    }

    [Fact]
    public void MembersTabListsTheRosterAndAddsArenaFighters()
    {
        Guild();
        string screen = Click("成员列表", "memberRow4");
        Has(screen, Row("memberRow1", "苏晴"), Row("memberRow1", "1150"), Row("memberRow4", "李雪"));
        // Last-login times older than a day show as a day count.
        Assert.Matches("memberRow4/normalText\\(Clone\\)  \"\\d+天前\"", screen);
        Assert.Contains(Box(3, false), screen);
        Click("memberRow3/common_checkbox", "确定让王小二出战竞技场？");
        // Confirming turns the box on and sends add-arena-user with that member's id.
        Click("确定", Box(3, true));
        Game.Received("GET /guild/add-arena-user?id=10004");
        // a locked entry is refused here, with no request
        Click("memberRow1/common_checkbox", "此出战人员已锁定！");
        // The refusal is local, so no remove request is sent and the box stays on.
        Assert.DoesNotContain("remove-arena-user", Game.Requests);
        Assert.Contains(Box(1, true), Screen);
    }

    [Fact]
    public void ArenaFightersCostResourcesAndLockedOnesStay()
    {
        // Storeroom diamonds drop from 80 to 5, below both the arena entry cost and the auction
        // lot cost checked below.
        Guild(STOREROOM, Game.Data(STOREROOM, "\"diamond\": 80", "\"diamond\": 5"));
        Click("成员列表", "memberRow4");
        // 5 diamonds, 20 needed: the box flips back
        Click("memberRow3/common_checkbox", "钻石不足！");
        Assert.Contains(Box(3, false), Screen);
        // The shortage is caught on the client: no add request goes out.
        Assert.DoesNotContain("add-arena-user", Game.Requests);
        Ok();
        // the server reports 赵铁柱's entry locked: the box flips back and the next click is refused here
        Click("memberRow2/common_checkbox", "取消赵铁柱的竞技场出战资格？");
        // The server's lock report ends in an ASCII exclamation mark, the client's own refusal in
        // a full-width one, so each wait tells which path raised the alert.
        Click("确定", "此出战人员已锁定!");
        Assert.Contains(Box(2, true), Screen);
        Ok();
        Click("memberRow2/common_checkbox", "此出战人员已锁定！");
        // Exactly one remove request: the one the server refused; the second click is stopped on
        // the client.
        Assert.Equal(1, Game.Count(Game.Requests, "remove-arena-user"));
        Ok();
        // an auction lot costs 10 diamonds
        Click("公会仓库", "cardRow1");
        Click("cardRow1/拍卖", "钻石不足！");
        Assert.DoesNotContain("sent-card-to-bid", Game.Requests);
    }

    [Fact]
    public void AFighterAddedOnThePageCanBeReportedLocked()
    {
        Guild();
        Click("成员列表", "memberRow4");
        Click("memberRow4/common_checkbox", "确定让李雪出战竞技场？");
        Click("确定", Box(4, true));
        Game.Received("GET /guild/add-arena-user?id=10005");
        // Half a game second passes so the add request completes before the remove answer is
        // swapped.
        Game.Run("wait 0.5");
        // Status 2 from remove-arena-user is the lock report, here for an entry added on this same
        // page.
        Game.Answer("guild/remove-arena-user.json", "{\"status\": 2}");
        Click("memberRow4/common_checkbox", "取消李雪的竞技场出战资格？");
        Click("确定", "此出战人员已锁定!");
        Assert.Contains(Box(4, true), Screen);
    }

    [Fact]
    public void DeletingAMemberCostsByContributionUnlessLongAbsent()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // Replaces one last-login timestamp with one five hours ago (3600000 ms × 5), so that
        // member shows hours rather than days.
        Guild("guild/members.json", Game.Data("guild/members.json", "1797120000000", (now - 3600000 * 5).ToString()));
        string screen = Click("成员列表", "memberRow4");
        Assert.Contains(Row("memberRow1", "5时前"), screen);
        // A member long absent can be removed for free, with no resource cost.
        Click("memberRow4/删除", "李雪长期未登录，你现在可以免费将其逐出公会！");
        Game.Run("click 取消");
        // 苏晴, contribution 95: 95 / 30 = 3
        Click("memberRow1/删除", "删除苏晴，公会将会根据其贡献值产生资源消耗： 水晶x3 钻石x30 木材x3 矿石x3");
        Click("确定", "删除成功！");
        // The removal sends quit-member with that member's id and drops the row.
        Game.Received("GET /guild/quit-member?id=10002");
        Assert.DoesNotContain("\"苏晴\"", Screen);
        // Status 4 from quit-member is the refusal for a member fighting in the guild arena.
        Game.Answer("guild/quit-member.json", "{\"status\": 4}");
        Ok();
        Click("memberRow2/删除", "确定将赵铁柱逐出公会？");
        Click("确定", "该成员正在出战公会竞技场，需要结束后才可踢出！");
    }

    [Fact]
    public void WarehouseSendsLotsToAuctionAndTakesTheirCost()
    {
        Guild();
        string screen = Click("公会仓库", "cardRow1");
        // Resource amounts and item counts of the warehouse as loaded from the default answers.
        Has(screen, "\"1500\"", "\"1200\"", "\"600\"", "\"80\"", "\"× 12\"", "\"× 8\"", "\"× 10\"", "\"× 40\"");
        Assert.DoesNotContain("common_continuous_win", screen);
        Click("itemRow0/拍卖", "已经加入到拍卖阵列");
        Game.Received("GET /guild/sent-item-to-bid?itemType=ArenaTicket");
        screen = Screen;
        // After the lot is sent, the row count drops and resourceRow shows 1400 and 70, the
        // listing cost taken from guild resources.
        Has(screen, Row("itemRow0", "× 7"), Row("resourceRow", "1400"), Row("resourceRow", "70"));
        Ok();
        // a coin-bag lot of 5 leaves 5 coin bags
        Click("itemRow2/拍卖", "已经加入到拍卖阵列");
        Assert.Contains(Row("itemRow2", "× 5"), Screen);
        Ok();
        Click("cardRow0/拍卖", "已经加入到拍卖阵列");
        Game.Received("GET /guild/sent-card-to-bid?id=3101");
        // A card lot sends sent-card-to-bid with the card's id instead of an item type.
        Assert.Contains(Row("cardRow0", "× 1"), Screen);
        Ok();
        // 3 summon charms, lots of 5
        Click("itemRow3/拍卖", "未达到拍卖要求的最小数量！");
        Ok();
        // Status 2 from sent-item-to-bid is the full-queue answer; the row count stays at 8.
        Game.Answer("guild/sent-item-to-bid.json", "{\"status\": 2, \"data\": 0}");
        Click("itemRow1/拍卖", "拍卖阵列已满");
        Assert.Contains(Row("itemRow1", "× 8"), Screen);
    }

    [Fact]
    public void AuctionRowsTakeBidsAndSettleWhenTheTimeIsUp()
    {
        Guild();
        string screen = Click("拍卖", "itemRow2/出价");
        Has(screen, Row("itemRow0", "(你是最高出价者)"), Row("itemRow1", "45"));
        Assert.DoesNotContain(Row("itemRow1", "(你是最高出价者)"), screen);
        // The remaining time may read 01:30 or 01:29 depending on the second the clock has
        // reached.
        Assert.Matches("itemRow0/normalText\\(Clone\\)  \"剩余01:(29|30):\\d\\d\"", Game.WaitFor("剩余01:"));
        // the third lot ends after 3 s; won: the contribution left is the server's
        Game.Answer("bid/check-my-bid.json", "{\"status\": 0, \"data\": 260}");
        Has(Game.WaitFor("你已得标"), Row("itemRow2", "已结束"), "guildContribText  \"260\"");
        // Settling asks check-my-bid for the ended lot's id; the contribution shown is the
        // server's data, 260.
        Game.Received("GET /bid/check-my-bid?id=63");
        Click("itemRow0/出价", "出价成功！");
        // The bid carries the lot's id and the version from the list answer.
        Game.Received("GET /bid/bid?id=61&version=3");
        Assert.Contains(Row("itemRow0", "130"), Screen);
        Ok();
        // outbid: the server's price and version are taken for the next bid
        Click("itemRow1/出价", "你的出价已被别人超过，请重新出价！");
        // The outbid answer's price, 60, replaces the row's price.
        Assert.Contains(Row("itemRow1", "60"), Screen);
        Ok();
        Click("itemRow1/出价", "你的出价已被别人超过");
        // The retry carries version 5, taken from the outbid answer, not from the list.
        Game.Received("GET /bid/bid?id=62&version=5");
    }

    [Fact]
    public void PollListsTheMembersAndTakesOneVote()
    {
        Guild();
        string screen = Click("投票", "memberRow4/投票");
        Assert.Contains(Row("memberRow2", "赵铁柱"), screen);
        Click("memberRow1/投票", "你已经投了一票给 苏晴");
        // The vote sends the chosen member's id; afterwards the panel shows the voted message and
        // the vote buttons are gone.
        Game.Received("GET /guild/vote?id=10002");
        screen = Screen;
        Assert.Contains("投票Panel/normalText(Clone)  \"你已经投过票!\"", screen);
        Assert.DoesNotContain("memberRow1/投票", screen);
    }

    [Fact]
    public void PollShowsTheScheduleWhenClosedAndTheVoteWhenDone()
    {
        // With pollEnabled false, the tab shows the schedule and the game never asks whether the
        // player has voted.
        Guild(GUILD, Game.Data(GUILD, "\"pollEnabled\": true", "\"pollEnabled\": false"));
        Assert.Contains("投票会在每月1号零时开启，并在次日的零时结束！", Click("投票", "投票会在"));
        Assert.DoesNotContain("has-voted", Game.Requests);
        // A fresh login with has-voted status 1 makes the tab show the voted message without
        // loading the members.
        Guild("guild/has-voted.json", "{\"status\": 1}");
        Assert.Contains("\"你已经投过票!\"", Click("投票", "你已经投过票!"));
        Assert.DoesNotContain("/guild/members", Game.Requests);
    }

    [Fact]
    public void WarTabShowsThePreparingWarAndInvitesAnAllyWithAGift()
    {
        Guild();
        string screen = Click("战争", "邀请盟友");
        // A preparing war shows the target, the start time and the allies.
        Has(screen, "\"公会已经发动了对“暗影议会”的战争\"", "\"2026-12-20 20:00\"", "\"铁血公会，狮心骑士团\"");
        screen = Click("邀请盟友", "guildRow2/邀请");
        Assert.Contains(Row("guildRow1", "晨曦之光"), screen);
        Click("guildRow1/邀请", "WarInviteAllyGiftSceneController/canvas/BaseDialogFrame");
        // each tap of + or - steps once (taps half a second apart); no amount goes below 0
        foreach (string button in new[] { "wood", "wood", "crystal", "mineral" })
        {
            Game.Do("click " + button + "IncreaseButton");
            Game.Run("wait 0.5");
        }
        Game.Do("click crystalDecreaseButton");
        Game.Run("wait 0.5");
        Game.Do("click crystalDecreaseButton");
        // Traced: wood 0, 1, 2; crystal 0, 1, then 0, and stays 0 on the second minus; mineral 0,
        // 1.
        Has(Screen, "woodAmountText  \"2\"", "crystalAmountText  \"0\"", "mineralAmountText  \"1\"");
        Click("WarInviteAllyGiftSceneController/confirmButton", Row("guildRow1", "等待回应"));
        // The invitation carries the ally id and every gift amount, zeros included.
        Game.Received("GET /war/invite-ally?id=14&allyGift.diamond=0&allyGift.wood=2&allyGift.mineral=1&allyGift.crystal=0");
        Assert.DoesNotContain("WarInviteAllyGiftSceneController", Screen);
        // a failed invitation keeps the gift dialog; cancelled, the row keeps its button
        Game.Answer("war/invite-ally.json", "{\"status\": 4}");
        Click("guildRow0/邀请", "WarInviteAllyGiftSceneController/canvas/BaseDialogFrame");
        // held, + repeats ever faster up to the configured limit of 100 diamonds
        Hold("diamondIncreaseButton", 5);
        Assert.Contains("diamondAmountText  \"100\"", Screen);
        Click("WarInviteAllyGiftSceneController/confirmButton", "公会资源不足，请调整礼物数量！");
        // The request goes out with 100 diamonds; the shortage is the server's status 4 answer.
        Game.Received("GET /war/invite-ally?id=11&allyGift.diamond=100&");
        Ok();
        Click("WarInviteAllyGiftSceneController/cancelButton", "guildRow0/邀请");
        // Cancelled, the row has no pending state.
        Assert.DoesNotContain(Row("guildRow0", "等待回应"), Screen);
        screen = Click("已邀请", "guildRow3");
        // The invited tab lists each ally's answer: agreed, refused or pending.
        Has(screen, Row("guildRow0", "已同意"), Row("guildRow2", "已拒绝"), Row("guildRow3", "等待回应"));
    }

    [Fact]
    public void WithNoWarThePresidentDeclaresAfterTheCost()
    {
        // Status 3 means no war, so the president is offered guilds to declare on.
        Guild(WAR, "{\"status\": 3}");
        string screen = Click("战争", "memberRow2/宣战");
        Has(screen, Row("memberRow0", "暗影议会"), Row("memberRow0", "翡翠森林"));
        screen = Click("memberRow0/宣战", "== GuildResourceUseSceneController");
        // The declaration's cost dialog shows 600, 300 and 60.
        Has(screen, Cost("600"), Cost("300"), Cost("60"));
        // Game.Data with only a file name gives the default answer: after declaring, the tab
        // reloads to the preparing war.
        Game.Answer(WAR, Game.Data(WAR));
        Click("确定", "宣战成功！");
        Game.Received("GET /war/declare?id=5");
        // Confirming the success alert shows the preparing war with its invite button.
        Click("AlertSceneController/confirmButton", "邀请盟友");
    }

    [Fact]
    public void DeclaringWithoutResourcesAlertsAndAnAllySeesItsSide()
    {
        // Two answers are replaced at login: no war, and declare status 4 for not enough
        // resources.
        Guild(WAR, "{\"status\": 3}", "war/declare.json", "{\"status\": 4}");
        Click("战争", "memberRow2/宣战");
        Click("memberRow1/宣战", "== GuildResourceUseSceneController");
        Click("确定", "公会资源不足，无法宣战！");
        // A status field in the preparing-war answer is changed, after which the tab shows the
        // guild on the ally side.
        Game.Answer(WAR, Game.Data(WAR, "\"status\": 0", "\"status\": 2"));
        Ok();
        // Switching to another tab and back reloads the war tab with the new answer.
        Game.Run("click 拍卖");
        string screen = Click("战争", "盟军队伍");
        Assert.Contains("\"公会加入了“暗影议会”的盟军队伍，共同抵抗“苍穹之翼”的进攻！\"", screen);
        Assert.DoesNotContain("邀请盟友", screen);
    }

    [Fact]
    public void QuittingLeavesTheGuildAndShowsTheListAndCreateTabs()
    {
        // Status 1 from quit is the refusal for a president whose guild still has other members.
        Guild("guild/quit.json", "{\"status\": 1}");
        Click("退出公会", "退出公会Panel/退出公会");
        Click("退出公会Panel/退出公会", "你的公会贡献币将会清零");
        Click("确定", "你的公会下还有其他会员！");
        // The refusal keeps the quit tab selected.
        Assert.Contains("[toggle \"退出公会\" on", Screen);
        Game.Answer("guild/quit.json", Game.Data("guild/quit.json"));
        Ok();
        Click("退出公会Panel/退出公会", "你的公会贡献币将会清零");
        string screen = Click("确定", "guildRow5");
        Has(screen, "[toggle \"公会列表\" on]", "[toggle \"创建公会\" off]");
        Assert.DoesNotContain("成员列表", screen);
        // Leaving zeroes the contribution shown and disables the town button.
        Has(screen, "guildContribText  \"0\"", "guildTownButton  [button \"\" disabled]");
    }

    [Fact]
    public void WithoutAGuildTheListOffersToJoin()
    {
        string screen = Guild(GUILD, NO_GUILD);
        // Rows show pending, full and closed states; only rows that accept requests have a join
        // button.
        Has(screen, "[toggle \"公会列表\" on]", "guildTownButton  [button \"\" disabled]", Row("guildRow1", "等待批准"), Row("guildRow3", "公会满员"), Row("guildRow4", "申请关闭"), "guildRow0/申请加入");
        Click("guildRow0/申请加入", Row("guildRow0", "等待批准"));
        // Joining sends the guild's id and turns that row to pending.
        Game.Received("GET /guild/join?id=11");
        // Status 1 from join is the 24-hour rule after quitting.
        Game.Answer("guild/join.json", "{\"status\": 1}");
        Click("guildRow5/申请加入", "退出公会需要24小时后才能重新加入公会！");
    }

    [Fact]
    public void CreatingAGuildChecksTheNameAndTheSalary()
    {
        Guild(GUILD, NO_GUILD, "guild/apply.json", "{\"status\": 2, \"data\": 0}");
        Click("创建公会", "保存");
        // An empty name is refused on the client before any request.
        Click("保存", "公会名不能为空！");
        Ok();
        Game.Run("type 输入公会名称 新月之誓");
        Click("保存", "退出公会需要24小时后才能创建公会！");
        // The name is posted URL-encoded in the apply JSON.
        Game.Received("POST /guild/apply -> 200 jsonMsg={\"name\":\"%e6%96%b0%e6%9c%88%e4%b9%8b%e8%aa%93\"}");
        // founded, but the reload finds no guild: the screen is left
        Game.Answer("guild/apply.json", "{\"status\": 0, \"data\": 0}");
        Ok();
        Click("保存", "== MainSceneController");
        // Salary lowered from 1260 to 10, below the 15 needed to create a guild.
        Guild(GUILD, NO_GUILD, "user/login.json", Game.Data("user/login.json", "\"salary\": 1260", "\"salary\": 10"));
        Assert.Contains("身价值必须达到15才能创建公会！", Click("创建公会", "身价值必须达到15"));
    }

    [Fact]
    public void AGuildFoundedAfterQuittingGetsOneTownButton()
    {
        Guild();
        Click("退出公会", "退出公会Panel/退出公会");
        Click("退出公会Panel/退出公会", "你的公会贡献币将会清零");
        Click("确定", "guildRow5");
        Click("创建公会", "保存");
        Game.Run("type 输入公会名称 新月之誓");
        string screen = Click("保存", "公会信息Panel/normalText(Clone)  \"苍穹之翼\"");
        Assert.Contains("guildTownButton  [button \"\"]", screen);
        // The town opens with a single enter-town request after a second of waiting, so founding a
        // second guild must not stack a second button.
        Click("guildTownButton", "canvas/Guardhouse2 ");
        Game.Run("wait 1");
        Assert.Equal(1, Game.Count(Game.Requests, "/guild-building/enter-town"));
    }

    [Fact]
    public void TheQuestMapsGuildTaskShowsTheDaysResourceCounts()
    {
        Game.Login();
        Game.CloseNotice();
        Game.Run("click gate");
        Game.WaitFor("公会日常任务");
        Game.Run("wait 3");
        // crystal 1, diamonds 0, wood 3, mineral 5 of 5 each
        Has(Click("TaskItem(Clone)/button", "== GuildDailyTaskSceneController"), "收集齐以下资源", "\"1/5\"", "\"0/5\"", "\"3/5\"", "\"5/5\"");
        Game.Run("click 确定");
        Assert.DoesNotContain("GuildDailyTaskSceneController", Screen);
    }

    [Fact]
    public void GuildTownShowsTheBuildingsAndABuildingsInfo()
    {
        string screen = Town();
        Has(screen, "canvas/AlchemyWorkshop3 ", "canvas/HonorHall1 ", "canvas/MageGuild1 ", "canvas/Marketplace2 ", "canvas/TownButton(Clone) ", "canvas/建造 ",
            "quitAndStartQuestButton  [button");
        screen = Click("Guardhouse2", "== GuildBuildingInfoSceneController");
        // Opening a building asks for it by type.
        Game.Received("GET /guild-building/get-by-type?type=Guardhouse");
        Has(screen, "\"岗哨（2级）\"", "\"防御力加成：10%\"", "\"驻守：200金币/分钟\"", "[button \"驻守\"]", "[button \"升级\"]");
        // Closing the info dialog returns to the town with its build button.
        Click("GuildBuildingInfoSceneController/canvas/BaseDialogFrame/closeButton", "canvas/建造  image:common_button [button \"建造\"]");
    }

    [Fact]
    public void GarrisoningLocksTheTownUntilItIsStoppedWithRewards()
    {
        Town();
        Click("Guardhouse2", "[button \"驻守\"]");
        string screen = Click("驻守", "Guardhouse2/CardAvatar");
        Game.Received("GET /garrison/start?type=Guardhouse");
        // Starting a garrison closes the dialog and puts the player's avatar on the building.
        Assert.DoesNotContain("GuildBuildingInfoSceneController", screen);
        // While garrisoned, other buildings and actions are refused with an alert.
        Click("MageGuild1", "驻守期间不能进行其他操作!");
        Ok();
        // The building answer now reports the garrison started, so its dialog offers to cancel.
        Game.Answer("guild-building/get-by-type.type=Guardhouse.json", Game.Data("guild-building/get-by-type.type=Guardhouse.json", "\"started\": false", "\"started\": true"));
        screen = Click("Guardhouse2", "[button \"取消驻守\"]");
        Assert.Contains("\"（驻守中）\"", screen);
        Click("升级", "驻守期间不能进行其他操作!");
        Ok();
        screen = Click("取消驻守", "驻守结束，你获得了以下物品：");
        Game.Received("GET /garrison/stop?type=Guardhouse");
        // Stopping sends garrison/stop and shows the rewards, here ×360.
        Assert.Contains("\"×360\"", screen);
        Game.Run("click 确定");
        screen = Game.WaitFor("canvas/建造  image:common_button [button \"建造\"]");
        Assert.DoesNotContain("CardAvatar", screen);
        Assert.DoesNotContain("GuildBuildingInfoSceneController", screen);
    }

    [Fact]
    public void ThePresidentUpgradesABuildingAfterConfirmingTheCost()
    {
        Town();
        Click("Guardhouse2", "[button \"升级\"]");
        string screen = Click("升级", "== GuildResourceUseSceneController");
        Assert.Contains("\"升级该建筑需要花费如下资源\"", screen);
        // level 2's price: guildBuildingCost.upgradeGuardhouse.2.*
        Has(screen, Cost("600"), Cost("300"));
        screen = Click("确定", "canvas/Guardhouse3 ");
        // Upgrading sends the building type and the town redraws the building at level 3.
        Game.Received("GET /guild-building/upgrade?type=Guardhouse");
        Assert.DoesNotContain("GuildBuildingInfoSceneController", screen);
        // Status 2 from upgrade is the resource shortage; the building keeps its level.
        Game.Answer("guild-building/upgrade.json", "{\"status\": 2}");
        Click("MageGuild1", "[button \"升级\"]");
        Click("升级", "== GuildResourceUseSceneController");
        Click("确定", "公会资源不足！");
        Assert.Contains("canvas/MageGuild1 ", Screen);
    }

    [Fact]
    public void ThePresidentBuildsWhatTheTownLacks()
    {
        // Build status 1 is the refusal for a player who is not the president.
        Town("guild-building/build.json", "{\"status\": 1}");
        string screen = Click("建造", "== GuildBuildingBuildSceneController");
        Assert.Contains("common_info_grid/normalText(Clone)  \"祝福之池\"", screen);
        // Only one building is offered, the one the town lacks.
        Assert.Equal(1, Game.Count(screen, "common_info_grid/建造"));
        Click("common_info_grid/建造", "\"建筑该建筑需要花费如下资源\"");
        Click("确定", "只有会长才能建造！");
        Game.Answer("guild-building/build.json", Game.Data("guild-building/build.json"));
        Ok();
        screen = Click("common_info_grid/建造", "\"建筑该建筑需要花费如下资源\"");
        Assert.Contains(Cost("400"), screen);
        screen = Click("确定", "canvas/BlessingPond1 ");
        // Building sends its type and the new building appears at level 1.
        Game.Received("GET /guild-building/build?type=BlessingPond");
        Assert.DoesNotContain("GuildBuildingBuildSceneController", screen);
    }

    [Fact]
    public void MarketplaceTradesAtTheTaxedRate()
    {
        Town();
        string screen = Click("Marketplace2", "== MarketplaceSceneController");
        Assert.Contains("\"市场（税率：15%）\"", screen);
        // 1 ticket (20 diamonds) for coins (1000 a diamond), less 15%
        Game.Run("click common_item_grid#1");
        // Traced: 1 ticket is 20 diamonds, 20 × 1000 = 20000 coins, less 15% is 17000.
        screen = Click("common_item_grid#10", "rightAmountText  \"17000\"");
        Assert.Contains("leftAmountText  \"1\"", screen);
        // + and - step by one ticket, never below one
        Has(Click("increaseButton", "leftAmountText  \"2\""), "rightAmountText  \"34000\"");
        // From 2, the first minus gives 1 and the second stays at 1.
        Game.Do("click decreaseButton");
        Has(Click("decreaseButton", "leftAmountText  \"1\""), "rightAmountText  \"17000\"");
        screen = Click("交易", "交易成功！");
        Game.Received("GET /marketplace/exchange?from=Ticket&to=Coin&amount=1");
        // Coins 12800 + 17000 = 29800 and the tickets left are 4.
        Has(screen, "frame/normalText(Clone)  \"29800\"", "frame/normalText(Clone)  \"4\"");
        Ok();
        // a summon stone costs 17 tickets: too many
        Game.Run("click common_item_grid#1");
        Game.Run("click common_item_grid#16");
        // A ticket count above the player's stock is refused before any request.
        Click("交易", "物品数量不足！");
        Ok();
        screen = Click("管理", "\"系统税率：5%\"");
        Assert.Contains("\"10%\"", screen);
        Click("common_item_grid#4", "\"11%\"");
        Click("保存", "canvas/Marketplace2 ");
        // The chosen rate, 11, is saved and the marketplace closes.
        Game.Received("GET /marketplace/save-rate?amount=11");
        Assert.DoesNotContain("MarketplaceSceneController", Screen);
    }

    [Fact]
    public void AlchemyStockExchangesForContribution()
    {
        // a full stock: production stopped until an exchange frees room
        Town("alchemy-workshop/get-stock.json", Game.Data("alchemy-workshop/get-stock.json", "\"status\": 0", "\"status\": 1"));
        Click("AlchemyWorkshop3", "[button \"库存\"]");
        string screen = Click("库存", "  x  10");
        Has(screen, "\"  x  3\"", "\"  x  6\"", "\"  x  40\"", "\"库存到达上限，生产已停止！\"");
        // Each exchange costs 10 contribution coins.
        Click("BaseDialogFrame/兑换", "兑换将会花费你10公会贡献币！");
        screen = Click("确定", "兑换成功！");
        Game.Received("GET /alchemy-workshop/exchange?product=DungeonKey");
        // After one exchange the stock is below the limit and production resumes.
        Assert.Contains("\"  x  2\"", screen);
        Assert.DoesNotContain("库存到达上限", screen);
        // Status 1 from exchange is the refusal for too little contribution.
        Game.Answer("alchemy-workshop/exchange.json", "{\"status\": 1}");
        Ok();
        Click("BaseDialogFrame/兑换", "兑换将会花费你10公会贡献币！");
        Click("确定", "公会贡献币不足！");
    }

    // A special town holding the resource workshop, with the player's coins.
    static string Workshop(int coin)
    {
        // Turns building type 6 into 8 in the enter-town answer so the special building is the
        // resource workshop, and sets the coin count in user-props to the given amount.
        Town(TOWN, Game.Data(TOWN, "\"specialBuildingType\": 6", "\"specialBuildingType\": 8", "\"buildingType\": 6", "\"buildingType\": 8"),
            "quest/user-props.json", Game.Data("quest/user-props.json", "12800", coin.ToString()));
        // Opens the workshop's info dialog and returns its screen.
        return Click("ResourceWorkshop2", "== GuildBuildingInfoSceneController");
    }

    [Fact]
    public void ResourceWorkshopSellsAGatheringBoost()
    {
        string screen = Workshop(12800);
        // level 2: guildBuildingEffect.resourceWorkshop.time.2 and .rate.2 (20%)
        Assert.Matches("\"花费100金币，你的资源收集效率将会提升100%，有效时间\\d+分钟！\"", screen);
        // The guild's share at 20% of 100 coins is 20 coins.
        Assert.Contains("\"公会提成：20金币\"", screen);
        // This building offers no garrison.
        Assert.DoesNotContain("驻守", screen);
        Click("购买", "购买成功！");
        Game.Received("GET /resource-workshop/buy?id=808");
        Click("AlertSceneController/confirmButton", "[button \"建造\"]");
    }

    [Fact]
    public void ResourceWorkshopWithTooFewCoinsOffersThemFirst()
    {
        Workshop(40);
        // With 40 coins, less than the 100 price, the coin dialog opens and no buy request goes
        // out.
        Click("购买", "== UseCoinSceneController");
        Assert.DoesNotContain("resource-workshop/buy", Game.Requests);
    }

    [Fact]
    public void ThePendingWarIsJoinedAndOpensOnTime()
    {
        // The town answer gets a war with id 7 that this guild has not joined and that starts in
        // 6; battle times shrink from 20 to 1 and the next-battle answer is first status 2, not
        // ready.
        Town(TOWN, Game.Data(TOWN, "\"warInfo\": null", "\"warInfo\": {\"warId\": 7, \"participantStatus\": 0, \"time\": 6}"),
            "war/list-battles.json", Game.Data("war/list-battles.json", "\"time\": 20", "\"time\": 1"),
            "war/next-battle.replayId=903.json", Game.Data("war/next-battle.replayId=903.json", "\"time\": 20", "\"time\": 1"),
            "war/next-battle.json", "{\"status\": 2, \"data\": null}");
        // The war's countdown shows on the town screen.
        Assert.Contains("战争开始倒计时：00:00:0", Screen);
        // the special buildings are closed during a war
        Click("Marketplace2", "公会正处于战争中，暂时无法使用!");
        Ok();
        Click("参战", "参战成功！");
        // Joining sends the war's id.
        Game.Received("GET /war/join?id=7");
        Ok();
        string screen = Game.WaitFor("attackerText  \"苍穹之翼，铁血公会\"");
        // The war screen loads the war by id and lists both sides.
        Game.Received("GET /war/get?id=7");
        Has(screen, "attackerText  \"苍穹之翼，铁血公会\"", "defenderText  \"暗影议会，星辰联盟\"");
        Game.WaitFor("[button \"林风\"]");
        // 4 against 5 at first; 902 lost and 901 won, then 903 and 904 won; 904 is counted once
        // while the server has no next battle ready yet (status 2) and is asked again
        // (the war's countdowns run on the clock)
        Host.Speed = 1;
        Game.Received("GET /war/next-battle?id=7&replayId=904");
        Game.Received("GET /war/next-battle?id=7&replayId=904", 2);
        Host.Speed = 4;
        Has(Screen, "leftAmountText  \"3\"", "rightAmountText  \"2\"");
        // Status 1 from next-battle ends the war and shows the final result.
        Game.Answer("war/next-battle.json", "{\"status\": 1, \"data\": null}");
        screen = Game.WaitFor("公会苍穹之翼取得了战争的最后胜利！");
        Has(screen, "[button \"王小二\"]", "leftAmountText  \"3\"", "rightAmountText  \"2\"");
        Game.Received("GET /war/next-battle?id=7&replayId=904");
    }

    [Fact]
    public void ABattleOfTheWarIsReplayedAndTheWarShownAgain()
    {
        // A war already joined and running from the start.
        Town(TOWN, Game.Data(TOWN, "\"warInfo\": null", "\"warInfo\": {\"warId\": 7, \"participantStatus\": 1, \"time\": 0}"));
        Game.WaitFor("[button \"苏晴\"]");
        Click("苏晴", "== BattleSceneController");
        // Clicking a fighter replays that fighter's battle by replay id.
        Game.Received("GET /war/get-battle?id=7&replayId=902");
        // The replay runs at speed 16 for up to 120 seconds until the war screen returns, then
        // speed goes back to 4.
        Host.Speed = 16;
        Game.WaitFor("== WarSceneController", 120);
        Host.Speed = 4;
    }

    [Fact]
    public void TownButtonsGoBackToTheGuildOrStartAQuest()
    {
        Town();
        Click("TownButton(Clone)", "== GuildSceneController");
        // Going back to the guild refreshes the home data.
        Game.Received("GET /quest/home");
        Game.WaitFor("苍穹之翼");
        Click("guildTownButton", "canvas/Guardhouse2 ");
        Click("quitAndStartQuestButton", "== QuestSceneController");
        // Starting a quest from the town sends start-quest.
        Game.Received("GET /guild-building/start-quest");
    }
}
