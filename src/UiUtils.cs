using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the common UI pieces under a container and moves, scales and fades them. Positions are
/// anchoredPosition from the container's bottom-left corner, e.g. (width * 0.5, 50) is the bottom
/// middle of a dialog. Not a static class, so that controllers can also reach it as this.UiUtils
/// (BaseSceneController.UiUtils, UiUtilsExtensions).
/// </summary>
[CLSCompliant(false)]
public class UiUtils
{
    // Text

    /// <summary>
    /// The game's normal text prefab, centred on (x, y), at the prefab's size.
    /// </summary>
    public static Text createNormalText(GameObject container, float x, float y, string content)
    {
        GameObject textObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/text/normalText"));
        textObject.transform.SetParent(container.transform, false);
        RectTransform rect = textObject.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.zero;
        rect.anchoredPosition = new Vector2(x, y);
        Text text = textObject.GetComponent<Text>();
        text.text = content;
        return text;
    }

    public static Text createNormalText(GameObject container, float x, float y, float width, float height, string content)
    {
        Text text = createNormalText(container, x, y, content);
        text.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return text;
    }

    /// <summary>
    /// 0xAARRGGBB, e.g. 0xFF330504 is Color32(51, 5, 4, 255).
    /// </summary>
    public static Color ColorFromHex(uint argb)
    {
        return new Color(((argb >> 16) & 0xFF) / 255f, ((argb >> 8) & 0xFF) / 255f, (argb & 0xFF) / 255f, (argb >> 24) / 255f);
    }

    /// <summary>
    /// Keeps x; the text's top edge goes to top.
    /// </summary>
    public static void topAlignText(Text text, float top)
    {
        RectTransform rect = text.GetComponent<RectTransform>();
        rect.pivot = new Vector2(0.5f, 1f);
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, top);
        text.alignment = TextAnchor.UpperCenter;
    }

    public static void leftTopAlignText(Text text, float left, float top)
    {
        leftTopAlignText(text, left, top, false);
    }

    /// <summary>
    /// The text's top-left corner goes to (left, top); wrap breaks long content into lines within
    /// the text's width.
    /// </summary>
    public static void leftTopAlignText(Text text, float left, float top, bool wrap)
    {
        RectTransform rect = text.GetComponent<RectTransform>();
        rect.pivot = new Vector2(0f, 1f);
        rect.anchoredPosition = new Vector2(left, top);
        text.alignment = TextAnchor.UpperLeft;
        if (wrap)
        {
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
        }
    }

    /// <summary>
    /// Keeps y; the text's left edge goes to left.
    /// </summary>
    public static void leftMiddleAlignText(Text text, float left)
    {
        RectTransform rect = text.GetComponent<RectTransform>();
        rect.pivot = new Vector2(0f, 0.5f);
        rect.anchoredPosition = new Vector2(left, rect.anchoredPosition.y);
        text.alignment = TextAnchor.MiddleLeft;
    }

    // Controls

    /// <summary>
    /// A button sprite centred on (x, y) with the label in its middle.
    /// </summary>
    public static Button createButton(GameObject container, float x, float y, string label)
    {
        return makeButton(ImageUtils.UIImageFromSprite("common/common_button", container, x, y), label);
    }

    /// <summary>
    /// As createButton, but (x, y) is the button's bottom-left corner.
    /// </summary>
    public static Button createALBButton(GameObject container, float x, float y, string label)
    {
        return makeButton(ImageUtils.UIALBImageFromSprite("common/common_button", container, x, y), label);
    }

    private static Button makeButton(GameObject buttonObject, string label)
    {
        buttonObject.name = label;
        Button button = buttonObject.AddComponent<Button>();
        Vector2 size = buttonObject.GetComponent<RectTransform>().sizeDelta;
        createNormalText(buttonObject, size.x * 0.5f, size.y * 0.5f, label);
        return button;
    }

    /// <summary>
    /// The shared buy button prefab; callers add the price icon and text as children.
    /// </summary>
    public static Button CreateCommonBuyButton(GameObject container, float x, float y)
    {
        GameObject buyButton = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/CommonBuyButton"));
        buyButton.transform.SetParent(container.transform, false);
        RectTransform rect = buyButton.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        return buyButton.GetComponent<Button>();
    }

    /// <summary>
    /// A one-line input box of width x height centred on (x, y); placeholder shows while it is
    /// empty.
    /// </summary>
    public static InputField createInputField(GameObject container, float x, float y, float width, float height, string placeholder)
    {
        GameObject fieldObject = ImageUtils.UIImageFromSprite("common/common_input_bg", container, x, y);
        fieldObject.name = "InputField";
        SetSizeDelta(fieldObject, new Vector2(width, height));
        Text placeholderText = createNormalText(fieldObject, width * 0.5f, height * 0.5f, width - 10, height, placeholder);
        placeholderText.alignment = TextAnchor.MiddleLeft;
        SetAlpha(placeholderText, 0.5f);
        Text text = createNormalText(fieldObject, width * 0.5f, height * 0.5f, width - 10, height, string.Empty);
        text.alignment = TextAnchor.MiddleLeft;
        InputField inputField = fieldObject.AddComponent<InputField>();
        inputField.textComponent = text;
        inputField.placeholder = placeholderText;
        return inputField;
    }

    /// <summary>
    /// A check box centred on (x, y); its check mark shows while it is on.
    /// </summary>
    public static Toggle createCommonCheckbox(GameObject container, float x, float y, bool isOn)
    {
        GameObject boxObject = ImageUtils.UIImageFromSprite("common/common_checkbox", container, x, y);
        Vector2 size = boxObject.GetComponent<RectTransform>().sizeDelta;
        GameObject checkMark = ImageUtils.UIImageFromSprite("common/common_checkbox_checked", boxObject, size.x * 0.5f, size.y * 0.5f);
        Toggle toggle = boxObject.AddComponent<Toggle>();
        toggle.graphic = checkMark.GetComponent<Image>();
        toggle.isOn = isOn;
        return toggle;
    }

    /// <summary>
    /// BaseDialogFrame.Create builds the frame; this hands on to it.
    /// </summary>
    public static BaseDialogFrame createBaseDialogFrame(GameObject container, float x, float y, float width, float height)
    {
        return BaseDialogFrame.Create(container, x, y, width, height);
    }

    public static BaseDialogFrame createBaseDialogFrame(GameObject container, float x, float y, float width, float height, bool hasCloseButton)
    {
        return BaseDialogFrame.Create(container, x, y, width, height, hasCloseButton);
    }

    // Placement

    public static Vector2 GetPosition(GameObject gameObject)
    {
        return gameObject.GetComponent<RectTransform>().anchoredPosition;
    }

    public static void SetPosition(GameObject gameObject, Vector2 position)
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition = position;
    }

    /// <summary>
    /// Moves onto the target's place on screen, whatever the target's parent.
    /// </summary>
    public static void SetPosition(GameObject gameObject, GameObject target)
    {
        gameObject.transform.position = target.transform.position;
    }

    public static void SetPositionX(GameObject gameObject, float x)
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
    }

    public static void SetPositionY(GameObject gameObject, float y)
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y);
    }

    public static void SetSizeDelta(GameObject gameObject, Vector2 sizeDelta)
    {
        gameObject.GetComponent<RectTransform>().sizeDelta = sizeDelta;
    }

    public static void SetScale(GameObject gameObject, float scale)
    {
        gameObject.transform.localScale = new Vector3(scale, scale, 1f);
    }

    /// <summary>
    /// Degrees around the screen axis, counter-clockwise.
    /// </summary>
    public static void SetRotation(GameObject gameObject, float degrees)
    {
        gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, degrees);
    }

    // Alpha

    /// <summary>
    /// Every text and image of the object and its children; 0 hides them, 1 shows them.
    /// </summary>
    public static void SetAlpha(GameObject gameObject, float alpha)
    {
        foreach (Graphic graphic in gameObject.GetComponentsInChildren<Graphic>())
        {
            SetAlpha(graphic, alpha);
        }
    }

    public static void SetAlpha(Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    /// <summary>
    /// The alpha of the object's own text or image (or its first child's).
    /// </summary>
    public static float GetAlpha(GameObject gameObject)
    {
        return gameObject.GetComponentInChildren<Graphic>().color.a;
    }
}
