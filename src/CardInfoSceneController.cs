/*
 * Shows the details of one card passed in scene parameters: stats, skill, star, tier cells, and
 * combo skills parsed from the previous web result. Depending on flags, it enables deposit, lock
 * or unlock. Each of these asks for confirmation, sends a request, and on status 0 shows an alert
 * whose close goes back a scene and calls the caller's callback. Tapping the card opens
 * CardDisplayFullSceneController. Tapping a combo icon opens ComboSkillSceneController, whose card
 * pick replaces this scene with a new CardInfoSceneController, first fetching template details for
 * cards without an owned id.
 */
using System;
using System.Collections.Generic;
using Lom;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class CardInfoSceneController : BaseSceneController {

    /// <summary>
    /// Size of the card image in canvas units. The card's centre and the lock tag's position are
    /// derived from these constants.
    /// </summary>
    private static readonly float CARD_WIDTH = 314;
    private static readonly float CARD_HEIGHT = 471;
    private static readonly float FRAME_BOTTOM = 100;
    private static readonly float COMBO_FRAME_HEIGHT = 52;

    public Canvas canvas;
    public GameObject frame;
    public GameObject comboFrame;
    public Text nameText;
    public Text levelText;
    public Text maxLevelText;
    public Text hpText;
    public Text atkText;
    public Text foodText;
    public Text skillNameText;
    public Text skillEffectText;
    public Button lockButton;
    public Button unlockButton;
    public Button depositButton;
    public Button backButton;

    private Card card;
    private bool depositable;
    /// <summary>
    /// Caller's action. It is called with 0 after a deposit and with 1 after a lock or unlock.
    /// </summary>
    private Action<int> callback;
    private GameUserSession session;

    private void Start () {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        // Requires the keys "card", "depositable" and "callback"; a missing key throws when read.
        Dictionary<string, object> param = LomSceneManager.popSceneParams ();
        card = (Card) param["card"];
        depositable = (bool) param["depositable"];
        callback = (Action<int>) param["callback"];

        session = GameUserSession.Instance;

        if (depositable) {
            // 寄存
            depositButton.interactable = true;
            UiUtils.SetAlpha (depositButton.gameObject, 1);
            depositButton.onClick.AddListener (() => {
                SoundManager.Instance.play (SoundEnum.BUTTON_CLICK);
                confirmDeposit ();
            });
        }

        // Lock and unlock are offered only for a card whose id is not EMPTY_ID and only outside
        // Dungeon mode. The current locked state decides which one of the two is enabled. Its
        // image is made a raycast target so it receives taps.
        if (card.id != BaseEntity.EMPTY_ID && session.sessionUser.questMode != QuestMode.Dungeon) {
            if (card.locked) {
                // 解锁
                unlockButton.interactable = true;
                unlockButton.GetComponent<Image> ().raycastTarget = true;
                UiUtils.SetAlpha (unlockButton.gameObject, 1);
                unlockButton.onClick.AddListener (() => {
                    SoundManager.Instance.play (SoundEnum.BUTTON_CLICK);
                    confirmUnlock ();
                });
            } else {
                // 锁定
                lockButton.interactable = true;
                lockButton.GetComponent<Image> ().raycastTarget = true;
                UiUtils.SetAlpha (lockButton.gameObject, 1);
                lockButton.onClick.AddListener (() => {
                    SoundManager.Instance.play (SoundEnum.BUTTON_CLICK);
                    confirmLock ();
                });
            }
        }

        backButton.onClick.AddListener (() => SceneBackButtonClick ());

        nameText.text = card.name;
        levelText.text = "等级 " + card.level;
        maxLevelText.text = "最高等级 ：" + CardUtils.getMaxLevel (card);
        hpText.text = card.hp.ToString ();
        atkText.text = card.atk.ToString ();
        foodText.text = card.food.ToString ();
        skillNameText.text = card.skill;
        skillEffectText.text = card.skillEffect;

        // The card is centred at 108 + 314/2 = 265 across and 100 + 471/2 = 335.5 up.
        CardOutFrame outFrame = CardOutFrame.Create (this, canvas.gameObject,
            108 + CARD_WIDTH * 0.5f, FRAME_BOTTOM + CARD_HEIGHT * 0.5f, CARD_WIDTH, CARD_HEIGHT, card);
        Button touchDisplayButton = outFrame.gameObject.AddComponent<Button> ();
        touchDisplayButton.onClick.AddListener (() => {
            Dictionary<string, object> sceneParamsMap = new Dictionary<string, object> ();
            sceneParamsMap.Add ("card", card);
            LomSceneManager.pushScene (this, typeof (CardDisplayFullSceneController), sceneParamsMap, true);
        });

        if (card.locked) {
            ImageUtils.UIImageFromSprite ("cardinfo/cardinfo_lock_tag", canvas.gameObject, 64 + CARD_WIDTH, 60 + CARD_HEIGHT);
        }

        createStar (card);
        float statusScale = 0.7f;
        float statusWidth = 80;
        float statusHeight = 25;
        string gridName = "cardinfo/cardinfo_tier_grid";
        string stickName = "cardinfo/cardinfo_tier_stick";
        float statusX = 60;
        float statusY = 270;
        // Each tier cell is 80 × 0.7 = 56 units wide with a 2 unit gap, so cell i starts at x = 60
        // + 58i. One cell is drawn per possible tier, and the first card.tier cells get a stick at
        // the cell's centre (40, 12.5 in unscaled cell space).
        float width = statusWidth * statusScale;
        int maxTier = CardUtils.getMaxEvoTier (card);
        int evoTier = card.tier;
        for (int i = 0; i < maxTier; i++) {
            GameObject grid = ImageUtils.UIImageFromSprite (gridName, frame, statusX + (width + 2) * i, statusY);
            UiUtils.SetScale (grid, statusScale);
            if (i < evoTier) {
                ImageUtils.UIImageFromSprite (stickName, grid, statusWidth * 0.5f, statusHeight * 0.5f);
            }
        }

        // Moving the combo frame to the last sibling makes it draw over its earlier siblings.
        comboFrame.transform.SetAsLastSibling ();
        Dictionary<string, string> resultMap = LomSceneManager.popWebResults ();
        string response = resultMap[WebRQ.DEFAULT_KEY];
        List<ComboSkill> comboSkills = JsonConvert.DeserializeObject<List<ComboSkill>> (response);

        // Each combo card's id holds a template id. It is moved into a new CardTemplate and the id
        // is set to EMPTY_ID, so viewCombo's callback fetches template details instead of treating
        // it as an owned card.
        foreach (ComboSkill comboSkill in comboSkills) {
            foreach (Card comboCard in comboSkill.cards) {
                CardTemplate template = new CardTemplate ();
                template.id = comboCard.id;
                comboCard.cardTemplate = template;
                comboCard.id = BaseEntity.EMPTY_ID;
            }
        }

        float comboX = 40;
        // Icons are 90 units wide, placed 100 apart from x = 40; the third icon sits at 240.
        foreach (ComboSkill comboSkill in comboSkills) {
            GameObject comboIcon = LomImage.Create (this, comboFrame, comboX, COMBO_FRAME_HEIGHT * 0.5f, 90, 90, comboSkill.icon);
            Button comboButton = comboIcon.AddComponent<Button> ();

            viewCombo (comboButton, comboSkill);
            comboX += 100;
        }
    }

    /// <summary>
    /// The scene opened for a combo gets the combo and a callback. The callback opens a read-only
    /// info scene (not depositable, no-op callback) for the picked card. For an EMPTY_ID card, it
    /// replaces the scene only once getTemplateCardInfo returns.
    /// </summary>
    private void viewCombo (Button comboButton, ComboSkill combo) {
        comboButton.onClick.AddListener (() => {
            Dictionary<string, object> sceneParamsMap = new Dictionary<string, object> ();
            sceneParamsMap.Add ("combo", combo);
            Action<Card> callback = (card) => {
                Dictionary<string, object> sceneParams = new Dictionary<string, object> ();
                Action<int> callback1 = (param) => { };
                sceneParams.Add ("depositable", false);
                sceneParams.Add ("id", card.cardTemplate.id);
                sceneParams.Add ("callback", callback1);

                if (card.id == BaseEntity.EMPTY_ID) {
                    WebTransaction tx1 = CardDao.getTemplateCardInfo (card.cardTemplate.id, (cardDetail) => {
                        sceneParams.Add ("card", cardDetail);
                        LomSceneManager.replaceScene (this, typeof (CardInfoSceneController), sceneParams, true);
                    });
                    LomWebHandler.handleWebTransaction (this, tx1);
                } else {
                    sceneParams.Add ("card", card);
                    LomSceneManager.replaceScene (this, typeof (CardInfoSceneController), sceneParams, true);
                }
            };
            sceneParamsMap.Add ("callback", callback);
            LomSceneManager.pushScene (this, typeof (ComboSkillSceneController), sceneParamsMap, true);
        });
    }

    private void createStar (Card card) {
        // The star image name comes from card.star, so 4 stars loads "common/common_star_4".
        string imgName = "common/common_star_" + card.star;
        ImageUtils.UIALBImageFromSprite (imgName, frame, 20, 358);
    }

    private void confirmDeposit () {
        Confirm ("卡牌寄存", "确定要卸下该卡牌并寄存到背包吗？", (confirmed) => {
            if (confirmed) {
                deposit ();
            }
        });
    }

    /// <summary>
    /// On status 0, an alert is shown; closing it goes back and calls callback with 0. Other
    /// statuses give no feedback here.
    /// </summary>
    private void deposit () {
        WebTransaction tx = BagDao.deposit (card.id, (lomResponse) => {
            int status = lomResponse.status;
            if (status == 0) {
                Alert ("操作成功！", () => {
                    SceneBack ();
                    callback (0);
                });
            }
        });
        LomWebHandler.handleWebTransaction (this, tx);
    }

    private void confirmLock () {
        Confirm ("卡牌锁定", "确定要锁定该卡牌吗？", (confirmed) => {
            if (confirmed) {
                toLockCard ();
            }
        });
    }

    /// <summary>
    /// On status 0, this scene's Card is marked locked before the alert. callback(1) runs only when
    /// a callback was supplied.
    /// </summary>
    private void toLockCard () {
        WebTransaction tx = CardDao.toLock (card.id, (lomResponse) => {
            int status = lomResponse.status;
            if (status == 0) {
                card.locked = true;
                Alert ("操作成功！", () => {
                    SceneBack ();
                    if (callback != null) {
                        callback (1);
                    }
                });
            }
        });
        LomWebHandler.handleWebTransaction (this, tx);
    }

    private void confirmUnlock () {
        Confirm ("卡牌解锁", "确定要解锁该卡牌吗？", (confirmed) => {
            if (confirmed) {
                toUnlockCard ();
            }
        });
    }

    /// <summary>
    /// Mirrors toLockCard, clearing locked instead.
    /// </summary>
    private void toUnlockCard () {
        WebTransaction tx = CardDao.toUnlock (card.id, (lomResponse) => {
            int status = lomResponse.status;
            if (status == 0) {
                card.locked = false;
                Alert ("操作成功！", () => {
                    SceneBack ();
                    if (callback != null) {
                        callback (1);
                    }
                });
            }
        });
        LomWebHandler.handleWebTransaction (this, tx);
    }
}
