/*
 * Read-only view of a mine: its description and stock, its occupier's name and, for non-personal
 * mines, the occupier's guild. The close and confirm buttons both just return to the previous
 * scene, and no callback is taken from the parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineDetailsSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 600;
    private static readonly float FRAME_HEIGHT = 350;
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    private GameMine mine;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        this.mine = (GameMine)param["mine"];

        BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);
        frame.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
        });

        Button btn = UiUtils.createButton(frame.gameObject, FRAME_CENTER, 55, "确定");
        btn.onClick.AddListener(() =>
        {
            SceneBack();
        });

        MineType type = mine.type;
        MineTypeAttributes mineAttr = MineTypeAttributes.For(type);

        // 标题
        Text headerText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 270, string.Format("{0}，存量{1}", mineAttr.mineDesc, mine.amount));
        headerText.color = UiUtils.ColorFromHex(0xff330504);
        headerText.fontSize = 30;

        // The owner is used without a null check, so only mines with an occupier can open this
        // view.
        User owner = mine.owner;
        // Personal diamond mines never show a guild line; other mines show it only when the owner
        // belongs to a guild.
        Guild guild = owner.guild;

        // 所有人
        Text ownerText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 210, string.Format("占领者：{0}", owner.name));
        ownerText.color = UiUtils.ColorFromHex(0xff330504);
        ownerText.fontSize = 24;

        // 公会
        if (type != MineType.PersonalDiamond && guild != null)
        {
            Text guildText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 180, string.Format("所属公会：{0}", guild.name));
            guildText.color = UiUtils.ColorFromHex(0xff330504);
            guildText.fontSize = 24;
        }
    }
}
