/*
 * Draws a two-piece progress bar with an optional "current/full" label. The left image's
 * fillAmount sets the bar's length, and a right end-cap image is moved to sit at the bar's end.
 * Create instantiates the prefab, loads the sprites for the chosen type, measures them and starts
 * the bar full. setValue animates toward a new value by registering a CommonStickModifier, while
 * setValueImmediately and changeValue redraw at once. currentValue is updated before any animation
 * finishes, so getValue returns the last target set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class CommonStick : ModifyableBehaviou
{

    /// <summary>
    /// Label format; 35 out of 100 shows as "35/100".
    /// </summary>
    public static readonly string TEXT_FORMAT = "{0}/{1}";

    public enum CommonStickType
    {
        CommmonStamina,
        MainStamina,
        HpGreen,
        HpRed,
        UpgradeExp
    }

    public GameObject leftStick;
    public GameObject rightStick;
    public Text valueText;

    /// <summary>
    /// Full bar width, taken from the left sprite's native width in InitImages.
    /// </summary>
    private float width;
    /// <summary>
    /// Native width of the end-cap sprite.
    /// </summary>
    private float rightWidth;

    private float fullValue;
    //set by setValue and setValueImmediately
    private float currentValue;

    public static CommonStick Create(GameObject container, float x, float y, int fullValue, CommonStickType commonStickType)
    {
        return Create(container, x, y, fullValue, commonStickType, true);
    }

    /// <summary>
    /// fullValue must be set before InitImages and setValueImmediately run, since the value is
    /// clamped against it and divided by it.
    /// </summary>
    public static CommonStick Create(GameObject container, float x, float y, int fullValue, CommonStickType commonStickType, bool needText)
    {
        GameObject commonStickGameObject = CreateGameObject();
        commonStickGameObject.transform.SetParent(container.transform);
        commonStickGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        CommonStick commonStick = commonStickGameObject.GetComponent<CommonStick>();
        commonStick.fullValue = fullValue;
        commonStick.InitImages(commonStickType);
        commonStick.setValueImmediately(fullValue);
        if (!needText)
        {
            commonStick.valueText.SetAlpha(0);
        }
        return commonStick;
    }

    private static GameObject CreateGameObject()
    {
        GameObject myPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/common/CommonStick"));
        return myPrefab;
    }

    /// <summary>
    /// InitImage first resizes each image to its sprite, so the widths read afterwards are the
    /// sprites' native widths. The cap starts at width - rightWidth, its full-bar position.
    /// </summary>
    private void InitImages(CommonStickType commonStickType)
    {
        Image leftStickImage = leftStick.GetComponent<Image>();
        InitImage(leftStickImage, getLeftImagePath(commonStickType));

        RectTransform leftRectTransform = leftStick.GetComponent<RectTransform>();
        Vector2 leftPosition = leftRectTransform.sizeDelta;
        width = leftPosition.x;

        Image rightStickImage = rightStick.GetComponent<Image>();
        InitImage(rightStickImage, getRightImagePath(commonStickType));

        RectTransform rightRectTransform = rightStick.GetComponent<RectTransform>();
        Vector2 rightStickSize = rightRectTransform.sizeDelta;
        rightWidth = rightStickSize.x;
        Vector2 rightPosition = rightRectTransform.anchoredPosition;
        rightRectTransform.anchoredPosition = new Vector2(width - rightWidth, rightPosition.y);

        RectTransform myRectTransform = this.gameObject.GetComponent<RectTransform>();
        myRectTransform.sizeDelta = leftPosition;
    }

    private void InitImage(Image image, string path)
    {
        Sprite sprite = Resources.Load<Sprite>("Sprites/" + path);
        image.sprite = sprite;
        image.rectTransform.sizeDelta = sprite.rect.size;
    }

    /// <summary>
    /// Values above fullValue are clamped but values below zero are not, and repeating the current
    /// value does nothing. A decrease gets 0.2 and an increase 0.8 as the modifier's duration.
    /// ClearModifiers drops any animation still running, so only one is active at a time.
    /// </summary>
    public void setValue(int value)
    {
        if (value > fullValue)
        {
            value = (int)fullValue;
        }
        if (value == currentValue)
        {
            return;
        }
        float from = currentValue;
        float to = value;
        float during = (from > to) ? 0.2f : 0.8f;
        CommonStickModifier modifier = new CommonStickModifier(from, to, during);
        ClearModifiers();
        RegisterModifier(modifier);
        // Stored now rather than when the animation ends, so a following setValue starts from this
        // target.
        currentValue = value;
    }

    public float getValue()
    {
        return currentValue;
    }

    public float getFullValue()
    {
        return fullValue;
    }

    /// <summary>
    /// Does not redraw; call refreshValue afterwards to apply the new maximum.
    /// </summary>
    public void setFullValue(int fullValue)
    {
        this.fullValue = fullValue;
    }

    public void refreshValue()
    {
        setValueImmediately((int)currentValue);
    }

    public void setValueImmediately(int value)
    {
        currentValue = value;
        changeValue(value);
    }

    /**
        根据传入的值，改变进度条的长度，但是不改变currentValue
    */
    public void changeValue(int value)
    {
        if (value > fullValue)
        {
            value = (int)fullValue;
        }
        // An int divided by the float fullValue gives a real fraction, so 30 out of 120 gives
        // 0.25.
        float newPercent = value / fullValue;
        changePercent(newPercent);
        // The label uses currentValue rather than value, so the text shows the stored value while
        // the bar length follows the argument.
        valueText.text = string.Format(TEXT_FORMAT, currentValue, fullValue);
    }

    /// <summary>
    /// Splits the visible length between the left fill and the cap. With width 200 and rightWidth
    /// 20: at 0.5 the length is 100, so the left fills 80/200 = 0.4 and the whole cap sits at 79.
    /// At 0.1 the length is 20, under two cap widths, so the left and the cap take 10 each: the
    /// left fills 0.05, the cap fills 0.5 and sits at -1.
    /// </summary>
    private void changePercent(float newPercent)
    {
        Image leftImage = leftStick.GetComponent<Image>();
        Image rightImage = rightStick.GetComponent<Image>();
        float newWidth = width * newPercent;
        float leftBase = 0;
        float rightBase = 0;
        // Below two cap widths the cap cannot be shown whole, so half of the length goes to each
        // piece.
        if (newWidth < rightWidth * 2)
        {
            leftBase = newWidth / 2;
            rightImage.fillAmount = newWidth / 2 / rightWidth;
            rightBase = leftBase - (rightWidth - (newWidth / 2));
        }
        else
        {
            //显示最右边完整的那段stick需要的width
            leftBase = newWidth - rightWidth;
            rightImage.fillAmount = (newWidth - leftBase) / rightWidth;
            rightBase = leftBase;
        }
        float temp = leftBase / width;
        leftImage.fillAmount = temp;
        RectTransform rightRectTransform = rightStick.GetComponent<RectTransform>();
        Vector2 rightPosition = rightRectTransform.anchoredPosition;
        // Shifted one unit left so the cap overlaps the left fill.
        rightRectTransform.anchoredPosition = new Vector2(rightBase - 1, rightPosition.y);
    }

    /// <summary>
    /// Both stamina types share the same end cap.
    /// </summary>
    private string getRightImagePath(CommonStickType commonStickType)
    {
        switch (commonStickType)
        {
            case CommonStickType.CommmonStamina:
                return "common/common_stamina_stick_right";
            case CommonStickType.MainStamina:
                return "common/common_stamina_stick_right";
            case CommonStickType.HpGreen:
                return "common/common_hp_right_green";
            case CommonStickType.HpRed:
                return "common/common_hp_right_red";
            case CommonStickType.UpgradeExp:
                return "cardupgrade/upgrade_exp_stick_right";
            default:
                return null;
        }
    }

    private string getLeftImagePath(CommonStickType commonStickType)
    {
        switch (commonStickType)
        {
            case CommonStickType.CommmonStamina:
                return "common/common_stamina_stick";
            case CommonStickType.MainStamina:
                return "main/main_player_info_stamina";
            case CommonStickType.HpGreen:
                return "common/common_hp_green";
            case CommonStickType.HpRed:
                return "common/common_hp_red";
            case CommonStickType.UpgradeExp:
                return "cardupgrade/upgrade_exp_stick";
            default:
                return null;
        }
    }
}
