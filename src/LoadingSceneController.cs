/*
 * Sets the loading canvas's sorting order to LayerUtils.LoadingLayerOrder at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingSceneController : BaseSceneController
{
    public Canvas canvas;

    void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
    }
}
