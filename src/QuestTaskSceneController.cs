/*
 * Plays the first scene of the current quest task's story as a sequence of dialog frames, one per
 * click. Start copies that scene's dialogs into a queue, and displayNextDialog takes one at a
 * time. A dialog may first start an NPC battle through a pushed PreBattleSceneController, or show
 * a chain of item reward frames through displayItems; both paths return to displayNextDialog. When
 * the queue is empty, completeScene reports to the server, and afterCompleteScene drops the
 * finished scene and either finishes the task or goes back. The callback from the scene params
 * gets true when the scene completes and false when the battle is lost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Newtonsoft.Json;
using Loms;

[System.CLSCompliant(false)]
public class QuestTaskSceneController : BaseSceneController {

	/// <summary>
	/// Dialog frame size used for every story dialog.
	/// </summary>
	private static readonly float FRAME_WIDTH = 600f;
	private static readonly float FRAME_HEIGHT = 300f;

	/// <summary>
	/// Size of the card frame drawn when a reward item is a card.
	/// </summary>
	private static readonly int CARD_WIDTH = 100;
	private static readonly int CARD_HEIGHT = 150;

	public Canvas canvas;

	/// <summary>
	/// Called with true once the scene is completed and with false after a lost NPC battle, always
	/// after SceneBack.
	/// </summary>
	private System.Action<bool> callback;

	private QuestStory story;
	/// <summary>
	/// Dialogs still to show for the current scene; filled once in Start and drained by
	/// displayNextDialog.
	/// </summary>
	private Queue<StoryDialog> dialogs = new Queue<StoryDialog>();

	private void Start() {
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

		// The params must hold a "callback" of type Action<bool>, or the key lookup or cast
		// throws.
		Dictionary<string, object> dict = LomSceneManager.popSceneParams();
		callback = (System.Action<bool>) dict["callback"];

		// Only storyScenes[0] is played per visit; an empty list makes the index throw.
		story = QuestTaskDao.TASK.questStory;
		
		List<StoryScene> storyScenes = story.storyScenes;
		StoryScene scene = storyScenes[0];
		
		foreach(StoryDialog dialog in scene.dialogs) {
			dialogs.Enqueue(dialog);
		}
		// Starts the chain; if the scene has no dialogs this goes straight to completeScene.
		displayNextDialog();

	}

	/// <summary>
	/// Shows the next queued dialog, or completes the scene when none are left; each later call
	/// comes from a button click or a battle result.
	/// </summary>
	private void displayNextDialog() {
		if (dialogs.Count == 0) {
			completeScene();
			return;
		}
		StoryDialog dialog = dialogs.Dequeue();

		// cache some useful information
		Card speakingCard = dialog.speakingCard;
		StoryDialog.SpeakerType speakerType = dialog.speakerType;
		User npc = dialog.npc;
		List<StoryDialogItem> items = dialog.items;

		// Declared before the delegate so the closure sees the frame assigned further down.
		GameObject dialogFrameObject = null;

		// Shared by the close and confirm buttons, so either one advances. An NPC takes priority:
		// its items are shown only after a won battle. Without an NPC, items are shown next, and
		// plain dialogs move straight on.
		UnityAction dialogComfirmClick = delegate {
			if (npc != null) {
				// if it has a npc, start a battle
				Destroy(dialogFrameObject);
				npcBattle(npc, items);
			} else if (items != null && items.Count > 0) {
				// if it has a item to give, display the item
				displayItems(items, 0);
			} else {
				displayNextDialog();
			}
		};

		// System speakers get a plain text frame; any other speaker type uses speakingCard for the
		// hero frame, so it must be non-null there.
		if (speakerType == StoryDialog.SpeakerType.System) {

			TextDialogFrame frame = TextDialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, dialog.content);
			dialogFrameObject = frame.gameObject;
			frame.closeButton.onClick.AddListener(dialogComfirmClick);
			frame.confirmButton.onClick.AddListener(dialogComfirmClick);

		} else {

			HeroDialogFrame frame = HeroDialogFrame.Create(this, canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, speakingCard, speakingCard.name, dialog.content);
			dialogFrameObject = frame.gameObject;
			frame.closeButton.onClick.AddListener(dialogComfirmClick);
			frame.confirmButton.onClick.AddListener(dialogComfirmClick);

		}


	}

	/// <summary>
	/// afterCompleteScene runs only from the transaction's success delegate, so local state changes
	/// only after the server accepts completion.
	/// </summary>
	private void completeScene() {

		WebTransaction t = QuestTaskDao.completeScene(this , delegate {
			afterCompleteScene();
		});

		LomWebHandler.handleWebTransaction(this, t);
	}

	private void afterCompleteScene() {
		List<StoryScene> scenes = story.storyScenes;
		// Drops the finished scene locally so the next visit plays the following one; e.g. 3
		// scenes leave 2 and return with true, while the last one leaves 0 and marks the task
		// Finished.
		scenes.RemoveAt(0);

		if (scenes.Count == 0) {
			QuestTaskDao.TASK.status = UserTaskStatus.Finished;
			showTaskCompleteDialog();
		} else {
			
			SceneBack();
			
			callback(true);

		}
	}

	/// <summary>
	/// Shown only after the last scene; either button leaves the scene and reports true.
	/// </summary>
	private void showTaskCompleteDialog() {
		string msg = "任务完成了！请回到城堡的领路人那里领取奖励吧！";

		TextDialogFrame frame = TextDialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, 600f, 300f, msg);
		UnityAction comfirmClick = delegate {
			SceneBack();
			callback(true);

		};
		frame.closeButton.onClick.AddListener(comfirmClick);
		frame.confirmButton.onClick.AddListener(comfirmClick);


	}

	/// <summary>
	/// Loads the NPC's party info, then pushes the pre-battle scene with the opponent, its party,
	/// BattleType.Task and a result callback.
	/// </summary>
	private void npcBattle(User npc, List<StoryDialogItem> items) {

		WebTransaction t = PartyDao.userPartiesWebTransaction(npc.id, delegate(PartyInfo partyInfo) {

			
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("rightPlayer", npc);
			dict.Add("rightPartyInfo", partyInfo);
			dict.Add("battleType", BattleType.Task);
			
			// define a call back when battle result get back
			System.Action<int> call = delegate (int param) {
				// Only STATUS_WIN continues the story; any other result leaves with false and
				// drops the remaining queued dialogs.
				if (param == BattleResult.STATUS_WIN) {
					
					// if it has a item to give, display the item
					if (items != null && items.Count > 0) { 
						displayItems(items, 0);
					} else {
						displayNextDialog();
					}
					
				} else {
					SceneBack();
					callback(false);
				}
			};
			dict.Add("callback", call);

			
			LomSceneManager.pushScene(this, typeof(PreBattleSceneController), dict, true);
		});

		LomWebHandler.handleWebTransaction(this, t);
	} 

	/// <summary>
	/// Shows one reward frame for items[currentIndex] and recurses by index on dismissal. For 2
	/// items, index 0 leads to 1, and next == 2 returns to displayNextDialog. items must be
	/// non-empty.
	/// </summary>
	private void displayItems(List<StoryDialogItem> items, int currentIndex) {
		DialogFrame frame = DialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, 600, 350);

		UnityAction dismissDialog = delegate {
			Destroy(frame.gameObject);
			var next = currentIndex + 1;
			if (next == items.Count) {
				displayNextDialog();
			} else {
				displayItems(items, next);
			}
		};

		frame.closeButton.onClick.AddListener(dismissDialog);
		frame.confirmButton.onClick.AddListener(dismissDialog);
		

		Text helpTxt = UiUtils.createNormalText(frame.gameObject, 300, 275, "获得物品！");
		helpTxt.fontSize = 26;
		helpTxt.color = UiUtils.ColorFromHex(0xff330504);


		float itemX = 300f;
		float itemY = 180;

		StoryDialogItem item = items[currentIndex];
		StoryDialogItem.StoryDialogItemType type = item.type;
		

		// For cards the amount label sits at the card's right edge, itemX + CARD_WIDTH = 400.
		float amountX = itemX + CARD_WIDTH;

		if (type == StoryDialogItem.StoryDialogItemType.Card) {

			Card card = item.card;
			CardFrame.Builder()
				.setController(this)
				.setContainer(frame.gameObject)
				.setX(itemX)
				.setY(itemY)
				.setWidth(CARD_WIDTH)
				.setHeight(CARD_HEIGHT)
				.setCard(card)
				.build();

		} else {

			// Non-card rewards are added to the cached session values when the frame is shown, not
			// when it is dismissed.
			UserProperties uProperty = GameUserSession.Instance.userProperties;
			UserStoreroom uStoreroom = GameUserSession.Instance.userStoreroom;

			TileItem tileItem;
			float scale = 1;
			switch (type) {
			case StoryDialogItem.StoryDialogItemType.Stamina:
				tileItem = TileItem.Stamina;
				uProperty.stamina = uProperty.stamina + item.amount;
				break;
			case StoryDialogItem.StoryDialogItemType.ArenaTicket:
				tileItem = TileItem.Ticket;
				break;
			case StoryDialogItem.StoryDialogItemType.CoinBag:
				tileItem = TileItem.CoinBag;
				// Coins equal the configured per-bag amount times the bag count; e.g. a config of
				// 1000 and amount 3 adds 3000.
				uProperty.coin = 
					uProperty.coin + 
					ConfigDao.getInt(QuestRewardConstants.COIN_BAG_AMOUNT) * item.amount;
				break;
			case StoryDialogItem.StoryDialogItemType.SummonStone:
				tileItem = TileItem.SummonStone;
				uProperty.summonStone = 
					uProperty.summonStone + item.amount;
				break;
			case StoryDialogItem.StoryDialogItemType.SummonCharm:
				tileItem = TileItem.SummonCharm;
				uProperty.summonCharm = 
					uProperty.summonCharm + item.amount;
				break;
			case StoryDialogItem.StoryDialogItemType.Diamond:
				tileItem = TileItem.Diamond;
				uProperty.diamond = 
					uProperty.diamond + item.amount;
				break;
			case StoryDialogItem.StoryDialogItemType.ContinuousWin:
				tileItem = TileItem.ContinuousWin;
				break;
			case StoryDialogItem.StoryDialogItemType.GearMaterial:
				tileItem = TileItem.GearMaterial;
				uStoreroom.gearMaterial = 
					uStoreroom.gearMaterial + item.amount;
				// These item icons are drawn at half size.
				scale = 0.5f;
				break;
			case StoryDialogItem.StoryDialogItemType.DungeonKey:
				tileItem = TileItem.DungeonKey;
				uStoreroom.dungeonKey = 
					uStoreroom.dungeonKey + item.amount;
				scale = 0.5f;
				break;
			default:
				tileItem = TileItem.Stamina;
				uStoreroom.stamina = 
					uStoreroom.stamina + item.amount;
				break;
			}

			GameObject itemRoot = CommonQuestItemUtils.CreateQuestItem(tileItem, frame.gameObject, itemX, itemY);
			if (scale != 1) {
				UiUtils.SetScale(itemRoot, scale);
			}

			RectTransform itemRect = itemRoot.GetComponent<RectTransform>();
			// Places the label after the scaled icon width; e.g. sizeDelta.x 120 at scale 0.5
			// gives 300 + 60 = 360.
			amountX = itemX + itemRect.sizeDelta.x * itemRect.localScale.x;

		}


		// Shows item.amount as given, so for coin bags it is the bag count, not the coin total.
		Text text = UiUtils.createNormalText(frame.gameObject, amountX, itemY, string.Format("× {0}", item.amount));
		text.fontSize = 28;
		text.color = UiUtils.ColorFromHex(0xff330504);

		// Played once for each reward frame.
		SoundManager.Instance.play (SoundEnum.TREASURE3);
	}

}
