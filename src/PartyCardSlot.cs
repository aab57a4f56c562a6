/*
 * Holds one card position, either in a party or in the scroll zone, and accepts drops from
 * PartyCardDragHandler. A drop counts only when not scrolling, partyNumber is above 0, and one of
 * the two slots is tagged Player. It swaps the dragged object and this slot's grid between the two
 * slots, swaps their cards, redraws the display when a card moves across, and notifies
 * IPartyCardHasChanged handlers up the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class PartyCardSlot : MonoBehaviour, IDropHandler
{
    public ScrollRect scrollRect;
    public GameObject gridCover;
    public bool isInScrollRect = false;
    public PartyCardChangeHandler partyCardChangeHandler;
    public BaseSceneController controller;
    
    /// <summary>
    /// A value of 0 keeps this slot from accepting drops.
    /// </summary>
    private int partyNumber = 0;

    public int PartyNumber
    {
        get { return partyNumber;}
        set { partyNumber = value;}
    }

    private int gridNumber;

    public int GridNumber
    {
        get { return gridNumber; }
        set { gridNumber = value; }
    }

    private Card card;

    /// <summary>
    /// Assumes the first child is the grid that holds the card's display object.
    /// </summary>
    public GameObject slotGrid
    {
        get
        {
            return transform.GetChild(0).gameObject;
        }
    }

    public GameObject cardGameObject
    {
        get
        {
            CardFrame cardFrame = slotGrid.GetComponentInChildren<CardFrame>();
            if (cardFrame != null)
            {
                return cardFrame.gameObject;
            }

            CardAvatar cardAvatar = slotGrid.GetComponentInChildren<CardAvatar>();
            if (cardAvatar != null)
            {
                return cardAvatar.gameObject;
            }
            return null;
        }    
    }

    public Card Card
    {
        get { return card; }
        set { card = value; }
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (!PartyCardDragHandler.ShouldScroll && partyNumber > 0)
        {
            GameObject dragItem = PartyCardDragHandler.itemBeingDragged;
            Transform partyCardSlot = dragItem.transform.parent;
            if (tag == "Player" || partyCardSlot.tag == "Player")
            {
                PartyCardSlot beingDraggedSlot = partyCardSlot.GetComponent<PartyCardSlot>();
                if (IsInParty(beingDraggedSlot.GridNumber, beingDraggedSlot.Card))
                {
                    // The dragged item is reparented first, so it becomes the last child and
                    // GetChild(0) still returns this slot's own grid for the move back to the
                    // source slot.
                    dragItem.transform.SetParent(transform);
                    slotGrid.transform.SetParent(partyCardSlot);

                    Card temp = this.Card;
                    this.Card = beingDraggedSlot.Card;
                    beingDraggedSlot.Card = temp;

                    // When one side is not Player-tagged, ChangeCardType redraws this slot's card
                    // as an avatar and sends the other slot's card, if any, back through the
                    // scroll zone.
                    if (tag != "Player")
                    {
                        ChangeCardType(this);
                    }
                    else if (partyCardSlot.tag != "Player")
                    {
                        ChangeCardType(beingDraggedSlot);
                    }
                    // card here is the field after the swap, so handlers receive the card now in
                    // this slot.
                    ExecuteEvents.ExecuteHierarchy<IPartyCardHasChanged>(gameObject, null, (x, y) => x.HasChanged(partyNumber, card, beingDraggedSlot.GridNumber, this.GridNumber));
                }
                else
                {
                    controller.Alert("该卡片已经在你的队伍中");
                }
            }
        }
    }
    
    private void ChangeCardType(PartyCardSlot inScrollRectSLot)
    {
        Card card = this.card;
        Destroy(cardGameObject);
        CardAvatar.Create(controller, slotGrid, 72, 66, 140, 140, card);

        Card card2 = inScrollRectSLot.card;
        if(card2 != null)
        {
            Destroy(inScrollRectSLot.cardGameObject);
            partyCardChangeHandler.AddCardToScrollZone(card2);
            partyCardChangeHandler.CleanEmptySlot();
            partyCardChangeHandler.SortSlots();
        }
    }

    /// <summary>
    /// Returns false only for a card dragged from the scroll zone (grid 0) whose template id is
    /// already among the party cards for the current quest mode, blocking a second copy of the same
    /// template.
    /// </summary>
    private bool IsInParty(int fromGridNumber, Card beingDraggedCard)
    {
        if (fromGridNumber == 0)
        {
            GameUserSession session = GameUserSession.Instance;
            QuestMode partyGrid = session.sessionUser.questMode;
            HashSet<int> inPartyCards = session.inPartyCardsData[partyGrid];
            if (inPartyCards.Contains(beingDraggedCard.cardTemplate.id))
            {
                return false;
            }
            return true;
        }
        else
        {
            return true;
        }
    }

}
