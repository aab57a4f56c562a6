/*
 * Lets the player edit three parties of card slots by dragging cards between them and a scroll
 * zone of the cards that are in no party. Start works both as a child scene with a callback and as
 * a standalone scene that makes its own camera. It reads the party data for the current quest mode
 * and a red-envelope web result, fills the slots, draws each party's combo icons and uses three
 * toggles to decide which party frame is shown. Leaving the scene saves the parties on the server
 * and is refused when the first party has no leader. While the user guide index is 3, a two-step
 * overlay runs: the first later call to UpdateTopBar moves it from the drag hint to the
 * back-button hint, and Update lets touches reach the highlighted target through the mask.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class PartyEditSceneController : BaseSceneController
{
	public Canvas canvas;
	public Button backButton;
	public ScrollZone scrollZone;
	public Text salaryText;
	public Text partyInfoHpText;
	public Text partyInfoAtkText;
	public Text partyInfoFoodText;
	public GameObject frame1;
	public GameObject frame2;
	public GameObject frame3;
	public Toggle toggle1;
	public Toggle toggle2;
	public Toggle toggle3;
	public PartyCardSlot[] partyCardSlots1;
	public PartyCardSlot[] partyCardSlots2;
	public PartyCardSlot[] partyCardSlots3;
	public Text[] partyHpTexts;
	public Text[] partyAtkTexts;
	/// <summary>
	/// Holds one list of combo icon objects per party so that UpdatePartyFrame can destroy the old
	/// icons before drawing new ones; the lists are created in Start.
	/// </summary>
	private List<GameObject>[] comboGameObjects = new List<GameObject>[3];
	private bool isChildScene;
	private GameUserSession session;
	private SessionUser sessionUser;
	private PartyInfo partyInfo;
	private Party[] parties;
	private PartyCardChangeHandler partyCardChangeHandler;
	private System.Action<bool> callback;
	private bool userGuideStarted;
	private UserGuideMask userGuideMask;
	private Text userGuideText;
	private int userGuideStep;
	private GameObject partyEditArrow;
	private GameObject userGuidePartyEditGlove;

	void Start()
	{
		SceneBreadcrumb breadcrumb = LomSceneManager.GetCurrentBreadcrumb();
		isChildScene = breadcrumb.IsChildScene;
		if (isChildScene)
		{
			canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
			Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
			callback = (System.Action<bool>)sceneParams["callback"];
		}
		else
		{
			Instantiate(Resources.Load("Prefabs/common/MainCamera"));
		}
		session = GameUserSession.Instance;
		sessionUser = session.sessionUser;
		// The party data is looked up by the session user's current quest mode.
		partyInfo = session.partyInfoData[sessionUser.questMode];
		parties = partyInfo.parties;
		partyCardChangeHandler = canvas.gameObject.GetComponent<PartyCardChangeHandler>();
		// The web results must contain a "checkRedEnvelope" JSON entry. Status 0 stores its data
		// as the red envelope id, and any other status resets the id to 0.
		Dictionary<string, string> webResults = LomSceneManager.popWebResults();
		string checkRedEnvelopeWebResult = webResults["checkRedEnvelope"];
		LomResponse<int> checkRedEnvelopeResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelopeWebResult);
		if (checkRedEnvelopeResponse.status == 0)
		{
			session.redEnvelopeId = checkRedEnvelopeResponse.data;
		}
		else
		{
			session.redEnvelopeId = 0;
		}
		salaryText.text = sessionUser.salary.ToString();
		// userGuideStep is still 0 at this point, so this call only fills in the texts and can't
		// advance the guide.
		UpdateTopBar();
		for (int index = 0; index < 3; index++)
		{
			comboGameObjects[index] = new List<GameObject>();
		}
		scrollZone.init(this);
		//load party1
		Party party1 = parties[0];
		// Slots store a 1-based party number and grid number. The party's card array must be at
		// least as long as the slot array, and an avatar is created only for a non-null card.
		for (int i = 0; i < partyCardSlots1.Length; i++)
		{
			PartyCardSlot cardSlot = partyCardSlots1[i];
			cardSlot.tag = "Player";
			cardSlot.PartyNumber = 1;
			cardSlot.GridNumber = i + 1;
			cardSlot.controller = this;
			cardSlot.partyCardChangeHandler = partyCardChangeHandler;
			Card card = party1.partyCards[i];
			if (card != null)
			{
				CardAvatar.Create(this, cardSlot.slotGrid, 72, 66, 140, 140, card);
				cardSlot.Card = card;
			}
		}
		Party party2 = parties[1];
		//load party2
		for (int i = 0; i < partyCardSlots2.Length; i++)
		{
			PartyCardSlot cardSlot = partyCardSlots2[i];
			cardSlot.tag = "Player";
			cardSlot.PartyNumber = 2;
			cardSlot.GridNumber = i + 1;
			cardSlot.controller = this;
			cardSlot.partyCardChangeHandler = partyCardChangeHandler;
			Card card = party2.partyCards[i];
			if (card != null)
			{
				CardAvatar.Create(this, cardSlot.slotGrid, 72, 66, 140, 140, card);
				cardSlot.Card = card;
			}
		}
		Party party3 = parties[2];
		//load party3
		for (int i = 0; i < partyCardSlots3.Length; i++)
		{
			PartyCardSlot cardSlot = partyCardSlots3[i];
			cardSlot.tag = "Player";
			cardSlot.PartyNumber = 3;
			cardSlot.GridNumber = i + 1;
			cardSlot.controller = this;
			cardSlot.partyCardChangeHandler = partyCardChangeHandler;
			Card card = party3.partyCards[i];
			if (card != null)
			{
				CardAvatar.Create(this, cardSlot.slotGrid, 72, 66, 140, 140, card);
				cardSlot.Card = card;
			}
		}
		// update party  
		UpdatePartyFrame(1);
		UpdatePartyFrame(2);
		UpdatePartyFrame(3);
		// show the 1st party frame
		toggle1.onValueChanged.AddListener((on) =>
		{
			if (on)
			{
				UiUtils.SetPosition(frame1, new Vector2(184, 282));
				UiUtils.SetPosition(frame2, new Vector2(-250, 282));
				UiUtils.SetPosition(frame3, new Vector2(-250, 282));
			}
		});
		// show the 2nd party frame
		toggle2.onValueChanged.AddListener((on) =>
		{
			if (on)
			{
				UiUtils.SetPosition(frame1, new Vector2(-250, 282));
				UiUtils.SetPosition(frame2, new Vector2(184, 282));
				UiUtils.SetPosition(frame3, new Vector2(-250, 282));
			}
		});
		// show the 3rd party frame
		toggle3.onValueChanged.AddListener((on) =>
		{
			if (on)
			{
				UiUtils.SetPosition(frame1, new Vector2(-250, 282));
				UiUtils.SetPosition(frame2, new Vector2(-250, 282));
				UiUtils.SetPosition(frame3, new Vector2(184, 282));
			}
		});
		// Turning the toggle on fires its listener when the state changes, which applies the first
		// party's layout.
		toggle1.isOn = true;
		backButton.onClick.AddListener(() => SceneBackButtonClick());
		CreateNonPartyCards();
		startUserGuideIfApplicable();
	}

	private void CreateNonPartyCards()
	{
		// Adds an empty 100×60 row at the top of the scroll zone before any cards.
		GameObject tempGameObject =  new GameObject("space");
		RectTransform rectTransform = tempGameObject.AddComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(100, 60);
		scrollZone.attachRow(tempGameObject);
		
		List<Card> nonPartyCards = CardUtils.getNonPartyCards();
		for (int i=0; i<nonPartyCards.Count; i++)
		{
			Card card = nonPartyCards[i];
			partyCardChangeHandler.AddCardToScrollZone(card);
		}
		// Every non-party card is added first and the slots are sorted once at the end.
		partyCardChangeHandler.SortSlots();
	}

	public override void SceneBack()
	{
		// The first slot of the first party must hold a card; otherwise leaving is blocked with an
		// alert and nothing is saved.
		Card[] partyCards = parties[0].partyCards;
		if (partyCards[0] == null)
		{
			Alert("你必须要有一个领军人物！");
			return;
		}
		// Only after a successful save does the scene pop, the child-scene callback get true, and
		// a guide index of 3 move on to 4.
		WebTransaction wt = PartyDao.savePartiesWebTransaction(() =>
		{
			base.SceneBack();
			if (callback != null)
			{
				callback(true);
			}
			if (sessionUser.userGuideIndex == 3)
			{
				sessionUser.userGuideIndex = 4;
			}
		});
		LomWebHandler.handleWebTransaction(this, wt);
	}

	public void UpdateTopBar()
	{
		partyInfoHpText.text = partyInfo.hp.ToString();
		partyInfoAtkText.text = partyInfo.atk.ToString();
		partyInfoFoodText.text = partyInfo.food.ToString();
		// user guide
		if (sessionUser.userGuideIndex == 3)
		{
			// The guide moves to step 2 only on the first call after it has started at step 1;
			// later calls see a higher step and do nothing.
			if (userGuideStep == 1)
			{
				updateUserGuideStep();
			}
		}
	}

	public void UpdatePartyFrame(int partyNumber)
	{
		// partyNumber runs from 1 to 3 and is turned into an array index here.
		int partyIndex = partyNumber - 1;
		Party party = parties[partyIndex];
		partyHpTexts[partyIndex].text = party.hp.ToString();
		partyAtkTexts[partyIndex].text = party.atk.ToString();
		List<GameObject> comboGameObjects = this.comboGameObjects[partyIndex];
		foreach (GameObject go in comboGameObjects)
		{
			Destroy(go);
		}
		comboGameObjects.Clear();
		GameObject currentGameObject = partyNumber == 1 ? frame1 : partyNumber == 2 ? frame2 : frame3;
		// The combos are computed again and stored on the party before icons are drawn for them.
		List<ComboSkill> comboSkills = ComboSkillDao.getComboSkills(party);
		party.comboSkills = comboSkills;
		// The icons start at x 67 and step by 80, so three combos sit at 67, 147 and 227.
		float posX = 67;
		foreach (ComboSkill combo in comboSkills)
		{
			GameObject comboGameObject = LomImage.Create(this, currentGameObject, posX, 65, 60, 60, combo.icon);
			Button comboButton = comboGameObject.AddComponent<Button>();
			viewCombo(comboButton, combo);
			comboGameObjects.Add(comboGameObject);
			posX += 80;
		}
	}

	private void viewCombo(Button comboButton, ComboSkill combo)
	{
		comboButton.onClick.AddListener(() =>
		{
			Dictionary<string, object> sceneParams = new Dictionary<string, object>();
			sceneParams.Add("combo", combo);
			// If the combo scene returns a card, its template details are fetched and a card info
			// scene opens with depositable false and a callback that does nothing.
			System.Action<Card> callback = (Card card) =>
			{
				Dictionary<string, object> sceneParams1 = new Dictionary<string, object>();
				System.Action<int> callback1 = (param) =>
				{
				};
				sceneParams1.Add("depositable", false);
				sceneParams1.Add("id", card.cardTemplate.id);
				sceneParams1.Add("callback", callback1);
				WebTransaction wt1 = CardDao.getTemplateCardInfo(card.cardTemplate.id, (Card cardDetail) =>
				{
					// The "card" entry is added only after the fetch succeeds, so the card info
					// scene always receives the fetched detail.
					sceneParams1.Add("card", cardDetail);
					LomSceneManager.pushScene(this, typeof(CardInfoSceneController), sceneParams1, true);
				});
				LomWebHandler.handleWebTransaction(this, wt1);
			};
			sceneParams.Add("callback", callback);
			LomSceneManager.pushScene(this, typeof(ComboSkillSceneController), sceneParams, true);
		});
	}

	private void startUserGuideIfApplicable()
	{
		int guideIndex = sessionUser.userGuideIndex;
		// The guide overlay shows only for guide index 3; step 2 is only reached through
		// UpdateTopBar while the index is 3.
		bool shouldStartUserGuide = guideIndex == 3;
		if (shouldStartUserGuide)
		{
			userGuideMask = UserGuideMask.Create(canvas.gameObject);
		}
		else
		{
			return;
		}
		partyEditArrow = (GameObject)Instantiate(Resources.Load("Prefabs/partyedit/UserGuidePartyEditArrow"));
		// The arrow's position is read before the reparenting and set again after it, so the
		// prefab keeps its authored position under the canvas.
		Vector2 oldPosition = UiUtils.GetPosition(partyEditArrow);
		partyEditArrow.transform.SetParent(canvas.transform);
		UiUtils.SetPosition(partyEditArrow, oldPosition);
		// The touch sprite is the area where touches pass through the mask; Update checks touches
		// against it.
		userGuideMask.TouchSprite = partyEditArrow;
		userGuidePartyEditGlove = ImageUtils.UIImageFromSprite("common/common_glove", canvas.gameObject, 687, 439);
		userGuidePartyEditGlove.GetComponent<Image>().raycastTarget = false;
		// The glove moves from (687, 439) to (345, 355) in 1 unit of time, waits 1, and repeats
		// without end.
		MoveModifier gloveMoveModifier = new MoveModifier(new Vector2(687, 439), new Vector2(345, 355), 1);
		LoopModifier loopGloveMoveModifier = new LoopModifier(new SequenceModifier(null, null, new IModifier[] {gloveMoveModifier, new DelayModifier(1)}));
		ModifyableBehaviou gloveMb = userGuidePartyEditGlove.AddComponent<ModifyableBehaviou>();
		gloveMb.RegisterModifier(loopGloveMoveModifier);
		float width = 650;
		float height = 125;
		// The guide text frame is 650 wide and centred horizontally, with its centre y at half its
		// height, 62.5.
		BaseDialogFrame frame_user_guide = BaseDialogFrame.Create(canvas.gameObject, cameraCenterX, height * 0.5f, width, height, false);
		userGuideText = UiUtils.createNormalText(
			frame_user_guide.gameObject, width * 0.5f, height * 0.5f, width - 110, 30, string.Empty);
		userGuideText.horizontalOverflow = HorizontalWrapMode.Wrap;
		userGuideText.alignment = TextAnchor.MiddleLeft;
		userGuideText.color = UiUtils.ColorFromHex(0xFF330504);
		userGuideText.fontSize = 24;
		userGuideStarted = true;
		updateUserGuideStep();
	}

	private void updateUserGuideStep()
	{
		// The step starts at 0, so the first call shows step 1, the second shows step 2, and any
		// later call does nothing.
		userGuideStep += 1;
		switch (userGuideStep)
		{
			case 1:
				showUserGuideTips();
				break;
			case 2:
				Vector2 backButtonLoc = UiUtils.GetPosition(backButton.gameObject);
				// The highlight circle is placed 65 right and 66 up from the back button's
				// position, and the glove 102 right and 0.5 down from it.
				UserGuideCircle circle = UserGuideCircle.Create(canvas.gameObject, backButtonLoc.x + 65, backButtonLoc.y + 66);
				UiUtils.SetSizeDelta(circle.gameObject, new Vector2(125.4f, 113.4f));
				circle.animationCircle(0.1f);
				// Touches now pass through the mask only over the circle, and the step 1 arrow and
				// glove are then destroyed.
				userGuideMask.TouchSprite = circle.gameObject;
				UserGuideGlove.Create(canvas.gameObject, backButtonLoc.x + 30 + 72, backButtonLoc.y + 66 - 66.5f);
				showUserGuideTips();
				Destroy(partyEditArrow);
				Destroy(userGuidePartyEditGlove);
				break;
			default:
				return;
		}
	}

	private void showUserGuideTips() 
	{
		string tips = null;
		switch (userGuideStep)
		{
			case 1:
				tips = "将卡牌从卡组拖动到编队，然后松开！";
				break;
			case 2:
				tips = "点击返回按钮，编队将会自动保存！";
				break;
		}
		userGuideText.text = tips;
	}

	void Update()
	{
		// Touches are processed only after the guide has started, because before that
		// userGuideMask may be null.
		if (!userGuideStarted)
		{
			return;
		}
		Touch[] touches = InputHelper.GetTouches();
		if (touches == null)
		{
			return;
		}
		if (touches.Length == 0)
		{
			return;
		}
		Touch touch = touches[0];
		// A default-valued touch counts as no touch, so the mask keeps its current state.
		if (touch.Equals(default(Touch)))
		{
			return;
		}
		Vector2 pos = touch.position;
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint(pos);
		// The mask stops catching raycasts while the first touch is over the touch sprite, so the
		// touch reaches the target under it, and catches them again everywhere else.
		bool overlaps = isOverlap(worldPoint, userGuideMask.TouchSprite);
		if (overlaps)
		{
			userGuideMask.RaycastTarget(false);
		}
		else
		{
			userGuideMask.RaycastTarget(true);
		}
	}
}
