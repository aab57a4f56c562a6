using System;

/**
 * 奖励物品
 */
[Serializable]
public class RewardItem
{
    public enum ArenaRewardItemType
    {
        Card,
        ArenaTicket,
        /// <summary>
        /// The arena ticket under the name the reward screen uses.
        /// </summary>
        Ticket = ArenaTicket,
        Stamina,
        GuildContribution,
        Diamond,
        CoinBag,
        SummonStone,
        SummonCharm,
        ContinuousWin,
        GearMaterial,
        DungeonKey
    }

    public ArenaRewardItemType type;

    /// <summary>
    /// The card given when type is Card.
    /// </summary>
    public Card card;

    public int amount;
}
