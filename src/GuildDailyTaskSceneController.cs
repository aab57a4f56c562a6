/*
 * Shows the guild daily task as a modal dialog. The canvas is set to the loading layer order, the
 * task passed in as a scene parameter is read, and its crystal, diamond, wood and mineral counts
 * are laid out in a two-by-two grid. Both the close and confirm buttons simply go back.
 */
using UnityEngine;
using UnityEngine.UI;
using Pool;
using System.Collections.Generic;
using System;

[CLSCompliant(false)]
public class GuildDailyTaskSceneController : BaseSceneController
{
    private static readonly float FRAME_WIDTH = 700;
    private static readonly float FRAME_HEIGHT = 410;

    /// <summary>
    /// Horizontal centre of the dialog, 350, used to centre the title.
    /// </summary>
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    /// <summary>
    /// Every count is shown out of a fixed 5; a crystal count of 3 reads "3/5".
    /// </summary>
    private static readonly String AMOUNT_FORMAT = "{0}/5";
    private static readonly string TITLE_STR = "收集齐以下资源，公会将会为你发放工资！";


    public Canvas canvas;

    private GuildDailyTask guildDailyTask;


    // Use this for initialization
    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> parameters = LomSceneManager.popSceneParams();
        // The caller must pass "guildDailyTask"; a missing key or a value of another type throws.
        guildDailyTask =  (GuildDailyTask)parameters["guildDailyTask"];

        //第一步是结构搭建.
        DialogFrame dialog = DialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        dialog.closeButton.onClick.AddListener(delegate
        {
            SceneBack();
        }
        );
        dialog.confirmButton.onClick.AddListener(delegate
        {
            SceneBack();
        }
        );
        Text title = UiUtils.createNormalText(dialog.gameObject, FRAME_CENTER, FRAME_HEIGHT - 70, TITLE_STR);
        title.color = UiUtils.ColorFromHex(0xFF330504);
        title.fontSize = 26;

		// Icons sit at x 150 and 450 with their counts 100 to the right; the two rows sit at y 235
		// and 135 within the dialog.
		float iconX = 150, textX = 250;
		float row1Y = 235;
		float row2Y = 135;

        float itemY = row1Y;

		CommonQuestItemUtils.CreateQuestItem (TileItem.Crystal, dialog.gameObject, iconX, itemY);
		Text crystalAmountTxt = UiUtils.createNormalText (dialog.gameObject, textX, itemY, String.Format(AMOUNT_FORMAT, guildDailyTask.crystal));
		crystalAmountTxt.color = UiUtils.ColorFromHex (0xFF330504);
		crystalAmountTxt.fontSize = 24;


		itemY = row2Y;
		CommonQuestItemUtils.CreateQuestItem (TileItem.PileOfDiamond, dialog.gameObject, iconX, itemY);
		Text diamondAmount = UiUtils.createNormalText (dialog.gameObject, textX, itemY, String.Format(AMOUNT_FORMAT, guildDailyTask.diamond));
		diamondAmount.color = UiUtils.ColorFromHex (0xFF330504);
		diamondAmount.fontSize = 24;


        float iconX2 = 450, textX2 = 550;
        itemY = row1Y;

		CommonQuestItemUtils.CreateQuestItem (TileItem.Wood, dialog.gameObject, iconX2, itemY);


		Text woodAmountTxt = UiUtils.createNormalText (dialog.gameObject, textX2, itemY, String.Format(AMOUNT_FORMAT, guildDailyTask.wood));
		woodAmountTxt.color = UiUtils.ColorFromHex (0xFF330504);
		woodAmountTxt.fontSize = 24;

		itemY = row2Y;
		CommonQuestItemUtils.CreateQuestItem (TileItem.Mineral, dialog.gameObject, iconX2, itemY);
		Text mineralAmount = UiUtils.createNormalText (dialog.gameObject, textX2, itemY, String.Format(AMOUNT_FORMAT, guildDailyTask.mineral));
		mineralAmount.color = UiUtils.ColorFromHex (0xFF330504);
		mineralAmount.fontSize = 24;

    }



}
