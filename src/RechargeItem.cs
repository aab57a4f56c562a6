/*
 * Builds one row of a recharge list from a prefab, placed at x 292 and the given y in its
 * container. The row shows an item amount and a price, and its button plays a sound when clicked.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[CLSCompliant(false)]
public class RechargeItem : MonoBehaviour {
	
	public Text itemText;
	
	public Text itemDiscountText;
	
	public Text itemPriceText;

	public Button button;
	
	public RechargeItem() {
	}
	
	public static RechargeItem Create(GameObject container, float y, int item, int price) {
		GameObject gameObject = CreateGameObject();
		RechargeItem rechargeItem = gameObject.GetComponent<RechargeItem>();
		gameObject.transform.SetParent(container.transform);
		UiUtils.SetPosition(gameObject, new Vector2(292, y));
		rechargeItem.init(item, price);
		
		return rechargeItem;
	}
	
	private void init(int item, int price) {
		// init is private and called only from Create, so each button gets this one sound
		// listener.
		button.onClick.AddListener(delegate {
			SoundManager.Instance.play(SoundEnum.CARDPACK);
		});		
		itemText.text = item.ToString();
		// Example: a price of 30 shows as ￥30.
		itemPriceText.text = String.Format("￥{0}", price);
	}
	
	private static GameObject CreateGameObject() {
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/recharge/RechargeItem"));
		return gameObject;
	}
}
