/*
 * Drives the card-upgrade screen. On start it reads the session's cards, party and coin state for
 * the current quest mode, stores the red-envelope id from a pending web result, fills the scroll
 * zone with the user's cards and wires the buttons. Other code reports each card placed into or
 * taken out of the upgrade grid through onGridCardsChange, which keeps inGridCards in step and
 * previews the resulting level, hp and atk. The upgrade button runs lock and star checks, an
 * optional confirmation and a coin check before the server call. On success the main card is
 * updated in place and the consumed support cards are removed from the session and the grid.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CLSCompliant(false)]
public class CardUpgradeSceneController : BaseSceneController
{
    // Editor variables
    public Canvas canvas;
    public GameObject frame;
    public Button evoButton;
    public Button backButton;
    public Button shortcutButton;
    public Button frameUpgradeButton;
    public Text salaryText;
    public Text partyInfoHpText;
    public Text partyInfoAtkText;
    public Text coinText;
    public Text hpText;
    public Text atkText;
    public Text lvText;
    public Text costText;
    public ScrollZone scrollZone;
    public RechargeButton rechargeSprite;
    public GameObject slotPanel;
    public UpgradeCardSlot mainCardSlot;
    public List<UpgradeCardSlot> supportCardSlots;

    // Variables
    private GameUserSession session;
    private SessionUser sessionUser;
    private PartyInfo partyInfo;
    private UserProperties userProps;
    private UpgradeCardChangeHandler cardChangeHandler;

    // Elements
    private CommonStick xpStick;

    /// <summary>
    /// Slot 0 holds the main card and slots 1 to 6 hold the support cards; empty slots are null.
    /// </summary>
    private Card[] inGridCards = new Card[7];

    private void Start()
    {
        session = GameUserSession.Instance;
        sessionUser = session.sessionUser;
        partyInfo = session.partyInfoData[sessionUser.questMode];
        userProps = session.userProperties;
        cardChangeHandler = canvas.gameObject.GetComponent<UpgradeCardChangeHandler>();

        xpStick = CommonStick.Create(frame, 183, 298.5f, 100, CommonStick.CommonStickType.UpgradeExp, false);
        xpStick.setValueImmediately(0);

        // A non-zero status from the red-envelope check sets the stored id to 0 rather than
        // keeping an older value.
        var data = LomSceneManager.popWebResults();
        var checkRedEnvelope = data["checkRedEnvelope"];
        var response = JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelope);
        if (response.status == 0)
        {
            session.redEnvelopeId = response.data;
        } else
        {
            session.redEnvelopeId = 0;
        }

        salaryText.text = sessionUser.salary.ToString();
        UpdateTopBar();

        scrollZone.init(this);

        CreateScrollCards();

        backButton.onClick.AddListener(delegate { SceneBackButtonClick();} );
        frameUpgradeButton.onClick.AddListener(delegate { clickUpgradeButton(); });
        shortcutButton.onClick.AddListener(delegate { SoundManager.Instance.play(SoundEnum.CARDPACK); clickShortcutButton(); });
        evoButton.onClick.AddListener(delegate () {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            LomSceneManager.replaceScene(this, typeof(CardEvolutionSceneController), new Dictionary<string, object>());
        });
    }

    private void CreateScrollCards()
    {
        // A blank 100x60 row is attached before the cards, so the first card row sits lower in the
        // scroll zone.
        GameObject spaceObject = new GameObject("space");
        RectTransform rt = spaceObject.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(100, 60);
        scrollZone.attachRow(spaceObject);

        var userCards = session.cardsData[sessionUser.questMode];
        foreach (var card in userCards)
        {
            cardChangeHandler.AddCardToScrollZone(card);
        }
        // Sorting runs once after every card has been added, not once per card.
        cardChangeHandler.SortSlots();
    }

    public void UpdateTopBar()
    {
        partyInfoHpText.text = partyInfo.hp.ToString();
        partyInfoAtkText.text = partyInfo.atk.ToString();
        coinText.text = userProps.coin.ToString();
    }

    // Handler for any change in grid cards, including
    // main and support
    public void onGridCardsChange(int changeIndex, Card card, GridChangeAction changeAction)
    {
        // Any action other than Add empties the slot, so a removal ignores the card argument.
        if (changeAction == GridChangeAction.Add)
        {
            inGridCards[changeIndex] = card;
        }
        else
        {
            inGridCards[changeIndex] = null;
        }

        // Without a main card the preview is cleared, and any support cards are left out of the
        // calculation.
        Card mainCard = inGridCards[0];
        if (mainCard == null)
        {
            xpStick.ClearModifiers();
            xpStick.setValueImmediately(0);
            costText.text = string.Empty;
            lvText.text = string.Empty;
            hpText.text = string.Empty;
            atkText.text = string.Empty;
            return;
        }

        // The preview works on a copy, so the real main card keeps its stats until the server
        // confirms the upgrade.
        Card expectedMainCard = new Card(mainCard);

        List<Card> supportCards = new List<Card>();
        for (int i = 1; i < inGridCards.Length; i++)
        {
            Card theCard = inGridCards[i];
            if (theCard == null)
            {
                continue;
            }

            supportCards.Add(theCard);
        }

        // Each support card gives its base exp plus half its own exp, rounded down by integer
        // division; for example, base 100 and exp 51 add 100 + 25 = 125.
        foreach (Card theCard in supportCards)
        {
            int baseExp = CardUtils.getBaseExp(theCard);
            int mainCardExp = theCard.exp / 2;
            int totalExp = baseExp + mainCardExp;
            expectedMainCard.exp += totalExp;
        }

        CardUtils.mockUpgrade(expectedMainCard);
        int lvPercent = CardUtils.getLevelXpPercent(expectedMainCard);
        xpStick.setValue(lvPercent);

        // Cost is computed over the whole grid, main card included, and is shown only when at
        // least one support card is present.
        if (supportCards.Count == 0)
        {
            costText.text = string.Empty;
        }
        else
        {
            costText.text = CardUtils.getUpgradeCost(inGridCards).ToString();
        }

        int hpChange = expectedMainCard.hp - mainCard.hp;
        int atkChange = expectedMainCard.atk - mainCard.atk;
        int lvChange = expectedMainCard.level - mainCard.level;

        CardFrame mainCardFrame = mainCardSlot.GetComponentInChildren<CardFrame>();
        // Stat deltas are shown only when the preview gains a level; exp that stays within the
        // current level changes only the bar.
        if (expectedMainCard.level == mainCard.level)
        {
            lvText.text = string.Empty;
            hpText.text = string.Empty;
            atkText.text = string.Empty;
            mainCardFrame.revertCardAttributes();
        }
        else
        {
            hpText.text = "+" + hpChange;
            atkText.text = "+" + atkChange;
            lvText.text = "+" + lvChange;
            mainCardFrame.updateCardAttributes(expectedMainCard);
        }
    }

    /// <summary>
    /// Fills each empty support slot with the first unlocked card found in the scroll zone, and
    /// does nothing when no main card is set.
    /// </summary>
    private void clickShortcutButton()
    {
        Card mainCard = mainCardSlot.Card;
        if (mainCard != null)
        {
            foreach (UpgradeCardSlot theSlot in supportCardSlots)
            {
                if (theSlot.Card == null && cardChangeHandler.Slots.Count > 0)
                {
                    foreach (UpgradeCardSlot scrollSlot in cardChangeHandler.Slots)
                    {
                        Card scrollCard = scrollSlot.Card;
                        if (scrollCard != null && !scrollCard.locked)
                        {
                            // The drop is simulated by setting the drag handler's static dragged
                            // item before calling DropCardToGrid, the same path a real drag ends
                            // in.
                            UpgradeCardDragHandler.itemBeingDragged = scrollSlot.slotGrid;
                            theSlot.DropCardToGrid();
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the list of grid card ids, main card first, and then chooses between an alert, a
    /// confirmation or a direct upgrade.
    /// </summary>
    private void clickUpgradeButton()
    {
        Card mainCard = inGridCards[0];
        if (mainCard == null)
        {
            return;
        }
        List<int> cardIds = new List<int>();
        bool commonConfirm = false;
        bool lockConfirm = false;
        foreach (Card gridCard in inGridCards)
        {
            if (gridCard == null)
            {
                continue;
            }
            cardIds.Add(gridCard.id);
            // Cards that share the main card's id are not checked for lock or star.
            if (gridCard.id != inGridCards[0].id)
            {
                // The loop stops at the first locked support card, whose id has already been
                // added, so the count check below passes and the alert is shown.
                if (gridCard.locked)
                {
                    lockConfirm = true;
                    break;
                }
                if (gridCard.star >= 3)
                {
                    // Any support card of star 3 or more asks for confirmation before it is
                    // consumed.
                    commonConfirm = true;
                }
            }
        }
        // At least one support card is needed; a main card alone does nothing.
        if (cardIds.Count < 2)
        {
            return;
        }

        if (lockConfirm)
        {
            Alert("存在锁定卡牌，请解锁后再升级！");
        } else if (commonConfirm)
        {
            Confirm("确定升级？", "发现你试图消耗掉高品质的卡牌！", delegate (bool confirmed)
            {
                if (confirmed)
                {
                    checkCoinAndUpgrade(cardIds, mainCard);
                }
            }
            );
        }
        else
        {
            checkCoinAndUpgrade(cardIds, mainCard);
        }
    }

    /// <summary>
    /// When coins are short, the coin scene is pushed with the shortfall (cost 500 with 320 coins
    /// passes 180), and the upgrade runs only if that scene reports success; the cost captured here
    /// is the amount later subtracted.
    /// </summary>
    private void checkCoinAndUpgrade(List<int> cardIds, Card mainCard)
    {
        int upgradeCost = CardUtils.getUpgradeCost(inGridCards);
        if (userProps.coin < upgradeCost)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("coin", upgradeCost - userProps.coin);
            param.Add("rechargeSprite", rechargeSprite);
            Action<bool> callback = delegate(bool isOk)
            {
                if (isOk)
                {
                    doUpgrade(cardIds, mainCard, upgradeCost);
                }
            };
            param.Add("callback", callback);
            LomSceneManager.pushScene(this, typeof(UseCoinSceneController), param, true);
        } else
        {
            doUpgrade(cardIds, mainCard, upgradeCost);
        }
    }

    /// <summary>
    /// Sends the ids to the server and applies the result only on status 0.
    /// </summary>
    private void doUpgrade(List<int> cardIds, Card mainCard, int upgradeCost)
    {
        WebTransaction transaction = CardDao.upgrade(
           cardIds,
           delegate (LomResponse<Card> response)
           {
               int status = response.status;
               if (status == 0)
               {
                   // Update main card
                   Card upgradedCard = response.data;
                   // Fields are copied onto the existing main card object, so every holder of that
                   // reference, including inGridCards[0], sees the new stats.
                   mainCard.atk = upgradedCard.atk;
                   mainCard.hp = upgradedCard.hp;
                   mainCard.level = upgradedCard.level;
                   mainCard.baseExp = upgradedCard.baseExp;
                   mainCard.exp = upgradedCard.exp;

                   // Support cards are removed from the session's card collection and from grid
                   // slots 1 to 6, while the main card stays in the grid.
                   ICollection<Card> userCards = GameUserSession.Instance.cardsData[sessionUser.questMode];
                   // Remove support cards
                   for (int idx = 1; idx < inGridCards.Length; idx++)
                   {
                       userCards.Remove(inGridCards[idx]);
                       inGridCards[idx] = null;
                   }
                   // Support slot views are emptied and their card objects destroyed to match the
                   // cleared grid.
                   foreach (UpgradeCardSlot slot in supportCardSlots)
                   {
                       if (slot.Card != null)
                       {
                           slot.Card = null;
                           Destroy(slot.cardGameObject);
                       }
                   }

                   CardFrame mainCardFrame = mainCardSlot.GetComponentInChildren<CardFrame>();
                   mainCardFrame.revertCardAttributes();

                   CardUtils.refreshUserCards(sessionUser.questMode);
                   PartyUtils.refreshPartyStatus(sessionUser.questMode);
                   rechargeSprite.refreshDiamond();
                   // Coins are deducted locally using the cost computed before the request, and
                   // then the top bar is redrawn.
                   userProps.coin -= upgradeCost;
                   UpdateTopBar();
                   SoundManager.Instance.play(SoundEnum.COIN);
                   lvText.text = string.Empty;
                   hpText.text = string.Empty;
                   atkText.text = string.Empty;
                   costText.text = string.Empty;
               }
               else
               {
                   Alert("出错了！");
               }
           });
        LomWebHandler.handleWebTransaction(this, transaction);
    }
}
