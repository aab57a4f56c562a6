/*
 * Shows the current quest mode's three parties with their HP and ATK totals and card avatars, and
 * leads to party editing, card upgrade or back. Start reads the breadcrumb and scene params,
 * stores the red envelope check in the session, gives each frame slot its party number, draws once
 * through updateScene and wires the buttons. updateScene destroys the avatars it made before and
 * rebuilds them, so the edit scene's callback can call it again. SceneBack stays here while the
 * first party has no first card; otherwise it saves the parties and leaves only in the save
 * callback. When the user guide index is below 5, a tutorial overlay is built, and Update then
 * toggles the mask's raycast blocking on each touch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class PartySceneController : BaseSceneController
{
	public Canvas canvas;
	public Button partyEditButton;
	public Button upgradeButton;
	public Button backButton;
	public GameObject partyFrameGrid1;
	public GameObject partyFrameGrid2;
	public GameObject partyFrameGrid3;

	/// <summary>
	/// When true, the canvas sorts at the loading layer order and the caller's callback is read
	/// from scene params; when false, a main camera prefab is created instead.
	/// </summary>
	bool isChildScene;

	public Text salaryText;
	public Text partyInfoHpText;
	public Text partyInfoAtkText;
	public Text partyInfoFoodText;
	public Text partyHpText1;
	public Text partyAtkText1;
	public Text partyHpText2;
	public Text partyAtkText2;
	public Text partyHpText3;
	public Text partyAtkText3;
	GameUserSession session;
	SessionUser sessionUser;
	PartyInfo partyInfo;
	Party[] parties;
	/// <summary>
	/// Set only from the child-scene params; invoked with true after the parties are saved on back,
	/// and stays null otherwise.
	/// </summary>
	Action<bool> callback;
	/// <summary>
	/// Read by Update; only the this.userGuideStarted assignment in startUserGuideIfApplicable sets
	/// it, not the local of the same name there.
	/// </summary>
	bool userGuideStarted;
	UserGuideMask userGuideMask;

	/// <summary>
	/// Avatars made by updatePartyCards; destroyed and cleared at the start of each updateScene so
	/// redraws do not stack copies.
	/// </summary>
	List<GameObject> addedCardObjects = new List<GameObject>();

	void Start()
	{
		SceneBreadcrumb breadcrumb = LomSceneManager.GetCurrentBreadcrumb();
		isChildScene = breadcrumb.IsChildScene;
		if (isChildScene)
		{
			canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

			Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
			if (sceneParams.ContainsKey("callback"))
			{
				callback = (System.Action<bool>)sceneParams["callback"];
			}
		}
		else
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/MainCamera"));
		}

		session = GameUserSession.Instance;
		sessionUser = session.sessionUser;
		partyInfo = session.partyInfoData[sessionUser.questMode];
		parties = partyInfo.parties;


		// The web results must hold a checkRedEnvelope entry, or the indexer throws; status 0
		// keeps the returned id, any other status stores 0.
		Dictionary<string, string> results = LomSceneManager.popWebResults();
		string checkRedEnvelope = results["checkRedEnvelope"];
		LomResponse<int> redEnveLopeResp = Newtonsoft.Json.JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelope);
		if (redEnveLopeResp.status == 0)
		{
			session.redEnvelopeId = redEnveLopeResp.data;
		}
		else
		{
			session.redEnvelopeId = 0;
		}

		salaryText.text = sessionUser.salary.ToString();

		// Needs at least three parties; each grid's parent carries the PartyFrameSlot that
		// receives the party number.
		initPartyFrameSlot(parties[0], partyFrameGrid1);
		initPartyFrameSlot(parties[1], partyFrameGrid2);
		initPartyFrameSlot(parties[2], partyFrameGrid3);

		this.updateScene();

		partyEditButton.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
			if (isChildScene)
			{
				Dictionary<string, object> sceneParams = new Dictionary<string, object>();
				// As a child scene, the edit scene gets a callback that redraws this scene on
				// return; its bool argument is ignored.
				Action<bool> callback = (param) =>
				{
					this.updateScene();
				};
				sceneParams.Add("callback", callback);
				LomSceneManager.pushScene(this, typeof(PartyEditSceneController), sceneParams, true);
			}
			else
			{
				LomSceneManager.pushScene(this, typeof(PartyEditSceneController));
			}
		});

		// Outside Main quest mode the upgrade button is made invisible and non-interactable; its
		// listener is still added.
		if (sessionUser.questMode != QuestMode.Main)
		{
			UiUtils.SetAlpha(upgradeButton.gameObject, 0);
			upgradeButton.interactable = false;
		}
		upgradeButton.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
			LomSceneManager.pushScene(this, typeof(CardUpgradeSceneController));
		});
		backButton.onClick.AddListener(() => SceneBackButtonClick());

		startUserGuideIfApplicable();
	}

	// 更新画面
	void updateScene()
	{
		// 队伍HP/ATK
		partyInfoHpText.text = partyInfo.hp.ToString();
		partyInfoAtkText.text = partyInfo.atk.ToString();
		partyInfoFoodText.text = partyInfo.food.ToString();

		partyHpText1.text = parties[0].hp.ToString();
		partyAtkText1.text = parties[0].atk.ToString();
		partyHpText2.text = parties[1].hp.ToString();
		partyAtkText2.text = parties[1].atk.ToString();
		partyHpText3.text = parties[2].hp.ToString();
		partyAtkText3.text = parties[2].atk.ToString();

		foreach (GameObject cardObject in addedCardObjects)
		{
			UnityEngine.Object.Destroy(cardObject);
		}
		addedCardObjects.Clear();


		updatePartyCards(parties[0], partyFrameGrid1);
		updatePartyCards(parties[1], partyFrameGrid2);
		updatePartyCards(parties[2], partyFrameGrid3);
	}

	void initPartyFrameSlot(Party party, GameObject partyFrameGrid)
	{
		PartyFrameSlot slot = partyFrameGrid.transform.parent.GetComponent<PartyFrameSlot>();
		slot.SlotNumber = party.partyNumber;
	}

	void updatePartyCards(Party party, GameObject partyFrameGrid)
	{
		// Each card slot advances x by 153 even when empty, so gaps keep their place: slots 0, 1,
		// 2 sit at x 82, 235 and 388.
		float x = 82;

		foreach (Card card in party.partyCards)
		{
			if (card != null)
			{
				var cardAvatar = CardAvatar.Create(this, partyFrameGrid, x, 74f, 135f, 135f, card);
				// Moving the avatar to first sibling draws it behind the grid's other children.
				cardAvatar.transform.SetAsFirstSibling();

				addedCardObjects.Add(cardAvatar.gameObject);
			}

			x += 153;
		}
	}

	public override void SceneBack()
	{
		Card[] cards = parties[0].partyCards;
		// The first party's first card must exist before leaving.
		if (cards[0] == null)
		{
			Alert("你必须要有一个领军人物！");
		}
		else
		{
			// base.SceneBack and the callback run only once the save transaction calls back.
			var wt = PartyDao.savePartiesWebTransaction(() =>
			{
				base.SceneBack();
				if (callback != null)
				{
					callback(true);
				}
			});

			LomWebHandler.handleWebTransaction(this, wt);
		}
	}

	// 判断是否开启新手引导
	void startUserGuideIfApplicable()
	{
		int index = sessionUser.userGuideIndex;

		// Indices 0 to 4 start the guide; index 3 points at the edit button, every other one at
		// the back button.
		bool userGuideStarted = index < 5;
		if (userGuideStarted)
		{
			userGuideMask = UserGuideMask.Create(canvas.gameObject);
		}
		else
		{
			return;
		}

		Button button = index == 3 ? partyEditButton : backButton;
		var position = UiUtils.GetPosition(button.gameObject);

		// The circle is placed 65 right and 66 up from the button position; its GameObject becomes
		// the mask's touch area.
		var circle = UserGuideCircle.Create(canvas.gameObject, position.x + 65.0f, position.y + 66.0f);
		UiUtils.SetSizeDelta(circle.gameObject, new Vector2(125.4f, 113.4f));
		circle.animationCircle(0.1f);
		userGuideMask.TouchSprite = circle.gameObject;

		// The glove sits at x + 102 and y - 0.5 relative to the button position.
		UserGuideGlove.Create(canvas.gameObject, position.x + 30.0f + 72.0f, position.y + 66.0f - 66.5f);

		this.userGuideStarted = true;

		// 展示userGuide提示
		showUserGuideTips();
	}

	// 展示新手引导提示
	void showUserGuideTips()
	{
		string tips;
		switch (sessionUser.userGuideIndex)
		{
			case 3:
				tips = "点击编队按钮！";
				break;
			default:
				tips = "点击返回按钮！";
				break;
		}

		var width = 650;
		var height = 125;
		// The 650 by 125 frame is centred horizontally with its centre at y 62.5; the text is
		// centred in it, 540 wide.
		var frame = BaseDialogFrame.Create(canvas.gameObject, BaseSceneController.cameraCenterX, height * 0.5f, width, height, false);
		var text = UiUtils.createNormalText(frame.gameObject, width * 0.5f, height * 0.5f, width - 110, 30, tips);
		text.horizontalOverflow = HorizontalWrapMode.Wrap;
		text.alignment = TextAnchor.MiddleLeft;
		text.color = UiUtils.ColorFromHex (0xff330504);
		text.fontSize = 24;
	}

	void Update()
	{
		if (userGuideStarted)
		{
			Touch[] touches = InputHelper.GetTouches();
			if (touches != null && touches.Length > 0)
			{
				Touch touch = touches[0];
				// A touch on the guide circle turns off the mask's raycast so the button below
				// gets the tap; a touch anywhere else keeps the mask blocking.
				if (!touch.Equals(default(Touch)))
				{
					Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
					if (!isOverlap(touchPos, userGuideMask.TouchSprite))
					{
						userGuideMask.RaycastTarget(true);
					}
					else
					{
						userGuideMask.RaycastTarget(false);
					}
				}
			}
		}
	}
}
