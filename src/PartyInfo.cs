using System;

/**
 * 玩家的全部队伍及总值
 */
[Serializable]
public class PartyInfo
{
    /// <summary>
    /// Three parties, in order.
    /// </summary>
    public Party[] parties;

    public int hp;
    public int atk;

    /// <summary>
    /// 队伍占用的粮食
    /// </summary>
    public int food;
}
