using System;

/**
 * 野外/地牢每走一段后服务器返回的结果
 */
[Serializable]
public class QuestResult
{
    public QuestGoStatus goStatus;

    /// <summary>
    /// Stamina left after the move.
    /// </summary>
    public int stamina;

    /// <summary>
    /// Null when the move had no fight.
    /// </summary>
    public BattleResult battleResult;

    /// <summary>
    /// The enemy met and what is said before the fight.
    /// </summary>
    public User enemy;
    public Dialog dialog;

    /// <summary>
    /// 宝箱物品、数量，以及是否资源翻倍
    /// </summary>
    public TileItem treasureItem;
    public int treasureItemAmount;
    public bool resourceDouble;

    /// <summary>
    /// Index of the treasure in the quest's tile list.
    /// </summary>
    public int treasureIndex;

    /// <summary>
    /// The card found, when treasureItem is Card.
    /// </summary>
    public Card card;

    /// <summary>
    /// Diamonds paid when the guild daily task is completed.
    /// </summary>
    public int salary;

    /// <summary>
    /// The guild daily task after this step, or null.
    /// </summary>
    public GuildDailyTask guildDailyTask;

    /// <summary>
    /// The tile the move was sent for, set on the client.
    /// </summary>
    [NonSerialized]
    public LomTMXTile targetTile;
}
