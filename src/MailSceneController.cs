using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Newtonsoft.Json;

/// <summary>
/// Mailbox screen with one list at a time for the system, guild, auction and reward tabs. Delete
/// buttons are live only on the system and guild tabs.
/// </summary>
[CLSCompliant(false)]
public class MailSceneController : BaseSceneController {

	private static readonly int SCROLL_ZONE_WIDTH = 700;

	public Text guildContribText;
	public Text coinText;

	public ScrollZone scrollZone;

	public Button delAllButton;
	public Button delButton;
	public Toggle itemSystemMail;
	public Toggle itemGuildMail;
	public Toggle itemBidMail;
	public Toggle itemRewardMail;

	private Text systemMailCountText;
	private Text guildMailCountText;
	private Text bidMailCountText;
	private Text rewardMailCountText;

	private GameUserSession session = GameUserSession.Instance;

	/// <summary>
	/// Shared with the scroll zone's pagination. Its "type" entry is overwritten on each tab
	/// switch, so later page fetches ask for the current tab.
	/// </summary>
	private Dictionary<string, object> mailListRqParams = new Dictionary<string, object>();

	/// <summary>
	/// Kept in step with toDelMailRows. Index i of each list is the same ticked mail and its row,
	/// filled and emptied by the row tick listeners.
	/// </summary>
	private List<MailJson> toDelMails = new List<MailJson>();
	private List<GameObject> toDelMailRows = new List<GameObject>();

	private MailJson.MailType mailType;

	private MailUnreadCounts mailUnreadCounts;

	private void Start() {

		//initial user properties display
		guildContribText.text = session.userProperties.guildContrib.ToString();
		coinText.text = session.userProperties.coin.ToString ();

		Dictionary<string, string> webResults = LomSceneManager.popWebResults();

		// Both results must be present in the popped web results. A missing key throws
		// KeyNotFoundException before any listener is attached.
		string jsonEnsemble = webResults[WebRQ.DEFAULT_KEY];
		mailUnreadCounts = JsonConvert.DeserializeObject<MailUnreadCounts> (jsonEnsemble);

		string redenvelopeJson = webResults ["checkRedEnvelope"];
		LomResponse<int> lomResponse = JsonConvert.DeserializeObject<LomResponse<int>>(redenvelopeJson);

		// Any non-zero status clears the stored red envelope id to 0 rather than keeping an older
		// value.
		if (lomResponse.status == 0) {
			session.redEnvelopeId = lomResponse.data;
		} else {
			session.redEnvelopeId = 0;
		}

		scrollZone.init (this);

		// Starts empty. Setting itemSystemMail.isOn further down fires switchMailType, which fills
		// in the real type and fetches the first page.
		mailListRqParams.Add ("type", string.Empty);
		scrollZone.setupPagination ("/mail/list", mailListRqParams, CreateListProjection());

		itemSystemMail.onValueChanged.AddListener(delegate(bool isOn) {
			switchMailType(isOn, MailJson.MailType.System);
		});

		systemMailCountText = UiUtils.createNormalText (itemSystemMail.gameObject, 160.5f, 32.5f, 69f, 30f, string.Format("({0})", mailUnreadCounts.systemSize));
		systemMailCountText.alignment = TextAnchor.MiddleLeft;
		systemMailCountText.fontSize = 26;
		// A change of 0 only redraws the label, which clears it when the server count is zero, so
		// an empty tab shows no "(0)".
		UpdateMailUnreadCount (MailJson.MailType.System, 0);

		itemGuildMail.onValueChanged.AddListener(delegate(bool isOn) {
			switchMailType(isOn, MailJson.MailType.Guild);
		});

		guildMailCountText = UiUtils.createNormalText (itemGuildMail.gameObject, 160.5f, 32.5f, 69f, 30f, string.Format("({0})", mailUnreadCounts.guildSize));
		guildMailCountText.alignment = TextAnchor.MiddleLeft;
		guildMailCountText.fontSize = 26;
		UpdateMailUnreadCount (MailJson.MailType.Guild, 0);

		itemBidMail.onValueChanged.AddListener(delegate(bool isOn) {
			switchMailType(isOn, MailJson.MailType.Bid);
		});

		bidMailCountText = UiUtils.createNormalText (itemBidMail.gameObject, 160.5f, 32.5f, 69f, 30f, string.Format("({0})", mailUnreadCounts.bidSize));
		bidMailCountText.alignment = TextAnchor.MiddleLeft;
		bidMailCountText.fontSize = 26;
		UpdateMailUnreadCount (MailJson.MailType.Bid, 0);

		itemRewardMail.onValueChanged.AddListener(delegate(bool isOn) {
			switchMailType(isOn, MailJson.MailType.Reward);
		});

		rewardMailCountText = UiUtils.createNormalText (itemRewardMail.gameObject, 160.5f, 32.5f, 69f, 30f, string.Format("({0})", mailUnreadCounts.rewardSize));
		rewardMailCountText.alignment = TextAnchor.MiddleLeft;
		rewardMailCountText.fontSize = 26;
		UpdateMailUnreadCount (MailJson.MailType.Reward, 0);

		// The four tabs share one toggle group, as in the prefab.
		ToggleGroup mailTabGroup = gameObject.AddComponent<ToggleGroup>();
		itemSystemMail.group = itemGuildMail.group = itemBidMail.group = itemRewardMail.group = mailTabGroup;

		// Must come after all four listeners and count labels exist, since the switch handler
		// reads the buttons and the counts.
		itemSystemMail.isOn = true;

		delAllButton.onClick.AddListener (delegate() {
			Confirm ("删除邮件？", "确定删除全部邮件？", delegate(bool confirmed) {
				if (confirmed) {			
					// Uses the tab's mailType at the time of the click, and the callback reads it
					// again after the reply. A tab switch in between makes the count reset follow
					// the new tab.
					WebTransaction tx = MailDao.delAllByType(mailType, delegate(int status) {
						if (status == 0) {
							Alert ("删除成功！");
							scrollZone.detachAllRows();
								toDelMails.Clear();
								toDelMailRows.Clear();
								// Only system and guild counts are zeroed, because the delete
								// buttons are hidden and disabled on the other tabs.
								if (mailType == MailJson.MailType.System) {
									mailUnreadCounts.systemSize = 0;
									UpdateMailUnreadCount (MailJson.MailType.System, 0);
								} else if (mailType == MailJson.MailType.Guild) {
									mailUnreadCounts.guildSize = 0;
									UpdateMailUnreadCount (MailJson.MailType.Guild, 0);
								}
						} else {
							Alert("删除失败！");
						}							
					});
					LomWebHandler.handleWebTransaction(this, tx);
				}
			});
		});

		delButton.onClick.AddListener (delegate() {
			Confirm ("删除邮件？", "确定删除指定邮件？", delegate (bool confirmed) {					
				if (confirmed) {
					// Nothing ticked means no request is sent at all.
					if (toDelMails.Count == 0)
						Alert ("没有邮件可删除！");
					else {
						// Unread mails are counted before sending so the tab's badge can drop by
						// the same amount once the server confirms. For example, 3 ticked with 2
						// unread lowers the count by 2.
						int unReadCount = 0;
						List<int> userMailIds = new List<int>();
						foreach (MailJson mailJson in toDelMails) {
							if (mailJson.status == MailJson.UserMailStatus.Unread) {
								unReadCount++;
							}
							userMailIds.Add (mailJson.id);
						}

						WebTransaction tx = MailDao.delUserMails(userMailIds, delegate(int status) {
							if (status == 0) {
								Alert("删除成功！");
								toDelMails.Clear();
								// Only the ticked rows are detached. Rows that stay keep their
								// tick state and their list membership.
								foreach (GameObject rowObject in toDelMailRows) {
									scrollZone.detachRow(rowObject);
								}							
								toDelMailRows.Clear();
								if (mailType == MailJson.MailType.System) {
										UpdateMailUnreadCount(MailJson.MailType.System, -unReadCount);
								} else if (mailType == MailJson.MailType.Guild) {
									UpdateMailUnreadCount(MailJson.MailType.Guild, -unReadCount);
								}
							} else {
								Alert("删除失败！");
							}
						});

						LomWebHandler.handleWebTransaction(this, tx);
					}
				}
			});			
		});
	}

	/// <summary>
	/// Toggle groups fire for the toggle going off as well. Only the one turning on acts, so each
	/// switch clears the selection and fetches once.
	/// </summary>
	private void switchMailType(bool isOn, MailJson.MailType mailType) {
		if (isOn) {
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
			// The selection is dropped before the rows are detached, so no ticked mail from the
			// old tab can be deleted under the new tab.
			toDelMails.Clear ();
			toDelMailRows.Clear();
			this.mailType = mailType;
			scrollZone.detachAllRows();
			mailListRqParams["type"] = mailType.ToString();
			scrollZone.fetchNextPage();
			if (mailType == MailJson.MailType.System || mailType == MailJson.MailType.Guild) {
				UiUtils.SetAlpha (delAllButton.gameObject, 1f);
				delAllButton.interactable = true;
				UiUtils.SetAlpha (delButton.gameObject, 1f);
				delButton.interactable = true;
			} else {
				UiUtils.SetAlpha (delAllButton.gameObject, 0f);
				delAllButton.interactable = false;
				UiUtils.SetAlpha (delButton.gameObject, 0f);
				delButton.interactable = false;
			}
		}
	}

	/// <summary>
	/// Turns each JSON page from /mail/list into row objects. Each closure captures its own mail
	/// and row, so tick and view handlers act on that row alone.
	/// </summary>
	private ScrollZoneListProjection CreateListProjection() {
		ScrollZoneListProjection rule = new ScrollZoneListProjection(delegate(string dataJson) {
			List<MailJson> mailList = JsonConvert.DeserializeObject<List<MailJson>> (dataJson);
			List<GameObject> rowObjects = new List<GameObject>();
			for (int i = 0; i < mailList.Count; i++) {

				MailJson mail = mailList[i];

				GameObject row = new GameObject ("row" + i);
				RectTransform rowRT = row.AddComponent<RectTransform> ();
				// Every row is SCROLL_ZONE_WIDTH by 85, and the scroll zone stacks rows by this
				// size.
				rowRT.sizeDelta = new Vector2(SCROLL_ZONE_WIDTH, 85f);

				GameObject rowSprite = ImageUtils.UIImageFromSprite ("mail/mail_list_item", row, 350f, 35f);

				Text senderText = UiUtils.createNormalText (rowSprite, 150f, 59f, string.Format("[{0}]", mail.sender.name));
				Color32 textColor1 = mail.status == MailJson.UserMailStatus.Unread ? UiUtils.ColorFromHex(0xFFADCE00) : UiUtils.ColorFromHex(0xFF546306);
				senderText.color = textColor1;
				senderText.alignment = TextAnchor.MiddleLeft;
				senderText.fontSize = 24;

				Color32 textColor2 = mail.status == MailJson.UserMailStatus.Unread ? UiUtils.ColorFromHex(0xFFFEE9C5) : UiUtils.ColorFromHex(0xFF7D6A4B);

				DateTime date = DateUtils.FromUnixTime (mail.date);

				Text dateText = UiUtils.createNormalText (rowSprite, 480f, 59f, date.ToString ("yyyy/MM/dd HH:mm:ss"));
				dateText.color = textColor2;
				dateText.alignment = TextAnchor.MiddleLeft;
				dateText.fontSize = 24;

				Text subjectText = UiUtils.createNormalText (rowSprite, 150f, 27f, mail.subject);
				subjectText.color = textColor2;
				subjectText.alignment = TextAnchor.MiddleLeft;
				subjectText.fontSize = 24;

				Toggle tick = CreateMailTick (row);

				tick.onValueChanged.AddListener (delegate(bool isOn) {
					if (isOn) {
						toDelMails.Add(mail);
						toDelMailRows.Add(row);
					} else {
						toDelMails.Remove(mail);
						toDelMailRows.Remove(row);
					}
				});

				Button button = CreateMailViewButton(row);

				button.onClick.AddListener(delegate {
					
					// The mail is marked read locally before the server fetch, so clicking it
					// again does not lower the badge a second time even if the request fails.
					if (mail.status == MailJson.UserMailStatus.Unread) {
						UpdateMailUnreadCount(mail.mailType, -1);
						mail.status = MailJson.UserMailStatus.Read;
					}
					
					WebTransaction tx = MailDao.get(mail.id, delegate(MailJson mailJson) {
						Dictionary<string, object> dataMap = new Dictionary<string, object>();
						Action callback = delegate {
							// Invitations, guild applications, reward mails and auction mails are
							// one-time actions. The details screen's callback removes their row
							// from the list.
							if (mail.mailActivity == MailJson.MailActivity.WarAllyInvitation || (mail.mailActivity == MailJson.MailActivity.JoinGuildApplication || mail.mailActivity == MailJson.MailActivity.InviteGuildApplication) || mail.mailType == MailJson.MailType.Reward || mail.mailType == MailJson.MailType.Bid) {
								scrollZone.detachRow(row);
							}
						};
						dataMap.Add("mailJson", mailJson);
						dataMap.Add("callback", callback);
						LomSceneManager.pushScene(this, typeof(MailDetailsSceneController), dataMap, true);						
						
						// These read-state colours are applied after the details screen is pushed.
						// They differ from the read colours used when rows are built.
						senderText.color = UiUtils.ColorFromHex(0xFF251815);
						dateText.color = UiUtils.ColorFromHex(0xFF9E8A79);
						subjectText.color = UiUtils.ColorFromHex(0xFF9E8A79);
					});
					
					LomWebHandler.handleWebTransaction(this, tx);
				});
			
				rowObjects.Add (row);
			}
			return rowObjects;
		});
		return rule;
	}

	/// <summary>
	/// Adds updateCount to the stored unread count of that tab and redraws its label. A total of
	/// zero shows blank instead of "(0)".
	/// </summary>
	private void UpdateMailUnreadCount(MailJson.MailType mailType, int updateCount) {
		Text mailCountText = null;
		int count = 0;
		switch (mailType) {
		case MailJson.MailType.Reward:
			mailUnreadCounts.rewardSize = mailUnreadCounts.rewardSize + updateCount;	
			mailCountText = rewardMailCountText;
			count = mailUnreadCounts.rewardSize;
			break;
		case MailJson.MailType.Bid:
			mailUnreadCounts.bidSize += updateCount;
			mailCountText = bidMailCountText;
			count = mailUnreadCounts.bidSize;
			break;
		case MailJson.MailType.Guild:
			mailUnreadCounts.guildSize += updateCount;
			mailCountText = guildMailCountText;
			count = mailUnreadCounts.guildSize;
			break;			
		case MailJson.MailType.System:
			mailUnreadCounts.systemSize += updateCount;
			mailCountText = systemMailCountText;
			count = mailUnreadCounts.systemSize;
			break;
		// User mail has no label, so mailCountText stays null. It is still dereferenced below, so
		// passing User or any unlisted type throws NullReferenceException.
		case MailJson.MailType.User:
			break;
		default:
			break;
		}
		if (count == 0) {
			mailCountText.text = string.Empty;
		} else {
			mailCountText.text = string.Format ("({0})", count);
		}
	}

	private Toggle CreateMailTick(GameObject container) {

		GameObject gameObject = (GameObject) Instantiate(Resources.Load("Prefabs/mail/MailTick"));
		RectTransform gameObjectRT = gameObject.GetComponent<RectTransform> ();
		// The prefab's anchored position is saved before reparenting and restored after, so the
		// row gets the prefab's authored offset.
		var pos = gameObjectRT.anchoredPosition;
		gameObject.transform.SetParent(container.transform);
		gameObjectRT.anchoredPosition = pos;

		Toggle toggle = gameObject.GetComponent<Toggle> ();
		return toggle;
	}

	private Button CreateMailViewButton(GameObject container) {

		GameObject gameObject = (GameObject) Instantiate(Resources.Load("Prefabs/mail/MailTouchArea"));
		RectTransform gameObjectRT = gameObject.GetComponent<RectTransform> ();
		var pos = gameObjectRT.anchoredPosition;
		gameObject.transform.SetParent(container.transform);
		gameObjectRT.anchoredPosition = pos;

		Button button = gameObject.GetComponent<Button> ();
		return button;
	}
}
