/*
 * Keeps the session's party data and the scroll zone of spare cards in step as cards are dragged.
 * HasChanged receives drag results, updates the party in place, refreshes derived card and party
 * data and redraws the scene. The zone holds cards in rows of three: AddCardToScrollZone appends a
 * slot, CleanEmptySlot closes the gap left by a removed card, and SortSlots orders slots by card
 * price. slots and itemRow are shared by all three and must match the rows attached to scrollZone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class PartyCardChangeHandler : MonoBehaviour, IPartyCardHasChanged
{
    public ScrollZone scrollZone;
    public PartyEditSceneController controller;
    /// <summary>
    /// Row that receives new slots; a new one is made whenever the slot count reaches a multiple of
    /// three, and CleanEmptySlot resets it.
    /// </summary>
    private GameObject itemRow;
    private List<PartyCardSlot> slots = new List<PartyCardSlot>();

    /// <summary>
    /// Grid numbers are 1-based party positions and 0 means the scroll zone, so the three branches
    /// cover adding from the zone, swapping inside the party, and returning a card to the zone.
    /// </summary>
    public void HasChanged(int partyNumber, Card cardBeingDrag, int fromGridNumer, int toGridNumer)
    {
        GameUserSession session = GameUserSession.Instance;

        QuestMode questMode = session.sessionUser.questMode;
        Party[] partyGrid = session.partyInfoData[questMode].parties;

        // partyNumber is 1-based, so party 1 is index 0.
        Party party = partyGrid[partyNumber - 1];
        if (fromGridNumer == 0)
        {
            party.partyCards[toGridNumer - 1] = cardBeingDrag;
            CardUtils.refreshUserCards(questMode);
            CleanEmptySlot();
            SortSlots();
        }
        else if (toGridNumer != 0)
        {
            Card temp = party.partyCards[toGridNumer - 1];
            party.partyCards[toGridNumer - 1] = party.partyCards[fromGridNumer - 1];
            party.partyCards[fromGridNumer - 1] = temp;
        }
        else
        {
            party.partyCards[fromGridNumer - 1] = null;
            CardUtils.refreshUserCards(questMode);
            AddCardToScrollZone(cardBeingDrag);
            SortSlots();
        }
        
        PartyUtils.refreshPartyStatus(questMode);
        controller.UpdateTopBar ();
        controller.UpdatePartyFrame (partyNumber);
    }

    public void AddCardToScrollZone(Card card)
    {
        // The slot count picks the column. For example, with 4 slots the new slot goes in column
        // 1, at x = 55 + 1 × 115 = 170 and y = 110 × 1.5 / 2 + 5 = 87.5.
        int numItems = slots.Count;
        if (numItems % 3 == 0)
        {
            itemRow = new GameObject("itemRow");
            RectTransform itemRowRect = itemRow.AddComponent<RectTransform>();
            itemRowRect.sizeDelta = new Vector2(340, 175);
            scrollZone.attachRow(this.itemRow);
        }

        PartyCardSlot cardSlot = CreateCardFrameSlot(this.itemRow, 55 + numItems % 3 * (110 + 5), 110 * 1.5f / 2 + 5);
        slots.Add(cardSlot);
        cardSlot.scrollRect = scrollZone.gameObject.GetComponentInChildren<ScrollRect>();
        cardSlot.isInScrollRect = true;
        cardSlot.controller = controller;
        cardSlot.partyCardChangeHandler = this;
        cardSlot.Card = card;
        CardFrame cardFrame = CardFrame.Builder().setController(controller).setContainer(cardSlot.slotGrid).setX(55).setY(110 * 1.5f / 2).setWidth(110).setHeight(110 * 1.5f).setCard(card).setUseSmallImage(true).build();
        cardFrame.depositable = GameUserSession.Instance.sessionUser.questMode == QuestMode.Main;
        // Removing the card through its frame drops it from the session's card list for the
        // current quest mode, clears the slot, then compacts and resorts the zone.
        cardFrame.callback = (removed) => {
            GameUserSession session = GameUserSession.Instance;
            QuestMode npcQuestMode = session.sessionUser.questMode;
            session.cardsData[npcQuestMode].Remove(cardSlot.Card);
            CardUtils.refreshUserCards(npcQuestMode);
            cardSlot.Card = null;
            Destroy(cardSlot.transform.GetChild(0).gameObject);
            CleanEmptySlot();
            SortSlots();
        };
    }

    private PartyCardSlot CreateCardFrameSlot(GameObject container, float x, float y)
    {
        GameObject partyCardFrameSlot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/partyedit/PartyCardFrameSlot"));
        partyCardFrameSlot.transform.SetParent(container.transform);
        partyCardFrameSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        return partyCardFrameSlot.GetComponent<PartyCardSlot>();
    }

    /// <summary>
    /// Removes only the first empty slot found. Walking from the end, each later slot takes the
    /// parent and position of the one before it, so the layout closes the gap by one place. If the
    /// remaining count is a multiple of three, the last row is empty and detached; otherwise
    /// itemRow points back at the last partly filled row, e.g. 4 slots give row ceil(4/3) = 2.
    /// </summary>
    public void CleanEmptySlot()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            PartyCardSlot slot = slots[i];
            if (slot.Card == null)
            {
                for (int j = slots.Count -1; j > i; j--)
                {
                    PartyCardSlot tempSlot = slots[j - 1];
                    Transform tempSlotParent = tempSlot.transform.parent;
                    Vector2 tempSlotPosition = tempSlot.GetComponent<RectTransform>().anchoredPosition;

                    PartyCardSlot thisSlot = slots[j];
                    thisSlot.transform.SetParent(tempSlotParent);
                    thisSlot.GetComponent<RectTransform>().anchoredPosition = tempSlotPosition;
                }
                slots.RemoveAt(i);
                Destroy(slot.gameObject);

                if (slots.Count % 3 == 0)
                {
                    scrollZone.detachLastRow();
                    itemRow = null;
                }
                else
                {
                    int rowNumber = (int)Math.Ceiling((float)slots.Count / 3);
                    itemRow = scrollZone.getRow(rowNumber);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Selection sort by descending card price: each pass finds the highest price from i onward and
    /// swaps both the list entries and the slots' parents and positions, so on-screen order follows
    /// the list. Card.price is read for every slot, so each slot must hold a card.
    /// </summary>
    public void SortSlots ()
    {

        for (int i = 0; i < slots.Count; i++)
        {
            PartyCardSlot maxPriceSlot = slots[i];
            int maxIndex = i;
            for (int j = i + 1; j < slots.Count; j++)
            {
                PartyCardSlot targetPrice = slots[j];
                if (maxPriceSlot.Card.price < targetPrice.Card.price)
                {
                    maxPriceSlot = targetPrice;
                    maxIndex = j;
                }
            }
            if (maxIndex != i)
            {
                PartyCardSlot temp = slots[i];
                slots[maxIndex] = slots[i];
                slots[i] = maxPriceSlot;

                Transform tempSlotParent = maxPriceSlot.transform.parent;
                Vector2 tempSlotPosition = maxPriceSlot.GetComponent<RectTransform>().anchoredPosition;
                maxPriceSlot.transform.SetParent(temp.transform.parent);
                maxPriceSlot.GetComponent<RectTransform>().anchoredPosition = temp.GetComponent<RectTransform>().anchoredPosition;

                temp.transform.SetParent(tempSlotParent);
                temp.GetComponent<RectTransform>().anchoredPosition = tempSlotPosition;
            }
        }
    }

}
