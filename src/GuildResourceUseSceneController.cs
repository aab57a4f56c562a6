/*
 * Shows a confirmation dialog for spending guild resources. The message, callback and cost pack
 * arrive as scene parameters, and the four costs are drawn along one row beside their icons.
 * Confirm answers the callback with true, while cancel and close answer false.
 */
using UnityEngine;
using UnityEngine.UI;
using Pool;
using System.Collections.Generic;
using System;
using QSDK;
using Newtonsoft.Json;


[CLSCompliant(false)]
public class GuildResourceUseSceneController : BaseSceneController
{
    public Canvas canvas;

    private string msg;
    private Action<bool> callback;

    /// <summary>
    /// Amounts shown in the dialog; only wood, mineral, crystal and diamond are read from it.
    /// </summary>
    private GuildStoreroom resourceCostPack;

    public GuildResourceUseSceneController()
    {
    }

    private void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        // All three keys must be present with the expected types, or the lookups and casts throw
        // before the dialog is built.
        Dictionary<string, object> parameters = LomSceneManager.popSceneParams();

        msg = (String)parameters["msg"];
        callback = (Action<bool>)parameters["callback"];
        resourceCostPack = (GuildStoreroom)parameters["resourceCostPack"];

        float frameWidth = 650;
        float frameHeight = 400;

        BaseDialogFrame dialogFrame = UiUtils.createBaseDialogFrame(canvas.gameObject, cameraCenterX, cameraCenterY, frameWidth, frameHeight);

        //右底 确认
        Button confirm = UiUtils.createButton(dialogFrame.gameObject, 425, 50, "确定");
        confirm.onClick.AddListener(delegate ()
        {
            // The dialog leaves before the callback runs, so the caller acts with this scene
            // already popped.
            SceneBack();
            callback(true);
        }
        );

        //左底 取消
        Button cancel = UiUtils.createButton(dialogFrame.gameObject, 225, 50, "取消");
        cancel.onClick.AddListener(delegate ()
        {
            SceneBack();
            callback(false);
        }
        );
        // Closing the dialog is treated the same as cancel.
        dialogFrame.closeButton.onClick.AddListener(delegate () { SceneBack(); callback(false); });

        Text tips = UiUtils.createNormalText(dialogFrame.gameObject, 325, 250, 420, 150, msg);
        tips.fontSize = 28;
        tips.color = UiUtils.ColorFromHex(0xFF330504);

        float rowY = 120;

        // Each amount text sits to the right of its icon, and each icon has its own scale: wood
        // 0.5, mineral 0.7, crystal 0.6, diamond 0.65.
        Text woodAmount = UiUtils.createNormalText(dialogFrame.gameObject, 160, rowY, resourceCostPack.wood.ToString());
        woodAmount.fontSize = 28;
        woodAmount.color = UiUtils.ColorFromHex(0xFF330504);
        GameObject woodIcon = CommonQuestItemUtils.CreateQuestTreasureWood(dialogFrame.gameObject, 80, rowY);
        UiUtils.SetScale(woodIcon, 0.5f);

        Text mineralAmount = UiUtils.createNormalText(dialogFrame.gameObject, 306, rowY, resourceCostPack.mineral.ToString());
        mineralAmount.fontSize = 28;
        mineralAmount.color = UiUtils.ColorFromHex(0xFF330504);
        GameObject mineralIcon = CommonQuestItemUtils.CreateQuestTreasureMineral(dialogFrame.gameObject, 230, rowY);
        UiUtils.SetScale(mineralIcon, 0.7f);

        Text crystalAmount = UiUtils.createNormalText(dialogFrame.gameObject, 440, rowY, resourceCostPack.crystal.ToString());
        crystalAmount.fontSize = 28;
        crystalAmount.color = UiUtils.ColorFromHex(0xFF330504);
        GameObject crystalIcon = CommonQuestItemUtils.CreateQuestTreasureCrystal(dialogFrame.gameObject, 380, rowY);
        UiUtils.SetScale(crystalIcon, 0.6f);

        Text diamondAmount = UiUtils.createNormalText(dialogFrame.gameObject, 585, rowY, resourceCostPack.diamond.ToString());
        diamondAmount.fontSize = 28;
        diamondAmount.color = UiUtils.ColorFromHex(0xFF330504);
        GameObject diamondIcon = CommonQuestItemUtils.CreateQuestTreasureDiamond(dialogFrame.gameObject, 510, rowY);
        UiUtils.SetScale(diamondIcon, 0.65f);

    }

}
