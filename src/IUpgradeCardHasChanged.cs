/*
 * Same card-and-slots signature as IEvoCardHasChanged, but a distinct handler interface type.
 */
using System;
using UnityEngine.EventSystems;

[CLSCompliant(false)]
public interface IUpgradeCardHasChanged : IEventSystemHandler
{
	void HasChanged(Card cardBeingDrag, int fromSlotNumer, int toSlotdNumer);
}
