/*
 * Loads the game configuration from the server as key-value strings into a static dictionary and
 * exposes typed getters over it. The shared callback also copies the recharge item amounts, prices
 * and product ids from comma-separated config values into the BuyConstants arrays. The getters
 * throw until the transaction has run, and for any key the server did not send.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// 客户端配置相关设置。
/// 客户端配置文件暂时存取在服务器端
/// </summary>
public class ConfigDao {

    private static readonly Dictionary<string, string> data = new Dictionary<string, string>();
    /// <summary>
    /// One delegate instance is reused by every transaction this class builds.
    /// </summary>
    private static WebResultCallback CreateWebTransactionCallback = delegate (WebRS webRs) {
      data.Clear();
      List<SysConfig> sysConfigList = JsonConvert.DeserializeObject<List<SysConfig>>(webRs.Text);
       foreach (SysConfig sysConfig in sysConfigList) {
           // Add throws on a key sent twice, leaving the dictionary partly filled.
           data.Add(sysConfig.key, sysConfig.value);
       }
       string chargeItemStr = getValue(BuyConstants.RECHARGE_ITEMS);
       // Splitting into at most 6 pieces keeps a seventh value joined to the sixth:
       // "1,2,3,4,5,6,7" leaves "6,7" for int.Parse, which throws. Slots beyond the pieces given
       // keep their earlier values.
       string[] itemArray = chargeItemStr.Split(",".ToCharArray(), 6);
       for (int i= 0; i < itemArray.Length; i++) {
           string item = itemArray[i];
           BuyConstants.ITEMS[i] = int.Parse(item.Trim());
       }

       // 价格
       string chargeItemPriceStr = getValue(BuyConstants.RECHARGE_ITEM_PRICES);
       string[] priceArray = chargeItemPriceStr.Split(",".ToCharArray(), 6);
       for (int i = 0; i < priceArray.Length; i++) {
           string price = priceArray[i];
           BuyConstants.ITEM_PRICES[i] = int.Parse(price.Trim());
       }

       string productIdStr = getValue(BuyConstants.RECHARGE_PRODUCT_IDS);
       string[] productIdArray = productIdStr.Split(",".ToCharArray(), 6);
       for (int i = 0; i < productIdArray.Length; i++) {
           string productId = productIdArray[i];
           BuyConstants.PRODUCT_IDS[i] = productId.Trim();
       }
    };
	public static WebTransaction createWebTransaction() {		
		WebTransaction transaction = new WebTransaction ();
		WebRQ rq = new WebRQ ();
		rq.Url = "/config/game-config";
		transaction.webRQ = rq;
        Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
        transaction.rqParams = rqParams;
        transaction.callback = CreateWebTransactionCallback;

		return transaction;
	}

	public static string getValue(string key) {		
		// Throws KeyNotFoundException for a missing key.
		return data [key];
	}

	public static int getInt(string key) {
		string value = getValue (key);
		// int.Parse here uses the current culture.
		return int.Parse (value);
	}

	public static bool getBool(string key) {
		string value = getValue (key);
		// bool.Parse accepts only true or false, ignoring case and surrounding whitespace.
		return bool.Parse (value);
	}

	public static float getFloat(string key) {
		string value = getValue (key);
		// Parsed with the invariant culture, so the decimal separator is always a dot; malformed
		// text throws.
		return float.Parse (value, CultureInfo.InvariantCulture);
	}
}
