/*
 * Shows what a quest treasure yielded and then returns to the caller. Start reads questResult,
 * isInvalidTreasure and callback from the scene params and builds one frame. The frame holds
 * either the message for an unusable resource, or the item with its amount, a message chosen by
 * the item's isInbox attribute and, optionally, guild daily task progress. On confirm, a positive
 * questResult.salary replaces the frame with a salary frame that credits diamonds before going
 * back. Otherwise the scene goes back at once. Both paths call callback(true).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Newtonsoft.Json;
using Loms;

[System.CLSCompliant(false)]
public class QuestTreasureSceneController : BaseSceneController {

	private static readonly int CARD_WIDTH = 100;
	private static readonly int CARD_HEIGHT = 150;

	public Canvas canvas;

	private static readonly float width = 600f;
	private static readonly float height = 350f;

	/// <summary>
	/// Progress text per guild resource, shown as a count out of 5.
	/// </summary>
	private static readonly string AMOUNT_FORMAT = "{0}/5";

	private static readonly string MSG1 = "找到一个宝箱，你打开宝箱，发现了一些财宝。";
	/// <summary>
	/// {0,2} right-aligns the contribution number in a width of 2; the same value fills both slots.
	/// </summary>
	private static readonly string MSG2 = "你为公会找到了一些资源，为表感谢，公会奖励了你{0,2}公会贡献币。(        +{1})";

	private static readonly string MSG_INVALID_GUILD = "找到一些资源，但你还没有加入公会。";
	private static readonly string MSG_INVALID_GUILD2 = "你的随从说道：“大人，只有公会的工匠才懂得加工这些材料，这些资源对我们毫无价值，我们唯有把它们放回原位！”";

	private static readonly string MSG_GUILD_DAILY = "你完成了公会的日常任务(每种资源收集5个)，公会支付给你{0,2}钻的报酬。(        +{1})";

	private QuestResult questResult;
	private System.Action<bool> callback;

	private void Start() {
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
		questResult = (QuestResult) sceneParams["questResult"];
		// Unboxed straight from the params, so the key must exist and hold a bool.
		bool isInvalidTreasure = (bool) sceneParams["isInvalidTreasure"];
		callback = (System.Action<bool>) sceneParams["callback"];

		BaseDialogFrame dialogFrame = UiUtils.createBaseDialogFrame(canvas.gameObject, cameraCenterX, cameraCenterY, width, height);

		// The salary-or-leave choice is made at click time from questResult.salary.
		Button confirmButton = UiUtils.createButton(dialogFrame.gameObject, width * 0.5f, 50, "确定");
		confirmButton.onClick.AddListener (() => {
			if (questResult.salary > 0) {
				Destroy(dialogFrame.gameObject);
				showPaySalaryFrame();
			} else {
				LomSceneManager.sceneBack();
				callback(true);
			}
		});

		if (isInvalidTreasure) {

			Text txt0 = UiUtils.createNormalText(dialogFrame.gameObject, width * 0.5f, 300, MSG_INVALID_GUILD);
			txt0.fontSize = 26;
			txt0.color = new Color32(51, 5, 4, 255);

			Text txt1 = UiUtils.createNormalText(dialogFrame.gameObject, width * 0.5f, 210, 490, 30, MSG_INVALID_GUILD2);
			txt1.fontSize = 24;
			txt1.color = new Color32(51, 5, 4, 255);
			txt1.horizontalOverflow = HorizontalWrapMode.Wrap;
			txt1.alignment = TextAnchor.UpperCenter;

		} else {

			float itemX = 300f;
			float itemY = 180;

			// multiplier feeds only the contribution message, while amount is the count shown.
			// E.g. a Crystal with resourceDouble and treasureItemAmount 3 gives multiplier 2 × 10
			// = 20 and amount 6.
			int multiplier = questResult.resourceDouble ? 2 : 1;
			int amount = questResult.resourceDouble ? questResult.treasureItemAmount * 2 : questResult.treasureItemAmount;
			
			TileItem item = questResult.treasureItem;
			
			GameObject itemRoot;

			if (item == TileItem.Card) {
				Card card = questResult.card;
				CardFrame cardFrame = CardFrame.Builder()
					.setController(this)
					.setContainer(dialogFrame.gameObject)
					.setX(itemX)
					.setY(itemY)
					.setWidth(CARD_WIDTH)
					.setHeight(CARD_HEIGHT)
					.setCard(card)
					.build();
				itemRoot = cardFrame.gameObject;
			} else {
				itemRoot = CommonQuestItemUtils.CreateQuestItem(item, dialogFrame.gameObject, itemX, itemY);

				float scale = 1f;
				switch (item) {
				case TileItem.Crystal:
					multiplier *= 10;
					break;
				case TileItem.PileOfDiamond:
					multiplier *= 10;
					break;
				case TileItem.Wood:
					multiplier *= 5;
					break;
				case TileItem.Mineral:
					multiplier *= 5;
					break;
				case TileItem.CoinBag:
					// Coin bags show the configured coin count per bag in place of the item
					// amount, doubled or not.
					amount = ConfigDao.getInt(QuestRewardConstants.COIN_BAG_AMOUNT);
					break;
				case TileItem.GearMaterial:
					scale = 0.65f;
					break;
				default:
					break;
				}

				RectTransform rect = itemRoot.GetComponent<RectTransform>();
				// Set for every non-card item, so the scale is 1 except for GearMaterial.
				rect.localScale = new Vector3(scale, scale, 1);
			}

			RectTransform itemRect = itemRoot.GetComponent<RectTransform>();
			// Puts the label 50 past the icon's scaled half width; e.g. width 100 at scale 0.65
			// gives 300 + 32.5 + 50 = 382.5.
			float amountX = 
				(itemX + (itemRect.sizeDelta.x * 0.5f * itemRect.localScale.x))
				+ 50;
			Text text = UiUtils.createNormalText(dialogFrame.gameObject, amountX, itemY, string.Format("×{0}", amount));
			text.fontSize = 28;
			text.color = new Color32(51, 5, 4, 255);

			TileItemAttributes attr = TileItemAttributes.For(item);
			// Inbox items get the plain treasure message; others get the guild contribution
			// message with multiplier.
			string msg = attr.isInbox ? MSG1 : string.Format(MSG2, multiplier, multiplier);
			Text text1 = UiUtils.createNormalText(dialogFrame.gameObject, width * 0.5f, 275, 450, 100, msg);
			text1.fontSize = 24;
			text1.color = new Color32(51, 5, 4, 255);

			// show contribution message
			if (!attr.isInbox) {
				// The contribution icon is added only for non-inbox items, next to that message.
				ImageUtils.UIImageFromSprite("common/common_guild_contribution", dialogFrame.gameObject, 430, 260);
			}

			// show guild resource task
			if (questResult.guildDailyTask != null) {
				showGuildResourceTask(dialogFrame);
			}
		}

		// The sound uses the same isInbox check; no sound plays for an unusable treasure.
		if (!isInvalidTreasure) {
			TileItemAttributes attr = TileItemAttributes.For(questResult.treasureItem);
			SoundEnum se = attr.isInbox ? SoundEnum.TREASURE3 : SoundEnum.TREASURE1;
			SoundManager.Instance.play (se);
		}
	}

	/// <summary>
	/// Lays out four resource icons at 0.6 scale, at x = -25 + 120k for k = 1..4 (95, 215, 335,
	/// 455). Each count sits 55 to the right, and crystal's label is shifted 6 further left with
	/// its icon 3 higher.
	/// </summary>
	private void showGuildResourceTask(BaseDialogFrame frame) {
		float offSetX = -25f;
		float baseY = 105;
		float offSetGapX = 120;
		float offSetGapX1 = 55;

		GuildDailyTask dailyTask = questResult.guildDailyTask;

		float spriteScale = 0.6f;

		// crystal
		float itemX = offSetX + offSetGapX;
		float amountX = itemX + offSetGapX1 - 6;
		GameObject item = CommonQuestItemUtils.CreateQuestItem(TileItem.Crystal, frame.gameObject, itemX, baseY + 3);
		UiUtils.SetScale(item, spriteScale);
		Text text = UiUtils.createNormalText(frame.gameObject, amountX, baseY, string.Format(AMOUNT_FORMAT, dailyTask.crystal));
		text.color = UiUtils.ColorFromHex(0xff330504);
		text.fontSize = 24;

		// diamond
		float itemX1 = offSetX + offSetGapX * 2;
		float amountX1 = itemX1 + offSetGapX1;
		GameObject item1 = CommonQuestItemUtils.CreateQuestItem(TileItem.PileOfDiamond, frame.gameObject, itemX1, baseY);
		UiUtils.SetScale(item1, spriteScale);
		Text text1 = UiUtils.createNormalText(frame.gameObject, amountX1, baseY, string.Format(AMOUNT_FORMAT, dailyTask.diamond));
		text1.color = UiUtils.ColorFromHex(0xff330504);
		text1.fontSize = 24;

		// wood
		float itemX2 = offSetX + offSetGapX * 3;
		float amountX2 = itemX2 + offSetGapX1;
		GameObject item2 = CommonQuestItemUtils.CreateQuestItem(TileItem.Wood, frame.gameObject, itemX2, baseY);
		UiUtils.SetScale(item2, spriteScale);
		Text text2 = UiUtils.createNormalText(frame.gameObject, amountX2, baseY, string.Format(AMOUNT_FORMAT, dailyTask.wood));
		text2.color = UiUtils.ColorFromHex(0xff330504);
		text2.fontSize = 24;

		// mineral
		float itemX3 = offSetX + offSetGapX * 4;
		float amountX3 = itemX3 + offSetGapX1;
		GameObject item3 = CommonQuestItemUtils.CreateQuestItem(TileItem.Mineral, frame.gameObject, itemX3, baseY);
		UiUtils.SetScale(item3, spriteScale);
		Text text3 = UiUtils.createNormalText(frame.gameObject, amountX3, baseY, string.Format(AMOUNT_FORMAT, dailyTask.mineral));
		text3.color = UiUtils.ColorFromHex(0xff330504);
		text3.fontSize = 24;
	}

	/// <summary>
	/// Diamonds are added to the session only when a button is clicked, just before leaving with
	/// true.
	/// </summary>
	private void showPaySalaryFrame() {
		DialogFrame frame = DialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, width, height);
		UnityAction okCallback = delegate {
			UserProperties uProperty = GameUserSession.Instance.userProperties;
			uProperty.diamond = uProperty.diamond + questResult.salary;

			SceneBack();
			callback(true);
		};
		
		frame.closeButton.onClick.AddListener(okCallback);
		frame.confirmButton.onClick.AddListener(okCallback);
		
		Text titleTxt = UiUtils.createNormalText(frame.gameObject, width * 0.5f, 275, "公会日常任务完成");
		titleTxt.fontSize = 26;
		titleTxt.color = UiUtils.ColorFromHex(0xff330504);

		string content = string.Format(MSG_GUILD_DAILY, questResult.salary, questResult.salary);
		Text contentText = UiUtils.createNormalText(frame.gameObject, width * 0.5f, 190, 490, 30, content);
		contentText.fontSize = 24;
		contentText.color = UiUtils.ColorFromHex(0xff330504);
		
		contentText.horizontalOverflow = HorizontalWrapMode.Wrap;
		contentText.alignment = TextAnchor.UpperCenter;

		ImageUtils.UIImageFromSprite("common/common_diamond", frame.gameObject, 425, 160);
		
	}
}
