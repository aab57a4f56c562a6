using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Mines on the quest map (the wood mine of another player, the crystal mine of the player's guild)
// and the dungeon behind the gate, driven from the start as a player would.
public class MineDungeonTests
{
    static GameUserSession Session => GameUserSession.Instance;

    // Waits for the text; the game runs fast here, so the wait allows as many game seconds.
    static string See(string text) => Game.WaitFor(text, 300);

    // From the start to the quest map, the notice over the main screen closed.
    static string QuestMap()
    {
        Game.Login();
        // the walks take game time: run it faster
        Host.Speed = 10;
        Game.CloseNotice();
        Game.Run("click gate");
        // the map takes taps once it is drawn and its notice request is answered
        See("普罗托兰之门");
        return See("QuestSceneController/townButton  [button \"\"]");
    }

    // Taps an object on the map, then the end of the path it shows, and waits for the text.
    static string Walk(string target, string shows)
    {
        Game.Run("click " + target);
        Game.Run("click destTouchArea");
        return See(shows);
    }

    // Through the dungeon gate on the quest map into the dungeon's first floor.
    static string Dungeon()
    {
        QuestMap();
        Walk("普罗托兰之门", "你要进入副本吗？");
        Game.Run("click 确定");
        See("地牢一层入口");
        return See("DungeonSceneController/townButton  [button \"\"]");
    }

    [Fact]
    public void TheMineOwnersLabelShowsTheMinesDetails()
    {
        QuestMap();
        Game.Run("click 铁匠老李");
        string screen = See("占领者：铁匠老李");
        // /mine/get?id=11: the owner has joined a guild since the map was loaded
        Assert.Contains("\"伐木场，存量760\"", screen);
        Assert.Contains("\"占领者：铁匠老李\"", screen);
        Assert.Contains("\"所属公会：烈焰军团\"", screen);
        Game.Run("click 确定");
        Assert.DoesNotContain("MineDetailsSceneController", See("== QuestSceneController"));
        // the tap on 确定 ends the label's touch: the next tap on the map is taken
        Walk("MineWood(Clone)", "伐木场，存量760");
    }

    [Fact]
    public void AnotherPlayersMineOffersAnAmbushThatSpendsAPotion()
    {
        QuestMap();
        string screen = Walk("MineWood(Clone)", "占领公会：烈焰军团");
        Assert.Contains("\"伐木场，存量760\"", screen);
        Assert.Contains("\"占领公会：烈焰军团\"", screen);
        Assert.Contains("[button \"攻击\"]", screen);
        // /mine/predator answers a non-zero status: no ambush of the player's is on yet
        Assert.DoesNotContain("（埋伏中）", screen);

        Game.Run("click 埋伏");
        screen = See("在伐木场埋伏，");
        Assert.Contains("\"在伐木场埋伏，打败经过的运送队伍，抢夺其运送的木材!\"", screen);
        // the main party eats 40 of the 60 food: 20 workers carry 10
        Assert.Contains("\"40/60\"", screen);
        Assert.Contains("\"你的队伍还可以容纳20个工人，他们最多可以为你运送10木材!\"", screen);

        Game.Run("click 埋伏");
        See("埋伏成功！");
        Assert.Equal(0, Session.userStoreroom.invisibilityPotion);
        Game.Run("click confirmButton");
        screen = Game.Run("screen");
        Assert.DoesNotContain("MineAmbushSceneController", screen);
        Assert.DoesNotContain("MineHandlingSceneController", screen);
    }

    [Fact]
    public void WithoutAPotionTheAmbushBuysOneFirst()
    {
        QuestMap();
        Session.userStoreroom.invisibilityPotion = 0;
        Walk("MineWood(Clone)", "伐木场，存量760");
        Game.Run("click 埋伏");
        See("在伐木场埋伏，");
        Game.Run("click 埋伏");
        // the potion costs 30 of the 520 diamonds (/mine/buy-invi-potion), then the ambush is laid
        See("隐形药水");
        Game.Run("click 购买并使用");
        See("埋伏成功！");
        Assert.Equal(490, Session.userProperties.diamond);
    }

    [Fact]
    public void WithoutAGuildTheMineCanBeNeitherAmbushedNorAttacked()
    {
        QuestMap();
        Session.guild = null;
        Walk("MineWood(Clone)", "伐木场，存量760");
        Game.Run("click 埋伏");
        See("你未加入公会，不能在此矿埋伏！");
        Game.Run("click confirmButton");
        Game.Run("click 攻击");
        See("你未加入公会，不能攻击占有此矿");
    }

    [Fact]
    public void AttackingAMineWinsItAndChargesTheDiamondCost()
    {
        QuestMap();
        Walk("MineWood(Clone)", "伐木场，存量760");
        Game.Run("click 攻击");
        string screen = See("颗钻石攻打这个矿点吗？");
        Assert.Contains("\"你要花费5颗钻石攻打这个矿点吗？\"", screen);

        Game.Run("click 确定");
        See("rightPlayerNameText  \"铁匠老李\"");
        Game.Run("click BattleButton(Clone)");
        See("skipButton");
        Game.Run("click skipButton");
        See("你已成功攻下此矿！");
        Game.Run("click 确定");
        // the label now names the player; the attack cost 5 of the 520 diamonds
        screen = See("MineWood(Clone)/MineMark  \"林风\"");
        Assert.Contains("rechargeSprite/text  \"515\"", screen);
    }

    [Fact]
    public void AttackingWithTooFewDiamondsAlertsBeforeTheBattle()
    {
        QuestMap();
        Walk("MineWood(Clone)", "伐木场，存量760");
        Session.userProperties.diamond = 4;
        Game.Run("click 攻击");
        See("颗钻石攻打这个矿点吗？");
        Game.Run("click 确定");
        string screen = See("你的钻石不够！");
        Assert.DoesNotContain("PreBattleSceneController", screen);
    }

    [Fact]
    public void TheGuildsMineStartsShippingItsStock()
    {
        QuestMap();
        string screen = Walk("MineCrystal(Clone)", "水晶矿，存量300");
        Assert.Contains("\"当前队伍共占用40人口!\"", screen);
        Assert.Contains("\"你的队伍还可以容纳20个工人，他们最多可以为你运送10水晶!\"", screen);

        Game.Run("click 运送");
        See("\"收集到10水晶，请把这些资源运送回主城或公会据点，你将会获得公会贡献币奖励！\"");
        Assert.Equal(QuestStatus.MineShipping, Session.sessionUser.questStatus);
        Game.Run("click 确定");
        screen = Game.Run("screen");
        Assert.DoesNotContain("MineGather", screen);
    }

    [Fact]
    public void AFullPartyCannotShip()
    {
        QuestMap();
        Session.partyInfoData[QuestMode.Main].food = 60;
        string screen = Walk("MineCrystal(Clone)", "当前队伍无法容纳足够的工人进行运送!");
        Assert.Contains("\"60/60\"", screen);
        Assert.Contains("\"当前队伍无法容纳足够的工人进行运送!\"", screen);
        Assert.DoesNotContain("运送\"]", screen);
        // 确定 only closes the dialog
        Game.Run("click 确定");
        Assert.DoesNotContain("MineGather", Game.Run("screen"));
        Assert.NotEqual(QuestStatus.MineShipping, Session.sessionUser.questStatus);
    }

    [Fact]
    public void ShippingHomeIsAmbushedThenFinishesWithTheGuildReward()
    {
        QuestMap();
        Session.sessionUser.questStatus = QuestStatus.MineShipping;
        Session.userProperties.guildContrib = 340;
        Walk("MineCrystal(Clone)", "水晶矿，存量300");
        Game.Run("click closeButton");

        // on the way to town, another player waits in ambush (/quest/go: MineDespoil)
        Walk("town(Clone)", "运送队伍留下买路财！");
        Game.Run("click 确定");
        // the replay starts by itself
        See("skipButton");
        Game.Run("click skipButton");
        See("你被埋伏的队伍击败了，丢失资源4，剩余6！");
        Game.Run("click 确定");

        // something is left, so the walk goes on to town and the shipping ends: 10 crystal, ×10
        string screen = See("资源运送完成，获得100公会贡献币。");
        Assert.Contains("\"×10\"", screen);
        Assert.Contains("\"资源运送完成，获得100公会贡献币。\"", screen);
        Assert.Contains("\"+100\"", screen);
        Assert.Equal(440, Session.userProperties.guildContrib);
        Game.Run("click 确定");
        See("== MainSceneController");
    }

    [Fact]
    public void APlayerLeftInTheDungeonStartsThereAndGoesBackToTheQuestMap()
    {
        Game.Start("user/login.json", Game.Data("user/login.json", "\"questMode\": 0", "\"questMode\": 1"));
        Game.Enter();
        Assert.Contains("== DungeonSceneController", See("地牢一层入口"));
        See("DungeonSceneController/townButton  [button \"\"]");
        Game.Run("click townButton");
        Game.Run("click 确定");
        // the splash laid the main screen and the quest map beneath the dungeon
        See("普罗托兰之门");
    }

    [Fact]
    public void TheDungeonGateSpendsAKeyAndOpensTheFirstFloor()
    {
        QuestMap();
        Walk("普罗托兰之门", "（你拥有2个）");
        Game.Run("click 确定");
        See("地牢一层入口");
        string screen = See("DungeonSceneController/townButton  [button \"\"]");
        Assert.Contains("\"地牢一层据点\"", screen);
        // the stamina left by the walk to the gate
        Assert.Contains("\"" + Session.userProperties.stamina + "/150\"", screen);
        Assert.Contains("cointText  \"12800\"", screen);
        Assert.Equal(1, Session.userStoreroom.dungeonKey);
        Assert.Equal(QuestMode.Dungeon, Session.sessionUser.questMode);
    }

    [Fact]
    public void WithoutAKeyTheGateSellsOneForDiamonds()
    {
        QuestMap();
        Session.userStoreroom.dungeonKey = 0;
        Session.userProperties.diamond = 30;
        Walk("普罗托兰之门", "（你拥有0个）");
        Game.Run("click 确定");
        See("\"你的时光之石不足，需要花费40钻石购买一个吗？\"");

        Game.Run("click 购买并使用");
        See("钻石不足！");
        Game.Run("click confirmButton");
        Session.userProperties.diamond = 520;
        Game.Run("click 购买并使用");
        See("DungeonSceneController/rechargeSprite/text  \"480\"");
    }

    [Fact]
    public void ADungeonMonsterOpensTheEnemyDialogAndTheBattle()
    {
        Dungeon();
        Walk("Monster(Clone)", "擅闯地牢者，死！");
        // each step's answer sets the stamina
        Assert.Equal(75, Session.userProperties.stamina);
        Game.Run("click 确定");
        See("rightPlayerNameText  \"地牢守卫\"");
        // a retreat keeps the monster and comes back to the floor
        Game.Run("click RetreatButton(Clone)");
        string screen = See("townButton  [button \"\"]");
        Assert.DoesNotContain("QuestEnemySceneController", screen);
    }

    [Fact]
    public void ADungeonMonsterIsFoughtThroughTheDungeonsAttack()
    {
        Dungeon();
        Walk("Monster(Clone)", "擅闯地牢者，死！");
        Game.Run("click 确定");
        See("rightPlayerNameText  \"地牢守卫\"");
        Game.Run("click BattleButton(Clone)");
        Game.Received("GET /dungeon/attack");
        See("BattleSceneController/skipButton  [button \"\"]");
        Game.Run("click skipButton");
        See("QuestBattleResultSceneController");
        Game.Run("click confirmButton");
        string screen = See("townButton  [button \"\"]");
        Assert.DoesNotContain("BattleSceneController", screen);
        Assert.DoesNotContain("/task/attack", Game.Requests);
    }

    [Fact]
    public void ADungeonTreasureIsKept()
    {
        Dungeon();
        Walk("Monster(Clone)#2", "\"×1\"");
        Assert.Equal(2, Session.userStoreroom.dungeonKey);
        Game.Run("click 确定");
        Assert.DoesNotContain("QuestTreasureSceneController", See("townButton  [button \"\"]"));
    }

    [Fact]
    public void TheFirstFloorsEntranceIsAbandonedAndItsExitLeadsOn()
    {
        Dungeon();
        Walk("地牢一层入口", "这个据点已废弃！");
        Game.Run("click confirmButton");

        DungeonSceneController floor = UnityEngine.Object.FindObjectOfType<DungeonSceneController>();
        Walk("地牢一层据点", "\"70/150\"");
        // the teleport replaces the floor with the next one
        See("townButton  [button \"\"]");
        DungeonSceneController next = UnityEngine.Object.FindObjectOfType<DungeonSceneController>();
        Assert.NotNull(next);
        Assert.NotSame(floor, next);
    }

    [Fact]
    public void TheMercenaryCampTileOpensTheCamp()
    {
        Dungeon();
        Walk("MercampSprite(Clone)", "MercenaryCampSceneController/partyButton");
    }

    [Fact]
    public void AFailedStepKeepsTheServersStaminaAndALongerRouteAsksForARefill()
    {
        Dungeon();
        // /dungeon/go answers StaminaNotEnough with no stamina left
        Walk("Monster(Clone)#3", "\"0/150\"");
        See("townButton  [button \"\"]");
        Walk("地牢一层据点", "== UseStaminaSceneController");
    }

    [Fact]
    public void APathPreviewCanBeCancelled()
    {
        Dungeon();
        Game.Run("click Monster(Clone)");
        string screen = Game.Run("screen");
        Assert.Contains("image:quest_path_tag_left_treasure", screen);
        Assert.Contains("townButton  [button \"\" disabled]", screen);
        Game.Run("click cancelButton");
        screen = Game.Run("screen");
        Assert.DoesNotContain("quest_path_tag", screen);
        Assert.Contains("townButton  [button \"\"]", screen);
    }

    [Fact]
    public void BackToTownQuitsTheDungeon()
    {
        Dungeon();
        Game.Run("click townButton");
        See("确定要回城吗？");
        Game.Run("click 取消");
        Assert.DoesNotContain("ConfirmSceneController", Game.Run("screen"));

        Game.Run("click townButton");
        See("回城后当前的地牢探险进度将会丢失");
        Game.Run("click 确定");
        See("普罗托兰之门");
        Assert.Equal(QuestMode.Main, Session.sessionUser.questMode);
    }

    [Fact]
    public void TheNoticeIconOpensTheUnreadNotice()
    {
        Dungeon();
        Game.Run("click noticeSprite");
        Assert.Contains("== NoticeSceneController", See("冬季版本更新公告"));
    }
}
