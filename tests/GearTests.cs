/*
 * Drives the blacksmith's forging, ore buying and recycling, and the equip screen reached from
 * player info. Every test starts a fresh game through Login, either directly or through Blacksmith
 * or EquipScreen, so ore, diamonds and gear always start from the same data: 40 ore and 520
 * diamonds. Counts of equipped and listed gear come from the screen dump through the two path
 * constants. What reached the server is read from its request log through Received, including the
 * JSON that the equip screen posts when it closes.
 */
using System;
using UnityEngine.StandIn;
using Xunit;

// Gear: the blacksmith (forging, buying ore, recycling) and the equip screen (drag and drop, saved
// on close).
public class GearTests
{
    // From the start to the main screen, the notice closed.
    static void Login()
    {
        Game.Login();
        Game.CloseNotice();
    }

    // Waits for the request and returns all that the server received.
    static string Received(string line)
    {
        Game.Received(line);
        return Game.Requests;
    }

    // The quest map's blacksmith tile: tap it, then the end of the path; the hero walks there.
    static string Blacksmith()
    {
        Login();
        Game.Run("click gate");
        Game.WaitFor("普罗托兰之门");
        Game.Run("wait 1");
        // The trailing newline makes the match end right after the empty label, so the town button
        // only counts once it is plainly shown.
        Game.WaitFor("QuestSceneController/townButton  [button \"\"]\n");
        Game.Run("click Blacksmith(Clone)");
        Game.Run("click destTouchArea");
        // The walk to the blacksmith runs at speed 10, and the speed goes back to 4 afterwards,
        // which is the speed Game.Start sets.
        Host.Speed = 10;
        string screen = Game.WaitFor("GearMakeListSceneController/gearMaterialText  \"40\"");
        Host.Speed = 4;
        return screen;
    }

    // Player info's gear button: the equip screen with the equipped grids and the other gears listed.
    static string EquipScreen()
    {
        Login();
        Game.Run("click CardAvatar");
        Game.WaitFor("[input \"林风\"]");
        Game.Run("click gearButton");
        return Game.WaitFor(EquipedGear);
    }

    /// <summary>
    /// Splitting on the text gives one more piece than it has matches: two matches give three
    /// pieces, so the result is 2.
    /// </summary>
    static int Count(string screen, string text) => screen.Split(text).Length - 1;

    /// <summary>
    /// The two trailing spaces end each path, so nodes nested under a gear image are not counted;
    /// list gear sits under itemRow, equipped gear under the dialog frame.
    /// </summary>
    const string ListGear = "itemRow/GearAlbumSlot(Clone)/grid/LomImage(Clone)  ";
    const string EquipedGear = "BaseDialogFrame/GearAlbumSlot(Clone)/grid/LomImage(Clone)  ";

    [Fact]
    public void TheBlacksmithShowsTheStockAndAForgePerGearType()
    {
        string screen = Blacksmith();
        Assert.Contains("summonCharmText  \"12\"", screen);
        Assert.Contains("summonStoneText  \"3\"", screen);
        Received("GET /redEnvelope/check -> 200");
        Game.Run("click gridButton9");
        screen = Game.WaitFor("== GearMakeSceneController");
        Assert.Contains("\"手套\"", screen);
        // The glove forge costs 5 ore, which the forging test sees as 40 going to 35.
        Assert.Contains("花费5秘矿，地精工匠愿意为你打造一件手套！", screen);
        Assert.Contains("costText  \"5\"", screen);
        Game.Run("click GearMakeSceneController/frame/closeButton");
        Assert.DoesNotContain("GearMakeSceneController", Game.Run("screen"));
        // leaving the blacksmith: the quest goes on
        AudioLog.Entries.Clear();
        Game.Run("click backButton");
        Assert.DoesNotContain("GearMakeListSceneController", Game.WaitFor("QuestSceneController/townButton  [button \"\"]\n"));
        Assert.Contains("play bird5", AudioLog.Entries);
    }

    [Fact]
    public void ForgingShowsTheNewGearAndChargesTheOre()
    {
        Blacksmith();
        Game.Run("click gridButton9");
        Game.WaitFor("== GearMakeSceneController");
        Game.Run("click makeButton");
        string screen = Game.WaitFor("== GearDetailsSceneController");
        // The request names the gear type of grid 9, Glove; grid 1 forges a Weapon in the ore
        // test.
        Received("GET /gear/make?type=Glove -> 200");
        Assert.Contains("\"秘银护手\"", screen);
        Assert.Contains("\"类型：手套\"", screen);
        Assert.Contains("\"本方团队生命+7%\"", screen);
        Assert.Contains("[button \"回收\"]", screen);
        Assert.Contains("GearMakeListSceneController/gearMaterialText  \"35\"", screen);
    }

    [Fact]
    public void ShortOreIsBoughtWithDiamondsBeforeForgingUnlessDiamondsAreShortToo()
    {
        Blacksmith();
        // With 2 ore against a cost of 5, the forge is 3 short; at 5 ore a diamond that rounds up
        // to 1 diamond.
        GameUserSession.Instance.userStoreroom.gearMaterial = 2;
        Game.Run("click gridButton1");
        Game.WaitFor("== GearMakeSceneController");
        Game.Run("click makeButton");
        // 3 ore short at 5 ore a diamond: 1 diamond
        string screen = Game.WaitFor("你的秘矿不足，你要花费钻石来购买吗？");
        Assert.Contains("\"1\"", screen);
        // With no diamonds, buying is refused before any request; restoring 520 lets the same
        // dialog's button buy the ore.
        GameUserSession.Instance.userProperties.diamond = 0;
        Game.Run("click 购买并使用");
        Game.WaitFor("钻石不足！");
        Game.Run("click confirmButton");
        GameUserSession.Instance.userProperties.diamond = 520;
        Game.Run("click 购买并使用");
        screen = Game.WaitFor("== GearDetailsSceneController");
        Received("GET /gear/buy-material?amount=3 -> 200");
        Received("GET /gear/make?type=Weapon -> 200");
        // Ore ends at 0 (2 + 3 − 5) and diamonds at 519 (520 − 1), after buy-material and then
        // make.
        Assert.Contains("GearMakeListSceneController/gearMaterialText  \"0\"", screen);
        Assert.Equal(519, GameUserSession.Instance.userProperties.diamond);
        Assert.DoesNotContain("UseGearMaterialSceneController", screen);
    }

    [Fact]
    public void ClosingTheOreDialogForgesNothing()
    {
        Blacksmith();
        GameUserSession.Instance.userStoreroom.gearMaterial = 2;
        Game.Run("click gridButton1");
        Game.WaitFor("== GearMakeSceneController");
        Game.Run("click makeButton");
        Game.WaitFor("你的秘矿不足");
        Game.Run("click UseGearMaterialSceneController/canvas/BaseDialogFrame/closeButton");
        // A game second gives any request a chance to be logged, so its absence means closing the
        // dialog sent nothing.
        Game.Run("wait 1");
        Assert.DoesNotContain("/gear/make", Game.Requests);
        Assert.DoesNotContain("/gear/buy-material", Game.Requests);
    }

    [Fact]
    public void EquippingByDragSwapsWithTheListAndIsSavedOnClose()
    {
        string screen = EquipScreen();
        // The equip screen shows 3 equipped grids and 5 listed gears; a swap keeps both counts.
        Assert.Equal(3, Count(screen, EquipedGear));
        Assert.Equal(5, Count(screen, ListGear));
        // the list names each gear once its image has loaded
        Assert.Contains(ListGear + "[button \"精钢长剑\"]", Game.WaitFor("[button \"精钢长剑\"]"));
        // the helmet grid takes no weapon: nothing moves
        Game.Run("drag itemRow/GearAlbumSlot(Clone)/grid#5 BaseDialogFrame/GearAlbumSlot(Clone)#2");
        // the steel sword onto the weapon grid: the dragon sword goes to the list
        Game.Run("drag itemRow/GearAlbumSlot(Clone)/grid#5 BaseDialogFrame/GearAlbumSlot(Clone)#1");
        // The dragon sword that leaves the weapon grid is in the list once its label shows.
        screen = Game.WaitFor("[button \"龙鳞剑\"]");
        Assert.Equal(3, Count(screen, EquipedGear));
        Assert.Equal(5, Count(screen, ListGear));
        Game.Run("click BaseDialogFrame/closeButton");
        string saved = Received("POST /gear/save-user-grids -> 200");
        // The saved grids list grid 1 with the steel sword, grid 2 with the dragon helmet, and
        // grid 6 as empty.
        Assert.Contains("[{\"gridNumber\":1,\"gear\":{\"name\":\"精钢长剑\"", saved);
        Assert.Contains("{\"gridNumber\":2,\"gear\":{\"name\":\"龙鳞盔\"", saved);
        Assert.Contains("{\"gridNumber\":6,\"gear\":null}", saved);
        Assert.DoesNotContain("GearEquipSceneController", Game.WaitFor("PlayerInfoSceneController/gearButton  [button \"\"]"));
    }

    [Fact]
    public void DraggingEquippedGearToTheRightTakesItOff()
    {
        EquipScreen();
        Game.Run("drag BaseDialogFrame/GearAlbumSlot(Clone)/grid#1 ScrollZone(Clone)");
        string screen = Game.Run("screen");
        // Taking the weapon off moves it to the list: 3 equipped becomes 2, and 5 listed becomes
        // 6.
        Assert.Equal(2, Count(screen, EquipedGear));
        Assert.Equal(6, Count(screen, ListGear));
        Game.Run("click BaseDialogFrame/closeButton");
        Assert.Contains("[{\"gridNumber\":1,\"gear\":null}", Received("POST /gear/save-user-grids -> 200"));
    }

    [Fact]
    public void AGearsDetailsCountTheEquippedPiecesOfItsSet()
    {
        // the equipped gears loaded at login, shown in player info's gear frame
        Login();
        Game.Run("click CardAvatar");
        Game.WaitFor("[input \"林风\"]");
        // The third image in player info's gear frame is the 精灵指环, gear 503, whose set counts 1 of
        // 3 equipped.
        Game.Run("click gearFrame/LomImage(Clone)#3");
        string screen = Game.WaitFor("== GearDetailsSceneController");
        Received("GET /gear/details?id=503 -> 200");
        Assert.Contains("\"精灵指环\"", screen);
        Assert.Contains("\"本方精灵生命+5%\"", screen);
        Assert.Contains("\"套装：精灵之语（1/3）\"", screen);
        Assert.Contains("\"2件套：本方精灵生命+8%\"", screen);
        // not recyclable outside the blacksmith
        Assert.DoesNotContain("回收", screen);
    }

    [Fact]
    public void RecyclingInTheBlacksmithCreditsTheRefundAndEmptiesTheSlot()
    {
        Blacksmith();
        Game.Run("click gearButton");
        string screen = Game.WaitFor(EquipedGear);
        // At the blacksmith the equip screen lists 5 gears, and recycling one leaves 4.
        Assert.Equal(5, Count(screen, ListGear));
        Game.Run("click itemRow/GearAlbumSlot(Clone)/grid/LomImage(Clone)#1");
        Game.WaitFor("[button \"回收\"]");
        Game.Run("click 回收");
        // Recycling refunds 50 ore, so closing the dialog shows 40 + 50 = 90.
        Game.WaitFor("可以获得50秘矿，确定要回收吗？");
        Game.Run("click 确定");
        Received("GET /gear/recycle?id=");
        // Waits up to 40 × 0.25 = 10 game seconds for the details dialog to close after the
        // recycle answer.
        for (int i = 0; i < 40 && Game.Run("screen").Contains("== GearDetailsSceneController"); i++)
        {
            Host.Wait(0.25f);
        }
        screen = Game.Run("screen");
        Assert.DoesNotContain("GearDetailsSceneController", screen);
        Assert.Equal(4, Count(screen, ListGear));
        Game.Run("click BaseDialogFrame/closeButton");
        Game.WaitFor("GearMakeListSceneController/gearMaterialText  \"90\"");
    }
}
