using System;

/**
 * 佣兵营的一个格子
 */
[Serializable]
public class MercenaryCampGrid : BaseEntity
{
    /// <summary>
    /// 招募价格（金币）
    /// </summary>
    public int price;

    /// <summary>
    /// Seconds until the grid gets a new mercenary (the name is spelled as the server sends it).
    /// </summary>
    public long nextRereshTime;

    /// <summary>
    /// Seconds between two refreshes.
    /// </summary>
    public long refreshInterval;

    /// <summary>
    /// Null while the grid waits for a refresh.
    /// </summary>
    public MercenaryCard mercenary;
}
