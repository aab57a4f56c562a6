/*
 * Handles the mercenary camp. refresh and recruit build WebTransactions, while mercenaryLeave
 * edits session state directly without a request. recruit and mercenaryLeave both change
 * GameUserSession's card list and party data for the current quest mode and finish with
 * CardUtils.refreshUserCards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

[CLSCompliant(false)]
public class MercenaryDao
{    
    public MercenaryDao()
    {
    }

    public static WebTransaction refresh(int id, Action<LomResponse<MercenaryCampGrid>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mercamp/refresh";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                // Parsing happens before the status check. On a failed request the response is
                // made non-null and given status -1, so callback always fires and -1 marks failure
                // whatever the body held.
                LomResponse<MercenaryCampGrid> resp = JsonConvert.DeserializeObject<LomResponse<MercenaryCampGrid>>(webRs.Text);
                if (webRs.StatusCode != WebRS.STATUS_SUCCESS)
                {
                    if (resp == null)
                    {
                        resp = new LomResponse<MercenaryCampGrid>();
                    }
                    resp.status = -1;
                }
                callback(resp);
            }
        };
    }

    public static WebTransaction recruit(int id, Action<LomResponse<Card>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mercamp/recruit";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                // Nothing is reported unless the request succeeds.
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Card> resp = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
                    GameUserSession session = GameUserSession.Instance;
                    // On status 0 the recruited card is added to the current quest mode's card list
                    // and the user cards are refreshed before the callback, so it sees the card.
                    if (resp.status == 0)
                    {
                        session.cardsData[session.sessionUser.questMode].Add(resp.data);
                        CardUtils.refreshUserCards(session.sessionUser.questMode);
                    }
                    callback(resp);
                }
            }
        };
    }

    /// <summary>
    /// Strips every party of the current quest mode down to the mercenary. The mercenary is the
    /// first card of the first Main-mode party, and it is read before the loop clears slots. When
    /// the quest mode is Main, that loop nulls the very slot it was read from.
    /// </summary>
    public static void mercenaryLeave()
    {
        var userSession = GameUserSession.Instance;
        QuestMode questMode = userSession.sessionUser.questMode;
        PartyInfo mainPartyInfo = userSession.partyInfoData[QuestMode.Main];
        Card mercenaryCard = mainPartyInfo.parties[0].partyCards[0];
        var cards = userSession.cardsData[questMode];
        var pi = userSession.partyInfoData[questMode];
        Party[] parties = pi.parties;

        foreach (Party p in parties)
        {
            Card[] partyCards = p.partyCards;
            for (int i = 0; i < partyCards.Length; i++)
            {
                Card card = partyCards[i];
                // Each non-mercenary card found in a slot is removed from the mode's card list.
                // Every slot is nulled, including the mercenary's, and the mercenary is re-seated
                // afterwards.
                if (card != null && card.id != mercenaryCard.id)
                {
                    cards.Remove(card);
                }
                partyCards[i] = null;
            }
            // Party stats are zeroed and combo skills cleared for every party, so only the first
            // party gets values back below.
            p.atk = 0;
            p.hp = 0;
            p.fullHp = 0;
            List<ComboSkill> list = p.comboSkills;
            if (list != null)
            {
                list.Clear();
            }
        }

        Card cardToUse = null;
        // The mercenary is looked up in the mode's card list by id. If several cards share that
        // id, the last one wins.
        foreach (var card in cards)
        {
            if (card.id == mercenaryCard.id)
            {
                cardToUse = card;
            }
        }

        // The found card's atk and hp become the party info totals and the first party's stats,
        // and the card is seated alone in slot 0.
        pi.atk = cardToUse.atk;
        pi.hp = cardToUse.hp;

        Party party = parties[0];
        party.partyCards[0] = cardToUse;
        party.atk = cardToUse.atk;
        party.hp = cardToUse.hp;

        // The user cards are refreshed last, after all the party edits are in place.
        CardUtils.refreshUserCards(questMode);
    }
}
