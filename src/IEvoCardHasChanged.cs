/*
 * Event-system handler interface reporting a dragged card moving between two slot numbers.
 */
using System;
using UnityEngine.EventSystems;

[CLSCompliant(false)]
public interface IEvoCardHasChanged : IEventSystemHandler
{
	void HasChanged(Card cardBeingDrag, int fromSlotNumer, int toSlotdNumer);
}
