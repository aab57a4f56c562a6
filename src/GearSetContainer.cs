using System;
using System.Collections.Generic;

/**
 * 客户端整理后的套装数据（GearSetDao）
 */
public class GearSetContainer : BaseEntity
{
    /// <summary>
    /// Key format of gearSubSetEffects; {0} is the piece count.
    /// </summary>
    public static readonly string SUBSET_KF = "{0}件套";

    public string name;

    public List<GearEffect> effects;

    public List<GearCandidate> candidates;

    /// <summary>
    /// Sub-set effects keyed by string.Format(SUBSET_KF, count).
    /// </summary>
    public Dictionary<string, List<GearEffect>> gearSubSetEffects;
}
