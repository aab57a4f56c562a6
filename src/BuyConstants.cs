/// <summary>
/// Holds string keys for recharge settings and three six-slot arrays; nothing here links a key to
/// an array or fills the slots.
/// </summary>
public class BuyConstants
{
    public BuyConstants() { }

    public static readonly string RECHARGE_ITEM_PRICES = "RechargeItemPrices";

    public static readonly string RECHARGE_ITEMS = "RechargeItems";

    public static readonly string RECHARGE_PRODUCT_IDS = "RechargeProductIds";

    /// <summary>
    /// The arrays are readonly references, but their six elements can still be written; they start
    /// as zeros or nulls, and callers must index within 0 to 5.
    /// </summary>
    public static readonly int[] ITEMS = new int[] { 0, 0, 0, 0, 0, 0 };

    public static readonly int[] ITEM_PRICES = new int[] { 0, 0, 0, 0, 0, 0 };

    public static readonly string[] PRODUCT_IDS = new string[] { null, null, null, null, null, null };

    public static readonly string RECHARGE_WECHAT_ENABLED = "RechargeWechatEnabled";

    public static readonly string RECHARGE_WECHAT_DESC = "RechargeWechatDesc";
}
