/*
 * Event-system handler reporting gear moved between grids, giving both gear items and both grid
 * indices.
 */
using System;
using UnityEngine.EventSystems;

[CLSCompliant(false)]
public interface IGearHasChanged : IEventSystemHandler
{
	void HasChanged(Gear gearFrom, Gear gearTo, int fromGridNumer, int toGridNumer);
}
