/*
 * Holds the references for one mercenary camp grid: a card sprite, a countdown text, a refresh
 * button and a refresh state. Create instantiates the prefab, parents it under the container and
 * positions it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MercenaryCampGridSprite : MonoBehaviour
{
    public static MercenaryCampGridSprite Create(GameObject container, float x, float y)
	{
		GameObject view = CreateGameObject();
		MercenaryCampGridSprite mercenaryCampGridSprite = view.GetComponent<MercenaryCampGridSprite>();
		view.transform.SetParent(container.transform);
		UiUtils.SetPosition(view, new Vector2(x, y));

		return mercenaryCampGridSprite;
	}

    public GameObject cardSprite;
    public Text countdownText;
    public Button refreshButton;
    /// <summary>
    /// Starts at None, the enum's default value.
    /// </summary>
    public CampGridRefreshStatus refreshStatus;

    public enum CampGridRefreshStatus
    {
        None,    //未刷新
        Success, //刷新成功
        Ready,   //刷新处理中
        Error    //刷新失败
    }

	private static GameObject CreateGameObject()
	{
		GameObject view = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/dungeon/MercenaryCampGridSprite"));
		return view;
	}
}
