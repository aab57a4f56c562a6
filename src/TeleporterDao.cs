/*
 * Loads every teleporter from the server and precomputes a routing table: for each destination
 * map, it records which teleporter on a given start map begins a chain of hops toward it. The
 * callback rebuilds the static table from scratch. getMapTeleporter reads the table and returns
 * null for any pair it holds no entry for.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[System.CLSCompliant(false)]
public class TeleporterDao
{
    /// <summary>
    /// Keyed by destination map id, then by start map id, giving the first teleporter to take from
    /// that start map.
    /// </summary>
    private static Dictionary<int, Dictionary<int, Teleporter>> DATA = new Dictionary<int, Dictionary<int, Teleporter>>();

    public static WebTransaction createWebTransaction()
    {
        WebTransaction webTransaction = new WebTransaction();

        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/quest/teleporters";
        webTransaction.webRQ = webRQ;

        webTransaction.rqParams = new Dictionary<string, object>();

        webTransaction.callback = delegate (WebRS webRs)
        {
            DATA.Clear();

            List<Teleporter> teleporters = JsonConvert.DeserializeObject<List<Teleporter>>(webRs.Text);

            Dictionary<int, Teleporter> simpleTeleporters = new Dictionary<int, Teleporter>();
            foreach (Teleporter teleporter in teleporters)
            {
                // Teleporter ids must be unique here, since Dictionary.Add throws on a repeated
                // key.
                simpleTeleporters.Add(teleporter.id, teleporter);

                LomMap toMap = teleporter.map;
                if (!DATA.ContainsKey(toMap.id))
                {
                    Dictionary<int, Teleporter> fromMaps = new Dictionary<int, Teleporter>(); // QuestMap -> teleporter
                    DATA.Add(toMap.id, fromMaps);
                }
            }

            Dictionary<Teleporter, Teleporter> right2LeftTransports = new Dictionary<Teleporter, Teleporter>(); // Current teleporter is from right to left
            foreach (Teleporter teleporter in teleporters)
            {
                Teleporter toTeleporter = teleporter.to;
                // Swapping the nested target for the list instance with the same id makes the
                // dictionary keys the same objects that the later loops look up.
                Teleporter to = simpleTeleporters[toTeleporter.id];
                right2LeftTransports.Add(to, teleporter);
            }

            Dictionary<Teleporter, Teleporter> oneWayMaps2Teleporters = new Dictionary<Teleporter, Teleporter>(); // Current teleporter: from some left map(current map) to some right map, next transport: from current map to some other right map
            foreach (Teleporter teleporter in teleporters)
            {
                LomMap fromMap = teleporter.map;
                foreach (Teleporter otherTeleporter in teleporters)
                {
                    LomMap otherFromMap = otherTeleporter.map;
                    // The object casts make this an identity test, and the break keeps only the
                    // first other teleporter found on the same map.
                    if ((object)teleporter != (object)otherTeleporter && fromMap.id == otherFromMap.id)
                    {
                        oneWayMaps2Teleporters.Add(teleporter, otherTeleporter);
                        break;
                    }
                }
            }

            foreach (Teleporter cur in teleporters)
            {
                LomMap fromMap = cur.map;
                Dictionary<int, Teleporter> toMaps = DATA[fromMap.id];
                if (right2LeftTransports.ContainsKey(cur))
                {
                    // The walk runs backwards: next is the teleporter that leads into cur, then
                    // the walk hops to a sibling on next's map and to whatever leads into that
                    // sibling. Example: A on map 1 leads to B on map 2, and C on map 2 leads to D
                    // on map 3, each paired back; for cur D, this records map 2 via C, then map 1
                    // via A.
                    Teleporter next = right2LeftTransports[cur];
                    while (next != null)
                    {
                        // The walk ends when a start map is reached a second time for one destination.
                        if (toMaps.ContainsKey(next.map.id))
                            break;
                        toMaps.Add(next.map.id, next);
                        if (next != null && oneWayMaps2Teleporters.ContainsKey(next))
                            next = oneWayMaps2Teleporters[next];
                        else
                            next = null;

                        if (next != null && right2LeftTransports.ContainsKey(next))
                            next = right2LeftTransports[next];
                        else
                            next = null;
                    }
                }
            }
        };

        return webTransaction;
    }

    public static Teleporter getMapTeleporter(LomMap toMap, LomMap fromMap)
    {
        if (DATA.ContainsKey(toMap.id))
        {
            Dictionary<int, Teleporter> maps = DATA[toMap.id];
            if (maps.ContainsKey(fromMap.id))
            {
                return maps[fromMap.id];
            }
            return null;
        }
        return null;
    }
}
