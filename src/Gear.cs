using System;
using System.Collections.Generic;

/**
 * 装备
 */
[Serializable]
public class Gear : BaseEntity
{
    public string name;

    /// <summary>
    /// Image uri, loaded with LomImage.
    /// </summary>
    public string image;

    public GearType gearType;

    /// <summary>
    /// 拥有者
    /// </summary>
    public User user;

    /// <summary>
    /// 装备原型，决定所属套装
    /// </summary>
    public GearCandidate gearCandidate;

    public List<GearEffect> effects;
}
