/*
 * Creates a task list entry from a prefab and places it in a container at the given anchored
 * position. Its text and button are left for the caller to fill.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class TaskItem : MonoBehaviour {
	
	public Text text;
	
	public Button button;
	
	public TaskItem() {
	}
	
	public static TaskItem Create(GameObject container, float x, float y) {
		GameObject gameObject = CreateGameObject();
		TaskItem taskItem = gameObject.GetComponent<TaskItem>();
		gameObject.transform.SetParent(container.transform);
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
		return taskItem;
	}
	
	private static GameObject CreateGameObject() {
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/TaskItem"));
		return gameObject;
	}
}
