using System;

/**
 * 玩家的采矿/运送状态
 */
[Serializable]
public class UserMineStatus
{
    /// <summary>
    /// True while the player's team is shipping.
    /// </summary>
    public bool started;

    /// <summary>
    /// Seconds until the player may gather again.
    /// </summary>
    public int time;

    /// <summary>
    /// Amount shipped.
    /// </summary>
    public int amount;

    /// <summary>
    /// The mine being shipped from.
    /// </summary>
    public GameMine currentMine;
}
