/// <summary>
/// Holds one dotted key string for a party food limit setting.
/// </summary>
public class PartyConstants
{
    public PartyConstants() {}

    public static readonly string FOOD_LIMIT = "party.foodLimit";
}
