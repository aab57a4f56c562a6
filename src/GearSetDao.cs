/*
 * Loads gear-set definitions into a static index and answers lookups from it.
 * createWebTransaction's callback rebuilds GEAR_SET_DATA from the reply, and getGearSet reads that
 * index. A lookup returns null until that callback has run, or for a candidate that is in no set.
 */
using Newtonsoft.Json;
using Proyecto26;
using System.Collections.Generic;
using UnityEngine;

public class GearSetDao
{
    /// <summary>
    /// Maps each gear candidate id to its set's container; every candidate of one set points to the
    /// same GearSetContainer object.
    /// </summary>
    private static Dictionary<int, GearSetContainer> GEAR_SET_DATA = new Dictionary<int, GearSetContainer>();


    public static WebTransaction createWebTransaction()
    {
        WebTransaction webTransaction = new WebTransaction();
            WebRQ webRq = new WebRQ();
            webRq.Url = "/gear-set/list-Data";
            webTransaction.webRQ = webRq;

            webTransaction.rqParams = new Dictionary<string, object>();

            webTransaction.callback = (WebRS webRs) =>
            {
                GEAR_SET_DATA.Clear();

                GearSetJsonData gearSetJsonData = JsonConvert.DeserializeObject<GearSetJsonData>(webRs.Text);
                Dictionary<int, GearCandidate> gearCandidates = gearSetJsonData.gearCandidates;
                List<GearSet> gearSets = gearSetJsonData.gearSets;
                foreach (GearSet gearSet in gearSets)
                {
                    GearSetContainer gearSetContainer = new GearSetContainer();
                    gearSetContainer.id = gearSet.id;
                    gearSetContainer.name = gearSet.name;
                    gearSetContainer.effects = gearSet.effects;
                    List<GearCandidate> candidates = new List<GearCandidate>();
                    gearSetContainer.candidates = candidates;

                    foreach (GearSetMapping gearSetMapping in gearSet.gearSetMappings)
                    {
                        int gearId = gearSetMapping.id;
                        // The indexer throws KeyNotFoundException if a mapping names a candidate
                        // that is absent from gearCandidates.
                        GearCandidate gearCandidate = gearCandidates[gearId];

                        candidates.Add(gearCandidate);
                        // Add throws if one candidate id belongs to two sets or is repeated within
                        // one set.
                        GEAR_SET_DATA.Add(gearId, gearSetContainer);
                    }

                    Dictionary<string, List<GearEffect>> gearSubSetEffects = new Dictionary<string, List<GearEffect>>();
                    gearSetContainer.gearSubSetEffects = gearSubSetEffects;
                    foreach (GearSubSet gearSubSet in gearSet.gearSubSets)
                    {
                        // Sub-set bonuses are keyed by the string that SUBSET_KF formats from the
                        // piece count, so lookups must build the key with the same format. A
                        // repeated count within one set makes Add throw.
                        string key = string.Format(GearSetContainer.SUBSET_KF, gearSubSet.count);
                        gearSubSetEffects.Add(key, gearSubSet.effects);
                    }

                }

            };

        return webTransaction;

    }

    public static GearSetContainer getGearSet(int candidateId)
    {
        if (GEAR_SET_DATA.ContainsKey(candidateId))
        {
            return GEAR_SET_DATA[candidateId];
        }

        return null;
    }
}
