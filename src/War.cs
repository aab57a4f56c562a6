using System;
using System.Collections.Generic;

/**
 * 公会战
 */
[Serializable]
public class War : BaseEntity
{
    public Guild attacker;
    public Guild defender;

    /// <summary>
    /// Party counts on each side.
    /// </summary>
    public int attackerSize;
    public int defenderSize;

    public DateTime startDate;

    /// <summary>
    /// 同盟公会
    /// </summary>
    public List<WarAlly> allies;
}
