/*
 * Delegate type that maps a JSON string to a list of GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate List<GameObject> ScrollZoneListProjection(string dataJson);
