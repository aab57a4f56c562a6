using System;

/**
 * 卡牌模板：同一模板的卡牌共享基础属性
 */
[Serializable]
public class CardTemplate : BaseEntity
{
    /// <summary>
    /// Base values, before tier and upgrades.
    /// </summary>
    public int hp;
    public int atk;
}
