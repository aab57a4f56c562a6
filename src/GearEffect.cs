using System;

/**
 * 装备效果
 */
[Serializable]
public class GearEffect
{
    /// <summary>
    /// 1 raises the value, -1 lowers it.
    /// </summary>
    public int sign;

    /// <summary>
    /// Percent.
    /// </summary>
    public int point;

    public GearApplyParty applyParty;
    public GearEffectType effectType;
}
