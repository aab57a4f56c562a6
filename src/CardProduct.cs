using System;

/**
 * 商店出售的卡牌
 */
[Serializable]
public class CardProduct : BaseEntity
{
    public Card cardDTO;

    /// <summary>
    /// Price in diamonds.
    /// </summary>
    public int priceAfterDiscount;
}
