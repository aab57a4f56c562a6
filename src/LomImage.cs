/*
 * Creates an image object of a given size inside a container and starts a coroutine on the scene
 * controller that loads its texture from a uri, with optional horizontal flip and black-and-white.
 * The two shorter overloads pass false for the flags they omit.
 */
using System;
using Ui;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class LomImage
{
    public static GameObject Create(BaseSceneController controller, GameObject container, float x, float y, float width, float height, string uri)
    {
        return Create(controller, container, x, y, width, height, uri, false);
    }
    
    public static GameObject Create(BaseSceneController controller, GameObject container, float x, float y, float width, float height, string uri, bool flipX)
    {
        return Create(controller, container, x, y, width, height, uri, flipX, false);
    }

    public static GameObject Create(BaseSceneController controller, GameObject container, float x, float y, float width, float height, string uri, bool flipX, bool isBlackWhite)
    {
        GameObject gameObject = CreateImageGameObject();
        gameObject.transform.SetParent(container.transform);
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(width, height);
        rectTransform.anchoredPosition = new Vector2(x, y);

        // The texture arrives later, so the object is returned while still loading; the coroutine
        // runs on the controller, so the load continues only while that controller stays active.
        controller.StartCoroutine(LomWebHandler.GetTexture(uri, gameObject, flipX, isBlackWhite));
        return gameObject;
    }

    static GameObject CreateImageGameObject()
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/common/LomImage"));
        return go;
    }
}
