/// <summary>
/// Holds war keys; all but the ally amount limit are string.Format templates taking one {0}
/// argument.
/// </summary>
public class WarConstants
{
    public WarConstants() {}

    public static readonly string ALLY_AMOUNT_LIMIT = "war.allyAmountLimit";

    /// <summary>
    /// string.Format(WAR_DECLARE_COST, 2) gives "war.declareCost.2".
    /// </summary>
    public static readonly string WAR_DECLARE_COST = "war.declareCost.{0}";

    public static readonly string ALLY_ACCEPT_COST = "war.allyAccept.{0}";

    public static readonly string ALLY_GIFT_LIMIT = "war.allyGiftLimit.{0}";
}
