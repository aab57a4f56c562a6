using System;
using System.Collections.Generic;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Area 3, battle: the face-off (PreBattleSceneController), the battle played out from the
/// server's battle result (BattleSceneController, BattlePartyFrame), the arena's result screen and
/// replays. Fights start from the arena (荣耀竞技场): 暗夜骑士 is beaten, 赤焰法师 wins.
/// </summary>
public class BattleTests
{
    // From the start to the main screen, its notice closed.
    static void MainScreen()
    {
        Game.Login();
        Game.CloseNotice();
    }

    // From the start to the face-off with an opponent of the first arena.
    static string FaceOff(int opponent)
    {
        MainScreen();
        Game.Run("click arena");
        Game.WaitFor("arenaRow2");
        Game.Run("click enterButton");
        Game.WaitFor("nameText1");
        Game.Run("click fightButton" + (opponent + 1));
        return Game.WaitFor("BattleButton(Clone)");
    }

    // Starts the fight and plays it, sped up, until the win or lose image shows.
    static string PlayOut(string resultImage)
    {
        Game.Run("click BattleButton");
        Game.WaitFor("== BattleSceneController");
        Host.Speed = 16;
        string screen = Game.WaitFor("image:" + resultImage, 120);
        Host.Speed = 4;
        return screen;
    }

    static void AssertHp(string screen, params string[] hps)
    {
        foreach (string hp in hps)
        {
            Assert.True(screen.Contains("CommonStick(Clone)/valueText  \"" + hp + "\""), "no HP " + hp + " in:\n" + screen);
        }
    }

    [Fact]
    public void TheFaceOffShowsBothSidesAndTheBattleButtonStartsTheArenaFight()
    {
        string screen = FaceOff(0);
        Assert.Contains("leftPlayerNameText  \"林风\"", screen);
        Assert.Contains("rightPlayerNameText  \"暗夜骑士\"", screen);
        Assert.Contains("leftAtkText  \"2011\"", screen);
        Assert.Contains("leftHpText  \"6337\"", screen);
        // the opponent's totals are summed over the parties of his snapshot
        Assert.Contains("rightAtkText  \"1391\"", screen);
        Assert.Contains("rightHpText  \"4610\"", screen);
        Assert.Contains("image:battle_arena_backgroud", screen);
        Assert.Contains("RetreatButton(Clone)  [button", screen);
        // past the guide: no tutorial overlay
        Assert.Null(UnityEngine.Object.FindObjectOfType<UserGuideMask>());
        Game.Run("click BattleButton");
        screen = Game.WaitFor("skillText  \"湖之骑士\"");
        Assert.Contains("== BattleSceneController", screen);
        Assert.Contains("skillEffectText  \"提升自身攻击力20%\"", screen);
        // three frames a side: cards below with green bars, avatars above with red ones
        Assert.Equal(3, screen.Split("battle_party_bottom  image").Length - 1);
        Assert.Equal(3, screen.Split("battle_party_top  image").Length - 1);
        AssertHp(screen, "4366/4366", "1206/1206", "765/765");
    }

    [Fact]
    public void AWonFightPlaysOutToTheMightResultAndBackToTheArena()
    {
        FaceOff(0);
        string screen = PlayOut("battle_win");
        // 15 records: a skill raises the attack, an area skill the leader party dodges, an
        // attack it dodges, and a party revived at 30% (456 of 1521) before it falls again
        AssertHp(screen, "2684/4366", "426/1206", "125/765", "0/2079", "0/1521", "0/1010");
        Assert.Contains("skillText  \"团队死亡时有机会以30%的生命值复活。\"", screen);
        screen = Game.WaitFor("totalMightText");
        Assert.DoesNotContain("失败", screen);
        Assert.Contains("baseMightText  \"320\"", screen);
        Assert.Contains("aliveMightText  \"96\"", screen);
        Assert.Contains("cwMightText  \"49\"", screen);
        Assert.Contains("cwRateText  \"(+12%)\"", screen);
        Assert.Contains("totalMightText  \"465\"", screen);
        Game.Run("click confirmButton");
        // back in the arena, entered again; the ticket count comes from the battle result
        Assert.Contains("ticketText  \"4\"", Game.WaitFor("nameText1"));
    }

    [Fact]
    public void ALostFightAppliesDefenceGearProtectionSeckillAndADoubleHit()
    {
        FaceOff(1);
        string screen = PlayOut("battle_lose");
        // 20% seckills on every party, a skill on the leader, a double hit, a heal; 荆棘护甲's
        // 400 defence takes the area skill: 268 less 20% gear protection is 214, so 186 defence
        // is left for the next attack (1237 - 186 = 1051 of 1699, then healed 170)
        AssertHp(screen, "0/4366", "0/1206", "0/765", "2115/3398", "818/1699", "0/1006");
        Assert.Contains("skillText  \"减少敌方团队总生命值的20%。\"", screen);
        screen = Game.WaitFor("totalMightText");
        Assert.Contains("optionResultText  \"失败\"", screen);
        Assert.Contains("resultText  \"对手已将你击败！\"", screen);
        Assert.Contains("totalMightText  \"67\"", screen);
    }

    [Fact]
    public void SkipShowsTheResultAtTheNextRecord()
    {
        FaceOff(0);
        Game.Run("click BattleButton");
        Game.WaitFor("skillText  \"湖之骑士\"");
        Game.Run("click skipButton");
        string screen = Game.WaitFor("image:battle_win");
        // the first record, under way, has played out; 暗夜骑士's third party was never touched
        AssertHp(screen, "595/2079", "1010/1010");
        Assert.Contains("skipButton  [button \"\" disabled]", screen);
        Game.WaitFor("totalMightText");
    }

    [Fact]
    public void RetreatGoesBackToTheArena()
    {
        FaceOff(0);
        Game.Run("click RetreatButton");
        string screen = Game.WaitFor("== ArenaSceneController");
        Assert.DoesNotContain("PreBattle", screen);
        Assert.Contains("nameText1  \"暗夜骑士\"", Game.WaitFor("nameText1"));
    }

    [Fact]
    public void TheGearButtonsOpenTheOpponentsAndTheOwnPlayerInfo()
    {
        FaceOff(0);
        Game.Run("click rightGearButton");
        // the opponent's gear grids have come (until then the scene takes no taps)
        Assert.Contains("[input \"暗夜骑士\"", Game.WaitFor("defenceText  \"+"));
        Game.Run("click backButton");
        Game.WaitFor("leftGearButton  [button \"\"]");
        Game.Run("click leftGearButton");
        Assert.Contains("[input \"林风\"", Game.WaitFor("defenceText  \"+"));
    }

    [Fact]
    public void ANewPlayersFaceOffGuidesToTheBattleButton()
    {
        MainScreen();
        GameUserSession.Instance.sessionUser.userGuideIndex = 1;
        Game.Run("click arena");
        Game.WaitFor("arenaRow2");
        Game.Run("click enterButton");
        Game.WaitFor("nameText1");
        Game.Run("click fightButton1");
        Game.WaitFor("BattleButton(Clone)");
        // blank overlays (no sprites here): a mask over the screen, a circle and a glove
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UserGuideMask>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UserGuideCircle>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UserGuideGlove>());
        Game.Run("click BattleButton");
        Game.WaitFor("== BattleSceneController");
    }

    [Fact]
    public void AnAmbushReplayFromTheMailStartsByItselfAndReturnsToTheMail()
    {
        MainScreen();
        Game.Run("click mailBox");
        Game.WaitFor("埋伏战报");
        Game.Run("click row2/MailTouchArea(Clone)");
        Game.WaitFor("回放");
        Game.Run("click 回放");
        string screen = Game.WaitFor("BattleButton(Clone)");
        Assert.Contains("rightPlayerNameText  \"矿工老张\"", screen);
        Assert.DoesNotContain("RetreatButton", screen);
        // no tap: the replay starts after its timer
        Game.WaitFor("== BattleSceneController", 60);
        Host.Speed = 16;
        Game.WaitFor("image:battle_win", 120);
        Host.Speed = 4;
        screen = Game.WaitFor("[button \"回放\"]");
        Assert.DoesNotContain("Battle", screen);
        Assert.Contains("== MailDetailsSceneController", screen);
    }

    [Fact]
    public void ADungeonFaceOffOpensThePartyAndRedrawsTheLeftSideOnReturn()
    {
        MainScreen();
        PartyInfo enemy = PartyUtils.PartyInfoFromJson(Game.Data("partysnap/get.userId=201.json"));
        LomSceneManager.pushScene(LomSceneManager.currentController, typeof(PreBattleSceneController), new Dictionary<string, object> {
            { "battleType", BattleType.Dungeon }, { "rightPlayer", new User { id = 201, name = "暗夜骑士" } },
            { "rightPartyInfo", enemy }, { "callback", (Action<int>)(s => { }) } }, true);
        string screen = Game.WaitFor("PartyButton(Clone)");
        Assert.Contains("image:battle_quest_backgroud", screen);
        Game.Run("click PartyButton");
        Game.WaitFor("PartySceneController/salaryText");
        Assert.Contains("leftAtkText  \"2011\"", Game.Run("screen"));
        // back saves the party (/party/edit answers it as the server keeps it): the left side is
        // drawn again from the session's party
        Game.Run("click backButton");
        Game.WaitUntilGone("PartySceneController");
        PartyInfo mine = GameUserSession.Instance.partyInfoData[QuestMode.Main];
        Assert.NotEqual(2011, mine.atk);
        screen = Game.Run("screen");
        Assert.Contains("leftAtkText  \"" + mine.atk + "\"", screen);
        Assert.Contains("leftHpText  \"" + mine.hp + "\"", screen);
    }

    [Theory]
    [InlineData("arena/attack.attackId=201.json", 1)]
    [InlineData("arena/attack.attackId=202.json", 2)]
    public void AReplaysCallbackGetsOneForAWinAndTwoForALoss(string resultFile, int status)
    {
        MainScreen();
        string json = Game.Data(resultFile);
        BattleResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<LomResponse<BattleResult>>(json).data;
        foreach (Party party in result.attackerParties) PartyUtils.OrganizeParty(party);
        foreach (Party party in result.defenderParties) PartyUtils.OrganizeParty(party);
        int got = -1;
        LomSceneManager.pushScene(LomSceneManager.currentController, typeof(PreBattleSceneController), new Dictionary<string, object> {
            { "battleType", BattleType.GuildBattle },
            { "battleReplay", new BattleReplay { leftPlayer = new User { name = "林风" }, rightPlayer = new User { name = "对手" }, battleResult = result } },
            { "callback", (Action<int>)(s => got = s) } }, true);
        Game.WaitFor("battle_party_bottom", 60);
        Game.Run("click skipButton");
        for (int i = 0; i < 80 && got < 0; i++) Host.Wait(0.25f);
        Assert.Equal(status, got);
        Assert.DoesNotContain("Battle", Game.Run("screen"));
    }
}
