using System;
using System.Collections.Generic;

/**
 * 玩家仓库
 */
[Serializable]
public class UserStoreroom
{
    public int ticket;
    /// <summary>
    /// 体力药水
    /// </summary>
    public int stamina;
    public int continuousWin;
    public int gearMaterial;
    public int dungeonKey;
    public int invisibilityPotion;

    /// <summary>
    /// Cards kept in the storeroom (each with its amount).
    /// </summary>
    public List<Card> cards;

    /// <summary>
    /// Copies freshly fetched values into this (session) instance.
    /// </summary>
    public void update(UserStoreroom userStoreroom)
    {
        ticket = userStoreroom.ticket;
        stamina = userStoreroom.stamina;
        continuousWin = userStoreroom.continuousWin;
        gearMaterial = userStoreroom.gearMaterial;
        dungeonKey = userStoreroom.dungeonKey;
        invisibilityPotion = userStoreroom.invisibilityPotion;
        cards = userStoreroom.cards;
    }
}
