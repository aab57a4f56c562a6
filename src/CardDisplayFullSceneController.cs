/*
 * Shows the card passed in under the "card" scene parameter as a full-screen frame. After a short
 * delay the frame scales from a third of its size back to full, alongside a rotation. Any tap on
 * the canvas returns to the previous scene.
 */
using System;
using System.Collections.Generic;
using Lom;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class CardDisplayFullSceneController : BaseSceneController {
    /// <summary>
    /// Starting zoom factor. The frame begins at a third of its built scale, so a built scale of
    /// 1.0 starts at 0.3333 and grows back to 1.0.
    /// </summary>
    private static readonly float SCALE = 0.3333f;

    public Canvas canvas;
    private Card card;

    private void Start () {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        card = (Card) sceneParams["card"];

        CardOutFrame frame = CardOutFrame.Create (this, canvas.gameObject, cameraCenterX, cameraCenterY, cameraHeight, cameraHeight * 1.5f, card, true);
        RectTransform rectTransform = frame.GetComponent<RectTransform> ();
        float initScale = rectTransform.localScale.x;

        UiUtils.SetScale (frame.gameObject, initScale * SCALE);
        SequenceModifier zoomingInModifier = new SequenceModifier (null, null,
            new DelayModifier (0.25f),
            new ParallelModifier (null,
                new ScaleModifier (initScale * SCALE, initScale, 0.15f),
                new RotationModifier (0, 90, 0.15f)
            )); 
        frame.gameObject.AddComponent<ModifyableBehaviou> ().RegisterModifier (zoomingInModifier);

        Button touchEventButton = canvas.gameObject.AddComponent<Button> ();
        touchEventButton.onClick.AddListener (() => SceneBack ());
    }
}
