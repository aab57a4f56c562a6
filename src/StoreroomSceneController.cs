/*
 * Builds the storeroom screen from web results fetched before the scene opened: the stored items
 * and cards, plus a red envelope check whose id is kept in the session. Items with a positive
 * count become icons laid out three to a row. Each stored card gets its own row with its amount
 * and an extract button that moves cards into the user's deck through a web call. While the guide
 * step is below 4 and at least one card exists, a mask, circle, glove and dialog point first at
 * the first card's extract button and, after an extract, at the back button, and Update lets
 * touches through the mask only inside the current circle.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[CLSCompliant(false)]
public class StoreroomSceneController : BaseSceneController
{
	public Canvas canvas;					// 画布
    public GameObject scrollZoneObject;		// 滑动框对象
    public Button bagButton;				// 背包按纽
	public Button backButton;				// 返回按纽

    public Text guildContribText;			// 显示公会贡献点的文本
    public Text coinText;					// 显示银币数量的文本

    private GameUserSession session;
    private SessionUser sessionUser;
	
	// 描述物品数量的map.{key:Sprite, value:amount}
    private Dictionary<GameObject, int> itemAmounts = new Dictionary<GameObject, int>();
	// 保存所有的物品集合
    private List<GameObject> items = new List<GameObject>();

    private Text userGuideText;                    // 指导文本
    private bool userGuideStarted;                 // 指导是否已启动
    private UserGuideMask userGuideMask;           // 遮罩
    private UserGuideGlove userGuideGlove;         // 手套图像
    private UserGuideCircle userGuideCircle;	   // 一个圆圈，用来圈出指示区域
    private Button userGuideReceiveButton;         // 用户指引，收取按钮
    private BaseDialogFrame userGuideDialog;       // 指导对话框

    void Start()
    {
        session = GameUserSession.Instance;
        sessionUser = session.sessionUser;

        guildContribText.text = session.userProperties.guildContrib.ToString();
        coinText.text = session.userProperties.coin.ToString();

        Dictionary<string, string> webResults = LomSceneManager.popWebResults();
        // 拉取的卡牌数据
        string userStoreroomString = webResults[WebRQ.DEFAULT_KEY];
        // The default key holds the storeroom JSON. The indexer throws if either this key or
        // "checkRedEnvelope" is missing from the web results.
        UserStoreroom storeroom = JsonConvert.DeserializeObject<UserStoreroom>(userStoreroomString);

        string redEnvelopeIdString = webResults["checkRedEnvelope"];
        LomResponse<int> redEnvelopeIdResponse = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeIdString);
        // Any non-zero status stores id 0 in the session instead of keeping an older id.
        if (redEnvelopeIdResponse.status == 0) {
            session.redEnvelopeId = redEnvelopeIdResponse.data;
        } else {
            session.redEnvelopeId = 0;
        }

        // 初始化物品
        initItems(storeroom);

        List<Card> cards = storeroom.cards;

        // 卡牌 其它物品 滑动框组件
        ScrollZone scrollZone = scrollZoneObject.GetComponent<ScrollZone>();
        scrollZone.init(this);

        // 最大宽度，container宽度
        float maxWidth = 805;

        // 每件物品>> 起始x坐标，间隔，高度
        float startX = 130;
        float padding = 230;
        float height = 110;

        // 卡牌行的高度
        float offsetX = 190;

        // 当前行的x坐标
        float startRow = startX;
        GameObject itemRow = null;

        // 在生成 物品 之前，如果是新的一行（每行3个物品），先创建container
        for (int i = 0; i < items.Count; i++) {

            // 创建物品框框
            if (i == 0 || i == 3) {
                //生成物品列表中，修改了width
                itemRow = new GameObject("itemRow");
                // New rows start at indices 0 and 3, so the at most six items fill at most two
                // rows of 805 by 110. Each row has a separator at its horizontal middle.
                RectTransform rect = itemRow.AddComponent<RectTransform>();
                rect.sizeDelta = new Vector2(maxWidth, height);

                // 生成分割线
                GameObject separator = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                separator.transform.SetParent(itemRow.transform);
                RectTransform separatorRect = separator.GetComponent<RectTransform>();
                separatorRect.anchoredPosition = new Vector2(maxWidth * 0.5f, 0);

                scrollZone.attachRow(itemRow);
            }

            // 这里是 “物品图片”
            GameObject item = items[i];
            item.transform.SetParent(itemRow.transform);
            // Within a row, icons sit at x 130, 360 and 590, and their amount texts sit 125
            // further right at 255, 485 and 715. All are centred at height 55.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(startRow, height * 0.5f);

            // 这里是 “物品图片×数量”
            GameObject itemAmountTextGO = Object.Instantiate(Resources.Load("Prefabs/text/normalText")) as GameObject;
            itemAmountTextGO.transform.SetParent(itemRow.transform);
            Text itemAmountText = itemAmountTextGO.GetComponent<Text>();
            itemAmountText.text = "× " + itemAmounts[item];
            itemAmountText.fontSize = 24;
            itemAmountText.color = new Color32(174, 206, 1, 255);
            RectTransform itemAmountTextRect = itemAmountText.GetComponent<RectTransform>();
            itemAmountTextRect.anchoredPosition = new Vector2(startRow + 125, height * 0.5f);

            // 一行三个物品就换行，x坐标回到起始位置
            if (i == 2) {
                // After the third icon x returns to 130, so the fourth to sixth icons take the
                // first row's positions in the second row.
                startRow = startX;
            } else {
				startRow += padding;
            }
        }

        // 创建卡牌container
		// 遍历数据库中的卡牌而非物品！
        for (int i = 0; i < cards.Count; i++) {
            // Each card row is 805 by 190 and holds the card at x 235, its amount at 375 and the
            // extract button at 550, all at height 95.
            GameObject cardRow = new GameObject("cardRow" + i);
            RectTransform rect = cardRow.AddComponent<RectTransform>();

            rect.sizeDelta = new Vector2(maxWidth, offsetX);

            // 设置卡片
            Card card = cards[i];
            CardFrame.Builder()
                .setController(this)
                .setContainer(cardRow)
                .setX(235.0f)                           // （x，y）是针对cardRow container的
                .setY(offsetX * 0.5f)
                .setWidth(110)						    // width 和 height 的设置是基于 1280*720 的屏幕适配的
                .setHeight(165)
                .setCard(card)
                .setUseSmallImage(true)
                .build();

            // 创建卡牌右边的数量
            GameObject itemAmountTextGO = Object.Instantiate(Resources.Load("Prefabs/text/normalText")) as GameObject;
            itemAmountTextGO.transform.SetParent(cardRow.transform);
            Text itemAmountText = itemAmountTextGO.GetComponent<Text>();
            // "×卡片数量"
            itemAmountText.text = "× " + card.amount.ToString();
            itemAmountText.fontSize = 24;
            itemAmountText.color = new Color32(174, 206, 1, 255);
            RectTransform itemAmountTextRect = itemAmountText.GetComponent<RectTransform>();
            itemAmountTextRect.anchoredPosition = new Vector2(375, offsetX * 0.5f);

            // 创建一个提取按钮，并添加点击事件
            Button extractButton = UiUtils.createButton(cardRow, 550, offsetX * 0.5f,
				"提取");
			extractButton.onClick.AddListener(() =>
			{
				WebTransaction receiveCardTx = UserStoreroomDao.receiveCardFromUserStoreroom(card.cardTemplate.id, (size) =>
				{
					// size is how many cards reached the deck. With an amount of 5, a size of 3
					// leaves 2 and shows "×2"; a size of 5 or more removes the row; 0 means the
					// deck is full and nothing changes.
					if (size == 0) {
						Alert("你的卡组已满！");
					} else if (size < card.amount) {
						card.amount -= size;
                        itemAmountText.text = String.Format("×{0}", card.amount);
                        CardUtils.refreshUserCards(session.sessionUser.questMode);
					} else {
						// 刷新用户卡组
                        CardUtils.refreshUserCards(session.sessionUser.questMode);
						scrollZone.detachRow(cardRow);
					}

                    // 用户指导
                    if (sessionUser.userGuideIndex == 2) {
                        // This check runs for every reply, a full deck included, and moves the
                        // guide from step 2 to step 3.
                        sessionUser.userGuideIndex = 3;
                        updateUserGuideStep();
					}
				});
				LomWebHandler.handleWebTransaction(this, receiveCardTx);
			});

            // 用户指导，设置用户指导的提取按钮
            if (sessionUser.userGuideIndex < 4 && i == 0) {
                // Only the first card's button is kept, and only while the guide is unfinished.
                // With no cards it stays null and the guide never starts.
                userGuideReceiveButton = extractButton;
            }

            // 创建分割线
            GameObject separator = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
            separator.transform.SetParent(cardRow.transform);
            RectTransform separatorRect = separator.GetComponent<RectTransform>();
            separatorRect.anchoredPosition = new Vector2(maxWidth * 0.5f, 0);

            scrollZone.attachRow(cardRow);
        }

        // 添加点击 背包按纽 触发的事件
        bagButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            LomSceneManager.pushScene(this, typeof(BagSceneController));
        });
        // the back button leaves the storeroom
        backButton.onClick.AddListener(SceneBackButtonClick);

        // 启动新手指导
        startUserGuideIfApplicable();
    }

    // 初始化物品，根据仓库的数量创建相应2D图片
    private void initItems(UserStoreroom storeroom)
    {
		// 竞技场门票
        if (storeroom.ticket > 0) {
            // Only kinds with a positive count get an icon. Icons are added to items in this order
            // and to itemAmounts keyed by the icon object, which gives at most six entries, each
            // with its own sprite scale.
            GameObject ticketItem = ImageUtils.UIImageFromSprite("common/common_arena_ticket");
            RectTransform ticketItemRect = ticketItem.GetComponent<RectTransform>();
            itemAmounts.Add(ticketItem, storeroom.ticket);
            items.Add(ticketItem);
            ticketItemRect.localScale = new Vector3(.75f, .75f, 0);
        }
		// 体力
        if (storeroom.stamina > 0) {
            GameObject staminaItem = ImageUtils.UIImageFromSprite("common/common_stamina");
            RectTransform staminaItemRect = staminaItem.GetComponent<RectTransform>();
            itemAmounts.Add(staminaItem, storeroom.stamina);
            items.Add(staminaItem);
            staminaItemRect.localScale = new Vector3(.75f, .75f, 0);
        }
		// 连胜宝石
        if (storeroom.continuousWin > 0) {
            GameObject continuousWinItem = ImageUtils.UIImageFromSprite("common/common_continuous_win");
            RectTransform continuousWinItemRect = continuousWinItem.GetComponent<RectTransform>();
            itemAmounts.Add(continuousWinItem, storeroom.continuousWin);
            items.Add(continuousWinItem);
            continuousWinItemRect.localScale = new Vector3(.6f, .6f, 0);
        }
        // 装备材料
        if (storeroom.gearMaterial > 0) {
            GameObject gearMaterialItem = ImageUtils.UIImageFromSprite("gear/gearMaterial");
            RectTransform gearMaterialItemRect = gearMaterialItem.GetComponent<RectTransform>();
            itemAmounts.Add(gearMaterialItem, storeroom.gearMaterial);
            items.Add(gearMaterialItem);
            gearMaterialItemRect.localScale = new Vector3(.35f, .35f, 0);
        }
		// 地宫钥匙数量
        if (storeroom.dungeonKey > 0) {
            GameObject dungeonKeyItem = ImageUtils.UIImageFromSprite("common/common_dungeon_key");
            RectTransform dungeonKeyItemRect = dungeonKeyItem.GetComponent<RectTransform>();
            itemAmounts.Add(dungeonKeyItem, storeroom.dungeonKey);
            items.Add(dungeonKeyItem);
            dungeonKeyItemRect.localScale = new Vector3(.6f, .6f, 0);
        }
		// 幻影药水数量
        if (storeroom.invisibilityPotion > 0) {
            GameObject invisibilityPotionItem = ImageUtils.UIImageFromSprite("common/common_invisibility_potion");
            RectTransform invisibilityPotionItemRect = invisibilityPotionItem.GetComponent<RectTransform>();
            itemAmounts.Add(invisibilityPotionItem, storeroom.invisibilityPotion);
            items.Add(invisibilityPotionItem);
            invisibilityPotionItemRect.localScale = new Vector3(.65f, .65f, 0);
        }
    }

    /// <summary>
    /// While the guide runs, the first touch is turned into a world point. Inside the current
    /// circle the mask stops catching raycasts so the touch reaches the highlighted button;
    /// anywhere else the mask blocks it.
    /// </summary>
    void Update()
    {
        // 在引导过程中，如果点击了提取按钮外的部分，需要关闭点击事件
        if (userGuideStarted) {
            Touch[] touches = InputHelper.GetTouches();
            if (touches != null && touches.Length > 0) {
                Touch touch = touches[0];
                if (!touch.Equals(new Touch())) {
                    Vector3 vector3 = Camera.main.ScreenToWorldPoint((Vector3) touch.position);
                    // 这里是提取按钮对应的 userGuideCircle内
                    if (isOverlap(vector3, userGuideMask.TouchSprite)) {
                        userGuideMask.RaycastTarget(false);
                    } else {
                        userGuideMask.RaycastTarget(true);
                    }
                }
            }
        }
    }

    // 启动新手指导
    private void startUserGuideIfApplicable()
    {
        int index = sessionUser.userGuideIndex;
        bool applicable = index < 4; // 大于等于4代表已经走完，这个界面对应数值2

		// 启动用户指引
        if (applicable && userGuideReceiveButton != null) {
            // Nothing is created unless the step is below 4 and a first extract button exists, and
            // in that case Update never checks touches.
            userGuideMask = UserGuideMask.Create(canvas.gameObject);
        } else {
            return;
        }

        // 获得并创建一个圆圈，用以圈出指导位置
        Vector2 vector2 = UiUtils.GetPosition(userGuideReceiveButton.gameObject);
        // The circle and glove are parented to the button's card row. The glove sits 72 to the
        // right and 66.5 below the button's position.
        userGuideCircle = UserGuideCircle.Create(userGuideReceiveButton.transform.parent.gameObject, vector2.x, vector2.y);
        UiUtils.SetSizeDelta(userGuideCircle.gameObject, new Vector2(125.4f, 113.4f));
        userGuideCircle.animationCircle(0.1f);
        userGuideMask.TouchSprite = userGuideCircle.gameObject;

        // 这里是创建手套的代码
        userGuideGlove = UserGuideGlove.Create(userGuideReceiveButton.transform.parent.gameObject,
                                               vector2.x + 72, vector2.y - 66.5f);

        float width = 650;
        float height = 125;
        // The dialog is 650 by 125 and centred on the camera's x at height 62.5. Its text is 540
        // wide and wraps onto further lines.
        userGuideDialog = BaseDialogFrame.Create(canvas.gameObject, BaseSceneController.cameraCenterX,
                                                 height * 0.5f, width, height, false);

        // 创建用户指导的文本
        userGuideText = UiUtils.createNormalText(userGuideDialog.gameObject, width * 0.5f, height * 0.5f,
                                                 width - 110, 30, string.Empty);
		userGuideText.horizontalOverflow = HorizontalWrapMode.Wrap; // 设置为自动换行
        userGuideText.alignment = TextAnchor.MiddleLeft;
        userGuideText.color = UiUtils.ColorFromHex(0xff330504);
        userGuideText.fontSize = 24;
		userGuideStarted = true;

        updateUserGuideStep();
    }

    // 更新用户指导步骤
    private void updateUserGuideStep() {
        // Only steps 2 and 3 do anything here. Step 3 builds a new circle and glove on the canvas
        // near the back button and points the mask at the new circle before destroying the old
        // pair, then shows the matching tip.
        switch (sessionUser.userGuideIndex) {
            case 2:         // 提取按钮
                showUserGuideTips(sessionUser.userGuideIndex);
                break;
            case 3:            // 返回按钮
			    // 获得旧的按钮和手套
                GameObject oldCircle = userGuideCircle.gameObject;
                GameObject oldGlove = userGuideGlove.gameObject;

			    // 置换当前圆圈
                Vector2 backPosition = UiUtils.GetPosition(backButton.gameObject);
                userGuideCircle = UserGuideCircle.Create(canvas.gameObject, backPosition.x + 65, backPosition.y + 66);
                UiUtils.SetSizeDelta(userGuideCircle.gameObject, new Vector2(125.4f, 113.4f));
                userGuideCircle.animationCircle(0.1f);

			    // 置换当前手套
                userGuideMask.TouchSprite = userGuideCircle.gameObject;
                userGuideGlove = UserGuideGlove.Create(canvas.gameObject,
                                                       backPosition.x + 30 + 72, backPosition.y + 66 - 66.5f);

                // 销毁原先的用于指引的内容
                Object.Destroy(oldCircle);
                Object.Destroy(oldGlove);

                showUserGuideTips(sessionUser.userGuideIndex);
                break;
        }
    }

	// 显示用户指引的文本
    private void showUserGuideTips(int currentGuide) {
        string tips = null;

        // A step other than 2 or 3 leaves tips null when it is assigned to the text.
        switch (currentGuide) {
            case 2:       // 提取按钮
                tips = "点击提取按钮，将你的卡牌提取到卡组！";
                break;
            case 3:          // 返回按钮
                tips = "点击返回按钮！";
                break;
        }

        userGuideText.text = tips;
    }
}
