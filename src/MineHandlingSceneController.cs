/*
 * Builds a dialog for one mine that shows its description and stock, its occupier, and an attack
 * button and an ambush button. The caller learns the player's choice through an int callback: 0
 * when the dialog is closed, 1 or 3 after an attack, and 2 after the ambush scene finishes.
 * Attacking first asks the server, through MineDao.hasOwnMine, whether the player already holds a
 * mine. Ambushing opens MineAmbushSceneController as a child scene and passes on the mine and the
 * recharge button; that scene's completion also closes this one. If the caller marks the mine as
 * already being ambushed, the ambush button is disabled and a label is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineHandlingSceneController : BaseSceneController
{
	public Canvas canvas;
	private static readonly float FRAME_WIDTH = 600f;

	private static readonly float FRAME_HEIGHT = 350f;

	private GameMine mine;

	private RechargeButton rechargeSprite;

	private System.Action<int> callback;

	private bool isAmbushing;

	private GameUserSession session;

	private BaseDialogFrame frame;

	void Start()
	{
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		// The parameters must hold "mine", "rechargeSprite", "callback" and "isAmbushing" with
		// these types, or this code throws.
		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
		mine = (GameMine)sceneParams["mine"];
		rechargeSprite = (RechargeButton)sceneParams["rechargeSprite"];
		callback = (System.Action<int>)sceneParams["callback"];
		isAmbushing = (bool)sceneParams["isAmbushing"];
		session = GameUserSession.Instance;
		// frame
		frame = UiUtils.createBaseDialogFrame(canvas.gameObject, cameraCenterX, 
			cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
		// close button
		frame.closeButton.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.CARDPACK);
			// Closing reports 0 before the scene is popped; the attack and ambush paths pop the
			// scene first and report afterwards.
			callback(0);
			SceneBack();
		});
		// mine info
		MineType type = mine.type;
		MineTypeAttributes attr = MineTypeAttributes.For(type);
		Text mineInfo = UiUtils.createNormalText(frame.gameObject, FRAME_WIDTH * 0.5f, 270, string.Format("{0}，存量{1}", attr.mineDesc, mine.amount));
		mineInfo.color = UiUtils.ColorFromHex(0xFF330504);
		mineInfo.fontSize = 30;
		// occupier
		User owner = mine.owner;
		// owner.guild is read for every mine type, so mine.owner must not be null.
		Guild guild = owner.guild;
		// Personal diamond mines name the owner. Other mines name the owner's guild, and no
		// occupier line appears when the owner has no guild.
		if (type == MineType.PersonalDiamond)
		{
			Text occupier = UiUtils.createNormalText(frame.gameObject, FRAME_WIDTH * 0.5f, 210, string.Format("占领者：{0}", owner.name));
			occupier.color = UiUtils.ColorFromHex(0xFF330504);
			occupier.fontSize = 24;
		}
		else if (guild != null)
		{
			Text occupier = UiUtils.createNormalText(frame.gameObject, FRAME_WIDTH * 0.5f, 210, string.Format("占领公会：{0}", guild.name));
			occupier.color = UiUtils.ColorFromHex(0xFF330504);
			occupier.fontSize = 24;
		}
		// simple attack button
		Button simpleAttack = UiUtils.createButton(frame.gameObject, 200f, 100f, "攻击");
		simpleAttack.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
			// Once the server answers, the scene is popped and the callback gets 3 if the player
			// already holds a mine, or 1 if not.
			WebTransaction wt = MineDao.hasOwnMine((bool hasOwnMine) =>
			{
				SceneBack();
				if (hasOwnMine)
				{
					callback(3);
				}
				else
				{
					callback(1);
				}
			});
			LomWebHandler.handleWebTransaction(this, wt);
		});
		// ambush button
		Button ambushButton = UiUtils.createButton(frame.gameObject, 400f, 100f, "埋伏");
		ambushButton.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
			// A player without a guild may ambush only personal diamond mines; the alert keeps
			// this scene open.
			if (session.guild == null && type != MineType.PersonalDiamond)
			{
				Alert("你未加入公会，不能在此矿埋伏！");
				return;
			}
			Dictionary<string, object> ambushParams = new Dictionary<string, object>();
			ambushParams.Add("mine", mine);
			ambushParams.Add("rechargeSprite", rechargeSprite);
			// The ambush scene's bool result is ignored: any completion pops this scene and
			// reports 2.
			System.Action<bool> allCallback = (param) =>
			{
				SceneBack();
				callback(2);
			};
			ambushParams.Add("callback", allCallback);
			LomSceneManager.pushScene(this, typeof(MineAmbushSceneController), ambushParams, true);
		});
		// When isAmbushing is set, the ambush button can't be pressed and a label appears at y
		// 155, under the occupier line.
		if (isAmbushing)
		{
			ambushButton.interactable = false;
			Text ambushingText = UiUtils.createNormalText(frame.gameObject, FRAME_WIDTH * 0.5f, 155, "（埋伏中）");
			ambushingText.color = UiUtils.ColorFromHex(0xFF186AF3);
			ambushingText.fontSize = 24;
		}
	}
}
