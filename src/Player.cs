/*
 * Moves the hero marker on the quest map and scrolls the map that contains it. Create records the
 * parent map and half of its size. While isMoving is set, each Update shifts the parent to follow
 * the player, clamped at the map edges. onGoing picks one of eight animator triggers from the step
 * between two waypoints, stop switches to the stop trigger, and teleport plays an effect whose
 * fade end runs a callback.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


[CLSCompliant(false)]
public class Player : ModifyableBehaviou {
	
	private bool isMoving;
	private int currentDirection = 1;
	
	/// <summary>
	/// The order must match the direction numbers set in onGoing, from 0 for down to 7 for
	/// rightDown.
	/// </summary>
	static string[] TRIGGERS = {"down", "leftDown", "left", "leftUp", "up", "rightUp", "right", "rightDown"};
	
	private RectTransform rectTransform;
	
	private RectTransform parentRectTrans;
	
	private float mapPivotX;
    private float mapPivotY;
	private string currentTrigger;
	
	public Player() {
	}
	
	public override void Update () {
		base.Update();
		
		if(isMoving) {
			OffSetMap();
		}
	}
	
	public static Player Create(GameObject container, float x, float y) {
		Player player = Create(container);
		RectTransform rectTrans = player.GetComponent<RectTransform>();
		rectTrans.anchoredPosition = new Vector2(x, y);
		return player;
	}
	
	public static Player Create(GameObject container) {
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/Player"));
		Player player = gameObject.GetComponent<Player>();
		RectTransform rectTrans = gameObject.GetComponent<RectTransform>();
		// The prefab's anchored position is read before SetParent and set again after it, so
		// reparenting does not move the player inside the container.
		Vector2 anchoredPosition = rectTrans.anchoredPosition;
		gameObject.transform.SetParent(container.transform);
		rectTrans.anchoredPosition = anchoredPosition;
		player.rectTransform = rectTrans;
		player.parentRectTrans = player.transform.parent.GetComponent<RectTransform>();
		// Half of the parent's size. OffSetMap uses these values as the map's centre and as its
		// clamp limits.
		player.mapPivotX = player.parentRectTrans.sizeDelta.x * 0.5f;
		player.mapPivotY = player.parentRectTrans.sizeDelta.y * 0.5f;
		return player;
	}
	
	public void start() {
		isMoving = true;
	}
	
	public void onGoing(MovePath path, int waypointIndex) {
		Vector2 current = path.GetWaypoint(waypointIndex);
		Vector2 next = path.GetWaypoint(waypointIndex + 1);
		
		float currentX = current.x;
		float currentY = current.y;
		
		float nextX = next.x;
		float nextY = next.y;
		
		// Equal waypoints leave the direction at -1, and TRIGGERS[-1] would then throw.
		int direction = -1;
		
		// A smaller next y counts as moving down, so direction 0 is a pure drop in y.
		if(currentX == nextX && currentY > nextY) {
			direction = 0;
		} else if(currentX > nextX && currentY > nextY) {
			direction = 1;
		} else if(currentX > nextX && currentY == nextY) {
			direction = 2;
		} else if(currentX > nextX && currentY < nextY) {
			direction = 3;
		} else if(currentX == nextX && currentY < nextY) {
			direction = 4;
		} else if(currentX < nextX && currentY < nextY) {
			direction = 5;
		} else if(currentX < nextX && currentY == nextY) {
			direction = 6;
		} else if(currentX < nextX && currentY > nextY) {
			direction = 7;
		}
		
		// The trigger changes only on a new direction, when not moving, or after stop. A straight
		// run of waypoints therefore does not restart the animation.
		if(direction != currentDirection || !IsMoving || "stop".Equals(currentTrigger)) {
			currentDirection = direction;
			SetTrigger(TRIGGERS[direction]);
		}
	}
	
	private void SetTrigger(string trigger) {
		Animator animator = GetComponent<Animator>();
		// Resetting the previous trigger stops one that was not yet consumed from firing after the
		// new one.
		animator.ResetTrigger(currentTrigger);
		animator.SetTrigger(trigger);
		currentTrigger = trigger;
	}
	
	public void teleport(Action callback) {
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/Teleportion"));
		gameObject.transform.SetParent(transform);
		UiUtils.SetPosition(gameObject, new Vector2(0, 0));
		
		AlphaModifier modifier= new AlphaModifier(1, 0, 1, true);
		ModifierListener modifierListener = new ModifierListener {
			OnModifierStarted = new Action<IModifier>((IModifier startedModifier) => {
				SoundManager.Instance.play(SoundEnum.TELEPORT);
			}),
			OnModifierFinished = new Action<IModifier>((IModifier finishedModifier) => {
					// The callback runs when the fade ends, not at once, so the caller's next step
					// waits for the effect.
					callback();
			})
		};
		modifier.AddModifierListener(modifierListener);
		RegisterModifier(modifier);
	}
	
	public void stop() {
		isMoving = false;
        SetTrigger("stop");
	}
	
	public void OffSetMap() {
		Vector2 position = rectTransform.anchoredPosition;
		// Example: with a 2000 by 1000 parent, mapPivotX is 1000. A player at x 300 gives 1000 -
		// 300 + 568 = 1268, which is clamped to 1000. At x 1800 it gives -232, which is clamped to
		// 1136 - 1000 = 136.
		float mapOffsetX = mapPivotX - position.x + 568f;
		float mapOffsetY = mapPivotY - position.y + 320f;
		
		if(mapOffsetX > mapPivotX) {
			mapOffsetX = mapPivotX;
		} else if(mapOffsetX < 1136f - mapPivotX) {
			mapOffsetX = 1136f - mapPivotX;
		}
		
		if(mapOffsetY > mapPivotY) {
			mapOffsetY = mapPivotY;
		} else if(mapOffsetY < 640f - mapPivotY) {
			mapOffsetY = 640f - mapPivotY;
		}
		
		parentRectTrans.anchoredPosition = new Vector2(mapOffsetX, mapOffsetY);
	}
	
	public bool IsMoving {
		get {
			return isMoving;
		}
		set {
			isMoving = value;
		}
	}
	
	public void SetPosition(Vector2 position) {
		rectTransform.anchoredPosition = position;
	}
}
