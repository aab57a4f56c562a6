/*
 * Drives the game with scripted taps and checks the arena screens against canned server data,
 * using text dumps of the screen and the log of requests. Each test logs in, sometimes with data
 * files swapped for edited JSON. It then reaches one arena through the two helpers, taps buttons,
 * and asserts on screen lines and requests. Game.WaitFor blocks until its text appears and returns
 * the screen, so each assertion reads the state after that wait.
 */
using Xunit;

/// <summary>
/// Area 6, arena: the arena list, the arena screen (opponents, fights, tickets, refresh, the
/// win-streak bonus), rankings and rewards, from the main screen's arena building.
/// </summary>
public class ArenaTests
{
    // From the main screen's arena building to the arena list.
    static string ArenaList(params string[] fileAndJson)
    {
        // Overrides go in at login as file and JSON pairs, so the arena screens see the edited
        // data from their first request.
        Game.Login(fileAndJson);
        Game.CloseNotice();
        // Waiting for the third row means all three rows are listed when the screen is returned.
        Game.Run("click arena");
        return Game.WaitFor("arenaRow2");
    }

    // Into the arena of the given row of the list (0: 荣耀竞技场, 1: 公会争霸赛, 2: 新手竞技场).
    static string Arena(int row, params string[] fileAndJson)
    {
        ArenaList(fileAndJson);
        // The row tap only selects an arena and enterButton opens the selected one, so this order
        // is needed.
        Game.Run("click arenaRow" + row + "/transparentButton(Clone)");
        Game.Run("click enterButton");
        // nameText1 is the first opponent's name, so the opponents have loaded when this returns.
        return Game.WaitFor("nameText1");
    }

    /// <summary>
    /// Data file names handed to Game.Data, which builds edited copies that are passed on to the
    /// helpers for login.
    /// </summary>
    const string STOREROOM = "user-storeroom/get.json", PROPS = "quest/user-props.json";

    [Fact]
    public void TheListShowsTheStartedArenasAndEachRowsTopRewardCard()
    {
        string screen = ArenaList();
        Assert.Contains("salaryText  \"1260\"", screen);
        Assert.Contains("hpText  \"6337\"", screen);
        Assert.Contains("ticketText  \"5\"", screen);
        Assert.Contains("arenaRow0/normalText(Clone)  \"荣耀竞技场\"", screen);
        Assert.Contains("arenaRow1/normalText(Clone)  \"6天12小时\"", screen);
        Assert.Contains("arenaRow1/normalText(Clone)  \"公会\"", screen);
        Assert.Contains("arenaRow2/normalText(Clone)  \"个人\"", screen);
        // the first arena is selected: its top reward card, 米迦勒
        Assert.Contains("listFrame/CardFrame(Clone)/atkText  \"420\"", screen);
        // Selecting another row redraws the reward card, here with 360 attack instead of 420.
        Game.Run("click arenaRow1/transparentButton(Clone)");
        Assert.Contains("listFrame/CardFrame(Clone)/atkText  \"360\"", Game.Run("screen"));
        // an arena without a top reward card leaves the card area empty
        Game.Run("click arenaRow2/transparentButton(Clone)");
        // Checking the frame path shows the earlier card was removed, not merely left in place.
        Assert.DoesNotContain("listFrame/CardFrame", Game.Run("screen"));
        Game.Run("click backButton");
        // Back leaves the list, so no arena controller is left in the main screen's dump.
        Assert.DoesNotContain("Arena", Game.WaitFor("== MainSceneController"));
    }

    [Fact]
    public void EnteringAnArenaShowsTheRecordAndThreeOpponents()
    {
        string screen = Arena(0);
        // Row 0 enters arena id 1, while the guild arena in row 1 uses id 2 in later tests.
        Assert.Contains("GET /arena/enter?id=1 -> 200", Game.Requests);
        Assert.Contains("userArenaMight  \"3260\"", screen);
        Assert.Contains("userArenaRank  \"15\"", screen);
        Assert.Contains("userArenaWin  \"4\"", screen);
        Assert.Contains("userArenaLose  \"2\"", screen);
        Assert.Contains("arenaRemainTime  \"2天5小时\"", screen);
        Assert.Contains("cwRateText  \"+12%\"", screen);
        // Only the start of the streak timer is matched because it counts down while the test
        // runs.
        Assert.Contains("cwTimeText  \"01:59:5", screen);
        Assert.Contains("nameText2  \"赤焰法师\"", screen);
        // an opponent already beaten shows the win mark instead of a fight button
        Assert.Contains("fightButton1  [button \"\"]", screen);
        Assert.Contains("fightButton3  [button \"\" disabled]", screen);
        Assert.Contains("battleFrame3/arena_result_win", screen);
        Game.Run("click backButton");
        Assert.DoesNotContain("ArenaSceneController", Game.WaitFor("arenaRow2"));
    }

    [Fact]
    public void FightingInAPersonalArenaOpensTheFaceOffWithTheOpponentsSnapshot()
    {
        Arena(0);
        Game.Run("click fightButton2");
        string screen = Game.WaitFor("BattleButton(Clone)");
        // A personal fight fetches the opponent's party snapshot by user id and arena id and skips
        // check-attack, which only the guild arena calls.
        Assert.Contains("GET /partysnap/get?userId=202&refId=1&snapType=Arena -> 200", Game.Requests);
        Assert.Contains("rightPlayerNameText  \"赤焰法师\"", screen);
        Assert.Contains("rightHpText  \"6103\"", screen);
        Assert.DoesNotContain("/arena/check-attack", Game.Requests);
    }

    [Fact]
    public void AGuildArenaAsksTheServerBeforeAFightAndTakesNoTicket()
    {
        // The storeroom is edited to 0 tickets, yet the guild fight still opens with no ticket
        // prompt.
        string screen = Arena(1, STOREROOM, Game.Data(STOREROOM, "\"ticket\": 5", "\"ticket\": 0"));
        Assert.Contains("arena_result_lose", screen);
        Game.Run("click fightButton1");
        screen = Game.WaitFor("BattleButton(Clone)");
        Assert.Contains("GET /arena/check-attack -> 200", Game.Requests);
        Assert.Contains("rightPlayerNameText  \"铁壁守卫\"", screen);
        Assert.DoesNotContain("UseArenaTicket", screen);
    }

    [Fact]
    public void AGuildArenaFightNeedsTheGuildsLeave()
    {
        // A check-attack answer with null data is the refusal, and no snapshot is requested after
        // it.
        Arena(1, "arena/check-attack.json", "{\"status\": 1, \"data\": null}");
        Game.Run("click fightButton1");
        Game.WaitFor("你需要公会授权才能战斗！");
        Assert.DoesNotContain("/partysnap/get", Game.Requests);
    }

    [Fact]
    public void WithoutATicketOneIsBoughtForDiamondsAndTheFightGoesOn()
    {
        // With 0 tickets, the fight first offers to buy one for 20 diamonds.
        Arena(0, STOREROOM, Game.Data(STOREROOM, "\"ticket\": 5", "\"ticket\": 0"));
        Game.Run("click fightButton1");
        Game.WaitFor("你的竞技场门票不足，需要花费20钻石购买一张吗？");
        Game.Run("click 购买并使用");
        Game.WaitFor("== PreBattleSceneController");
        Assert.Contains("GET /arena/buy-ticket -> 200", Game.Requests);
        // The canned 520 diamonds less the ticket's 20 leaves 500, and the session then holds 1
        // ticket.
        Assert.Equal(1, GameUserSession.Instance.userStoreroom.ticket);
        Assert.Equal(500, GameUserSession.Instance.userProperties.diamond);
    }

    [Fact]
    public void TicketPurchaseChecksDiamondsAndCanBeClosed()
    {
        // 15 diamonds is below the 20 a ticket costs, so the purchase is refused without any
        // buy-ticket request.
        Arena(0, STOREROOM, Game.Data(STOREROOM, "\"ticket\": 5", "\"ticket\": 0"),
            PROPS, Game.Data(PROPS, "\"diamond\": 520", "\"diamond\": 15"));
        Game.Run("click fightButton1");
        Game.WaitFor("购买并使用");
        Game.Run("click 购买并使用");
        Game.WaitFor("钻石不足！");
        // confirmButton closes the error and closeButton closes the offer, leaving the ticket
        // count at 0.
        Game.Run("click confirmButton");
        Game.Run("click closeButton");
        string screen = Game.Run("screen");
        Assert.DoesNotContain("UseArenaTicket", screen);
        Assert.Contains("ticketText  \"0\"", screen);
        Assert.DoesNotContain("/arena/buy-ticket", Game.Requests);
    }

    [Fact]
    public void TheServerCanRefuseAnAttackForWantOfTickets()
    {
        // In the newcomer arena the face-off opens, but the server's attack answer refuses the
        // fight for want of tickets.
        Arena(2);
        Game.Run("click fightButton1");
        Game.WaitFor("BattleButton(Clone)");
        Game.Run("click BattleButton");
        Game.WaitFor("门票不足！");
        Assert.Contains("GET /arena/attack?id=3&attackId=207 -> 200", Game.Requests);
        // PreBattleSceneController is cut out first because it contains BattleSceneController as a
        // substring.
        Assert.DoesNotContain("BattleSceneController", Game.Run("screen").Replace("PreBattleSceneController", ""));
    }

    [Fact]
    public void AFreeRefreshEntersTheArenaAgain()
    {
        Arena(0);
        Game.Run("click refreshButton");
        // A free refresh calls refresh and then enters the arena again, so enter appears twice in
        // the log.
        Game.Received("GET /arena/enter?id=1 ", 2);
        Assert.Contains("GET /arena/refresh?id=1 -> 200", Game.Requests);
        Assert.DoesNotContain("UseArenaRefresh", Game.Run("screen"));
    }

    [Fact]
    public void ARefreshBeforeItsTimeIsPaidInDiamonds()
    {
        Arena(1);
        Game.Run("click refreshButton");
        // In the guild arena the free refresh is 30 minutes away, so refreshing now costs 10
        // diamonds: 520 - 10 = 510 on the counter.
        Game.WaitFor("00:30:00后可以免费刷新，需要花费10钻石立即刷新对手吗？");
        Game.Run("click 立即刷新");
        string screen = Game.WaitFor("rechargeSprite/text  \"510\"");
        Assert.DoesNotContain("UseArenaRefresh", screen);
        Assert.Contains("GET /arena/buy-refresh?id=2 -> 200", Game.Requests);
        Game.Received("GET /arena/enter?id=2 ", 2);
    }

    [Fact]
    public void AStreakItemIsUsedAfterConfirmingAndThenTheBonusIsBought()
    {
        // With one streak item left, the first tap uses it after a confirmation and the second tap
        // has none, so it offers a purchase.
        Arena(0, STOREROOM, Game.Data(STOREROOM, "\"continuousWin\": 2", "\"continuousWin\": 1"));
        Game.Run("click cwButton");
        Game.WaitFor("在竞技场每场战斗你都能获得10%的力量奖励");
        Game.Run("click 确定");
        // Using the item restarts the streak timer, which now begins with 2.
        Game.WaitFor("cwTimeText  \"2");
        Assert.Contains("GET /arena/acw -> 200", Game.Requests);
        // the last streak item is gone: now the bonus is bought
        Game.Run("click cwButton");
        Game.WaitFor("购买并使用");
        Game.Run("click 购买并使用");
        // The bought bonus takes 50 diamonds, 520 - 50 = 470.
        string screen = Game.WaitFor("rechargeSprite/text  \"470\"");
        Assert.Contains("GET /arena/bcw -> 200", Game.Requests);
        Assert.DoesNotContain("UseContinuousWin", screen);
    }

    [Fact]
    public void BuyingTheStreakBonusChecksDiamonds()
    {
        // With no streak items and 40 diamonds, below the bonus's 50, the purchase is refused and
        // bcw is never requested.
        Arena(0, STOREROOM, Game.Data(STOREROOM, "\"continuousWin\": 2", "\"continuousWin\": 0"),
            PROPS, Game.Data(PROPS, "\"diamond\": 520", "\"diamond\": 40"));
        Game.Run("click cwButton");
        Game.WaitFor("购买并使用");
        Game.Run("click 购买并使用");
        Game.WaitFor("钻石不足！");
        Assert.DoesNotContain("/arena/bcw", Game.Requests);
    }

    [Fact]
    public void TheRewardsShowMightTiersAndRankTiers()
    {
        Arena(0);
        Game.Run("click rewardButton");
        string screen = Game.WaitFor("已 领 取 奖 励");
        Assert.Contains("GET /arena-reward/list-json?arenaId=1 -> 200", Game.Requests);
        // The might tiers show first, so the rank tier 1 - 1 is not yet on screen.
        Assert.Contains("已 领 取 奖 励 : 3/5", screen);
        Assert.Contains("arena_reward_might_point/normalText(Clone)  \"8000\"", screen);
        Assert.Contains("\"公会贡献币\"", screen);
        Assert.DoesNotContain("排名: 1 - 1", screen);
        // The #2 suffix picks the second toggle, whose rank tiers replace the might tiers.
        Game.Run("click arenaToggle(Clone)#2");
        screen = Game.Run("screen");
        Assert.Contains("你 的 排 名 : 15", screen);
        Assert.Contains("排名: 4 - 10", screen);
        Assert.DoesNotContain("arena_reward_might_point", screen);
        Game.Run("click backButton");
        Assert.DoesNotContain("ArenaReward", Game.Run("screen"));
    }

    [Fact]
    public void ThePersonalRankingListsPlayersWithCupsForTheFirstThree()
    {
        Arena(0);
        Game.Run("click rankingButton");
        string screen = Game.WaitFor("rankRow4");
        // The ranking is requested from offset 0 for arena 1.
        Assert.Contains("GET /arena/get-ranking?start=0&id=1 -> 200", Game.Requests);
        Assert.Contains("canvas/normalText(Clone)  \"林风\"", screen);
        Assert.Contains("canvas/normalText(Clone)  \"3260\"", screen);
        // The first three rows show cup images in place of numbers, so the rank shows as text from
        // the fourth row on.
        Assert.Contains("rankRow2/arena_ranking_number_3", screen);
        Assert.Contains("rankRow3/normalText(Clone)  \"4\"", screen);
        Assert.Contains("rankRow1/normalText(Clone)  \"苍穹之翼\"", screen);
        // a player without a guild has no guild column
        Assert.Equal(3, Game.Count(screen, "rankRow3/normalText"));
    }

    [Fact]
    public void TheGuildRankingShowsTheGuildAndOpensAGuildsMembers()
    {
        Arena(1);
        Game.Run("click rankingButton");
        string screen = Game.WaitFor("rankRow3");
        Assert.Contains("canvas/normalText(Clone)  \"苍穹之翼\"", screen);
        Assert.Contains("canvas/normalText(Clone)  \"12640\"", screen);
        Assert.Contains("rankRow1/normalText(Clone)  \"月影\"", screen);
        // Tapping 个人战绩 in a guild's row opens its members' ranking, requested by arena id and
        // guild id.
        Game.Run("click rankRow1/个人战绩");
        screen = Game.WaitFor("\"2870\"");
        Assert.Contains("GET /arena/get-guild-ranking-details?start=0&id=2&guildId=3 -> 200", Game.Requests);
        Assert.Contains("rankRow0/normalText(Clone)  \"赤焰法师\"", screen);
        Assert.Contains("rankRow3/normalText(Clone)  \"2870\"", screen);
        // Each back closes one screen, first the members and then the ranking.
        Game.Run("click backButton");
        Assert.DoesNotContain("GuildDetails", Game.Run("screen"));
        Game.Run("click backButton");
        Assert.DoesNotContain("ArenaRanking", Game.Run("screen"));
    }

    [Fact]
    public void TheGuildRankingHeaderSaysWhenThePlayerHasNoGuild()
    {
        // A get-user-guild answer with null data means the player has no guild, which the header
        // then states.
        Arena(1, "guild/get-user-guild.json", "{\"status\": 1, \"data\": null}");
        Game.Run("click rankingButton");
        Assert.Contains("canvas/normalText(Clone)  \"你未入工会\"", Game.WaitFor("rankRow3"));
    }
}
