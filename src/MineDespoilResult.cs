using System;
using Model;

/**
 * 埋伏抢夺运送队伍的结果（邮件 data 中）
 */
[Serializable]
public class MineDespoilResult
{
    public BattleResultRecord battleResultRecord;

    /// <summary>
    /// The resource won and its amount.
    /// </summary>
    public MineType mineType;
    public int amount;

    public bool rewardReceived;
}
