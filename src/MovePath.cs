/*
 * Fixed-size list of waypoints filled in order with chained To calls, which also adds up the total
 * length.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class MovePath
{
	private Vector2[] waypoints;
	private int index;

	private float distance;

	public MovePath (int length)
	{
		waypoints = new Vector2[length];
	}

	public MovePath To (Vector2 waypoint)
	{
		waypoints [index] = waypoint;

		// Adds the distance from the previous waypoint; e.g. (0,0), (3,4), (3,10) gives 5 then 6,
		// so Distance is 11.
		UpdateDistance ();

		index++;

		return this;
	}

	private void UpdateDistance ()
	{
		if (index > 0) {
			distance += Vector2.Distance (waypoints [index - 1], waypoints [index]);
		}
	}

	public Vector2 GetWaypoint (int index)
	{
		return waypoints [index];
	}

	public int GetLength ()
	{
		return waypoints.Length;
	}

	public float Distance {
		get{ return distance; }
	}

	public float GetSegmentDistance (int segmentIndex)
	{
		return Vector2.Distance (waypoints [segmentIndex], waypoints [segmentIndex + 1]);
	}
}
