/*
 * Moves an object along a MovePath by building one MoveModifier per segment and running them in a
 * SequenceModifier. Sequence step events become waypoint events, and the sequence's start and
 * finish become path events on the optional PathModifierListener.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class PathModifier : BaseModifier
{
	private MovePath path;
	private PathModifierListener pathModifierListener;
	private SequenceModifier sequenceModifier;
	private float duration;
	
	public PathModifier (MovePath path, PathModifierListener pathModifierListener, float duration)
	{
		this.path = path;
		this.pathModifierListener = pathModifierListener;
		this.duration = duration;
	}

	public override void OnRegister (GameObject gameObject)
	{
		base.OnRegister (gameObject);

		// Rebuilt on every registration; the path needs at least two waypoints, since the sequence
		// reads its first modifier.
		MoveModifier[] moveModifiers = new MoveModifier[path.GetLength () - 1];
		for (int i = 0; i < moveModifiers.Length; i++) {
			// Time is shared out by segment length; e.g. segments of 30 and 10 with duration 2 get
			// 1.5 and 0.5.
			float duration = this.duration * (path.GetSegmentDistance (i) / path.Distance);

			moveModifiers [i] = new MoveModifier (path.GetWaypoint (i), path.GetWaypoint (i + 1), duration);
		}

		SequenceSubModifierListener sequenceListener = new SequenceSubModifierListener();
		sequenceListener.OnStarted = delegate (int index) {
			if(pathModifierListener != null) {
				pathModifierListener.OnPathWaypointStarted(index);
			}
		};

		sequenceListener.OnFinished = delegate (int index) {
			if(pathModifierListener != null) {
				pathModifierListener.OnPathWaypointFinished(index);
			}
		};

		ModifierListener listener = new ModifierListener();
		listener.OnModifierStarted = delegate(IModifier modifier) {
			if(pathModifierListener != null) {
				pathModifierListener.OnPathStarted(this);		
			}
		};

		listener.OnModifierFinished =  delegate(IModifier modifier) {
			// This modifier's own finish is raised before the path listener is told.
			OnModifierFinished();

			if(pathModifierListener != null) {
				pathModifierListener.OnPathFinished(this);
			}	
		};

		sequenceModifier = new SequenceModifier(sequenceListener, listener, moveModifiers );
		sequenceModifier.OnRegister (gameObject);
	}

	public override void OnUpdate ()
	{
		if (IsFinished () || !IsRegistered ()) {
			return;
		}

		sequenceModifier.OnUpdate ();
	}

	public override void Reset ()
	{
		// Needs OnRegister to have run, because the sequence is created there.
		sequenceModifier.Reset ();
		finished = false;
	}
}
