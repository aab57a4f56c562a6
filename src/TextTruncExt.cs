/*
 * Text component that cuts text too wide for its rect down to a prefix plus "...", computed while
 * building the mesh and applied in Update.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant (false)]
public class TextTruncExt : Text
{
	private string updatedText = string.Empty;

	protected override void OnPopulateMesh (VertexHelper toFill)
	{
		var rt = rectTransform.rect;

		TextGenerationSettings settings = GetGenerationSettings (rt.size);
		string inputText = Regex.Replace (text, @"\s+", "测");
		cachedTextGenerator.Populate (inputText, settings);
		// Below 1 the text is wider than the rect; e.g. if 20 characters were generated, the first
		// 16 plus "..." are kept.
		float scale = rt.size.x / preferredWidth;

		if (scale < 1) {
			updatedText = text.Substring(0, cachedTextGenerator.characterCount - 4);
			updatedText += "...";
		}

		base.OnPopulateMesh (toFill);
	}

	private void Update ()
	{
		if (updatedText != string.Empty && updatedText != this.text) {
			this.text = updatedText;
			updatedText = string.Empty;
		}
	}
}
