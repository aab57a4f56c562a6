using System;

/**
 * 剧情中获得的物品
 */
[Serializable]
public class StoryDialogItem
{
    public enum StoryDialogItemType
    {
        Card,
        Stamina,
        ArenaTicket,
        CoinBag,
        SummonStone,
        SummonCharm,
        Diamond,
        ContinuousWin,
        GearMaterial,
        DungeonKey
    }

    public StoryDialogItemType type;

    /// <summary>
    /// The card given, when type is Card.
    /// </summary>
    public Card card;

    public int amount;
}
