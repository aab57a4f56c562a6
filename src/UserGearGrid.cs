using System;

/**
 * 玩家的装备格子
 */
[Serializable]
public class UserGearGrid
{
    /// <summary>
    /// GearTypeAttributes.gridNumber of the slot; the second ring slot is 10.
    /// </summary>
    public int gridNumber;

    /// <summary>
    /// Null for an empty slot.
    /// </summary>
    public Gear gear;
}
