/*
 * Builds a horizontal header bar from a prefab and fills it from left to right with option labels.
 * Create records the bar's size. Each AddOption call turns its width fraction into pixels and
 * centers a label in that span at the running offset. It draws a divider before every option after
 * the first and then advances the offset, so options appear in the order they are added.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class CommonFrameOptionBar : MonoBehaviour
{
	private float optionBarWidth;//选项条宽
	private float optionBarHeight;//选项条高
	/// <summary>
	/// Running x offset where the next option starts; zero means nothing has been added yet, which
	/// suppresses the divider.
	/// </summary>
	private float allOptionWidth = 0;//选项占宽

	//创建OptionBar对象
    public static CommonFrameOptionBar Create(GameObject container)
	{
		GameObject optionBar = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/common/CommonFrameOptionBar"));
		RectTransform optionBarTransform = optionBar.GetComponent<RectTransform>();
		Vector2 origin = optionBarTransform.anchoredPosition;// keep origin anchoredPosition
		// SetParent without a second argument keeps the world position, so the prefab's anchored
		// position is saved first and restored after reparenting.
		optionBar.transform.SetParent(container.transform);
		optionBarTransform.anchoredPosition = origin;
		CommonFrameOptionBar commonFrameOptionBar = optionBar.GetComponent<CommonFrameOptionBar>();
		commonFrameOptionBar.optionBarWidth = optionBarTransform.sizeDelta.x;
		commonFrameOptionBar.optionBarHeight = optionBarTransform.sizeDelta.y;
		return commonFrameOptionBar;
	}

	//添加选项：选项名 选项宽度比（总宽度的百分比）
	public CommonFrameOptionBar AddOption(String optionName, float optionWidthPercent)
	{
		if(allOptionWidth > 0) //非第一项，需要绘制线
		{
			GameObject optionLine = ImageUtils.UIImageFromSprite("guild/guild_option_line");
			optionLine.transform.SetParent(this.gameObject.transform);
			RectTransform optionLineRec = optionLine.GetComponent<RectTransform>();
			optionLineRec.anchoredPosition = new Vector2(allOptionWidth, optionBarHeight*0.5f);
		}
		// Example: on a 600-wide bar a fraction of 0.25 gives 150, so the label is centered at
		// offset + 75 and the next option starts at offset + 150.
		float optionWidth = optionBarWidth*optionWidthPercent;

		Text optionNameText = UiUtils.createNormalText(this.gameObject, allOptionWidth+optionWidth*0.5f, optionBarHeight*0.5f, optionName);
		optionNameText.color = new Color32(248, 181, 81, 255);//色值
		allOptionWidth += optionWidth;
		// Returns this so that calls can be chained.
		return this;
	}
}
