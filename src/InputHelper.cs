using UnityEngine;

public class InputHelper
{
	private static Vector3 lastMousePosition;

	/// <summary>
	/// This frame's touches. On a device they are Input.touches; elsewhere the left mouse button
	/// stands for one finger at the mouse position: Began on press, Moved or Stationary while held,
	/// Ended on release, and no touches (null) while it is up.
	/// </summary>
	public static Touch[] GetTouches()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return Input.touches;
		}
		Touch touch = new Touch();
		if (Input.GetMouseButtonDown(0))
		{
			touch.phase = TouchPhase.Began;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			touch.phase = TouchPhase.Ended;
		}
		else if (Input.GetMouseButton(0))
		{
			touch.phase = Input.mousePosition == lastMousePosition ? TouchPhase.Stationary : TouchPhase.Moved;
		}
		else
		{
			return null;
		}
		lastMousePosition = Input.mousePosition;
		touch.position = lastMousePosition;
		return new Touch[] { touch };
	}
}
