/*
 * Swaps two parties after a frame drop and refreshes the HP and attack labels for the three party
 * positions. fromIndex and toIndex are 0-based, and the array must hold at least three parties.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[CLSCompliant(false)]
public class PartyFrameChangeHandler : MonoBehaviour, IPartyFrameHasChanged
{
    /// <summary>
    /// Assumes the first child is the party frame.
    /// </summary>
    public GameObject item {
        get {
            return transform.GetChild (0).gameObject;
        }
    }

    public Text partyHpText1;
    public Text partyAtkText1;
    public Text partyHpText2;
    public Text partyAtkText2;
    public Text partyHpText3;
    public Text partyAtkText3;

    public void HasChanged (int fromIndex, int toIndex)
    {
        GameUserSession session = GameUserSession.Instance;
        
        SessionUser sessionUser = session.sessionUser;
        QuestMode questMode = sessionUser.questMode;
        PartyInfo partyInfo = session.partyInfoData[questMode];
        Party[] partyGrid = partyInfo.parties;

        // After the swap each party's partyNumber is rewritten as its index plus one, e.g. a party
        // moved to index 2 becomes party 3.
        Party temp = partyGrid [fromIndex];
        partyGrid [fromIndex] = partyGrid [toIndex];
        partyGrid [fromIndex].partyNumber = fromIndex + 1;
        partyGrid[toIndex] = temp;
        partyGrid[toIndex].partyNumber = toIndex + 1;

        partyHpText1.text = partyGrid [0].hp.ToString ();
        partyAtkText1.text = partyGrid [0].atk.ToString ();
        partyHpText2.text = partyGrid [1].hp.ToString ();
        partyAtkText2.text = partyGrid [1].atk.ToString ();
        partyHpText3.text = partyGrid [2].hp.ToString ();
        partyAtkText3.text = partyGrid [2].atk.ToString ();
    }
}
