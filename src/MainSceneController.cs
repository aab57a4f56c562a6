using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// Town hub screen. It maps touches on building sprites to other screens, shows notices or task
/// guidance, and runs the first guide steps.
/// </summary>
[CLSCompliant(false)]
public class MainSceneController : BaseSceneController
{
	public GameObject gate, arena, hotel, trainingCamp, guild, summonStone, mailBox, storeroom;
	public Button smallMsgSprite;
	public GameObject mainPlayerInfo;
	public GameObject staminaBox;
	public Canvas canvas;
	
	private SmallChatRoom smallChatRoom;
	private GameObject smallMsgNewSprite;

	private UserNoticeInfo userNoticeInfo;

    GameUserSession session;
    SessionUser sessionUser;
    bool userGuideStarted = false;
    UserGuideMask userGuideMask;
    CommonStick staminBar;
    public RechargeButton rechargeSprite;

    void Start()
    {
		//check mails
		Dictionary<string, string> webResults = LomSceneManager.popWebResults();

		string jsonEnsemble = webResults[WebRQ.DEFAULT_KEY];
		MailUnreadCounts response = JsonConvert.DeserializeObject<MailUnreadCounts> (jsonEnsemble);
		displayMailUnreadSize (response);

		smallMsgSprite.onClick.AddListener(delegate()
		{
			if (userNoticeInfo != null && userNoticeInfo.notices.Count > 0)
			{
				displayNotice(userNoticeInfo);
			}
			else
			{
				displayMessage();
			}
		});
		smallMsgNewSprite = smallMsgSprite.transform.Find("smallMsgNewSprite").gameObject;

        session = GameUserSession.Instance;
        sessionUser = session.sessionUser;
        // Takes the first card of the first main-quest party. It assumes at least one party and
        // one card slot exist.
        Card card = session.partyInfoData[QuestMode.Main].parties[0].partyCards[0];
        if (card != null)
        {
            CardAvatar avatar = CardAvatar.Create(this, canvas.gameObject, 63,
                cameraHeight - 65, 90, 90, card);
            avatar.transform.SetAsFirstSibling();
            //remove default action(selectComp)
            avatar.button.onClick.RemoveAllListeners();
            avatar.button.onClick.AddListener(delegate {
                LomSceneManager.pushScene(this, typeof(PlayerInfoSceneController));
            });
        }

        int staminaMax = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);

        staminBar = CommonStick.Create(staminaBox, 91, 17, staminaMax, CommonStick.CommonStickType.MainStamina);
        RectTransform staminaBarRT = staminBar.GetComponent<RectTransform>();
        staminaBarRT.localScale = new Vector3(0.75f, 0.55f, 1f);
        UiUtils.SetScale(staminBar.valueText.gameObject, 1.5f);
        staminBar.setValueImmediately(session.userProperties.stamina);
        smallChatRoom = SmallChatRoom.Create(this, canvas.gameObject);
        ChatRoomEngine.smallChatRoom = smallChatRoom;

		//red envelope id
		string redenvelopeJson = webResults ["checkRedEnvelope"];
		LomResponse<int> lomResponse = JsonConvert.DeserializeObject<LomResponse<int>>(redenvelopeJson);
		
		if (lomResponse.status == 0) {
			session.redEnvelopeId = lomResponse.data;
		} else {
			session.redEnvelopeId = 0;
		}

		updateScene();
    }
    
    void updateScene()
    {
		QuestTask task = QuestTaskDao.TASK;

		// Not-started and finished tasks open task guidance directly. Ended tasks fetch notices
		// instead, and those notices only pop up when some are unread.
		if (task.status == UserTaskStatus.Ready || task.status == UserTaskStatus.Finished)
		{
			displayMessage();
		}
		else if (task.status == UserTaskStatus.End)
		{
			WebTransaction tx = NoticeDao.getUserNoticeInfo(delegate(UserNoticeInfo userNoticeInfo)
			{
				this.userNoticeInfo = userNoticeInfo;
				if (userNoticeInfo.unreadSize > 0)
				{
					UiUtils.SetAlpha(smallMsgNewSprite, 1);
					displayNotice(userNoticeInfo);
				}
			});
			LomWebHandler.handleWebTransaction(this, tx);
		}

		startUserGuideIfApplicable();
    }

	private void displayNotice(UserNoticeInfo userNoticeInfo)
	{
		// Always opens the first notice. The caller must make sure notices is not empty.
		WebTransaction tx = NoticeDao.get(userNoticeInfo.notices[0].id, delegate(Notice noticeDetail)
		{
			UiUtils.SetAlpha(smallMsgSprite.GetComponent<Image>(), 0);
			var dataMap = new Dictionary<string, object>();
			dataMap.Add("index", 0);
			dataMap.Add("notice", noticeDetail);
			dataMap.Add("simpleMode", false);
			dataMap.Add("userNoticeInfo", userNoticeInfo);
			Action callback = delegate()
			{
				UiUtils.SetAlpha(smallMsgSprite.GetComponent<Image>(), 1);

				if (userNoticeInfo.unreadSize > 0)
				{
					UiUtils.SetAlpha(smallMsgNewSprite, 1);
				}
				else
				{
					UiUtils.SetAlpha(smallMsgNewSprite, 0);
				}
			};
			dataMap.Add("callback", callback);
			LomSceneManager.pushScene(this, typeof(NoticeSceneController), dataMap, true);
		});
		LomWebHandler.handleWebTransaction(this, tx);
	}

    private void displayMessage()
    {
		UiUtils.SetAlpha(smallMsgSprite.GetComponent<Image>(), 0);
		QuestTask task = QuestTaskDao.TASK;
		// Closing the guide screen reruns updateScene, so guidance keeps chaining while the task
		// stays not started or finished.
		Action taskGuideCallback = delegate()
		{
			UiUtils.SetAlpha(smallMsgSprite.GetComponent<Image>(), 1);
			updateScene();
		};

		if (task.status == UserTaskStatus.Finished)
		{
			WebTransaction tx = QuestTaskDao.getTaskReward(task.questStory.id, delegate(List<Reward> rewards)
			{
				var dataMap = new Dictionary<string, object>();
				dataMap.Add("rewards", rewards);
				dataMap.Add("callback", taskGuideCallback);
				LomSceneManager.pushScene(this, typeof(TaskGuideSceneController), dataMap, true);
				 // Rewards are applied to the local session as the guide screen opens, so the
				 // hub's values update without a new fetch.
				 updateRewards(rewards);
			});
			LomWebHandler.handleWebTransaction(this, tx);
		}
		else
		{
			var dataMap = new Dictionary<string, object>();
			dataMap.Add("callback", taskGuideCallback);
			LomSceneManager.pushScene(this, typeof(TaskGuideSceneController), dataMap, true);
		}
    }

    // Update is called once per frame
    void Update()
    {
        Touch[] touches = InputHelper.GetTouches();
        if (touches != null && touches.Length > 0)
        {
            Touch touch = touches[0];
            // A default Touch is treated as no input.
            if (!touch.Equals(default(Touch)))
            {
                Vector3 po = Camera.main.ScreenToWorldPoint(touch.position);
                // While a guide step runs, only touches on the highlighted sprite get through. Any
                // other touch turns the mask's raycast blocking back on and is ignored.
                if (userGuideStarted)
                {
                    if (isOverlap(po, userGuideMask.TouchSprite))
                    {
                        userGuideMask.RaycastTarget(false);
                    }
                    else
                    {
                        userGuideMask.RaycastTarget(true);
                        return;
                    }
                }

                // Touches over the small chat room are left to it and never reach the buildings.
                if (isOverlap(po, smallChatRoom.gameObject))
                {
                    return;
                }
                // Began only highlights a building. Ended clears every highlight and opens the
                // screen under the finger, so lifting the finger elsewhere opens nothing.
                if (touch.phase == TouchPhase.Began)
                {
                    if (isOverlap(po, gate))
                    {
                        focus(gate);
                        return;
                    }
                    else if (isOverlap(po, arena))
                    {
                        focus(arena);
                        return;
                    }
                    else if (isOverlap(po, hotel))
                    {
                        focus(hotel);
                        return;
                    }
                    else if (isOverlap(po, trainingCamp))
                    {
                        focus(trainingCamp);
                        return;
                    }
                    else if (isOverlap(po, guild))
                    {
                        focus(guild);
                        return;
                    }
                    else if (isOverlap(po, summonStone))
                    {
                        focus(summonStone);
                        return;
                    }
                    else if (isOverlap(po, mailBox))
                    {
                        focus(mailBox);
                        return;
                    }
                    else if (isOverlap(po, storeroom))
                    {
                        focus(storeroom);
                        return;
                    }
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    resetFocus();
                    if (isOverlap(po, gate))
                    {
                        StartQuest();
                        return;
                    }
                    else if (isOverlap(po, arena))
                    {
                        LomSceneManager.pushScene(this, typeof(ArenaListSceneController));
                        return;
                    }
                    else if (isOverlap(po, hotel))
                    {
                        LomSceneManager.pushScene(this, typeof(HotelSceneController));
                        return;
                    }
                    else if (isOverlap(po, trainingCamp))
                    {
                        LomSceneManager.pushScene(this, typeof(PartySceneController));
                        return;
                    }
                    else if (isOverlap(po, guild))
                    {
                        LomSceneManager.pushScene(this, typeof(GuildSceneController));
                        return;
                    }
                    else if (isOverlap(po, summonStone))
                    {
                        LomSceneManager.pushScene(this, typeof(SummonSceneController));
                        return;
                    }
                    else if (isOverlap(po, mailBox))
                    {
                        LomSceneManager.pushScene(this, typeof(MailSceneController));
                        return;
                    }
                    else if (isOverlap(po, storeroom))
                    {
                        var dataMap = new Dictionary<string, object>();
                        dataMap.Add("version", "35");
                        LomSceneManager.pushScene(this, typeof(StoreroomSceneController), dataMap, false);
                        return;
                    }
                }
            }
        }
    }

    void StartQuest()
    {
        WebTransaction transaction = QuestDao.start(delegate(LomResponse<User> response)
        {
            // Guide step 4 asks the player to tap the gate. Starting a quest moves the guide to 5,
            // which ends the hub guide.
            if (sessionUser.userGuideIndex == 4)
            {
                sessionUser.userGuideIndex = 5;
            }
            LomSceneManager.pushScene(this, typeof(QuestSceneController));
        });
        LomWebHandler.handleWebTransaction(this, transaction);
    }

    void focus(GameObject entry)
    {
        UiUtils.SetAlpha(entry, 1);
    }

    void unfocus(GameObject entry)
    {
        UiUtils.SetAlpha(entry, 0);
    }

    void resetFocus()
    {
        unfocus(gate);
        unfocus(arena);
        unfocus(hotel);
        unfocus(trainingCamp);
        unfocus(guild);
        unfocus(summonStone);
        unfocus(mailBox);
        unfocus(storeroom);
    }

    void startUserGuideIfApplicable()
    {
        QuestTask task = QuestTaskDao.TASK;
        if (task.status != UserTaskStatus.Started)
        {
            return;
        }
        int currentGuide = sessionUser.userGuideIndex;
        // Guides 1 to 4 run on the hub. Any index of 5 or more leaves the mask out and touches
        // unrestricted.
        userGuideStarted = currentGuide < 5;
        if (userGuideStarted)
        {
            userGuideMask = UserGuideMask.Create(canvas.gameObject);
        }
        switch (currentGuide)
        {
            //guide 1, focus on gate
            case 1:
                userGuideMask.TouchSprite = gate;
                startUserGuide(currentGuide);
                UserGuideGlove.Create(canvas.gameObject, 490, 330);
                break;
            //guide 2, focus on storeroom
            case 2:
                userGuideMask.TouchSprite = storeroom;
                startUserGuide(currentGuide);
                UserGuideGlove.Create(canvas.gameObject, 135, 130);
                break;
            //guide 3, focus on trainingCamp
            case 3:
                userGuideMask.TouchSprite = trainingCamp;
                startUserGuide(currentGuide);
                UserGuideGlove.Create(canvas.gameObject, 790, 115);
                break;
            //guide 4, focus on gate
            case 4:
                userGuideMask.TouchSprite = gate;
                startUserGuide(currentGuide);
                UserGuideGlove.Create(canvas.gameObject, 490, 330);
                break;
            default:
                break;
        }
    }

    void startUserGuide(int currentGuide)
    {
        string message;
        switch (currentGuide)
        {
            case 1:
                message = "点击出城，开始执行任务！";
                break;
            case 2:
                message = "想要打败强大的敌人，我们首先需要组建一支更强大的队伍！点击仓库提取我们刚刚获得的卡牌！";
                break;
            case 3:
                message = "点击训练营，将我们的新英雄编入队伍！";
                break;
            case 4:
                message = "点击出城，开始执行任务！";
                break;
            default:
                message = null;
                break;
        }
        float w = 650;
        float h = 125;
        // The dialog sits at the bottom centre. Its y is half its height, so 125 * .5 = 62.5 keeps
        // its lower edge at the screen bottom.
        BaseDialogFrame dialogFrame = BaseDialogFrame.Create(canvas.gameObject,
            cameraCenterX, h * .5f, w, h, false);
        Text noticeText = UiUtils.createNormalText(dialogFrame.gameObject, w * .5f, h * .5f,
            w - 110, 30, message);
        noticeText.horizontalOverflow = HorizontalWrapMode.Wrap;
        noticeText.alignment = TextAnchor.MiddleLeft;
        noticeText.color = UiUtils.ColorFromHex(0xFF330504);
        noticeText.fontSize = 24;
    }

	private void displayMailUnreadSize(MailUnreadCounts mailUnreadCounts) {
		// The red spot and number appear only when the total unread count is above zero. Nothing
		// removes them later in this scene.
		int size = mailUnreadCounts.size;
		if (size>0) {
			GameObject gameObject = ImageUtils.UIImageFromSprite ("mail/mail_red_spot");
			gameObject.transform.SetParent (canvas.gameObject.transform);
			RectTransform spotRT = gameObject.GetComponent<RectTransform> ();
			spotRT.anchoredPosition = new Vector2 (950, 95);
			UiUtils.createNormalText (canvas.gameObject, 950, 95, size.ToString ());
		}
	}

    private void updateRewards(List<Reward> rewards)
    {
        UserProperties userProperties = GameUserSession.Instance.userProperties;
        UserStoreroom userStoreroom = GameUserSession.Instance.userStoreroom;
        foreach (Reward reward in rewards)
        {
            foreach (RewardItem item in reward.rewardItems)
            {
                switch (item.type)
                {
                    case RewardItem.ArenaRewardItemType.ArenaTicket:
                        break;
                    case RewardItem.ArenaRewardItemType.Card:
                        break;
                    case RewardItem.ArenaRewardItemType.CoinBag:
                        break;
                    // Diamonds and stamina update a visible counter here. Tickets, cards and coin
                    // bags are not added to the local session.
                    case RewardItem.ArenaRewardItemType.Diamond:
                        userProperties.diamond += item.amount;
                        rechargeSprite.refreshDiamond();
                        break;
                    case RewardItem.ArenaRewardItemType.DungeonKey:
                        userStoreroom.dungeonKey += item.amount;
                        break;
                    case RewardItem.ArenaRewardItemType.GearMaterial:
                        userStoreroom.gearMaterial += item.amount;
                        break;
                    case RewardItem.ArenaRewardItemType.Stamina:
                        userProperties.stamina += item.amount;
                        staminBar.setValue(userProperties.stamina);
                        break;
                    case RewardItem.ArenaRewardItemType.SummonCharm:
                        userProperties.summonCharm += item.amount;
                        break;
                    case RewardItem.ArenaRewardItemType.SummonStone:
                        userProperties.summonStone += item.amount;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
