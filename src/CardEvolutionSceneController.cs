/*
 * Runs the card-evolution screen. Two main slots take cards from a scroll list of evolvable cards.
 * Once both slots are filled, the screen previews the combined stats and coin cost, and the evolve
 * button sends both card ids to the server. onGridCardsChange keeps inGridCards in step with the
 * slots. When coins fall short, the coin-use scene is pushed first with a callback that continues
 * the evolution. On success, doEvo updates the session's cards, empties the slots and rebuilds the
 * scroll list.
 */
using System;
using System.Collections.Generic;
using Lom;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class CardEvolutionSceneController : BaseSceneController {
    public Canvas canvas;
    public GameObject frame;
    public Button upgradeButton;
    public Button backButton;
    public Button frameButton;
    public Text salaryText;
    public Text partyInfoHpText;
    public Text partyInfoAtkText;
    public Text coinText;
    public Text hpText;
    public Text atkText;
    public Text costText;
    public ScrollZone scrollZone;
    public RechargeButton rechargeSprite;
    public List<EvoCardSlot> mainCardSlots;

    private GameUserSession session;
    private SessionUser sessionUser;
    private PartyInfo partyInfo;
    private UserProperties userProps;
    private EvoCardChangeHandler cardChangeHandler;
    /// <summary>
    /// Cards placed in the two main slots, indexed by slot. A null entry means that slot is empty,
    /// and clickEvoButton needs both entries filled.
    /// </summary>
    private Card[] inGridCards = new Card[2];

    private void Start () {
        session = GameUserSession.Instance;
        sessionUser = session.sessionUser;
        partyInfo = session.partyInfoData[sessionUser.questMode];
        userProps = session.userProperties;
        cardChangeHandler = canvas.gameObject.GetComponent<EvoCardChangeHandler> ();

        // Reads the red-envelope check result left by the previous web request. Any non-zero
        // status resets the session's redEnvelopeId to 0 instead of keeping an earlier value.
        Dictionary<string, string> params1 = LomSceneManager.popWebResults ();
        string checkRedEnvelopeResponse = params1["checkRedEnvelope"];
        LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>> (checkRedEnvelopeResponse);
        if (response.status == 0) {
            session.redEnvelopeId = response.data;
        } else {
            session.redEnvelopeId = 0;
        }

        salaryText.text = sessionUser.salary.ToString ();
        UpdateTopBar ();

        // The scroll zone is initialised before InitScrollCards attaches rows to it.
        scrollZone.init (this);
        InitScrollCards ();

        backButton.onClick.AddListener (() => SceneBackButtonClick ());
        frameButton.onClick.AddListener (() => clickEvoButton ());
        upgradeButton.onClick.AddListener (() => {
            SoundManager.Instance.play (SoundEnum.BUTTON_CLICK);
            LomSceneManager.replaceScene (this, typeof (CardUpgradeSceneController), new Dictionary<string, object> ());
        });
    }

    public void UpdateTopBar () {
        partyInfoHpText.text = partyInfo.hp.ToString ();
        partyInfoAtkText.text = partyInfo.atk.ToString ();
        coinText.text = userProps.coin.ToString ();
    }

    private void InitScrollCards () {
        // An empty 100 by 60 row is attached ahead of the cards created next, leaving a blank gap
        // before them in the scroll zone.
        GameObject space = new GameObject ("space");
        RectTransform rectTransform = space.AddComponent<RectTransform> ();
        rectTransform.sizeDelta = new Vector2 (100, 60);
        scrollZone.attachRow (space);
        CreateScrollCards ();
    }

    private void CreateScrollCards () {
        List<Card> evocards = CardUtils.getEvocards ();
        foreach (Card card in evocards) {
            cardChangeHandler.AddCardToScrollZone (card);
        }

        // Sorting runs once, after all cards are added, rather than per card.
        cardChangeHandler.SortSlots ();
    }

    /// <summary>
    /// Adds an overlay reading "+N%" to the given container, so evoPercent 15 shows "+15%". It is
    /// anchored at (0,0) and reset to scale 1 after parenting.
    /// </summary>
    private void CreateEvoPercentFrame (Transform container, int evoPercent) {
        GameObject evoPercentFrameGo = (GameObject) Instantiate (Resources.Load ("Prefabs/cardevo/EvoPercentFrame"));
        evoPercentFrameGo.transform.SetParent (container);
        RectTransform rectTransform = evoPercentFrameGo.GetComponent<RectTransform> ();
        rectTransform.anchoredPosition = new Vector2 (0, 0);
        Text text = evoPercentFrameGo.GetComponentInChildren<Text> ();
        text.text = string.Format ("+{0}%", evoPercent);
        UiUtils.SetScale (evoPercentFrameGo, 1);
    }

    /// <summary>
    /// Records the change in inGridCards, then collects the cards the slots currently hold. On Add,
    /// it labels the changed slot with its evolution percentage. Only when exactly two slots hold
    /// cards does it fill hp, atk and cost from CardUtils.mockEvolution and getEvoCost. A Remove
    /// clears all three texts.
    /// </summary>
    public void onGridCardsChange (int changeIndex, Card card, GridChangeAction changeAction) {
        if (changeAction == GridChangeAction.Add) {
            inGridCards[changeIndex] = card;
        } else {
            inGridCards[changeIndex] = null;
        }

        List<Card> currNotEmptyCards = new List<Card> ();
        for (int i = 0; i < mainCardSlots.Count; i++) {
            EvoCardSlot slot = mainCardSlots[i];
            if (slot.Card != null) {
                currNotEmptyCards.Add (slot.Card);
            }
        }

        if (changeAction == GridChangeAction.Add) {
            // The percentage overlay reads the slot's own Card, not the card argument.
            EvoCardSlot slot = mainCardSlots[changeIndex];
            Card inputCard = slot.Card;
            int evoPercent = CardUtils.getEvoPercent (inputCard);
            CreateEvoPercentFrame (slot.CardFrame.transform, evoPercent);

            if (currNotEmptyCards.Count == 2) {
                Card mock = CardUtils.mockEvolution (currNotEmptyCards[0], currNotEmptyCards[1]);
                hpText.text = mock.hp.ToString ();
                atkText.text = mock.atk.ToString ();
                costText.text = CardUtils.getEvoCost (currNotEmptyCards[0], currNotEmptyCards[1]).ToString ();
            }
        } else if (changeAction == GridChangeAction.Remove) {
            hpText.text = string.Empty;
            atkText.text = string.Empty;
            costText.text = string.Empty;
        }
    }

    /// <summary>
    /// Returns silently until both slots hold cards, and alerts and stops when both hold the same
    /// id. If coins fall short, it pushes UseCoinSceneController with the shortfall: a cost of 500
    /// with 320 coins passes 180. doEvo then runs only if that scene's callback reports true.
    /// </summary>
    private void clickEvoButton () {
        if (inGridCards[0] == null || inGridCards[1] == null) {
            return;
        }

        List<int> cardIds = new List<int> ();
        foreach (Card inGridCard in inGridCards) {
            cardIds.Add (inGridCard.id);
        }

        if (inGridCards[0].id == inGridCards[1].id) {
            Alert ("该卡片已经在你的队伍中");
            return;
        }

        int evoCost = CardUtils.getEvoCost (inGridCards[0], inGridCards[1]);
        if (userProps.coin < evoCost) {
            Dictionary<string, object> sceneParams = new Dictionary<string, object> ();
            sceneParams.Add ("coin", evoCost - userProps.coin);
            sceneParams.Add ("rechargeSprite", this.rechargeSprite);
            Action<bool> callback = (isOk) => {
                if (isOk) {
                    doEvo (cardIds, evoCost);
                }
            };
            sceneParams.Add ("callback", callback);
            LomSceneManager.pushScene (this, typeof (UseCoinSceneController), sceneParams, true);
        } else {
            doEvo (cardIds, evoCost);
        }
    }

    /// <summary>
    /// On status 0, the returned card is the evolution result. The slot card with the same id gets
    /// its stats, level, tier, images and exp copied over, with both loaded flags set to false. The
    /// other slot card is removed from the session's cards for the current quest mode. Any other
    /// status shows an alert and changes nothing.
    /// </summary>
    private void doEvo (List<int> cardIds, int evoCost) {
        WebTransaction tx = CardDao.evolution (cardIds, (response) => {
            int status = response.status;
            if (status != 0) {
                Alert ("出错了！");
                return;
            }

            Card cardDetail = response.data;
            ICollection<Card> cards = GameUserSession.Instance.cardsData[sessionUser.questMode];
            for (int i = 0; i < inGridCards.Length; i++) {
                Card inGridCard = inGridCards[i];
                if (cardDetail.id != inGridCard.id) {
                    cards.Remove (inGridCard);
                } else {
                    inGridCard.atk = cardDetail.atk;
                    inGridCard.hp = cardDetail.hp;
                    inGridCard.level = cardDetail.level;
                    inGridCard.tier = cardDetail.tier;
                    inGridCard.avatar = cardDetail.avatar;
                    inGridCard.avatarLoaded = false;
                    inGridCard.image = cardDetail.image;
                    inGridCard.imageLoaded = false;
                    inGridCard.baseExp = cardDetail.baseExp;
                    inGridCard.exp = cardDetail.exp;
                }
                // Both entries are nulled, so further evolve clicks return early until new cards
                // are placed.
                inGridCards[i] = null;
            }
            foreach (EvoCardSlot slot in mainCardSlots) {
                // Every main slot is expected to hold a frame here, since both were filled for the
                // evolution to start.
                Destroy (slot.CardFrame.gameObject);
                slot.CardFrame = null;
                slot.Card = null;
            }
            this.rechargeSprite.refreshDiamond ();
            SoundManager.Instance.play (SoundEnum.COIN);
            this.hpText.text = string.Empty;
            this.atkText.text = string.Empty;
            this.costText.text = string.Empty;
            
            // Refreshes cached cards and party status for the quest mode, then clears the scroll
            // slots and rebuilds them from the new evolvable list.
            CardUtils.refreshUserCards (sessionUser.questMode);
            List<Card> evocards = CardUtils.getEvocards ();
            CardUtils.sortCards (evocards, CardSortField.Price, false);
            PartyUtils.refreshPartyStatus (sessionUser.questMode);
            cardChangeHandler.CleanAllSlot ();
            CreateScrollCards ();
            // Coins are deducted locally using the cost computed before the request, then the top
            // bar is redrawn.
            userProps.coin -= evoCost;
            UpdateTopBar ();
        });
        LomWebHandler.handleWebTransaction (this, tx);
    }
}
