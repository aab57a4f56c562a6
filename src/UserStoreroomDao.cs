/*
 * Builds the transaction that claims cards from the user storeroom. It adds the returned cards to
 * the session's card collection for the current quest mode and reports how many arrived.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class UserStoreroomDao
{
    public static WebTransaction receiveCardFromUserStoreroom(int cardTemplateId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/user-storeroom/receive-card";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        // The card template id is sent under the key id.
        rqParams.Add("id", cardTemplateId);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                GameUserSession gameUserSession = GameUserSession.Instance;
                QuestMode questMode = gameUserSession.sessionUser.questMode;
                // This collection lookup runs before the status check, so it also happens on
                // failed responses.
                ICollection<Card> cardCollection = gameUserSession.cardsData[questMode];

                // The response is parsed as a card list only on success.
                if (webRs.StatusCode != WebRS.STATUS_SUCCESS)
                {
                    return;
                }
                List<Card> newCards = JsonConvert.DeserializeObject<List<Card>>(webRs.Text);
                foreach (Card newCard in newCards)
                {
                    cardCollection.Add(newCard);
                }
                // The callback receives the count of cards just added.
                callback(newCards.Count);
            }
        };
    }
}
