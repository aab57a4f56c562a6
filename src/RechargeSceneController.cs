/*
 * Recharge screen: lists diamond packages, redeems gift-pack codes and starts purchases. Start
 * builds one row per BuyConstants.ITEMS entry, and a row click moves the focus sprite and sets
 * currentItem. On Android the buy button builds a JSON payload for AndroidSdkUtils.buy, first
 * asking the server for a signature for some login types, then polls user properties every two
 * seconds. On iPhone the buy click only sets isPurchasing and disables the button, and
 * FinishPurchase undoes that. While isPurchasing is set, closing shows an alert and selection
 * changes are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Loms;
using Newtonsoft.Json;

[System.CLSCompliant(false)]
public class RechargeSceneController : BaseSceneController {
	public Canvas canvas;
	public GameObject frameSprite;
	public GameObject itemFocusSprite;

	public Button giftpackButton;
	public Button buyButton;
	public Button closeButton;

	public Text diamondText;
	public Text descText;
	public Text descItemText;
	public Text discountDescItemText;
	public Text discountDescText;
	public Text wechatDescText;

	/// <summary>
	/// Passed in through the scene params; its diamond display is refreshed after each poll.
	/// </summary>
	private RechargeButton rechargeSprite;
	
	/// <summary>
	/// Index into ITEMS and ITEM_PRICES; 0 until a row is clicked.
	/// </summary>
	private int currentItem;
	private bool isPurchasing;
	/// <summary>
	/// Stops the timer from starting a refresh while another one is pending.
	/// </summary>
	private bool isRefreshing;

	private void Start() {
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		diamondText.text = GameUserSession.Instance.userProperties.diamond.ToString();

		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
		rechargeSprite = (RechargeButton)sceneParams["rechargeSprite"];
		
		closeButton.onClick.AddListener(delegate {
			SoundManager.Instance.play (SoundEnum.CARDPACK);
			// While a purchase is in progress, close shows a platform-specific wait alert instead
			// of leaving.
			if (isPurchasing) {

				if (Application.platform == RuntimePlatform.Android) {
					Alert("正在连接至支付平台，请稍候！");
				} else {
					Alert("正在连接至App Store，请稍候！");
				}
			} else {
				SceneBack();
			}
		});

		bool wechatAvailable = ConfigDao.getBool(BuyConstants.RECHARGE_WECHAT_ENABLED);
		if (wechatAvailable) {
			wechatDescText.text = ConfigDao.getValue(BuyConstants.RECHARGE_WECHAT_DESC);
		} else {
			wechatDescText.enabled = false;
		}
		
		for (int i = 0; i < BuyConstants.ITEMS.Length; i++) {
			// Rows step down 75 from 430: 430, 355, 280 and so on.
			float spriteHeight = 430 - i * 75;
			// Copied so each closure captures its own index instead of the shared loop variable.
			int currentIndex = i;
			RechargeItem item = RechargeItem.Create(frameSprite, spriteHeight, BuyConstants.ITEMS[i], BuyConstants.ITEM_PRICES[i]);
			item.button.onClick.AddListener(delegate {
				setFocusSpriteY(currentIndex, spriteHeight);
			});
		}
		
		giftpackButton.onClick.AddListener(delegate {
			sendGiftpack();
		});
		
		buyButton.onClick.AddListener(delegate {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				isPurchasing = true;
				buyButton.interactable = false;
			} else if (Application.platform == RuntimePlatform.Android) {
				GameUserSession uSession = GameUserSession.Instance;
				SessionUser sUser = uSession.sessionUser;
				float amount = BuyConstants.ITEM_PRICES[currentItem];
				string itemName = string.Format("宝石{0}套餐", BuyConstants.ITEMS[currentItem]);
				string itemDesc = string.Format("购买本套餐可以获得宝石：{0}", BuyConstants.ITEMS[currentItem]);
				int balance = uSession.userProperties.diamond;
				User userData = new User();
				userData.id = sUser.id;
				userData.apiId = sUser.apiId;
				userData.name = sUser.name;
				userData.salary = sUser.salary;
				userData.guild = uSession.guild;
				userData.zoneId = sUser.zoneId;
				
				IDictionary<string, object> dataMap = new Dictionary<string, object>();
				// "item" is the package index and "amount" its price from ITEM_PRICES.
				dataMap.Add("type", "d");
				dataMap.Add("item", currentItem);
				dataMap.Add("amount", amount);
				dataMap.Add("productName", itemName);
				dataMap.Add("productDesc", itemDesc);
				dataMap.Add("balance", balance);
				dataMap.Add("userInfo", userData);
				
				// Serializes at call time, so any sign or timestamp added before the call is
				// included.
				System.Action rechargeAction = delegate {
					string dataString = JsonConvert.SerializeObject(dataMap);
					AndroidSdkUtils.buy(dataString);
					refreshRechargeInfo();
				};
				
				LoginType loginType = sUser.loginType;
				if (loginType == LoginType.UC) {
					WebTransaction t = RechargeDao.ucPrepaySign(currentItem, delegate(string sign) {
						// Added before rechargeAction runs, so the signature is part of the
						// serialized payload.
						dataMap.Add("sign", sign);
						rechargeAction();
					});
					
					LomWebHandler.handleWebTransaction(this, t);
				} else if (loginType == LoginType.HuaWei) {
					long timestamp = DateUtils.CurrentTimeMillis();
					dataMap.Add("timestamp", timestamp);
					
					WebTransaction t = RechargeDao.huaweiPrepaySign(currentItem, timestamp, delegate(string sign) {
						dataMap.Add("sign", sign);
						rechargeAction();
					});
					
					LomWebHandler.handleWebTransaction(this, t);
				} else {
					rechargeAction();
				}
			}
		});
	}
	
	private void sendGiftpack() {
		DialogFrame dialogFrame = DialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, 600, 250);
		
		InputField inputField = UiUtils.createInputField(dialogFrame.gameObject, 300, 140, 300, 40, "输入礼品卡号");
		inputField.characterValidation = InputField.CharacterValidation.Alphanumeric;
		
		dialogFrame.confirmButton.onClick.AddListener(delegate {
			WebTransaction t = GiftPackDao.deliver(inputField.text.Trim(), delegate(LomResponse<System.Object> response) {
				int status = response.status;
				
				if (status == 0) {
					Alert("兑换成功，请重新登录！", delegate {
						Destroy(dialogFrame.gameObject);
					});
				} else if (status == 1) {
					Alert("卡号不正确！", delegate {
						Destroy(dialogFrame.gameObject);
					});
				} else if (status == 2) {
					Alert("你已经兑换过该礼包！", delegate {
						Destroy(dialogFrame.gameObject);
					});
				} else if (status == 3) {
					Alert("同一种礼包只可以兑换一次！", delegate {
						Destroy(dialogFrame.gameObject);
					});
				}
			});
			LomWebHandler.handleWebTransaction(this, t);
		});
		dialogFrame.closeButton.onClick.AddListener(delegate {
			Destroy(dialogFrame.gameObject);
		});
	}
	
	private void refreshRechargeInfo() {
		// Calling Reset in the callback makes the timer fire again every 2 seconds.
		TimerHandler timer = new TimerHandler(2, delegate(TimerHandler pTimerHandler, int seconds) {
			pTimerHandler.Reset();
			if (!isRefreshing) {
				isRefreshing = true;
				
				WebTransaction t = UserDao.refreshUserPropertiesWebTransaction(delegate {
					isRefreshing = false;
					
					diamondText.text = GameUserSession.Instance.userProperties.diamond.ToString();
					rechargeSprite.refreshDiamond();
				});
				
				LomWebHandler.handleWebTransaction(this, t);
			}
		});
		
		RegisterUpdateHandler(timer);
	}
	
	/// <summary>
	/// Ignored while purchasing, so the selected package cannot change mid-purchase.
	/// </summary>
	private void setFocusSpriteY(int index, float y) {
		if (isPurchasing) {
			return;
		}
		
		UiUtils.SetPositionY(itemFocusSprite, y);
		descItemText.text = BuyConstants.ITEMS[index].ToString ();
		
		currentItem = index;
	}

	/// <summary>
	/// Timers are advanced only on non-iPhone platforms, where the Android buy path registers the
	/// refresh timer.
	/// </summary>
	private void Update() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else {
			OnTimerUpdate();
		}
	}
	
	/// <summary>
	/// Ends the iPhone purchase state set by the buy click: re-enables buy and reshows the
	/// session's diamond count.
	/// </summary>
	public void FinishPurchase () {
		isPurchasing = false;
		buyButton.interactable = true;
		
		diamondText.text = GameUserSession.Instance.userProperties.diamond.ToString();
	}
}
