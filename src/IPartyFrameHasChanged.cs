/*
 * Event-system handler reporting a frame moved from one index to another.
 */
using System;
using UnityEngine.EventSystems;

[CLSCompliant(false)]
public interface IPartyFrameHasChanged : IEventSystemHandler
{
	void HasChanged(int fromIndex, int toIndex);
}
