/*
 * Callbacks PathModifier raises for the whole path and for each segment, indexed from 0.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class PathModifierListener
{
	public Action<IModifier> OnPathStarted;
	public Action<int> OnPathWaypointStarted;
	public Action<int> OnPathWaypointFinished;
	public Action<IModifier> OnPathFinished;
}
