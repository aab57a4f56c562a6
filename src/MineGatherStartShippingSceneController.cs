/*
 * Shows the server's answer to a start-shipping request from a mine as a dialog drawn over the
 * current scene. Start reads the mine, the response and a callback from the scene parameters and
 * branches on the response status. Status 0 builds a success frame, updates session and mine state
 * and reports 1 when the frame is dismissed. Any other status shows an alert whose text depends on
 * the status, then reports 0 after the alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineGatherStartShippingSceneController : BaseSceneController
{
	public Canvas canvas;
	private static readonly float FRAME_WIDTH = 600f;

	private static readonly float FRAME_HEIGHT = 350f;

	private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

	private GameMine mine;

	private LomResponse<UserMineStatus> response;

	private System.Action<int> callback;

	void Start()
	{
		// Uses the loading layer's sort order so this dialog draws above the scene beneath it.
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		// The parameters must hold "mine", "response" and "callback" with these exact types; a
		// missing key or a wrong type throws here.
		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
		mine = (GameMine)sceneParams["mine"];
		response = (LomResponse<UserMineStatus>)sceneParams["response"];
		callback = (System.Action<int>)sceneParams["callback"];
		int status = response.status;
		if (status == 0)
		{
			createStartSuccessFrame();
		}
		else
		{
			string errorText;
			if (status == 1)
			{
				errorText = "该矿已经被其他公会占领！";
			}
			else if (status == 2)
			{
				errorText = "该矿的库存为空！";
				// Status 2 also sets the local mine's amount to 0 before the alert is shown.
				mine.amount = 0;
			}
			else if (status == 3)
			{
				errorText = "当前队伍无法容纳更多的工人！";
			}
			else if (status == 4)
			{
				errorText = "工人们正在休息，无法开始运送！";
			}
			else
			{
				errorText = "出错了！";
			}
			// The scene is popped first, and only then does the caller receive 0.
			Alert(errorText, new System.Action(() =>
			{
				SceneBack();
				callback(0);
			}));
		}
	}

	private void createStartSuccessFrame()
	{
		BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
		// The close button and the confirm button share this action, so either one pops the scene
		// and reports 1.
		UnityEngine.Events.UnityAction action = () =>
		{
			SceneBack();
			callback.Invoke(1);
		};
		frame.closeButton.onClick.AddListener(action);
		Button button = UiUtils.createButton(frame.gameObject, FRAME_WIDTH * 0.5f, 55f, "确定");
		button.onClick.AddListener(action);
		// The quest status becomes MineShipping as soon as the frame is built, before the player
		// confirms.
		GameUserSession.Instance.sessionUser.questStatus = QuestStatus.MineShipping;
		UserMineStatus status = response.data;
		int amount = status.amount;
		// Removes the gathered amount from the mine's stock; for example, a stock of 500 with 120
		// gathered leaves 380.
		mine.amount -= amount;
		Text center = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 300, "开始运送");
		center.fontSize = 30;
		center.color = UiUtils.ColorFromHex(0xFF330504);
		Text tips = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 230, 460, 30, "矿场的守卫说道：“大人，我卖力工作，才为您赚到这些资源。请迟点再来吧！”");
		tips.fontSize = 24;
		tips.color = UiUtils.ColorFromHex(0xFF330504);
		MineType type = mine.type;
		MineTypeAttributes mineTypeAttributes = MineTypeAttributes.For(type);
		// Personal diamond mines use the shorter template, which has no guild contribution reward
		// clause.
		string template = type == MineType.PersonalDiamond ? "收集到{0}{1}，请把这些资源运送回主城或公会据点！" : "收集到{0}{1}，请把这些资源运送回主城或公会据点，你将会获得公会贡献币奖励！";
		// {0} is filled with the gathered amount and {1} with the mine type's name.
		Text content = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 135, 380, 30, string.Format(template, amount, mineTypeAttributes.mineName));
		content.fontSize = 24;
		content.color = UiUtils.ColorFromHex(0xFF330504);
	}
}
