/*
 * Adds a text body to a generic dialog frame: Create builds the frame, attaches this component,
 * copies the frame's two buttons onto it and then lays out the content text. The text is 80
 * narrower than the dialog and is aligned to the top-left with an inset of 40 and height minus 65;
 * for a 400 by 300 dialog that is width 320 at (40, 235).
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[CLSCompliant(false)]
public class TextDialogFrame:MonoBehaviour
{
	public Button closeButton;
	public Button confirmButton;

	public static TextDialogFrame Create(GameObject container,float x,float y,float width,float height, string content)
	{
		DialogFrame dialogFrame=DialogFrame.Create(container,x,y,width,height);
		TextDialogFrame textDlg=dialogFrame.gameObject.AddComponent<TextDialogFrame>();
		textDlg.confirmButton=dialogFrame.confirmButton;
		textDlg.closeButton=dialogFrame.closeButton;
		textDlg.init(x,y,width,height,content);
		return textDlg;
	}

	private void init(float x,float y,float width,float height, string content)
	{
		Text contentText = UiUtils.createNormalText(this.gameObject, width*0.5f, height*0.5f, width-80, 30, content);
		contentText.fontSize = 24;
		contentText.color = UiUtils.ColorFromHex(0xFF330504);
		UiUtils.leftTopAlignText(contentText, 40, height-65, true);
	}
}
