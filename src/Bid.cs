using System;

/**
 * 公会拍卖
 */
[Serializable]
public class Bid : BaseEntity
{
    /// <summary>
    /// Kind of lot. Sent and received as its number, so the order is shared with the server.
    /// </summary>
    public enum BidItemType
    {
        Card,
        ArenaTicket,
        Stamina,
        CoinBag,
        SummonCharm,
        SummonStone,
        ContinuousWin,
        GearMaterial,
        DungeonKey
    }

    public BidItemType type;

    /// <summary>
    /// The card on auction when type is Card.
    /// </summary>
    public Card card;

    public int amount;

    /// <summary>
    /// Current price, in guild contribution.
    /// </summary>
    public int price;

    /// <summary>
    /// Sent back with a bid so the server can refuse a stale one.
    /// </summary>
    public int version;

    /// <summary>
    /// True when the player is the top bidder.
    /// </summary>
    public bool isMyBid;

    /// <summary>
    /// Seconds until the auction ends.
    /// </summary>
    public int remainTime;
}
