/*
 * Event-system handler reporting a dragged card moving between grids within a numbered party.
 */
using System;
using UnityEngine.EventSystems;

[CLSCompliant(false)]
public interface IPartyCardHasChanged : IEventSystemHandler
{
	void HasChanged(int partyNumber, Card cardBeingDrag, int fromGridNumer, int toGridNumer);
}
