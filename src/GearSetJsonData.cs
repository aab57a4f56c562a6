using System;
using System.Collections.Generic;

/**
 * /gear-set/list-Data 的返回数据
 */
[Serializable]
public class GearSetJsonData
{
    /// <summary>
    /// Keyed by candidate id.
    /// </summary>
    public Dictionary<int, GearCandidate> gearCandidates;

    public List<GearSet> gearSets;
}
