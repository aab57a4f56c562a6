/*
 * Shows the user's bag: coin and guild contribution totals from the session, the red envelope
 * status from the pre-fetched results, and a paged list of cards. Each card has a button that asks
 * the server to move that card into the user's card collection. The list projection turns each
 * page's JSON into rows of three cards. The receive callbacks update the session's card data and
 * remove the received card's visuals.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliantAttribute(false)]
public class BagSceneController : BaseSceneController
{
    public ScrollZone scrollZone;
    public Text guildContribText;
    public Text coinText;

    private GameUserSession session = GameUserSession.Instance;

    void Start()
    {
        guildContribText.text = session.userProperties.guildContrib.ToString();
        coinText.text = session.userProperties.coin.ToString();

        Dictionary<string, string> webResults = LomSceneManager.popWebResults();
        string redEnvelopeResults = webResults["checkRedEnvelope"];
        LomResponse<int> checkRedEnvelopeResponse = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeResults);
        // A status of 0 stores the returned envelope id in the session; any other status resets it
        // to 0.
        if (checkRedEnvelopeResponse.status == 0)
        {
            session.redEnvelopeId = checkRedEnvelopeResponse.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }

        scrollZone.init(this);
        scrollZone.setupPagination("/bag/page", CardListProjection(scrollZone));
        scrollZone.fetchNextPage();
    }

    /// <summary>
    /// Lays out three cards per row at x = 205 + (i % 3) * 200, so x = 205, 405 and 605. Rows are
    /// 805 by 250, with a separator at x 402.5 along the row's bottom edge and cards centred at y
    /// 150.
    /// </summary>
    private ScrollZoneListProjection CardListProjection(ScrollZone scrollZone)
    {
        float initBoardWidth = 805;
        float cardRowHeight = 250;
        float initRowX = 205;
        float gapX = 200;

        ScrollZoneListProjection listProjection = new ScrollZoneListProjection((string dataJson) =>
        {
            List<Card> cards = JsonConvert.DeserializeObject<List<Card>>(dataJson);
            // A null page advances the offset by 0 and gives no rows.
            scrollZone.PageRecordStart += cards != null ? cards.Count : 0;
            List<GameObject> rows = new List<GameObject>();

            if (cards != null)
            {
                // A new row starts at every index divisible by 3, so it is always set at i = 0
                // before any card uses it.
                GameObject cardRow = null;
                for (int i = 0; i < cards.Count; i++)
                {
                    if (i % 3 == 0)
                    {
                        cardRow = new GameObject("cardRow");
                        RectTransform cardRowRectTransform = cardRow.AddComponent<RectTransform>();
                        cardRowRectTransform.sizeDelta = new Vector2(initBoardWidth, cardRowHeight);

                        GameObject separator = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                        separator.transform.SetParent(cardRow.transform);
                        RectTransform separatorRectTransform = separator.GetComponent<RectTransform>();
                        separatorRectTransform.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);

                        rows.Add(cardRow);
                    }

                    Card card = cards[i];
                    float x = initRowX + i % 3 * gapX;
                    CardFrame cardFrame = CardFrame.Builder().setController(this).setContainer(cardRow).setX(x).setY(cardRowHeight * 0.6f).setWidth(110).setHeight(165).setCard(card).setUseSmallImage(true).build();

                    Button receiveButton = UiUtils.createButton(cardRow, x, 30, "提取");
                    RectTransform receiveButtonRectTransform = receiveButton.GetComponent<RectTransform>();
                    // The receive button is drawn at three quarters of its size under each card,
                    // at y 30.
                    receiveButtonRectTransform.localScale = new Vector3(0.75f, 0.75f, 0);

                    receiveButton.onClick.AddListener(() =>
                    {
                        // Status 0 adds the returned card to the session's cards for the current
                        // quest mode, refreshes them, and destroys this card's frame and button
                        // while the row stays. Status 1 means the deck is full; any other status
                        // shows a general error.
                        WebTransaction receiveTransaction = BagDao.receive(card.id, (LomResponse<Card> lomResponse) =>
                        {
                            int status = lomResponse.status;
                            if (status == 0)
                            {
                                QuestMode questMode = session.sessionUser.questMode;
                                ICollection<Card> userCards = session.cardsData[questMode];
                                userCards.Add(lomResponse.data);
                                CardUtils.refreshUserCards(questMode);

                                Destroy(cardFrame.gameObject);
                                Destroy(receiveButton.gameObject);
                            }
                            else if (status == 1)
                            {
                                Alert("你的卡组已满！");
                            }
                            else
                            {
                                Alert("错误！");
                            }
                        });
                        LomWebHandler.handleWebTransaction(this, receiveTransaction);
                    });
                }
            }
            return rows;
        });
        return listProjection;
    }
}
