using System;
using System.Collections.Generic;

/**
 * 套装
 */
[Serializable]
public class GearSet : BaseEntity
{
    public string name;

    public List<GearEffect> effects;

    /// <summary>
    /// The candidates that belong to the set.
    /// </summary>
    public List<GearSetMapping> gearSetMappings;

    /// <summary>
    /// Bonuses by the number of pieces worn.
    /// </summary>
    public List<GearSubSet> gearSubSets;
}
