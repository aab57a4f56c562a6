/*
 * Drives the game from login to the storeroom, the bag, the hotel's tabs and the mercenary camp,
 * then asserts on the screen text the host returns and on the shared GameUserSession. The helpers
 * build on each other: Open logs in, closes the notice and clicks a building; Hotel uses Open and
 * then switches tab; Confirmed clicks a button, accepts its ConfirmSceneController and hands off
 * to Alert, which dismisses the message. Camp reaches the camp either by walking there or by
 * calling its handler, and it returns only after the first failing slot's alert is gone. Tests
 * that check a deck's growth count it before acting and compare afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The storeroom and bag, the hotel's tabs, and the mercenary camp in the dungeon, driven from the start.
public class StoreTests
{
    /// <summary>
    /// Every read goes to the same singleton, so changes the game makes during a step, such as a
    /// deck or a diamond count, show in later asserts.
    /// </summary>
    static GameUserSession Session => GameUserSession.Instance;

    /// <summary>
    /// WaitFor with 300 passed as its second argument; the camp helpers and tests use this for all
    /// their waits.
    /// </summary>
    static string See(string text) => Game.WaitFor(text, 300);

    // From the start to a building of the main screen, the notice over it closed.
    static string Open(string building, string shows)
    {
        Game.Login();
        Game.CloseNotice();
        Game.Run("click " + building);
        return Game.WaitFor(shows);
    }

    /// <summary>
    /// Waits for the card market's third row, which the hotel shows first, before clicking the tab.
    /// </summary>
    static string Hotel(string tab, string shows)
    {
        Open("hotel", "cardMarketRow2");
        Game.Run("click " + tab);
        return Game.WaitFor(shows);
    }

    /// <summary>
    /// Returns the screen as it looked while the alert was showing, not after it closed, so callers
    /// can check what lay behind it, such as a storeroom row still at "× 3". Waiting until the
    /// alert is gone keeps the next click from landing on it.
    /// </summary>
    static string Alert(string message)
    {
        string screen = Game.WaitFor("AlertSceneController/msg  \"" + message + "\"");
        Game.Run("click confirmButton");
        Game.WaitUntilGone("AlertSceneController");
        return screen;
    }

    // Presses the button, confirms the dialog it opens and returns the alert that follows.
    static string Confirmed(string button, string message)
    {
        // The confirm dialog must appear before 确定 is clicked, or the click finds no button.
        Game.Run("click " + button);
        Game.WaitFor("== ConfirmSceneController");
        Game.Run("click 确定");
        return Alert(message);
    }

    // Through the quest map's dungeon gate, then walking to the mercenary camp's tile; or, faster,
    // through the camp tile's handler from the main screen.
    static string Camp(bool walk = false)
    {
        Game.Login();
        Game.CloseNotice();
        // Set before either path, so the walk and the slots' countdowns both run at the faster
        // speed.
        Host.Speed = 10;
        if (walk)
        {
            Game.Run("click gate");
            See("QuestSceneController/townButton  [button \"\"]");
            Game.Run("click 普罗托兰之门");
            Game.Run("click destTouchArea");
            See("你要进入副本吗？");
            Game.Run("click 确定");
            See("DungeonSceneController/townButton  [button \"\"]");
            Game.Run("click MercampSprite(Clone)");
            Game.Run("click destTouchArea");
        }
        else
        {
            // FindObjectOfType needs the main screen loaded, which the login above ensures; handle
            // gets null for both arguments.
            new MercampHandler(UnityEngine.Object.FindObjectOfType<MainSceneController>()).handle(null, null);
        }
        // at once the empty slot due in 2 s gets 加百列; the one due in 3 s fails
        See("CardFrame(Clone)  [button \"1006\"");
        // Each caller therefore starts on the camp screen with no alert open.
        return Alert("出错了！");
    }

    [Fact]
    public void TheStoreroomShowsItsItemsAndCardsAndExtractsCardsToTheDeck()
    {
        string screen = Open("storeroom", "cardRow2/提取");
        Assert.Contains("itemRow/common_arena_ticket", screen);
        Assert.Contains("itemRow/normalText(Clone)  \"× 40\"", screen);
        Assert.Contains("cardRow1/normalText(Clone)  \"× 2\"", screen);
        Assert.Contains("StoreroomSceneController/coinText  \"12800\"", screen);
        // Opening the storeroom leaves redEnvelopeId at 7 in the session.
        Assert.Equal(7, Session.redEnvelopeId);
        // Counted before any extraction, so the deck + 2 below is exactly the 米迦勒 and one archer.
        int deck = Session.cardsData[QuestMode.Main].Count;
        // the only 米迦勒 leaves with its row; one of the two archers leaves its row at "×1"
        Game.Run("click cardRow0/提取");
        Assert.DoesNotContain("cardRow0", Game.WaitUntilGone("cardRow0"));
        Game.Run("click cardRow1/提取");
        Game.WaitFor("cardRow1/normalText(Clone)  \"×1\"");
        Assert.Equal(deck + 2, Session.cardsData[QuestMode.Main].Count);
        // no card received: the deck is full
        Game.Run("click cardRow2/提取");
        Assert.Contains("cardRow2/normalText(Clone)  \"× 3\"", Alert("你的卡组已满！"));
        // the server fails: its error is alerted, and nothing else
        Game.Answer("user-storeroom/receive-card.json", "服务器错误");
        Game.Run("click cardRow2/提取");
        Assert.Contains("cardRow2/normalText(Clone)  \"× 3\"", Alert("服务器错误!"));
        Assert.Equal(deck + 2, Session.cardsData[QuestMode.Main].Count);
        Assert.Equal("", Game.CrashLog());
    }

    [Fact]
    public void TheStoreroomGuideLeadsFromTheExtractButtonToTheBackButton()
    {
        Game.Login();
        Game.CloseNotice();
        // A guide index of 2 before entering starts the storeroom guide; the extract click moves
        // it to 3.
        Session.sessionUser.userGuideIndex = 2;
        Game.Run("click storeroom");
        Game.WaitFor("点击提取按钮，将你的卡牌提取到卡组！");
        Game.Run("click cardRow0/提取");
        Game.WaitFor("点击返回按钮！");
        Assert.Equal(3, Session.sessionUser.userGuideIndex);
        Game.Run("click backButton");
        Assert.DoesNotContain("StoreroomSceneController", Game.WaitUntilGone("StoreroomSceneController"));
    }

    [Fact]
    public void TheBagPagesItsCardsAndMovesThemIntoTheDeck()
    {
        Open("storeroom", "cardRow2/提取");
        Game.Run("click bagButton");
        string screen = Game.WaitFor("[button \"1273\"]");
        Assert.Equal(7, CountOf(screen, "cardRow/提取"));
        Assert.Contains("BagSceneController/coinText  \"12800\"", screen);
        // scrolling to the end fetches the next page from the 8th card on (at most one fetch per 380 ms)
        System.Threading.Thread.Sleep(400);
        // Dragging the fourth row up to the coin text scrolls the list to its end: 7 rows before,
        // 8 after.
        Game.Run("drag BagSceneController/scrollZone/scrollPanel/cardRow#3 BagSceneController/coinText");
        Assert.Equal(8, CountOf(Game.WaitFor("[button \"380\"]"), "cardRow/提取"));
        int deck = Session.cardsData[QuestMode.Main].Count;
        // status 0: 亚瑟 joins the deck and leaves the bag
        Game.Run("click 提取");
        Assert.DoesNotContain("[button \"1010\"]", Game.WaitUntilGone("[button \"1010\"]"));
        Assert.Equal(deck + 1, Session.cardsData[QuestMode.Main].Count);
        // another status alerts; status 1 is a full deck
        Game.Run("click 提取");
        Alert("错误！");
        Game.Run("click 提取#3");
        Alert("你的卡组已满！");
        Assert.Equal(deck + 1, Session.cardsData[QuestMode.Main].Count);
    }

    /// <summary>
    /// Split gives one more piece than there are matches, so two matches give three pieces and a
    /// count of 2.
    /// </summary>
    static int CountOf(string screen, string part) => screen.Split(part).Length - 1;

    [Fact]
    public void TheHotelOpensOnTheCardMarketWithTheUsersCoins()
    {
        string screen = Open("hotel", "cardMarketRow2");
        Assert.Contains("[toggle \"英雄招募\" on]", screen);
        Assert.Contains("[toggle \"寻找英雄\" off]", screen);
        Assert.Contains("cardMarketRow1/normalText(Clone)  \"450\"", screen);
        Assert.Contains("HotelSceneController/guildContribText  \"340\"", screen);
        Assert.Contains("HotelSceneController/coinText  \"12800\"", screen);
        Assert.Equal(7, Session.redEnvelopeId);
    }

    [Fact]
    public void TheCardMarketRefusesWhenTheMainDeckIsAtItsLimit()
    {
        Open("hotel", "cardMarketRow2");
        var deck = Session.cardsData[QuestMode.Main];
        // The deck is padded with empty cards up to 60, so the market refuses before any purchase
        // dialog opens.
        while (deck.Count < 60)
        {
            deck.Add(new Card());
        }
        Game.Run("click cardMarketRow0/招募");
        Alert("卡牌组已满，不能购买！");
        Assert.DoesNotContain("CardPurchaseSceneController", Host.Screen());
    }

    [Fact]
    public void TheShopSellsPackagesForDiamondsAndAddsTheirItems()
    {
        string screen = Hotel("商店", "shopRow2/兑换");
        Assert.Contains("shopRow0/common_coin", screen);
        Assert.Contains("shopRow1/normalText(Clone)  \"800\"", screen);
        int stamina = Session.userStoreroom.stamina;
        Game.Run("click shopRow0/兑换");
        Game.WaitFor("确认兑换");
        Game.Run("click 确定");
        // The package adds 5000 coins (12800 to 17800) and 2 stamina, and takes 100 diamonds (520
        // to 420).
        screen = Game.WaitFor("HotelSceneController/coinText  \"17800\"");
        Assert.Contains("HotelSceneController/rechargeSprite/text  \"420\"", screen);
        Assert.Equal(stamina + 2, Session.userStoreroom.stamina);
        // status 10 and any other refuse, and nothing changes
        Confirmed("shopRow1/兑换", "钻石不足！");
        // After both refusals the diamonds stay at 420, in the session and on the button.
        screen = Confirmed("shopRow2/兑换", "出错了！");
        Assert.Contains("HotelSceneController/rechargeSprite/text  \"420\"", screen);
        Assert.Equal(420, Session.userProperties.diamond);
    }

    [Fact]
    public void TheShopsCancelSendsNothing()
    {
        Hotel("商店", "shopRow2/兑换");
        Game.Run("click shopRow0/兑换");
        Game.WaitFor("确认兑换");
        Game.Run("click 取消");
        // The wait gives any request time to land before checking that coins stay at 12800 and
        // diamonds at 520.
        Host.Wait(1);
        Assert.Contains("HotelSceneController/coinText  \"12800\"", Game.WaitUntilGone("ConfirmSceneController"));
        Assert.Equal(520, Session.userProperties.diamond);
    }

    [Fact]
    public void TheRankingTabsListGuildsAndHeroes()
    {
        string screen = Hotel("公会排名", "guildRow5");
        Assert.Contains("guildRow0/normalText(Clone)  \"龙之谷\"", screen);
        Assert.Contains("guildRow0/normalText(Clone)  \"龙骑士\"", screen);
        Game.Run("click 英雄排名");
        screen = Game.WaitFor("英雄排名Panel/ScrollZone(Clone)/scrollPanel/userRow3");
        Assert.Contains("userRow1/normalText(Clone)  \"星辰联盟\"", screen);
        Assert.Contains("userRow3/normalText(Clone)  \"65000\"", screen);
    }

    [Fact]
    public void ASoloHeroIsInvitedByTheGuildsPresidentWithTheServersAnswer()
    {
        string screen = Hotel("孤胆英雄", "userRow5/邀请");
        Assert.Contains("userRow1/normalText(Clone)  \"孤狼\"", screen);
        Game.Run("click userRow1/邀请");
        Assert.Contains("邀请孤狼加入公会？", Game.WaitFor("== ConfirmSceneController"));
        Game.Run("click 取消");
        Game.WaitUntilGone("ConfirmSceneController");
        // Row i's invite gets the i-th message, so the order here must match the server's answers
        // row by row.
        string[] alerts = { "邀请信发出成功！", "对方刚退出公会，请在24小时后发出邀请！", "已邀请过！", "公会人数已达上限！", "公会已关闭入会通道！", "邀请失败！" };
        for (int i = 0; i < alerts.Length; i++)
        {
            Confirmed("userRow" + i + "/邀请", alerts[i]);
        }
    }

    [Fact]
    public void ASoloHeroHasNoInviteButtonForAMemberWhoIsNotPresident()
    {
        Open("hotel", "cardMarketRow2");
        // Cleared after the hotel opens but before the tab loads, so the solo list is built
        // without invite buttons.
        Session.isGuildAdmin = false;
        Game.Run("click 孤胆英雄");
        Assert.DoesNotContain("邀请", Game.WaitFor("userRow5"));
    }

    [Fact]
    public void SearchingAHeroListsTheMatchesOrSaysWhatIsMissing()
    {
        Hotel("寻找英雄", "[input \"\" placeholder \"输入英雄名\"]");
        Game.Run("click 搜 索");
        // An empty name alerts at once and lists nothing.
        Alert("没有输入名字！");
        Game.Run("type InputField 龙骑");
        Game.Run("click 搜 索");
        string screen = Game.WaitFor("userRow1/邀请");
        Assert.Contains("userRow1/normalText(Clone)  \"龙骑兵\"", screen);
        Assert.Contains("userRow1/normalText(Clone)  \"57\"", screen);
        // a new search replaces the rows and numbers them from 1 again
        Game.Run("click 搜 索");
        Host.Wait(1);
        screen = Game.WaitFor("userRow1/邀请");
        Assert.Equal(1, CountOf(screen, "\"龙骑兵\""));
        Assert.Contains("userRow0/normalText(Clone)  \"1\"", screen);
        Confirmed("userRow1/邀请", "邀请失败！");
        Game.Run("type InputField 无名氏");
        Game.Run("click 搜 索");
        Assert.DoesNotContain("userRow", Alert("搜索不到任何英雄！"));
    }

    [Fact]
    public void TheMercenaryCampShowsItsSlotsAndRefreshesThemWhenTheirTimeIsUp()
    {
        Camp(true);
        string screen = Host.Screen();
        Assert.Contains("MercenaryCampSceneController/coinText  \"12800\"", screen);
        Assert.Contains("CardFrame(Clone)  [button \"1273\"]", screen);
        Assert.Contains("countdownText  \"01:59:", screen);
        // The second slot is near one hour, so it can read 01:00:00 or 00:59: depending on when
        // the screen was taken.
        Assert.True(screen.Contains("countdownText  \"00:59:") || screen.Contains("countdownText  \"01:00:00\""), screen);
        Assert.Contains("image:common_card_cover", screen);
        // only the failed slot shows its retry button, which asks the server again
        Assert.Equal(1, CountOf(screen, "refreshButton  [button \"\"]"));
        // #6 picks the failed slot's button by index; its retry fails again and alerts.
        Game.Run("click refreshButton#6");
        Alert("出错了！");
        // the slot due in 4 s gets 亚瑟 for 2 s, then runs out and is refreshed again
        Until(s => s.Contains("[button \"1010\"]") && s.Contains("countdownText  \"00:00:01\""));
        Until(s => s.Contains("countdownText  \"00:00:02\""));
    }

    /// <summary>
    /// Polls up to 200 times at 0.25 s of host time, then asserts, with the last screen as the
    /// failure message.
    /// </summary>
    static void Until(Func<string, bool> shown)
    {
        for (int i = 0; i < 200 && !shown(Host.Screen()); i++)
        {
            Host.Wait(0.25f);
        }
        Assert.True(shown(Host.Screen()), Host.Screen());
    }

    [Fact]
    public void RecruitingAMercenaryPaysCoinsEmptiesTheSlotAndAddsTheCard()
    {
        Camp();
        // The deck of the current quest mode, the one the recruited card is added to.
        int deck = Session.cardsData[Session.sessionUser.questMode].Count;
        Game.Run("click CardFrame(Clone)");
        string screen = See("== MercenaryRecruitingSceneController");
        Assert.Contains("如果你舍得出3000金币，炎魔承诺会为你出战一次！", screen);
        Game.Run("click CommonBuyButton(Clone)");
        // 12800 coins minus the 3000 fee leaves 9800.
        screen = See("MercenaryCampSceneController/coinText  \"9800\"");
        Assert.DoesNotContain("[button \"1273\"]", screen);
        Assert.DoesNotContain("MercenaryRecruitingSceneController", screen);
        Assert.Equal(deck + 1, Session.cardsData[Session.sessionUser.questMode].Count);
        // the server finds too few coins: the dialog stays and nothing is added
        Game.Run("click CardFrame(Clone)#3");
        See("森林守卫承诺会为你出战一次！");
        Game.Run("click CommonBuyButton(Clone)");
        // The alert is taken while the recruiting dialog is still open behind it.
        Assert.Contains("MercenaryRecruitingSceneController", Alert("金币不足！"));
        Game.Run("click MercenaryRecruitingSceneController/closeButton");
        screen = Game.WaitUntilGone("MercenaryRecruitingSceneController");
        // The refused mercenary stays in its slot after the dialog closes.
        Assert.Contains("[button \"1114\"]", screen);
        Assert.Equal(deck + 1, Session.cardsData[Session.sessionUser.questMode].Count);
    }

    [Fact]
    public void AMercenaryDearerThanTheCoinsBuysTheMissingCoinsFirst()
    {
        Camp();
        Game.Run("click CardFrame(Clone)#2");
        See("如果你舍得出15000金币，暗影刺客承诺会为你出战一次！");
        Game.Run("click CommonBuyButton(Clone)");
        // 2200 coins short: ceil(2200 / 1000) diamonds
        Assert.Contains("BaseDialogFrame/CommonBuyButton(Clone)  [button \"3\"]", See("== UseCoinSceneController"));
        Game.Run("click BaseDialogFrame/CommonBuyButton(Clone)");
        string screen = See("MercenaryCampSceneController/coinText  \"0\"");
        // The 3 diamonds paid for the missing coins leave 520 − 3 = 517.
        Assert.Contains("MercenaryCampSceneController/rechargeSprite/text  \"517\"", screen);
        Assert.DoesNotContain("[button \"765\"]", screen);
        // Opening the party screen afterwards shows the camp still answers clicks after the
        // purchase.
        Game.Run("click partyButton");
        See("== PartySceneController");
    }
}
