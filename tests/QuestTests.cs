using System;
using UnityEngine.StandIn;
using Xunit;

// The quest map (src/Resources/tmx/lom.tmx, /quest/quest-data): walking in legs of five steps, one
// /quest/go per leg, and the events at the end of a walk. The hero starts at column 63 of the main
// road (row 33); the server answers each leg by the target's row or column (data/quest/go.*.json).
public class QuestTests
{
    // From the start to the quest map, the notice over the main screen closed.
    static string QuestMap()
    {
        Game.Login();
        Game.CloseNotice();
        Game.Run("click gate");
        Game.WaitFor("普罗托兰之门");
        // the map's own first request (/notice/user-notice-info) pauses it for a moment
        Game.Run("wait 1");
        return Ready();
    }

    // Waits until the map takes taps: no request of its own is pending (the town button is on).
    static string Ready() => Game.WaitFor("QuestSceneController/townButton  [button \"\"]\n");

    // Taps an object on the map, then the end of the path it shows, and waits for the text; the
    // game's clock runs faster meanwhile (the hero takes 0.29 s a step).
    static string Walk(string target, string shows)
    {
        Ready();
        Game.Run("click " + target);
        Game.Run("click destTouchArea");
        Host.Speed = 10;
        try
        {
            return Game.WaitFor(shows);
        }
        finally
        {
            Host.Speed = 4;
        }
    }

    static string Line(string screen, string path)
    {
        foreach (string line in screen.Split('\n'))
        {
            if (line.StartsWith(path + "  "))
            {
                return line.Substring(path.Length + 2).Trim();
            }
        }
        return null;
    }

    static string Stamina(string screen) => Line(screen, "QuestSceneController/staminaBox/CommonStick(Clone)/valueText");

    [Fact]
    public void TheMapShowsTheServersObjectsAndTheHeroesResources()
    {
        string screen = QuestMap();
        Assert.Contains("\"冰原传送门\"", screen);
        Assert.Contains("\"龙骑士团\"", screen);
        Assert.Contains("[button \"铁匠老李\"]", screen);
        // the guild daily task is not finished yet: it has its item on the task bar
        Assert.Contains("\"公会日常任务\"", screen);
        Assert.Equal("\"12800\"", Line(screen, "QuestSceneController/cointText"));
        Assert.Equal("\"340\"", Line(screen, "QuestSceneController/guildContribText"));
        Assert.Equal("\"86/150\"", Stamina(screen));
        // below the limit, the recovery countdown runs
        screen = Game.WaitFor("staminaCountdownText  \"00:");
        Assert.Matches("^\"00:[0-5][0-9]\"$", Line(screen, "QuestSceneController/staminaCountdownText"));
    }

    [Fact]
    public void AChestIsOpenedAndAResourceFinishingTheGuildsDailyTaskPaysASalary()
    {
        QuestMap();
        // two legs (to column 58, then 56); the second finds the wood, doubled
        string screen = Walk("QuestTreasureWood(Clone)", "\"×4\"");
        Assert.Contains("\"×4\"", screen);
        Assert.Contains("\"你为公会找到了一些资源，为表感谢，公会奖励了你10公会贡献币。(        +10)\"", screen);
        Assert.Contains("\"5/5\"", screen);
        Game.Run("click 确定");
        screen = Game.WaitFor("公会日常任务完成");
        Assert.Contains("公会支付给你80钻的报酬", screen);
        Game.Run("click 确定");
        screen = Game.WaitFor("\"360\"");
        Assert.DoesNotContain("QuestTreasureSceneController", screen);
        Assert.Equal("\"600\"", Line(screen, "QuestSceneController/rechargeSprite/text"));
        // the finished daily task leaves the task bar
        Assert.DoesNotContain("公会日常任务", screen);
        Game.WaitFor("\"79/150\"");

        // a coin bag in a chest: the configured 500 coins
        screen = Walk("QuestTreasureBox(Clone)", "\"×500\"");
        Assert.Contains("\"×500\"", screen);
        Assert.Contains("找到一个宝箱，你打开宝箱，发现了一些财宝。", screen);
        Game.Run("click 确定");
        Game.WaitFor("\"13300\"");
        Game.WaitFor("\"83/150\"");
    }

    [Fact]
    public void AResourceTheServerRefusesIsPutBack()
    {
        QuestMap();
        string screen = Walk("QuestTreasureCrystal(Clone)", "找到一些资源，但你还没有加入公会。");
        Assert.Contains("\"找到一些资源，但你还没有加入公会。\"", screen);
        Assert.DoesNotContain("×", screen);
        Game.Run("click 确定");
        screen = Game.WaitFor("\"74/150\"");
        Assert.DoesNotContain("QuestTreasureSceneController", screen);
        Assert.Equal("\"340\"", Line(screen, "QuestSceneController/guildContribText"));
    }

    [Fact]
    public void AnEnemyIsFoughtAndTheBattleRewardIsKept()
    {
        QuestMap();
        string screen = Walk("QuestTreasureBox(Clone)#2", "这箱财宝归我了，想要就打败我！");
        Assert.Contains("\"黑骑士\"", screen);
        Assert.Contains("\"这箱财宝归我了，想要就打败我！\"", screen);
        Game.Run("click 确定");
        Game.WaitFor("BattleButton(Clone)  [button \"\"]");
        screen = Game.WaitFor("PreBattleSceneController/rightHpText  \"1880\"");
        Assert.Contains("PreBattleSceneController/rightPlayerNameText  \"黑骑士\"", screen);
        // the server fails: its error is alerted and the face-off stays, to fight again
        Game.Answer("quest/attack.json", "服务器错误");
        Game.Run("click BattleButton(Clone)");
        Game.WaitFor("服务器错误!");
        Game.Run("click AlertSceneController/confirmButton");
        Assert.Contains("BattleButton(Clone)  [button \"\"]", Game.WaitUntilGone("AlertSceneController"));
        Assert.Equal("", Game.CrashLog());
        Game.Answer("quest/attack.json", Game.Data("quest/attack.json"));
        Game.Run("click BattleButton(Clone)");
        Game.WaitFor("BattleSceneController/skipButton  [button \"\"]");
        Game.Run("click skipButton");
        screen = Game.WaitFor("QuestBattleResultSceneController/coinText  \"300\"");
        Assert.Equal("\"× 1\"", Line(screen, "QuestBattleResultSceneController/rewardAmountText"));
        Assert.Contains("image:common_dungeon_key", screen);
        Game.Run("click confirmButton");
        screen = Game.WaitFor("\"13100\"");
        Assert.DoesNotContain("BattleSceneController", screen);
        Assert.DoesNotContain("QuestEnemySceneController", screen);
        Assert.Equal(3, GameUserSession.Instance.userStoreroom.dungeonKey);
    }

    [Fact]
    public void WhenTheHeroSpeaksHisLeaderIsShownAndALostBattleGivesNothing()
    {
        QuestMap();
        string screen = Walk("QuestTreasureBox(Clone)#4", "\"这里阴气很重，大家小心！\"");
        // the speaker is the player: the party fetched is his own, its leader speaks
        Assert.Contains("\"亚瑟\"", screen);
        Game.Run("click 确定");
        Game.WaitFor("BattleButton(Clone)  [button \"\"]");
        Assert.Contains("PreBattleSceneController/rightPlayerNameText  \"骷髅王\"", Game.WaitFor("rightHpText  \"5200\""));
        Game.Run("click BattleButton(Clone)");
        Game.WaitFor("BattleSceneController/skipButton  [button \"\"]");
        Game.Run("click skipButton");
        screen = Game.WaitFor("\"你被对手击败！\"");
        Assert.Contains("QuestBattleResultSceneController/optionResultText  \"失败\"", screen);
        Game.Run("click confirmButton");
        Game.WaitUntilGone("QuestBattleResultSceneController");
        screen = Ready();
        Assert.DoesNotContain("QuestEnemySceneController", screen);
        Assert.Equal("\"12800\"", Line(screen, "QuestSceneController/cointText"));
        Assert.Equal(2, GameUserSession.Instance.userStoreroom.dungeonKey);
    }

    [Fact]
    public void APathCanBeCancelled()
    {
        string screen = QuestMap();
        Assert.DoesNotContain("quest_path_tag", screen);
        Game.Run("click QuestTreasureBox(Clone)");
        Assert.Contains("image:quest_path_tag_left_treasure", Game.Run("screen"));
        Game.Run("click cancelButton");
        screen = Game.Run("screen");
        Assert.DoesNotContain("quest_path_tag", screen);
        Assert.Equal("\"86/150\"", Stamina(screen));
    }

    [Fact]
    public void AStepWithoutStaminaSendsTheHeroBackAndAPotionRefillsIt()
    {
        QuestMap();
        // the second leg, to row 26, is refused: the server's stamina is 0
        string screen = Walk("QuestTreasureBox(Clone)#3", "\"0/150\"");
        Assert.DoesNotContain("QuestTreasureSceneController", screen);
        // the hero is back where the refused leg began (row 28), so the next path goes down first;
        // every step of it is beyond the stamina, and going asks for a potion
        Ready();
        Game.Run("click QuestTreasureBox(Clone)");
        screen = Game.Run("screen");
        Assert.True(screen.Contains("QuestSceneController/containerCanvas/down  image:down"), screen);
        Game.Run("click destTouchArea");
        screen = Game.WaitFor("[button \"使用\"]");
        Assert.Contains("精力药水可以完全恢复你的精力", screen);
        Game.Run("click 使用");
        Game.WaitFor("\"×500\"");
        Assert.Equal(2, GameUserSession.Instance.userStoreroom.stamina);
        Game.Run("click 确定");
        Game.WaitFor("\"83/150\"");
    }

    [Fact]
    public void WhenTheStoredPotionsAreUsedUpAPotionIsBoughtWithDiamonds()
    {
        QuestMap();
        Walk("QuestTreasureBox(Clone)#3", "\"0/150\"");
        // each potion refills the stamina, and the same refused leg empties it again
        for (int stored = 3; stored >= 0; stored--)
        {
            Ready();
            Game.Run("click QuestTreasureBox(Clone)#3");
            Game.Run("click destTouchArea");
            if (stored == 0)
            {
                break;
            }
            Game.WaitFor("[button \"使用\"]");
            Game.Run("click 使用");
            Game.WaitUntilGone("UseStaminaSceneController");
            Assert.Equal(stored - 1, GameUserSession.Instance.userStoreroom.stamina);
        }
        string screen = Game.WaitFor("购买并使用");
        Assert.DoesNotContain("[button \"使用\"]", screen);
        Assert.Contains("[button \"30\"]", screen);
        Game.Run("click 购买并使用");
        screen = Game.WaitFor("QuestSceneController/rechargeSprite/text  \"490\"");
        Assert.DoesNotContain("UseStaminaSceneController", screen);
    }

    [Fact]
    public void TheTownTileAndTheTownButtonTakeTheHeroHome()
    {
        QuestMap();
        Walk("town(Clone)", "== MainSceneController");
        Assert.DoesNotContain("QuestSceneController", Game.Run("screen"));

        QuestMap();
        Game.Run("click townButton");
        Game.WaitFor("确定要将你的英雄传送回城吗？");
        Game.Run("click 确定");
        Assert.DoesNotContain("QuestSceneController", Game.WaitFor("== MainSceneController"));
    }

    [Fact]
    public void TheBlacksmithOpensTheGearMakeList()
    {
        QuestMap();
        Walk("Blacksmith(Clone)", "GearMakeListSceneController/gearMaterialText  \"40\"");
    }

    [Fact]
    public void TheDungeonGateAsksForAKey()
    {
        QuestMap();
        string screen = Walk("普罗托兰之门", "你要进入副本吗？");
        Assert.Contains("进入副本需要消耗1个时光之石（你拥有2个），你要进入副本吗？", screen);
    }

    [Fact]
    public void ATeleporterLoadsTheMapAgain()
    {
        QuestMap();
        string screen = Walk("冰原传送门", "\"58/150\"");
        // the old map is left with its buttons off; the new one has them on
        Assert.Contains("QuestSceneController/townButton  [button \"\" disabled]", Game.WaitFor("townButton  [button \"\" disabled]"));
        Game.WaitFor("QuestSceneController/townButton  [button \"\"]\n");
        screen = Game.WaitFor("valueText  \"58/150\"");
        Assert.Contains("\"冰原传送门\"", screen);
    }

    [Fact]
    public void AGuildsCastleOpensAndAnEmptyOneIsOccupied()
    {
        QuestMap();
        Walk("BuildingArea(Clone)", "== GuildBuildingSceneController");

        QuestMap();
        string screen = Walk("BuildingArea(Clone)#2", "占领该城堡需要花费如下资源");
        Assert.Contains("\"占领该城堡需要花费如下资源\"", screen);
        Assert.Contains("\"400\"", screen);
        Game.Run("click 确定");
        Game.WaitFor("== GuildBuildingSceneController");
    }

    [Fact]
    public void TappingTheHerosOwnMineTileOpensItAgainAndAPotionCanBeBought()
    {
        QuestMap();
        Walk("MineWood(Clone)", "MineHandlingSceneController/canvas/BaseDialogFrame/埋伏");
        Game.Run("click 埋伏");
        Game.WaitFor("MineAmbushSceneController/canvas/BaseDialogFrame/埋伏");
        Game.Run("click 埋伏");
        Game.WaitFor("埋伏成功！");
        Game.Run("click confirmButton");
        Assert.DoesNotContain("MineHandlingSceneController", Game.Run("screen"));
        // no move is sent: the hero already stands on the mine's tile
        Ready();
        Game.Run("click MineWood(Clone)");
        Game.WaitFor("MineHandlingSceneController/canvas/BaseDialogFrame/埋伏");
        Game.Run("click 埋伏");
        Game.WaitFor("MineAmbushSceneController/canvas/BaseDialogFrame/埋伏");
        Game.Run("click 埋伏");
        string screen = Game.WaitFor("购买并使用");
        Assert.Contains("你的隐形药水不足，需要花费30钻石购买一瓶吗？", screen);
        Game.Run("click 购买并使用");
        screen = Game.WaitFor("埋伏成功！");
        Assert.DoesNotContain("UseInviPotionSceneController", screen);
        Assert.Equal("\"490\"", Line(screen, "QuestSceneController/rechargeSprite/text"));
    }

    [Fact]
    public void TheGuildDailyTaskItemOpensTheTask()
    {
        QuestMap();
        Game.Run("click TaskItem(Clone)/button");
        Game.WaitFor("== GuildDailyTaskSceneController");
    }

    [Fact]
    public void MissingCoinsCannotBeBoughtWithoutDiamondsAndClosingBuysNothing()
    {
        Game.Login();
        Game.CloseNotice();
        Game.Run("click trainingCamp");
        Game.WaitFor("partyHpText1  \"4366\"");
        Game.Run("click upgradeButton");
        Game.WaitFor("coinText  \"12800\"");
        // a player short of coins and of diamonds
        UserProperties props = GameUserSession.Instance.userProperties;
        props.coin = 150;
        props.diamond = 0;
        Game.Run("click evoButton");
        Game.WaitFor("CardEvoFrameSlot(Clone)");
        Game.Run("drag 621 mainCardSlot1");
        Game.Run("drag 576 mainCardSlot2");
        Game.Run("click frameButton");
        string screen = Game.WaitFor("你的金币不足，你要花费钻石来购买吗？");
        Assert.Contains("[button \"1\"]", screen);
        Game.Run("click 购买并使用");
        Game.WaitFor("钻石不足！");
        Game.Run("click confirmButton");
        Game.Run("click closeButton");
        Game.WaitUntilGone("UseCoinSceneController");
        Assert.Equal(150, props.coin);
        Assert.Contains("== CardEvolutionSceneController", Game.Run("screen"));
    }

    // /msg/get of a player whose story task is ready to be accepted, for the tests that need it.
    const string READY_TASK = @"{""status"": 0, ""data"": {""status"": 0, ""questStory"": {""id"": 4, ""storyScenes"": [
 {""title"": ""剿灭山贼"", ""map"": {""id"": 1}, ""x"": 52, ""y"": 33, ""dialogs"": [
  {""speakerType"": 0, ""content"": ""山贼头目拦住了商队的去路。""},
  {""speakerType"": 1, ""speakingCard"": {""id"": 1001, ""name"": ""亚瑟"", ""star"": 3}, ""content"": ""交出货物，饶你不死！"",
   ""npc"": {""id"": 10004, ""name"": ""山贼头目""}, ""items"": [{""type"": 3, ""amount"": 2}, {""type"": 4, ""amount"": 1}]}]},
 {""title"": ""前往北方冰原"", ""map"": {""id"": 2}, ""x"": 20, ""y"": 14, ""dialogs"": [{""speakerType"": 0, ""content"": ""冰原上寒风刺骨。""}]}]}}}";

    // Logs in with the story task ready, accepts it and goes to the quest map.
    static string QuestMapWithTask(Action<string> run)
    {
        Game.Login("msg/get.json", READY_TASK);
        Game.WaitFor("剿灭山贼");
        Game.Run("click 接受任务");
        Game.WaitUntilGone("TaskGuideSceneController");
        Game.Run("click gate");
        Game.WaitFor("普罗托兰之门");
        Game.Run("wait 1");
        string screen = Ready();
        run(screen);
        return screen;
    }

    [Fact]
    public void TheStoryTaskIsPlayedAtItsFlagWithItsBattleAndRewards()
    {
        QuestMapWithTask(screen =>
        {
            Assert.Contains("\"剿灭山贼\"", screen);
            screen = Walk("TaskFlag(Clone)", "山贼头目拦住了商队的去路。");
            Assert.Contains("\"山贼头目拦住了商队的去路。\"", screen);
            Game.Run("click 确定");
            screen = Game.WaitFor("\"交出货物，饶你不死！\"");
            Assert.Contains("\"亚瑟\"", screen);
            // the new dialog lies over the first one
            Game.Run("click BaseDialogFrame/确定#2");
            screen = Game.WaitFor("BattleButton(Clone)  [button \"\"]");
            Assert.Contains("\"山贼头目\"", screen);
            Game.Run("click BattleButton(Clone)");
            Game.WaitFor("BattleSceneController/skipButton  [button \"\"]");
            Game.Run("click skipButton");
            screen = Game.WaitFor("获得物品！");
            Assert.Contains("image:common_coin_bag", screen);
            Assert.Contains("\"× 2\"", screen);
            Game.Run("click BaseDialogFrame/确定#2");
            screen = Game.WaitFor("image:common_summon_stone_big");
            Assert.Contains("\"× 1\"", screen);
            Game.Run("click BaseDialogFrame/确定#2");
            // the scene is completed; the next one is on another map: the flag goes, the bar shows it
            screen = Game.WaitFor("\"前往北方冰原\"");
            Assert.DoesNotContain("QuestTaskSceneController", screen);
            Assert.DoesNotContain("TaskFlag", screen);
            Assert.Equal("\"13800\"", Line(screen, "QuestSceneController/cointText"));
            Assert.Equal(4, GameUserSession.Instance.userProperties.summonStone);
            Assert.Equal(UserTaskStatus.Started, QuestTaskDao.TASK.status);
            // the next scene is on the map behind the ice-field teleporter: the item leads there
            Game.Run("click TaskItem(Clone)/button");
            screen = Game.WaitFor("image:quest_path_tag_left_treasure");
            Assert.Contains("QuestSceneController/containerCanvas/up  image:up", screen);
        });
    }

    [Fact]
    public void TheTaskItemDrawsThePathToTheTaskFlag()
    {
        QuestMapWithTask(screen =>
        {
            // the flag is on this map: the path ends at its tile, and the view pans there
            Assert.DoesNotContain("quest_path_tag", screen);
            Game.Run("click TaskItem(Clone)/button");
            screen = Game.WaitFor("image:quest_path_tag_left_treasure");
            Assert.Contains("QuestSceneController/containerCanvas/left  image:left", screen);
        });
    }
}
