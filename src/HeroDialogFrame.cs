/*
 * Builds a dialog that shows a card's avatar beside a title and content text, on top of a
 * BaseDialogFrame. Create makes the base dialog, attaches this component, copies the close button
 * and calls init, which adds the confirm button, the avatar and both texts. The shorter Create
 * uses card.name as the title.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class HeroDialogFrame : MonoBehaviour 
{

	public Button closeButton;

    public Button confirmButton;
	
	public static HeroDialogFrame Create(
        BaseSceneController controller, 
        GameObject container,
        float x,
        float y,
        float width,
        float height,
		Card card,
		string content
	)	
	{
		return Create(controller, container, x, y, width, height, card, card.name, content);
	}
	
	public static HeroDialogFrame Create(
        BaseSceneController controller, 
        GameObject container,
        float x,
        float y,
        float width,
        float height,
		Card card,
		string title,
		string content
	)	
	{
		BaseDialogFrame baseDialogFrame =  BaseDialogFrame.Create(container, x, y, width, height, true);
		HeroDialogFrame heroDialogFrame = baseDialogFrame.gameObject.AddComponent<HeroDialogFrame>();
		heroDialogFrame.closeButton = baseDialogFrame.closeButton;

		heroDialogFrame.init(controller, x, y, width, height, card, title, content);
		return heroDialogFrame;
	}
	
	/// <summary>
	/// Layout for width 600: the avatar is 80×80 at x = 100, and the title and content are
	/// left-aligned from x = 160. The content box is 415 wide, so it ends at x = 575.
	/// </summary>
	private void init ( 
        BaseSceneController controller, 
		float x,
        float y,
        float width,
        float height,
		Card card,
		string title,
		string content
	)	
	{

        // Confirm button centred horizontally at y = 50.
        confirmButton = UiUtils.createButton(this.gameObject, width * 0.5f, 50, "确定");

		//add cardAvatar
		CardAvatar.Create(controller, gameObject, 100, height - 80, 80, 80, card);
		
        //create title text
        Text titleText = UiUtils.createNormalText(
            gameObject, 
            250, height - 80, 
            title
        );
        titleText.color = UiUtils.ColorFromHex(0xff330504U);
        titleText.fontSize = 28;
        // The title is top-aligned at height - 30 and the content at height - 65, the same rows
        // CommonDialogFrame uses.
        UiUtils.leftTopAlignText(titleText, 160, height - 30);

        //create content text
        Text contentText = UiUtils.createNormalText(
            gameObject,
            width * 0.5f, height * 0.5f, 
            width - 185 ,30, 
            content
        );
        contentText.color = UiUtils.ColorFromHex(0xff330504U);
        contentText.fontSize = 24;
        UiUtils.leftTopAlignText(contentText, 160, height - 65, true);
	}
}
