/*
 * Drives a freshly started game's party, card info, upgrade, evolution, summon and hotel screens
 * by clicks and drags, then checks the text dump of the screen. Each test starts over through
 * Game.Login, so coins, HP and diamonds always begin at the same values: 12800 coins, 520
 * diamonds, and 6337 HP for the party info. Game.Run returns a command's text at once, while
 * Game.WaitFor keeps running frames until a text shows. For that reason, checks on a server's
 * answer wait for a value that only the answer can produce. Open, PartyEdit and Upgrade bring a
 * test to its screen, each waiting for a known value so the screen's data has loaded.
 */
using Xunit;

/// <summary>
/// Area 4: the party screens, card info, card upgrade and evolution, combos, summoning and the
/// summon reveal, driven from the main screen's buildings.
/// </summary>
public class CardTests
{
    // Logs in, closes the notice that opens over the main screen, taps a building and waits for
    // the text that its screen shows.
    static string Open(string building, string text)
    {
        Game.Login();
        Game.CloseNotice();
        Game.Run("click " + building);
        return Game.WaitFor(text);
    }

    /// <summary>
    /// Reaches the party edit screen through the party screen; the list's slot prefab only appears
    /// once the list of cards in no party is built.
    /// </summary>
    static string PartyEdit()
    {
        // Party 1's HP of 4366 is the sign that the party screen has its parties from the server,
        // so the edit button acts on loaded data.
        Open("trainingCamp", "partyHpText1  \"4366\"");
        Game.Run("click partyEditButton");
        return Game.WaitFor("PartyCardFrameSlot(Clone)");
    }

    /// <summary>
    /// Reaches the upgrade screen and waits for the starting 12800 coins, the base from which each
    /// upgrade and evolution test subtracts its costs.
    /// </summary>
    static string Upgrade()
    {
        Open("trainingCamp", "partyHpText1  \"4366\"");
        Game.Run("click upgradeButton");
        return Game.WaitFor("coinText  \"12800\"");
    }

    [Fact]
    public void PartyScreenShowsThePartiesOfTheServer()
    {
        string screen = Open("trainingCamp", "partyHpText1  \"4366\"");
        Assert.Contains("salaryText  \"1260\"", screen);
        Assert.Contains("partyInfoHpText  \"6337\"", screen);
        Assert.Contains("partyInfoFoodText  \"40\"", screen);
        Assert.Contains("partyAtkText3  \"328\"", screen);
        // one avatar per card: 4 + 2 + 1
        Assert.Equal(7, Game.Count(screen, "/CardAvatar  "));
        // Going back must land on the main screen again, which the "== MainSceneController" header
        // shows.
        Game.Run("click backButton");
        Game.WaitFor("== MainSceneController");
    }

    [Fact]
    public void DraggingAPartyFrameOntoAnotherSwapsTheParties()
    {
        Open("trainingCamp", "partyHpText1  \"4366\"");
        // The drag command's own reply says whether the drop landed; the swap is then read from a
        // fresh screen dump.
        Assert.Contains("dropped on", Game.Run("drag partyFrameGrid1 partyFrameSlot3"));
        string screen = Game.Run("screen");
        // Parties 1 and 3 trade places: 4366 moves from slot 1 to slot 3, and party 3's 765 comes
        // up to slot 1.
        Assert.Contains("partyHpText1  \"765\"", screen);
        Assert.Contains("partyHpText3  \"4366\"", screen);
        // Party 1's grid now sits under slot 3's frame, so the grid object itself moved rather
        // than its values being copied.
        Assert.Contains("partyFrameSlot3/partyFrameGrid1/CardAvatar", screen);
    }

    [Fact]
    public void PartyEditPlacesAListCardAndSavesThroughPartyEdit()
    {
        string screen = PartyEdit();
        // the four cards in no party
        Assert.Equal(4, Game.Count(screen, "PartyCardFrameSlot(Clone)/grid/CardFrame(Clone)  "));
        Assert.Contains("partyCardSlot1/grid/CardAvatar", screen);
        // The first list card goes into slot 3 of party 2, adding 8 food (40 to 48) and leaving 3
        // cards in the list.
        Game.Run("drag CardFrame(Clone) frame2/partyCardSlot3");
        screen = Game.Run("screen");
        Assert.Contains("frame2/partyCardSlot3/grid/CardAvatar", screen);
        Assert.Contains("partyHpText2  \"2479\"", screen);
        Assert.Contains("partyInfoFoodText  \"48\"", screen);
        Assert.Equal(3, Game.Count(screen, "PartyCardFrameSlot(Clone)/grid/CardFrame(Clone)  "));
        // leaving saves; the party screen shows the totals that /party/edit answered
        Game.Run("click backButton");
        // After saving, party info goes from 6337 to 7610, the totals from the server's reply
        // rather than from the local edit.
        screen = Game.WaitFor("partyInfoHpText  \"7610\"");
        Assert.Contains("partyHpText2  \"2479\"", screen);
    }

    [Fact]
    public void PartyEditComboIconOpensTheComboAndAMembersCard()
    {
        PartyEdit();
        // 亚瑟 and 兰斯洛特 in party 1 make 圆桌骑士 (/combo-skill/list-Data)
        Game.Run("click frame1/LomImage(Clone)");
        string screen = Game.WaitFor("nameText  \"圆桌骑士\"");
        Assert.Contains("descText", screen);
        // The "#2" picks the second avatar on the combo screen, here the member 兰斯洛特, whose info
        // shows 1050 HP.
        Game.Run("click ComboSkillSceneController/canvas/CardAvatar#2");
        screen = Game.WaitFor("nameText  \"兰斯洛特\"");
        Assert.Contains("hpText  \"1050\"", screen);
        // A party card's info has its deposit button disabled;
        // CardInfoDepositsAListCardAndShowsItFull deposits a list card instead.
        Assert.Contains("depositButton  [button \"\" disabled]", screen);
    }

    [Fact]
    public void PartyEditRulesRemovalDuplicatesAndTheLeader()
    {
        PartyEdit();
        // a card pulled out of its slot to the right goes back to the list
        Game.Run("drag frame3/partyCardSlot1/grid scrollZone");
        string screen = Game.Run("screen");
        Assert.DoesNotContain("frame3/partyCardSlot1/grid/CardAvatar", screen);
        // Party 3's HP drops from 765 to 0, so its only card was in slot 1, and the list grows
        // from 4 to 5.
        Assert.Contains("partyHpText3  \"0\"", screen);
        Assert.Equal(5, Game.Count(screen, "PartyCardFrameSlot(Clone)/grid/CardFrame(Clone)  "));
        // a second card of a template already in a party is refused (梅林, 576 hp)
        Game.Run("drag 576 frame3/partyCardSlot1");
        Game.WaitFor("该卡片已经在你的队伍中");
        // The refusal alert has to be closed before the next drag can reach the party slots.
        Game.Run("click confirmButton");
        // without a leader in party 1 the screen will not close
        Game.Run("drag frame1/partyCardSlot1/grid scrollZone");
        Game.Run("click backButton");
        Game.WaitFor("你必须要有一个领军人物！");
    }

    [Fact]
    public void GuideStepThreeLeadsThroughPartyEditAndEndsOnSave()
    {
        Game.Login();
        // Setting the guide index after login and before the camp opens makes the party screen
        // start guide step 3 with its hints.
        GameUserSession.Instance.sessionUser.userGuideIndex = 3;
        Game.CloseNotice();
        Game.Run("click trainingCamp");
        Game.WaitFor("点击编队按钮！");
        Game.Run("click partyEditButton");
        Game.WaitFor("将卡牌从卡组拖动到编队，然后松开！");
        Game.Run("drag CardFrame(Clone) frame2/partyCardSlot3");
        Assert.Contains("点击返回按钮，编队将会自动保存！", Game.Run("screen"));
        Game.Run("click PartyEditSceneController/backButton");
        Game.WaitFor("点击返回按钮！");
        // Saving through the back button moves the guide on by one, from 3 to 4.
        Assert.Equal(4, GameUserSession.Instance.sessionUser.userGuideIndex);
    }

    [Fact]
    public void CardInfoLocksACardAndShowsItsCombos()
    {
        Open("trainingCamp", "partyHpText1  \"4366\"");
        // The first avatar on the party screen is 森林守卫, the 1114 HP card that the upgrade tests
        // also use.
        Game.Run("click CardAvatar");
        string screen = Game.WaitFor("nameText  \"森林守卫\"");
        Assert.Contains("hpText  \"1114\"", screen);
        Assert.Contains("maxLevelText  \"最高等级 ：30\"", screen);
        Assert.Contains("skillNameText  \"荆棘护甲\"", screen);
        // An unlocked card offers only the lock button; the unlock button stays disabled until the
        // card is locked.
        Assert.Contains("unlockButton  [button \"\" disabled]", screen);
        Game.Run("click lockButton");
        Game.Run("click 确定");
        Game.WaitFor("操作成功！");
        Game.Run("click confirmButton");
        // Half a game second lets the info dialog finish closing before the dump is checked.
        Game.Run("wait 0.5");
        Assert.DoesNotContain("CardInfoSceneController", Game.Run("screen"));

        // the combo 森林之歌 from /card/combos, then a member's template card from /card/template-info
        Game.Run("click CardAvatar");
        Game.WaitFor("nameText  \"森林守卫\"");
        // The combo icon in the card's combo frame opens 森林之歌; its member opens a template card at
        // level 1 with the lock disabled.
        Game.Run("click comboFrame/LomImage(Clone)");
        Game.WaitFor("nameText  \"森林之歌\"");
        Game.Run("click ComboSkillSceneController/canvas/CardAvatar");
        screen = Game.WaitFor("nameText  \"精灵射手\"");
        Assert.Contains("levelText  \"等级 1\"", screen);
        Assert.Contains("lockButton  [button \"\" disabled]", screen);
    }

    [Fact]
    public void CardInfoDepositsAListCardAndShowsItFull()
    {
        PartyEdit();
        Game.Run("click CardFrame(Clone)");
        Game.WaitFor("nameText  \"炎魔\"");
        // Clicking the card's out frame opens the full view, and a click on its canvas closes it
        // again.
        Game.Run("click CardOutFrame(Clone)");
        Game.WaitFor("== CardDisplayFullSceneController");
        Game.Run("click CardDisplayFullSceneController/canvas");
        Game.Run("wait 0.5");
        Assert.DoesNotContain("CardDisplayFullSceneController", Game.Run("screen"));
        Game.Run("click depositButton");
        Game.Run("click 确定");
        Game.WaitFor("操作成功！");
        Game.Run("click confirmButton");
        Game.Run("wait 0.5");
        string screen = Game.Run("screen");
        // The deposited 1273 HP card leaves the list, which drops from 4 to 3.
        Assert.DoesNotContain("[button \"1273\"]", screen);
        Assert.Equal(3, Game.Count(screen, "PartyCardFrameSlot(Clone)/grid/CardFrame(Clone)  "));
    }

    [Fact]
    public void UpgradeConsumesSupportCardsForCoins()
    {
        Upgrade();
        // 1114 is the main card's HP; support cards are then added by pulling one to the left and
        // by dropping one on a named slot.
        Game.Run("drag 1114 mainCardSlot");
        // a list card pulled to the left goes to the first free support slot
        Game.Run("drag 380 frame");
        Game.Run("drag 576 supportCardSlot2");
        string screen = Game.Run("screen");
        // The two support cards (380 and 576) preview +1 level and +16 HP for 725 coins.
        Assert.Contains("lvText  \"+1\"", screen);
        Assert.Contains("hpText  \"+16\"", screen);
        Assert.Contains("costText  \"725\"", screen);
        Game.Run("click frameUpgradeButton");
        // Coins drop from 12800 to 12075 (12800 − 725), and the main card now shows 1114 + 16 =
        // 1130.
        screen = Game.WaitFor("coinText  \"12075\"");
        Assert.Contains("mainCardSlot/grid/CardFrame(Clone)  [button \"1130\"]", screen);
        Assert.DoesNotContain("supportCardSlot1/grid/CardAvatar", screen);
        Assert.DoesNotContain("costText", screen);
        // Party info rises from 6337 to 6353 by the same 16 HP, so the main card is in a party.
        Assert.Contains("partyInfoHpText  \"6353\"", screen);
        // the emptied support slot takes a card again for a second upgrade
        Game.Run("drag 1273 supportCardSlot1");
        Game.Run("click frameUpgradeButton");
        // The 1273 card counts as high quality, so the upgrade asks first; confirming costs 750
        // more coins (12075 to 11325).
        Game.WaitFor("发现你试图消耗掉高品质的卡牌！");
        Game.Run("click 确定");
        Game.WaitFor("coinText  \"11325\"");
        // The second upgrade posts the ids of the consumed cards, as the logged request shows.
        Game.Received("POST /card/upgrade -> 200 jsonMsg=[1007,1010]");
    }

    [Fact]
    public void UpgradeRefusesLockedCardsAndAsksBeforeDearOnes()
    {
        Upgrade();
        // no main card yet: the shortcut fills nothing
        Game.Run("click shortcutButton");
        Assert.DoesNotContain("supportCardSlot", Game.Run("screen"));
        Game.Run("drag 1114 mainCardSlot");
        // The 386 card is locked, so it is refused as support here and again as an evolution card
        // below.
        Game.Run("drag 386 frame");
        Game.WaitFor("该卡片已被锁定，不能被消耗！");
        Game.Run("click confirmButton");
        // the shortcut takes every unlocked card, 4 stars among them
        Game.Run("click shortcutButton");
        // With a main card set, the shortcut fills at least three support slots.
        Assert.Contains("supportCardSlot3/grid/CardAvatar", Game.Run("screen"));
        Game.Run("click frameUpgradeButton");
        Game.WaitFor("发现你试图消耗掉高品质的卡牌！");
        // Cancelling the high-quality prompt leaves the support cards in their slots and posts
        // nothing.
        Game.Run("click 取消");
        // the main card pulled back to the list empties every slot
        Game.Run("drag mainCardSlot/grid scrollZone");
        string screen = Game.Run("screen");
        Assert.DoesNotContain("mainCardSlot/grid/CardFrame", screen);
        Assert.DoesNotContain("supportCardSlot", screen);
        // All 11 cards are back in the list once the main card and its supports leave their slots.
        Assert.Equal(11, Game.Count(screen, "CardUpgradeFrameSlot(Clone)/grid/CardFrame(Clone)  "));
    }

    [Fact]
    public void EvolutionMergesTwoCardsOfATemplate()
    {
        Upgrade();
        Game.Run("click evoButton");
        string screen = Game.WaitFor("CardEvoFrameSlot(Clone)");
        // The evolution list starts with 4 cards; placing the 621 card narrows it to the one other
        // card of its template.
        Assert.Equal(4, Game.Count(screen, "CardEvoFrameSlot(Clone)/grid/CardFrame(Clone)  "));
        // a locked card is refused
        Game.Run("drag 386 mainCardSlot1");
        Game.WaitFor("该卡片已被锁定，请解锁再进化！");
        Game.Run("click confirmButton");
        Game.Run("drag 621 mainCardSlot1");
        screen = Game.Run("screen");
        // Placing the first card shows the +5% badge on its frame.
        Assert.Contains("mainCardSlot1/grid/CardFrame(Clone)/EvoPercentFrame(Clone)  \"+5%\"", screen);
        // only the other 梅林 stays in the list
        Assert.Equal(1, Game.Count(screen, "CardEvoFrameSlot(Clone)/grid/CardFrame(Clone)  "));
        Game.Run("drag 576 mainCardSlot2");
        screen = Game.Run("screen");
        // With both 梅林 cards placed, the preview shows 731 HP, 248 attack and a cost of 650 coins.
        Assert.Contains("hpText  \"731\"", screen);
        Assert.Contains("atkText  \"248\"", screen);
        Assert.Contains("costText  \"650\"", screen);
        Game.Run("click frameButton");
        // Coins go from 12800 to 12150 (12800 − 650), and party info from 6337 to 6447 (+110).
        screen = Game.WaitFor("coinText  \"12150\"");
        Assert.Contains("partyInfoHpText  \"6447\"", screen);
        Assert.DoesNotContain("mainCardSlot1/grid/CardFrame", screen);
        // The emptied slots lift the template filter, and the list shows two cards.
        Assert.Equal(2, Game.Count(screen, "CardEvoFrameSlot(Clone)/grid/CardFrame(Clone)  "));
        // The upgrade button switches back to the upgrade screen from evolution.
        Game.Run("click upgradeButton");
        Game.WaitFor("== CardUpgradeSceneController");
    }

    [Fact]
    public void EvolutionShortOfCoinsBuysThemWithDiamondsFirst()
    {
        Upgrade();
        // With only 150 coins, the 650-coin evolution is 500 short.
        GameUserSession.Instance.userProperties.coin = 150;
        Game.Run("click evoButton");
        Game.WaitFor("CardEvoFrameSlot(Clone)");
        Game.Run("drag 621 mainCardSlot1");
        Game.Run("drag 576 mainCardSlot2");
        Game.Run("click frameButton");
        // 500 coins short, at 1000 coins a diamond
        string screen = Game.WaitFor("你的金币不足，你要花费钻石来购买吗？");
        // Half a diamond's worth of coins is charged as a whole diamond, shown as "1".
        Assert.Contains("\"1\"", screen);
        Game.Run("click 购买并使用");
        // Only the shortfall is bought: 150 + 500 − 650 leaves 0 coins, and diamonds go from 520
        // to 519.
        screen = Game.WaitFor("coinText  \"0\"");
        Assert.Contains("rechargeSprite/text  \"519\"", screen);
        // After evolving, the preview empties, and its HP text goes with it.
        Assert.DoesNotContain("hpText", screen);
    }

    [Fact]
    public void SummonShowsTheSummonedCardThenReturns()
    {
        string screen = Open("summonStone", "summonStoneText  \"3\"");
        // The screen shows 3 summon stones and 12 charms.
        Assert.Contains("summonCharmText  \"12\"", screen);
        // 12 charms pay for no basic summon (100), so it costs diamonds; the activity adds the epic summon
        Assert.Contains("普通召唤", screen);
        Assert.Contains("史诗召唤", screen);
        // The basic summon's button shows the diamond icon because the charms don't cover its
        // cost.
        Assert.Contains("summonButton/common_diamond", screen);
        Assert.Contains("summonCostText  \"2800\"", screen);
        Game.Run("click summonButton#2");
        // The summoned card, with 880 HP, is shown until its canvas is clicked.
        Game.WaitFor("SummonFinishSceneController/canvas/CardFrame(Clone)  [button \"880\"]");
        Game.Run("click SummonFinishSceneController/canvas");
        Game.Run("wait 0.5");
        Assert.DoesNotContain("SummonFinishSceneController", Game.Run("screen"));
        // the champion summon costs 2800 diamonds of 520
        Game.Run("click summonButton#3");
        Game.WaitFor("钻石不足！");
    }

    [Fact]
    public void HotelCardPurchaseShowsTheCardBoughtOrTheServersRefusal()
    {
        // Waiting for row 2 makes sure the market's rows have loaded before row 0 is bought.
        Open("hotel", "cardMarketRow2");
        Game.Run("click cardMarketRow0/招募");
        Game.WaitFor("花费300钻石，获得一张珍稀的米迦勒卡牌！");
        Game.Run("click CommonBuyButton(Clone)");
        Game.WaitFor("SummonFinishSceneController/canvas/CardFrame(Clone)  [button \"1480\"]");
        Game.Run("click SummonFinishSceneController/canvas");
        Game.Run("wait 0.5");
        string screen = Game.Run("screen");
        Assert.DoesNotContain("SummonFinishSceneController", screen);
        // The 300-diamond purchase takes diamonds from 520 to 220, shown on the hotel's recharge
        // sprite.
        Assert.Contains("HotelSceneController/rechargeSprite/text  \"220\"", screen);
        Game.Run("click CardPurchaseSceneController/closeButton");
        Game.Run("wait 0.5");
        Assert.DoesNotContain("CardPurchaseSceneController", Game.Run("screen"));
        // the server refuses the 880-diamond card with status 10
        Game.Run("click cardMarketRow2/招募");
        Game.WaitFor("死神");
        Game.Run("click CommonBuyButton(Clone)");
        // The server's refusal shows as the same "钻石不足！" alert that the client shows on its own.
        Game.WaitFor("钻石不足！");
    }
}
