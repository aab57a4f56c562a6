/// <summary>
/// Holds one dotted key string for a card limit setting.
/// </summary>
public class CardConstants
{
    public CardConstants() {}

    public static readonly string CARDS_LIMITED = "card.cardsLimited";
}
