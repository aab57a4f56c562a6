/*
 * Serializable record of counts: the four guild resources first, then player currencies and items,
 * plus a list of cards.
 */
using System;
using System.Collections.Generic;

/**
 * 公会仓库；也用作资源消耗包（木材、矿石、水晶、钻石）
 */
[Serializable]
public class GuildStoreroom
{
    public int wood;
    public int mineral;
    public int crystal;
    public int diamond;

    public int ticket;
    public int stamina;
    public int coin;
    public int summonCharm;
    public int summonStone;
    public int continuousWin;
    public int gearMaterial;
    public int dungeonKey;

    public List<Card> cards;
}
