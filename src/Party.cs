using System;
using System.Collections.Generic;

/**
 * 队伍（一个方队）
 */
[Serializable]
public class Party
{
    /// <summary>
    /// 1-based position of the party in its PartyInfo.
    /// </summary>
    public int partyNumber;

    /// <summary>
    /// Card ids per slot as the server sends them; -1 is an empty slot.
    /// </summary>
    public List<int> cards;

    /// <summary>
    /// Slots as the server sends them in battle and snapshot data; PartyUtils.OrganizeParty moves
    /// them into partyCards.
    /// </summary>
    public PartyGrid[] partyGrids;

    /// <summary>
    /// Cards per slot, filled on the client; null is an empty slot.
    /// </summary>
    public Card[] partyCards;

    public int hp;
    public int fullHp;
    public int atk;

    /// <summary>
    /// 通用防护、装备防护（百分比）
    /// </summary>
    public int protection;
    public int gearProtection;

    /// <summary>
    /// Combos the party's cards make; may be null.
    /// </summary>
    public List<ComboSkill> comboSkills;
}
