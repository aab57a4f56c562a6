/*
 * Runs a Unity guild screen whose tab strip depends on whether the player belongs to a guild.
 * Without one it offers browsing and founding; with one it offers info, members, warehouse,
 * auctions, polls, wars and leaving. Start reads the session and a popped web result, then
 * UpdateScene destroys and rebuilds the tabs, giving each tab a delegate that builds its panel
 * from the panel object. Most panels first run a GuildDao or WarDao WebTransaction through
 * LomWebHandler and build rows inside its result delegate, often through a ScrollZone whose
 * projection turns one JSON page into row GameObjects. The guild field, the shared GameUserSession
 * and the warehouse collections are the state these closures share, and many successful actions
 * patch local copies (storeroom counts, bid prices, arena users) rather than reloading the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

[CLSCompliant(false)]

public class GuildSceneController : BaseSceneController
{
	/// <summary>
	/// Parent object for every tab and panel that CommonFrameTab.Create builds; frameTitleText is
	/// handed to each tab alongside it.
	/// </summary>
	public Canvas frameCanvas;
	public Button guildTownButton;
	/// <summary>
	/// Shows session.userProperties.guildContrib; refreshGuildContribText rewrites it on every
	/// scene rebuild and after a won auction.
	/// </summary>
	public Text guildContribText;
	/// <summary>
	/// Filled once in Start from the session's coin count and not changed again in this class.
	/// </summary>
	public Text coinText;
	public Text frameTitleText;

	/// <summary>
	/// One group shared by every tab, so switching one tab on switches the others off. Start
	/// creates it before the first UpdateScene, which needs it to create tabs.
	/// </summary>
	ToggleGroup tabGroup;

	/// <summary>
	/// Tab set used while guild is null. UpdateScene switches on the first entry, so the order here
	/// decides which panel opens first.
	/// </summary>
	readonly static GuildTabEnum[] NOGUILD_ENUMS = new GuildTabEnum[] {
		GuildTabEnum.GuildList,
		GuildTabEnum.GuildApply
	};

	/// <summary>
	/// Tab set used while guild is non-null; its seven tabs fill the row from x 75 to x 771, and
	/// Info opens first.
	/// </summary>
	readonly static GuildTabEnum[] INGUILD_ENUMS = new GuildTabEnum[] {
		GuildTabEnum.Info,
		GuildTabEnum.Members,
		GuildTabEnum.Warehouse,
		GuildTabEnum.Bid,
		GuildTabEnum.Poll,
		GuildTabEnum.War,
		GuildTabEnum.QuitGuild
	};

	/// <summary>
	/// The player's guild as this screen knows it: copied from session.guild in Start, replaced
	/// after founding a guild, set to null after quitting. Its null-ness picks the tab set, and the
	/// members, poll and war code read its id, arenaUsers and pollEnabled.
	/// </summary>
	Guild guild;
	/// <summary>
	/// Row width; 805 matches the ScrollZone width used by the panels, so initBoardWidth * 0.5f
	/// (402.5) puts separators and centred texts in the middle of a row.
	/// </summary>
	float initBoardWidth = 805;
	/// <summary>
	/// The session singleton, read and written by every panel and by the quit flow.
	/// </summary>
	GameUserSession session = GameUserSession.Instance;

	/// <summary>
	/// Icons for the warehouse's non-card stock, refilled by initResourceItems each time the
	/// warehouse panel loads; the list order is the order of the item rows.
	/// </summary>
	List<GameObject> wareHouseItems = new List<GameObject> ();

	/// <summary>
	/// Per-icon triple keyed by the icon object itself: [0] the bid item type as an int, [1] the
	/// current stock, [2] the lot size that one auction takes.
	/// </summary>
	Dictionary<GameObject, int[]> wareHouseItemAttrs = new Dictionary<GameObject, int[]> ();

	/// <summary>
	/// Tabs now on screen, kept so UpdateScene can tear them down before it builds the other set.
	/// </summary>
	List<CommonFrameTab> tabs = new List<CommonFrameTab> ();

	// Use this for initialization
	void Start ()
	{
		// The guild must be read before UpdateScene runs, because the tab set is chosen from it.
		guild = session.guild;
		coinText.text = session.userProperties.coin.ToString ();

		// The entry under checkRedEnvelope must be present; the Dictionary indexer throws
		// KeyNotFoundException for a missing key.
		Dictionary<string, string> props = LomSceneManager.popWebResults ();
		string rawRedEnvelope = props ["checkRedEnvelope"];
		LomResponse<int> canCreateRedEnvelopResponse = JsonConvert.DeserializeObject<LomResponse<int>> (rawRedEnvelope);
		// Status 0 means the data field is a red envelope id to keep in the session; any other
		// status stores 0 there.
		if (canCreateRedEnvelopResponse.status == 0) {
			session.redEnvelopeId = canCreateRedEnvelopResponse.data;
		} else {
			session.redEnvelopeId = 0;
		}

		// The ToggleGroup sits on its own new GameObject rather than on a tab, so it outlives
		// UpdateScene destroying and recreating the tab objects.
		GameObject tabGroupObject = new GameObject ("tabGroupObject");
		this.tabGroup = tabGroupObject.AddComponent<ToggleGroup> ();

		UpdateScene ();
	}

	void Update ()
	{
		// Forwards each frame to the inherited OnTimerUpdate; the bid panel registers its
		// countdown TimerHandlers on the same base through RegisterUpdateHandler.
		OnTimerUpdate ();
	}

	private void UpdateScene ()
	{
		// Panels are torn down through each tab's destroyFramePanel before the tab objects
		// themselves are destroyed and the list emptied, so a rebuild leaves nothing of the old
		// set behind.
		foreach (var tab in tabs) {
			tab.destroyFramePanel ();
		}
		foreach (var tab in tabs) {
			Destroy (tab.gameObject);
		}
		tabs.Clear ();

		GuildTabEnum[] enums;
		if (guild == null) {
			enums = NOGUILD_ENUMS;
		} else {
			enums = INGUILD_ENUMS;
		}

		// Tabs sit in one row 116 apart, starting at x 75: the seven in-guild tabs land at 75,
		// 191, 307, 423, 539, 655 and 771, and the two no-guild tabs at 75 and 191.
		float startX = 75f;
		float initY = 30.5f;

		foreach (var guildTabEnum in enums) {
			CommonFrameTab commonFrameTab = createTab (tabGroup, guildTabEnum, startX, initY);
			tabs.Add (commonFrameTab);

			// Only the first tab of the set starts switched on; the shared ToggleGroup keeps the
			// rest off.
			if (guildTabEnum == enums [0]) {
				commonFrameTab.setToggleIsOn (true);
			}

			startX += 116f;
		}

		// The town button follows session.guild, not the guild field; with no guild it is made
		// non-interactable and given alpha 0.
		if (session.guild != null) {
			guildTownButton.interactable = true;
			UiUtils.SetAlpha (guildTownButton.gameObject, 1);
			// Rebuilt after found and quit too: one listener, or a tap would push the town twice.
			guildTownButton.onClick.RemoveAllListeners ();
			guildTownButton.onClick.AddListener (delegate {
				SoundManager.Instance.play (SoundEnum.BUTTON_CLICK);
				LomSceneManager.pushScene (this, typeof(GuildBuildingSceneController));
			});
		} else {
			guildTownButton.interactable = false;
			UiUtils.SetAlpha (guildTownButton.gameObject, 0);
		}

		// Runs on every rebuild, so after quitting (contrib set to 0) the label shows 0 at once.
		refreshGuildContribText ();
	}

	/// <summary>
	/// Creates one tab labelled from GuildTabEnumValues and stores, in OnPanelCreatedCallback, the
	/// delegate that builds its panel from the panel object. Bid and War also receive the tab: Bid
	/// to hook panel destruction, War to reload its panel after a war is declared. Any enum value
	/// not listed in the switch falls back to the info panel builder.
	/// </summary>
	private CommonFrameTab createTab (ToggleGroup tabGroup, GuildTabEnum tabEnum, float x, float y)
	{
		GuildTabEnumValues enumValue = GuildTabEnumValues.getEumValues (tabEnum);
		CommonFrameTab commonFrameTab = CommonFrameTab.Create (frameCanvas.gameObject, tabGroup, frameTitleText, enumValue.name, x, y);
		switch (tabEnum) {
		case GuildTabEnum.GuildList:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildListPanel ();
			break;
		case GuildTabEnum.GuildApply:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildApplyPanel ();
			break;
		case GuildTabEnum.Info:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildInfoPanel ();
			break;
		case GuildTabEnum.Members:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildMembersPanel ();
			break;
		case GuildTabEnum.Warehouse:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildWarehousePanel ();
			break;
		case GuildTabEnum.Bid:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildBidPanel (commonFrameTab);
			break;
		case GuildTabEnum.Poll:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildPollPanel ();
			break;
		case GuildTabEnum.War:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildWarPanel (commonFrameTab);
			break;
		case GuildTabEnum.QuitGuild:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildQuitPanel ();
			break;
		default:
			commonFrameTab.OnPanelCreatedCallback = OnCreateGuildInfoPanel ();
			break;
		}
		return commonFrameTab;
	}

	/// <summary>
	/// Builds the column header, then asks which guilds the player has already applied to. Only
	/// after that answer arrives is the ScrollZone created and the first page of /guild/list-tops
	/// fetched, so every row's status column can consult requestedRecords.
	/// </summary>
	private Action<GameObject> OnCreateGuildListPanel ()
	{
		Action<GameObject> callback = delegate (GameObject panel) {
			CommonFrameOptionBar commonFrameOptionBar = CommonFrameOptionBar.Create (panel)
				.AddOption ("NO.", 0.1f)
				.AddOption ("公会名", 0.5f)
				.AddOption (string.Empty, 0.4f);

			WebTransaction webTransaction = GuildDao.listUserJoinRequestedRecords (delegate(HashSet<int> requestedRecords) {
				ScrollZone scrollZone = ScrollZone.Create (this, panel, 402.5f, 162.5f, 805, 326);

				scrollZone.setupPagination ("/guild/list-tops", GuildListProjection (scrollZone, requestedRecords));
				scrollZone.fetchNextPage ();
			});
			LomWebHandler.handleWebTransaction (this, webTransaction);
		};
		return callback;
	}

	/// <summary>
	/// Turns one JSON page of guilds into 64-high rows of number, name and a status column that is
	/// either a label or an apply button.
	/// </summary>
	private ScrollZoneListProjection GuildListProjection (ScrollZone scrollZone, HashSet<int> requestedRecords)
	{
		ScrollZoneListProjection listProjection = new ScrollZoneListProjection (delegate(string dataJson) {
			List<Guild> responseGuilds = JsonConvert.DeserializeObject<List<Guild>> (dataJson);
			List<GameObject> rows = new List<GameObject> ();

			float itemHeight = 64f;
			float itemY = itemHeight * 0.5f;
			for (int i = 0; i < responseGuilds.Count; i++) {

					Guild guild = responseGuilds [i];
					GameObject row = new GameObject ("guildRow" + i);
					RectTransform rowRectTransform = row.AddComponent<RectTransform> ();
					rowRectTransform.sizeDelta = new Vector2 (initBoardWidth, itemHeight);
					// Numbering adds scrollZone.RowCount to the index within this page, so when
					// RowCount is 20 the first row of this page shows 21.
					UiUtils.createNormalText (row, 30, itemY, (scrollZone.RowCount + i + 1).ToString ());
					Text guildNameText = UiUtils.createNormalText (row, 180, itemY, guild.name);
					guildNameText.alignment = TextAnchor.MiddleLeft;

					// The status column takes the first match: this player's pending request comes
					// before a full guild, which comes before closed applications, and only when
					// none applies is an apply button offered.
					if (requestedRecords.Contains (guild.id)) {
						UiUtils.createNormalText (row, 645, itemY, "等待批准");
					} else if (guild.status == GuildStatus.ReachFull) {
						UiUtils.createNormalText (row, 645, itemY, "公会满员");
					} else if (guild.status == GuildStatus.ApplyDisabled) {
						UiUtils.createNormalText (row, 645, itemY, "申请关闭");
					} else {
						Button applyGuildButton = UiUtils.createButton (row, 645, itemY, "申请加入");
						applyGuildButton.onClick.AddListener (delegate {
							WebTransaction joinTransaction = GuildDao.joinGuild (guild.id, delegate(LomResponse<User> response) {
								int status = response.status;
								// On status 0 the button is destroyed and replaced by the same
								// pending label shown for guilds already requested; status 1 is
								// the rejoin-cooldown refusal after quitting, and any other status
								// gets a generic error.
								if (status == 0) {
									Destroy (applyGuildButton.gameObject);
									UiUtils.createNormalText (row, 645, itemY, "等待批准");
								} else if (status == 1) {
									Alert ("退出公会需要24小时后才能重新加入公会！");
								} else {
									Alert ("出错了");
								}
							});
							LomWebHandler.handleWebTransaction (this, joinTransaction);
						});
					}

					// Each row gets a separator sprite centred horizontally at 402.5 with y 0; the
					// other list rows in this class repeat the same steps.
					GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
					separator.transform.SetParent (row.transform);
					RectTransform separatorRect = separator.GetComponent<RectTransform> ();
					separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

					rows.Add (row);
			}
			return rows;
		});
		return listProjection;
	}

	private Action<GameObject> OnCreateGuildApplyPanel ()
	{
		Action<GameObject> callback = delegate (GameObject panel) {
			// The salary threshold of 15 is checked before any control is built, so a player below
			// it gets an alert and an empty panel; the server repeats the check and answers status
			// 1 for it.
			if (session.sessionUser.salary < 15) {
				Alert ("身价值必须达到15才能创建公会！");
				return;
			}

			Text guildNameLabel = UiUtils.createNormalText (panel, 250, 225, "公会名称：");
			guildNameLabel.fontSize = 26;

			InputField guildNameText = UiUtils.createInputField (panel, 430, 225, 210, 40, "输入公会名称");
			Button applyButton = UiUtils.createALBButton (panel, 330, 50, "保存");

			applyButton.onClick.AddListener (delegate {
				string guildName = guildNameText.text;
				// Only null or empty names are refused here; any other text, whitespace included,
				// is sent to the server.
				if (string.IsNullOrEmpty (guildName)) {
					Alert ("公会名不能为空！");
				} else {
					WebTransaction transaction = GuildDao.applyGuild (guildName, delegate(int status) {
						if (status == 0) {
							// After a successful founding the guild is fetched again rather than
							// built locally. A non-null result becomes the guild field and
							// UpdateScene swaps to the in-guild tabs; a null one leaves the scene.
							WebTransaction reloadGuildTransaction = GuildDao.userGuildWebTransaction (delegate(Guild guild) {
								if (guild != null) {
									this.guild = guild;
									UpdateScene ();
								} else {
									//scene back
									SceneBack ();
								}
							});
							LomWebHandler.handleWebTransaction (this, reloadGuildTransaction);
						} else if (status == 1) {
							Alert ("身价值必须达到15才能创建公会！");
						} else if (status == 2) {
							Alert ("退出公会需要24小时后才能创建公会！");
						} else {
							Alert ("创建公会出错！");
						}
					});
					LomWebHandler.handleWebTransaction (this, transaction);
				}
			});
		};
		return callback;
	}

	/// <summary>
	/// Each time the tab opens, the guild is fetched anew and labels, fields and buttons are built
	/// from that copy. The delegate parameter named guild hides the field, so every edit below
	/// changes the fetched copy and sends all of it through editGuild.
	/// </summary>
	private Action<GameObject> OnCreateGuildInfoPanel ()
	{
		Action<GameObject> callback = delegate (GameObject panel) {
			WebTransaction transaction = GuildDao.userGuildWebTransaction (delegate(Guild guild) {
				//base info labels
				UiUtils.createNormalText (panel, 80, 335, "公会名：");
				Text guildNameText = UiUtils.createNormalText (panel, 210, 335, guild.name);
				guildNameText.alignment = TextAnchor.MiddleLeft;

				UiUtils.createNormalText (panel, 80, 295, "会   长 ：");
				Text presidentNameText = UiUtils.createNormalText (panel, 210, 295, guild.president.name);
				presidentNameText.alignment = TextAnchor.MiddleLeft;

				UiUtils.createNormalText (panel, 80, 255, "总身价：");
				Text totalSalaryText = UiUtils.createNormalText (panel, 210, 255, guild.totalSalary.ToString ());
				totalSalaryText.alignment = TextAnchor.MiddleLeft;

				UiUtils.createNormalText (panel, 430, 335, "QQ群 ：");
				InputField qqInputField = UiUtils.createInputField (panel, 560, 335, 180, 40, "输入QQ群号码");
				// The QQ field accepts integers only; a null or empty qq is shown as an empty
				// field.
				qqInputField.contentType = InputField.ContentType.IntegerNumber;
				qqInputField.text = string.IsNullOrEmpty (guild.qq) ? string.Empty : guild.qq;
				// onEndEdit fires whenever editing ends, changed or not, and each time the whole
				// guild is sent as an edit.
				qqInputField.onEndEdit.AddListener (delegate(string a) {
					guild.qq = qqInputField.text;
					editGuild (guild);
				});
				// Non-admins can read the value but not edit it; the notice field below follows
				// the same rule.
				qqInputField.interactable = session.isGuildAdmin;

				UiUtils.createNormalText (panel, 430, 295, "排  名：");
				Text rankText = UiUtils.createNormalText (panel, 560, 295, guild.rank.ToString ());
				rankText.alignment = TextAnchor.MiddleLeft;

			// Exactly one of the two buttons is interactable, the one that would change the
			// current status: with applications disabled only the open button can be pressed,
			// otherwise only the close button.
			if (session.isGuildAdmin) {
				UiUtils.createNormalText (panel, 415, 255, "会员申请：");
				Button applyEnableButton = UiUtils.createButton (panel, 535, 255, "开启");
				applyEnableButton.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
				Button applyDisableButton = UiUtils.createButton (panel, 650, 255, "关闭");
				applyDisableButton.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
				if (guild.status == GuildStatus.ApplyDisabled) {
					applyEnableButton.interactable = true;
					applyDisableButton.interactable = false;
				} else {
					applyEnableButton.interactable = false;
					applyDisableButton.interactable = true;
				}
				// The buttons flip and the new status is sent without waiting for the server;
				// editGuild does not read a response.
				applyEnableButton.onClick.AddListener (delegate {
					applyEnableButton.interactable = false;
					applyDisableButton.interactable = true;
					guild.status = GuildStatus.ApplyEnabled;
					editGuild (guild);
				});
				applyDisableButton.onClick.AddListener (delegate {
					applyEnableButton.interactable = true;
					applyDisableButton.interactable = false;
					guild.status = GuildStatus.ApplyDisabled;
					editGuild (guild);
				});
			}

				UiUtils.createNormalText (panel, 80, 215, "公   告 ：");
				InputField noticeInputField = UiUtils.createInputField (panel, 435, 155, 590, 140, "输入公告");
				noticeInputField.lineType = InputField.LineType.MultiLineNewline;
				noticeInputField.textComponent.alignment = TextAnchor.UpperLeft;
				noticeInputField.text = string.IsNullOrEmpty (guild.notice) ? string.Empty : guild.notice;
				noticeInputField.onEndEdit.AddListener (delegate(string a) {
					guild.notice = noticeInputField.text;
					editGuild (guild);
				});
				noticeInputField.interactable = session.isGuildAdmin;
			});
			LomWebHandler.handleWebTransaction (this, transaction);
		};
		return callback;
	}

	/// <summary>
	/// Sends the whole guild object as an edit through LomWebHandler; nothing from the reply is
	/// applied to the screen.
	/// </summary>
	private void editGuild (Guild guild)
	{
		WebTransaction updateTransaction = GuildDao.editGuildWebTransaction (guild);
		LomWebHandler.handleWebTransaction (this, updateTransaction);
	}

	private Action<GameObject> OnCreateGuildMembersPanel ()
	{
		// The storeroom is fetched first because the arena checkbox needs guild resource counts
		// for its client-side cost check and for local deduction. Members then come from
		// /guild/members with the guild id and become rows through GuildMembersListProjection.
		Action<GameObject> callback = delegate (GameObject panel) {
			CommonFrameOptionBar commonFrameOptionBar = CommonFrameOptionBar.Create (panel)
				.AddOption ("NO.", 0.1f)
				.AddOption ("名称", 0.3f)
				.AddOption ("身价", 0.1f)
				.AddOption ("最后登录", 0.15f)
				.AddOption ("出战", 0.15f)
				.AddOption (string.Empty, 0.2f);

			WebTransaction transaction = GuildDao.getGuildStoreroom (delegate(GuildStoreroom storeroom) {
				
				ScrollZone scrollZone = ScrollZone.Create (this, panel, 402.5f, 162.5f, 805, 326);
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters.Add ("id", guild.id);
				scrollZone.setupPagination ("/guild/members", parameters, GuildMembersListProjection (scrollZone, storeroom));
				scrollZone.fetchNextPage ();
				// Pagination is turned off right after the first page is requested, and the rows
				// below are numbered by in-page index alone, unlike the guild list.
				scrollZone.DisablePagination ();
			});
			LomWebHandler.handleWebTransaction (this, transaction);
		};
		return callback;
	}

	/// <summary>
	/// Builds member rows with name, salary, last visit, an arena checkbox and, for admins, an
	/// evict button. The checkbox closures share the storeroom copy and the guild field's
	/// arenaUsers with the whole panel.
	/// </summary>
	private ScrollZoneListProjection GuildMembersListProjection (ScrollZone scrollZone, GuildStoreroom storeroom)
	{
		ScrollZoneListProjection listProjection = new ScrollZoneListProjection (delegate(string dataJson) {
			List<User> members = JsonConvert.DeserializeObject<List<User>> (dataJson);

			Dictionary<int, GuildArenaUser> arenaUserMap = new Dictionary<int, GuildArenaUser> ();
			HashSet<int> selectedArenaUsers = new HashSet<int> ();

			// Arena entries are indexed by user id from the guild field; Dictionary.Add throws
			// ArgumentException if guild.arenaUsers holds the same id twice.
			foreach (GuildArenaUser arenaUser in guild.arenaUsers) {
				arenaUserMap.Add (arenaUser.id, arenaUser);
				selectedArenaUsers.Add (arenaUser.id);
			}

			List<GameObject> rows = new List<GameObject> ();
			float itemHeight = 64f;
			float itemY = itemHeight * 0.5f;
			for (int i = 0; i < members.Count; i++) {
				User member = members [i];

				GuildArenaUser arenaUser;
				// TryGetValue leaves arenaUser null for members without an arena slot, and that
				// null decides isArenaUser and the checkbox's starting state.
				arenaUserMap.TryGetValue (member.id, out arenaUser);
				bool isArenaUser = arenaUser != null;

				GameObject row = new GameObject ("memberRow" + i);
				RectTransform rowRectTransform = row.AddComponent<RectTransform> ();
				rowRectTransform.sizeDelta = new Vector2 (initBoardWidth, itemHeight);

				UiUtils.createNormalText (row, 30, itemY, (i + 1).ToString ());
				Text guildNameText = UiUtils.createNormalText (row, 180, itemY, member.name);
				guildNameText.alignment = TextAnchor.MiddleLeft;
				Text salaryText = UiUtils.createNormalText (row, 415, itemY, member.salary.ToString ());
				salaryText.alignment = TextAnchor.MiddleLeft;
				// Days win over hours: when diffInDay returns 2 the label says 2 days ago; when it
				// returns 0 and diffInHour returns 5 it says 5 hours ago; when both return 0 the
				// default within-an-hour label stays.
				int days = DateUtils.diffInDay (member.lastVisitLong, DateUtils.CurrentTimeMillis ());
				string lastVisitText = "1时内";
				if (days > 0) {
					lastVisitText = string.Format ("{0}天前", days);
				} else {
					int hours = DateUtils.diffInHour (member.lastVisitLong, DateUtils.CurrentTimeMillis ());
					if (hours >= 1) {
						lastVisitText = string.Format ("{0}时前", hours);
					}
				}
				Text lastVisitLoginText = UiUtils.createNormalText (row, 495, itemY, lastVisitText);
				lastVisitLoginText.alignment = TextAnchor.MiddleLeft;

				// Starts checked for members holding an arena slot; only admins can toggle it.
				Toggle checkbox = UiUtils.createCommonCheckbox (row, 580, itemY, isArenaUser);
				checkbox.interactable = session.isGuildAdmin;
				// True only while resetCheckboxValue writes isOn back, so the listener ignores the
				// change it causes. The listener captures this variable and resetCheckboxValue
				// writes it by out, so both use the same storage.
				bool isReset = false;
				checkbox.onValueChanged.AddListener (delegate(bool isChecked) {
					if (isReset) {
						return;
					}
					// A locked arena entry can never be changed from here. arenaUser is non-null
					// for members in guild.arenaUsers when the page was built or added on it since.
					if (arenaUser != null && arenaUser.locked) {
						// Passing !checkbox.isOn undoes the click: when the listener runs the
						// toggle already holds the new value, so its negation is the old one.
						resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
						Alert ("此出战人员已锁定！");
						return;
					}
					if (isChecked) {
						//check resource
						int resourceNotEnoughCode = arenaResourceEnough (storeroom);
						if (resourceNotEnoughCode > 0) {
							resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
							alertResourceNotEnough (resourceNotEnoughCode);
						} else {
							// Confirmation is asked only after resources pass; declining reverts
							// the toggle.
							Confirm ("确定出战资格", string.Format ("确定让{0}出战竞技场？", member.name), delegate(bool confirmed) {
								if (confirmed) {
									//add arenaUser;
									WebTransaction transaction = GuildDao.addArenaUser (member.id, delegate(LomResponse<GuildArenaUser> response) {
										int status = response.status;
										// On success the local state is patched rather than
										// reloaded: the member joins the selected set and
										// guild.arenaUsers, and the storeroom copy is charged the
										// add cost. Any other status reverts the toggle, with
										// status 1 being the server-side shortage.
										if (status == 0) {
											selectedArenaUsers.Add (member.id);
											GuildArenaUser newArenaUser = new GuildArenaUser ();
											newArenaUser.id = member.id;
											guild.arenaUsers.Add (newArenaUser);
											// The row now has its entry, for the lock check and a later lock report.
											arenaUser = newArenaUser;

											addArenaUserCostReduce (storeroom);
										} else if (status == 1) {
											resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
											Alert ("公会资源不足!");
										} else {
											resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
											Alert ("保存失败!");
										}
									});
									LomWebHandler.handleWebTransaction (this, transaction);
								} else {
									resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
								}
							});
						}
					} else {
						Confirm ("取消出战资格", string.Format ("取消{0}的竞技场出战资格？", member.name), delegate(bool confirmed) {
							if (confirmed) {
								//remove arenaUser;
								WebTransaction transaction = GuildDao.removeArenaUser (member.id, delegate(LomResponse<GuildArenaUser> response) {
									int status = response.status;
									if (status == 0) {
										// Success drops the member from the selected set and from
										// guild.arenaUsers and refunds the same configured amounts
										// that addArenaUserCostReduce charged.
										selectedArenaUsers.Remove (member.id);
										guild.arenaUsers.RemoveAll (delegate (GuildArenaUser obj) {
											return obj.id == member.id;
										});
										removeArenaUserCostRefund (storeroom);
									} else if (status == 2) {
										// Status 2 means the entry is locked on the server;
										// recording that on arenaUser makes the next click on this
										// row stop at the lock check without sending a request.
										arenaUser.locked = true;
										resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
										Alert ("此出战人员已锁定!");
									} else {
										resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
										Alert ("保存失败!");
									}
								});
								LomWebHandler.handleWebTransaction (this, transaction);
							} else {
								resetCheckboxValue (checkbox, out isReset, !checkbox.isOn);
							}
						});
					}
				});

				if (session.isGuildAdmin) {
					Button deleteButton = UiUtils.createButton (row, 725, itemY, "删除");
					deleteButton.onClick.AddListener (delegate {
						// Eviction cost depends on the days value computed for this row: from 7
						// days on, the message says eviction is free and resCost stays 0. Under 7
						// it is guildContrib / 30 in integer division, quoted as that amount of
						// crystal, wood and mineral and ten times it in diamond, so guildContrib
						// 95 gives 3, 3, 3 and 30. resCost only fills the message; the request
						// carries just member.id.
						int resCost = 0;
						string confirmMsg = string.Format ("{0}长期未登录，你现在可以免费将其逐出公会！", member.name);
						if (days < 7) {
							resCost = member.guildContrib / 30;
							confirmMsg = string.Format ("删除{0}，公会将会根据其贡献值产生资源消耗： 水晶x{1} 钻石x{2} 木材x{1} 矿石x{1}", member.name, resCost, 10 * resCost);
						}
						Confirm (string.Format ("确定将{0}逐出公会？", member.name), confirmMsg, delegate(bool confirmed) {
							if (confirmed) {
								WebTransaction transaction = GuildDao.quitGuild (member.id, delegate(LomResponse<User> response) {
									int status = response.status;
									// Success detaches only this row from the ScrollZone; status 1
									// is a guild resource shortage and status 4 a member still
									// fighting in the guild arena.
									if (status == 0) {
										Alert ("删除成功！");
										scrollZone.detachRow (row);
									} else if (status == 1) {
										Alert ("资源不足，删除失败！");
									} else if (status == 4) {
										Alert ("该成员正在出战公会竞技场，需要结束后才可踢出！");
									} else {
										Alert ("删除失败！");
									}
								});
								LomWebHandler.handleWebTransaction (this, transaction);
							}
						});
					});
				}
				GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
				separator.transform.SetParent (row.transform);
				RectTransform separatorRect = separator.GetComponent<RectTransform> ();
				separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

				rows.Add (row);
			};
			return rows;
		});
		return listProjection;
	}

	private Action<GameObject> OnCreateGuildWarehousePanel ()
	{
		// Unlike the other panels, the ScrollZone is created before the request, and rows are
		// attached one by one: a resource summary row, then one row per non-card stock type with a
		// positive count, then one row per card. The four summary texts are captured by every bid
		// handler so that bidCostReduce can rewrite them after each auction.
		Action<GameObject> callback = delegate (GameObject panel) {

			ScrollZone scrollZone = ScrollZone.Create (this, panel, 402.5f, 183.5f, 805, 369);
			WebTransaction transaction = GuildDao.getGuildStoreroom (delegate(GuildStoreroom guildStoreroom) {


				float itemHeight = 110f;

				//resource row
				float resourceWidth = 80f;
				// Summary row columns step by 180: icons at x 80, 260, 440 and 620, each amount 85
				// further right at 165, 345, 525 and 705.
				float marginWidth = 85f;

				GameObject resourceRow = new GameObject ("resourceRow");
				RectTransform resourceRowRect = resourceRow.AddComponent<RectTransform> ();
				resourceRowRect.sizeDelta = new Vector2 (initBoardWidth, itemHeight);
				GameObject resourceRowSeparator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
				resourceRowSeparator.transform.SetParent (resourceRow.transform);
				RectTransform resourceRowSeparatorRect = resourceRowSeparator.GetComponent<RectTransform> ();
				resourceRowSeparatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);


				GameObject woodIcon = CommonQuestItemUtils.CreateQuestTreasureWood (resourceRow, resourceWidth, itemHeight * 0.5f);
				woodIcon.GetComponent<RectTransform> ().localScale = new Vector3 (0.7f, 0.7f, 0);
				Text woodAmountText = UiUtils.createNormalText (resourceRow, resourceWidth + marginWidth, itemHeight * 0.5f, guildStoreroom.wood.ToString ());
				woodAmountText.fontSize = 22;
				woodAmountText.color = new Color32 (174, 206, 1, 255);

				float mineralStartX = resourceWidth + 180;
				GameObject mineralIcon = CommonQuestItemUtils.CreateQuestTreasureMineral (resourceRow, mineralStartX, itemHeight * 0.5f);
				mineralIcon.GetComponent<RectTransform> ().localScale = new Vector3 (0.75f, 0.75f, 0);
				Text mineralAmountText = UiUtils.createNormalText (resourceRow, resourceWidth + marginWidth + 180, itemHeight * 0.5f, guildStoreroom.mineral.ToString ());
				mineralAmountText.fontSize = 22;
				mineralAmountText.color = new Color32 (174, 206, 1, 255);

				float crystalStartX = resourceWidth + 180*2;
				GameObject crystalIcon = CommonQuestItemUtils.CreateQuestTreasureCrystal (resourceRow, crystalStartX, itemHeight * 0.5f);
				crystalIcon.GetComponent<RectTransform> ().localScale = new Vector3 (0.63f, 0.63f, 0);
				Text crystalAmountText = UiUtils.createNormalText (resourceRow, resourceWidth + marginWidth + 180*2, itemHeight * 0.5f, guildStoreroom.crystal.ToString ());
				crystalAmountText.fontSize = 22;
				crystalAmountText.color = new Color32 (174, 206, 1, 255);


				float diamondStartX = resourceWidth + 180*3;
				GameObject diamondIcon = CommonQuestItemUtils.CreateQuestTreasureDiamond (resourceRow, diamondStartX, itemHeight * 0.5f);
				diamondIcon.GetComponent<RectTransform> ().localScale = new Vector3 (0.65f, 0.65f, 0);
				Text diamondAmountText = UiUtils.createNormalText (resourceRow, resourceWidth + marginWidth+180*3, itemHeight * 0.5f, guildStoreroom.diamond.ToString ());
				diamondAmountText.fontSize = 22;
				diamondAmountText.color = new Color32 (174, 206, 1, 255);

				scrollZone.attachRow (resourceRow);

				// Item rows are 130 high; initResourceItems refills wareHouseItems and
				// wareHouseItemAttrs from this storeroom before the loop reads them.
				itemHeight = 130f;
				initResourceItems (guildStoreroom);
				for (int i = 0; i < wareHouseItems.Count; i++) {
					GameObject itemRow = new GameObject ("itemRow" + i);
					RectTransform itemRowRect = itemRow.AddComponent<RectTransform> ();
					itemRowRect.sizeDelta = new Vector2 (initBoardWidth, itemHeight);

					GameObject item = wareHouseItems[i];

					// The icon object is the key that links a row back to its triple of bid type,
					// stock and lot size.
					int[] itemAttr = wareHouseItemAttrs[item];

					int itemBidType = wareHouseItemAttrs[item][0];
					int itemAmount = wareHouseItemAttrs[item][1];
					int itemBidSize = wareHouseItemAttrs[item][2];
				
					// The prebuilt icon is moved into this row at x 317.5 (402.5 - 85); the amount
					// sits at the row centre and the admin bid button at 582.5.
					item.transform.SetParent (itemRow.transform);
					item.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (initBoardWidth * 0.5f - marginWidth, itemHeight * 0.5f);
					Text itemAmountText = UiUtils.createNormalText (itemRow, initBoardWidth * 0.5f, itemHeight * 0.5f, "× " + itemAmount.ToString ());
					itemAmountText.fontSize = 24;
					itemAmountText.color = new Color32 (174, 206, 1, 255);
				
					if (session.isGuildAdmin) {
						Button bidButton = UiUtils.createButton (itemRow, initBoardWidth * 0.5f+180, itemHeight * 0.5f, "拍卖");
						bidButton.onClick.AddListener (delegate {
							// itemAmount is captured per row and lowered after each accepted
							// auction, so this check uses the remaining stock: with 25 in stock
							// and a lot of 10, two auctions leave 15 and then 5, and a third click
							// is refused locally.
							if (itemAmount < itemBidSize) {
								Alert ("未达到拍卖要求的最小数量！");
							} else {
							
								// Each auction also costs guild resources; the first short
								// resource is named and no request is sent.
								int resourceNotEnoughCode = bidResourceEnough (guildStoreroom);
								if (resourceNotEnoughCode > 0) {
									alertResourceNotEnough (resourceNotEnoughCode);
								} else {
									WebTransaction webTransaction = GuildDao.sendItemToBid (itemBidType, delegate(LomResponse<int> response) {
										int status = response.status;
										if (status == 0) {
											Alert ("已经加入到拍卖阵列");
											bidCostReduce (guildStoreroom, woodAmountText, mineralAmountText, crystalAmountText, diamondAmountText);
											// updateItemAmount takes one lot off the storeroom
											// copy; at 0 the row is detached, above 0 only the
											// label is rewritten.
											int newItemAmount = updateItemAmount (guildStoreroom, itemBidType, itemBidSize);
											itemAmount = newItemAmount;
											if (newItemAmount > 0) {
												itemAmountText.text = "× " + newItemAmount;
											} else {
												scrollZone.detachRow (itemRow);
											}
										} else if (status == 2) {
											Alert ("拍卖阵列已满");
										} else {
											Alert ("错误");
										}
									});
									LomWebHandler.handleWebTransaction (this, webTransaction);
								}
							}
						});
					} else {
						// Without a bid button the amount text moves right, to x 487.5 (402.5 +
						// 85).
						itemAmountText.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (
							        initBoardWidth * 0.5f + marginWidth, itemHeight * 0.5f);
					}

					GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
					separator.transform.SetParent (itemRow.transform);
					RectTransform separatorRect = separator.GetComponent<RectTransform> ();
					separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

					scrollZone.attachRow (itemRow);
				}



				// Card rows are 190 high to fit a 110 by 165 card frame. A card auction sends one
				// copy: there is no lot-size check, and card.amount drops by 1 on each success,
				// removing the row when it reaches 0.
				itemHeight = 190f;
				List<Card> guildCards = guildStoreroom.cards;
				for (int i = 0; i < guildCards.Count; i++) {
					GameObject cardRow = new GameObject ("cardRow" + i);
					RectTransform cardRowRect = cardRow.AddComponent<RectTransform> ();
					cardRowRect.sizeDelta = new Vector2 (initBoardWidth, itemHeight);

					Card card = guildCards [i];
					CardFrame.Builder ().setController (this).setContainer (cardRow).setX (initBoardWidth * 0.5f - marginWidth)
							.setY (itemHeight * 0.5f).setWidth (110).setHeight (165).setCard (card).build ();

					Text itemAmountText = UiUtils.createNormalText (cardRow, initBoardWidth * 0.5f, itemHeight * 0.5f, "× " + card.amount.ToString ());
					itemAmountText.fontSize = 24;
					itemAmountText.color = new Color32 (174, 206, 1, 255);

					if (session.isGuildAdmin) {
						Button bidButton = UiUtils.createButton (cardRow, initBoardWidth * 0.5f+180, itemHeight * 0.5f, "拍卖");
						bidButton.onClick.AddListener (delegate {
							int resourceNotEnoughCode = bidResourceEnough (guildStoreroom);
							if (resourceNotEnoughCode > 0) {
								alertResourceNotEnough (resourceNotEnoughCode);
							} else {
								WebTransaction webTransaction = GuildDao.sendCardToBid (card.id, delegate(LomResponse<int> response) {
									int status = response.status;
									if (status == 0) {
										Alert ("已经加入到拍卖阵列");
										bidCostReduce (guildStoreroom, woodAmountText, mineralAmountText, crystalAmountText, diamondAmountText);
										card.amount--;
										if (card.amount > 0) {
											itemAmountText.text = "× " + card.amount;
										} else {
											scrollZone.detachRow (cardRow);
										}
									} else if (status == 2) {
										Alert ("拍卖阵列已满");
									} else {
										Alert ("错误");
									}
								});
								LomWebHandler.handleWebTransaction (this, webTransaction);
							}
						});
					} else {
						itemAmountText.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (
							        initBoardWidth * 0.5f + marginWidth, itemHeight * 0.5f);
					}

					GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
					separator.transform.SetParent (cardRow.transform);
					RectTransform separatorRect = separator.GetComponent<RectTransform> ();
					separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

					scrollZone.attachRow (cardRow);
				}
			});
			LomWebHandler.handleWebTransaction (this, transaction);
		};
		return callback;
	}

	private void initResourceItems (GuildStoreroom guildStoreroom)
	{
		// Clears both warehouse collections, then for each stock type with a count above 0 creates
		// its icon and a triple of bid type, stock and configured lot size. Types are added in a
		// fixed order (ticket, stamina, coin, summon charm, summon stone, continuous win, gear
		// material, dungeon key), which becomes the warehouse row order. A zero or negative count
		// adds nothing, and the warehouse panel reparents each icon into its row.
		wareHouseItems.Clear ();
		wareHouseItemAttrs.Clear ();

		if (guildStoreroom.ticket > 0) {
			int[] warehouseAttr = new int[3];
			GameObject arenaTicket = ImageUtils.UIImageFromSprite ("common/common_arena_ticket");
			arenaTicket.GetComponent<RectTransform> ().localScale = new Vector3 (0.75f, 0.75f, 0);
			warehouseAttr [0] = (int)Bid.BidItemType.ArenaTicket;
			warehouseAttr [1] = guildStoreroom.ticket;
			warehouseAttr [2] = ConfigDao.getInt (GuildBidConstants.TICKET_SIZE);
			wareHouseItemAttrs.Add (arenaTicket, warehouseAttr);
			wareHouseItems.Add (arenaTicket);
		}

		if (guildStoreroom.stamina > 0) {
			int[] warehouseAttr = new int[3];
			GameObject arenaTicket = ImageUtils.UIImageFromSprite ("common/common_stamina");
			arenaTicket.GetComponent<RectTransform> ().localScale = new Vector3 (0.75f, 0.75f, 0);
			warehouseAttr [0] = (int)Bid.BidItemType.Stamina;
			warehouseAttr [1] = guildStoreroom.stamina;
			warehouseAttr [2] = ConfigDao.getInt (GuildBidConstants.STAMINA_SIZE);
			wareHouseItemAttrs.Add (arenaTicket, warehouseAttr);
			wareHouseItems.Add (arenaTicket);
		}

		if (guildStoreroom.coin > 0) {
			int[] warehouseAttr = new int[3];
			GameObject arenaTicket = ImageUtils.UIImageFromSprite ("common/common_coin_bag");
			arenaTicket.GetComponent<RectTransform> ().localScale = new Vector3 (0.75f, 0.75f, 0);
			warehouseAttr [0] = (int)Bid.BidItemType.CoinBag;
			warehouseAttr [1] = guildStoreroom.coin;
			warehouseAttr [2] = ConfigDao.getInt (GuildBidConstants.COIN_BAG_SIZE);
			wareHouseItemAttrs.Add (arenaTicket, warehouseAttr);
			wareHouseItems.Add (arenaTicket);
		}

		if (guildStoreroom.summonCharm > 0) {
			GameObject arenaTicket = ImageUtils.UIImageFromSprite ("common/common_summon_charm_big");
			arenaTicket.GetComponent<RectTransform> ().localScale = new Vector3 (0.8f, 0.8f, 0);
			int[] warehouseAttr2 = new int[3];
			warehouseAttr2 [0] = (int)Bid.BidItemType.SummonCharm;
			warehouseAttr2 [1] = guildStoreroom.summonCharm;
			warehouseAttr2 [2] = ConfigDao.getInt (GuildBidConstants.SUMMONCHARM_SIZE);
			wareHouseItemAttrs.Add (arenaTicket, warehouseAttr2);
			wareHouseItems.Add (arenaTicket);
		}

		if (guildStoreroom.summonStone > 0) {
			GameObject arenaTicket = ImageUtils.UIImageFromSprite ("common/common_summon_stone_big");
			arenaTicket.GetComponent<RectTransform> ().localScale = new Vector3 (0.7f, 0.7f, 0);
			int[] warehouseAttr3 = new int[3];
			warehouseAttr3 [0] = (int)Bid.BidItemType.SummonStone;
			warehouseAttr3 [1] = guildStoreroom.summonStone;
			warehouseAttr3 [2] = ConfigDao.getInt (GuildBidConstants.SUMMONSTONE_SIZE);
			wareHouseItemAttrs.Add (arenaTicket, warehouseAttr3);
			wareHouseItems.Add (arenaTicket);
		}

		if (guildStoreroom.continuousWin > 0) {
			GameObject arenaTicket = ImageUtils.UIImageFromSprite ("common/common_continuous_win");
			arenaTicket.GetComponent<RectTransform> ().localScale = new Vector3 (0.7f, 0.7f, 0);
			int[] warehouseAttr4 = new int[3];
			warehouseAttr4 [0] = (int)Bid.BidItemType.ContinuousWin;
			warehouseAttr4 [1] = guildStoreroom.continuousWin;
			warehouseAttr4 [2] = ConfigDao.getInt (GuildBidConstants.CONTINUOUS_WIN_SIZE);
			wareHouseItemAttrs.Add (arenaTicket, warehouseAttr4);
			wareHouseItems.Add (arenaTicket);
		}

		if (guildStoreroom.gearMaterial > 0) {
			GameObject arenaTicket5 = ImageUtils.UIImageFromSprite ("gear/gearMaterial");
			arenaTicket5.GetComponent<RectTransform> ().localScale = new Vector3 (0.4f, 0.4f, 0);
			int[] warehouseAttr5 = new int[3];
			warehouseAttr5 [0] = (int)Bid.BidItemType.GearMaterial;
			warehouseAttr5 [1] = guildStoreroom.gearMaterial;
			warehouseAttr5 [2] = ConfigDao.getInt (GuildBidConstants.GEAR_MATERIAL_SIZE);
			wareHouseItemAttrs.Add (arenaTicket5, warehouseAttr5);
			wareHouseItems.Add (arenaTicket5);
		}

		if (guildStoreroom.dungeonKey > 0) {
			GameObject arenaTicket5 = ImageUtils.UIImageFromSprite ("common/common_dungeon_key");
			arenaTicket5.GetComponent<RectTransform> ().localScale = new Vector3 (0.65f, 0.65f, 0);
			int[] warehouseAttr5 = new int[3];
			warehouseAttr5 [0] = (int)Bid.BidItemType.DungeonKey;
			warehouseAttr5 [1] = guildStoreroom.dungeonKey;
			warehouseAttr5 [2] = ConfigDao.getInt (GuildBidConstants.DUNGEON_KEY_SIZE);
			wareHouseItemAttrs.Add (arenaTicket5, warehouseAttr5);
			wareHouseItems.Add (arenaTicket5);
		}
	}

	/// <summary>
	/// Subtracts one lot from the stock of the given type and returns what is left.
	/// </summary>
	private int updateItemAmount (GuildStoreroom guildStoreroom, int itemBidType, int itemBidSize)
	{
		// A type not listed in the switch returns 0, which the warehouse handles as sold out and
		// detaches the row. Example: ticket stock 30 and lot 10 leave 20 in guildStoreroom.ticket,
		// and 20 is returned.
		int newAmount = 0;
		Bid.BidItemType bidItemType = (Bid.BidItemType)itemBidType;
		switch (bidItemType) {
		case Bid.BidItemType.ArenaTicket:
			guildStoreroom.ticket -= itemBidSize;
			newAmount = guildStoreroom.ticket;
			break;
		case Bid.BidItemType.Stamina:
			guildStoreroom.stamina -= itemBidSize;
			newAmount = guildStoreroom.stamina;
			break;
		case Bid.BidItemType.CoinBag:
			guildStoreroom.coin -= itemBidSize;
			newAmount = guildStoreroom.coin;
			break;
		case Bid.BidItemType.SummonCharm:
			guildStoreroom.summonCharm -= itemBidSize;
			newAmount = guildStoreroom.summonCharm;
			break;
		case Bid.BidItemType.SummonStone:
			guildStoreroom.summonStone -= itemBidSize;
			newAmount = guildStoreroom.summonStone;
			break;
		case Bid.BidItemType.ContinuousWin:
			guildStoreroom.continuousWin -= itemBidSize;
			newAmount = guildStoreroom.continuousWin;
			break;
		case Bid.BidItemType.GearMaterial:
			guildStoreroom.gearMaterial -= itemBidSize;
			newAmount = guildStoreroom.gearMaterial;
			break;
		case Bid.BidItemType.DungeonKey:
			guildStoreroom.dungeonKey -= itemBidSize;
			newAmount = guildStoreroom.dungeonKey;
			break;
		}
		return newAmount;
	}

	private Action<GameObject> OnCreateGuildBidPanel (CommonFrameTab commonFrameTab)
	{
		// The destroy callback is attached when the tab is created, not when the panel is built,
		// so each destruction of this tab's panel clears the registered update handlers through
		// ClearUpdateHandlers.
		commonFrameTab.OnPanelDestroyCallback = delegate(UnityEngine.GameObject panel) {
			ClearUpdateHandlers ();
		};
		Action<GameObject> callback = delegate (GameObject panel) {
			CommonFrameOptionBar commonFrameOptionBar = CommonFrameOptionBar.Create (panel)
				.AddOption ("NO.", 0.1f)
				.AddOption ("物品", 0.3f)
				.AddOption ("当前出价", 0.3f)
				.AddOption (string.Empty, 0.3f);
			ScrollZone scrollZone = ScrollZone.Create (this, panel, 402.5f, 162.5f, 805, 326);

			// Each bid becomes a 190-high row: index, a picture chosen by bid type at x 170,
			// stock, current price with the contribution icon, a highest-bidder note, a bid button
			// and a countdown.
			WebTransaction transaction = GuildDao.getBids (delegate(List<Bid> bids) {
				float itemHeight = 190f;
				float marginWidth = 170;
				float itemYPosition = itemHeight * 0.5f;
				for (int i = 0; i < bids.Count; i++) {
					Bid bid = bids [i];
					GameObject itemRow = new GameObject ("itemRow" + i);
					RectTransform itemRowRect = itemRow.AddComponent<RectTransform> ();
					itemRowRect.sizeDelta = new Vector2 (initBoardWidth, itemHeight);
					Text rankText = UiUtils.createNormalText (itemRow, 30, itemYPosition, (i + 1).ToString ());
					rankText.color = UiUtils.ColorFromHex ((uint)ColorEnum.DarkBone);
					//id 投标ID type 拍卖物品类型 amount 拍卖物品数量 price 当前竞拍价格 card 当前卡牌
					if (bid.type == Bid.BidItemType.Card) {
						// Card bids draw a card frame; every other listed type draws its sprite
						// with its own scale, and a type not listed draws no picture.
						Card card = bid.card;
						CardFrame.Builder ().setController (this).setContainer (itemRow).setX (marginWidth).setY (itemYPosition)
							.setWidth (110).setHeight (165).setCard (card).build ();
					} else if (bid.type == Bid.BidItemType.ArenaTicket) {
						ImageUtils.UIImageFromSprite ("common/common_arena_ticket", itemRow, marginWidth, itemYPosition);
					} else if (bid.type == Bid.BidItemType.Stamina) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("common/common_stamina", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.8f, 0.8f, 0);
					} else if (bid.type == Bid.BidItemType.CoinBag) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("common/common_coin_bag", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.85f, 0.85f, 0);
					} else if (bid.type == Bid.BidItemType.SummonCharm) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("common/common_summon_charm_big", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.9f, 0.9f, 0);
					} else if (bid.type == Bid.BidItemType.SummonStone) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("common/common_summon_stone_big", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.85f, 0.85f, 0);
					} else if (bid.type == Bid.BidItemType.ContinuousWin) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("common/common_continuous_win", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.85f, 0.85f, 0);
					} else if (bid.type == Bid.BidItemType.GearMaterial) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("gear/gearMaterial", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.55f, 0.55f, 0);
					} else if (bid.type == Bid.BidItemType.DungeonKey) {
						GameObject imageObject = ImageUtils.UIImageFromSprite ("common/common_dungeon_key", itemRow, marginWidth, itemYPosition);
						imageObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.8f, 0.8f, 0);
					}
					Text itemStockText = UiUtils.createNormalText (itemRow, marginWidth + 150, 25f, string.Format ("×{0}", bid.amount));
					itemStockText.color = UiUtils.ColorFromHex ((uint)ColorEnum.DarkBone);
					itemStockText.alignment = TextAnchor.UpperLeft;
					Text price = UiUtils.createNormalText (itemRow, 370, itemYPosition, bid.price.ToString ());
					price.alignment = TextAnchor.MiddleRight;
					GameObject guildContribIcon = ImageUtils.UIImageFromSprite ("common/common_guild_contribution", itemRow, 480, itemYPosition);
					Text tips = UiUtils.createNormalText (itemRow, 445, itemYPosition - 40, "(你是最高出价者)");
					tips.color = UiUtils.ColorFromHex ((uint)ColorEnum.DarkBone);
					// The highest-bidder note is shown only while bid.isMyBid holds.
					tips.gameObject.SetActive (bid.isMyBid);
					Button bidButton = UiUtils.createButton (itemRow, 685, itemYPosition, "出价");
					bidButton.onClick.AddListener (delegate {
						// The whole bid object, version included, goes to GuildDao.bid. Status 0
						// and status 2 both copy the server's price and version back, so the next
						// offer is made against the latest state; they differ only in whether this
						// player is now the top bidder. Status 5 is a lack of guild contribution
						// coins.
						WebTransaction bidTransaction = GuildDao.bid (bid, delegate(LomResponse<Bid> lomResponse) {
							int status = lomResponse.status;
							if (status == 0) {
								bid.price = lomResponse.data.price;
								bid.version = lomResponse.data.version;
								price.text = bid.price.ToString ();
								bid.isMyBid = true;
								tips.gameObject.SetActive (bid.isMyBid);
								Alert ("出价成功！");
							} else if (status == 1) {
								Alert ("你有违规记录未处理！");
							} else if (status == 2) {
								bid.price = lomResponse.data.price;
								bid.version = lomResponse.data.version;
								price.text = bid.price.ToString ();
								bid.isMyBid = false;
								tips.gameObject.SetActive (bid.isMyBid);
								Alert ("你的出价已被别人超过，请重新出价！");
							} else if (status == 5) {
								Alert ("你的公会贡献币不够！");
							} else {
								Alert ("错误");
							}
						});
						LomWebHandler.handleWebTransaction (this, bidTransaction);
					});

					Text countDown = UiUtils.createNormalText (itemRow, 445, itemYPosition + 40, string.Empty);
					countDown.color = UiUtils.ColorFromHex ((uint)ColorEnum.Redish);
					// Each call of this TimerHandler lowers bid.remainTime by one and calls Reset
					// to keep going: with 90 left the label shows the formatted 90 and stores 89.
					// At 0 it shows the ended label and asks checkMyBid for the outcome.
					TimerHandler bidTimerHandler = new TimerHandler (1, delegate(TimerHandler pTimerHandler, int secondPassed) {
						int remainSeconds = bid.remainTime;
						if (remainSeconds > 0) {
							countDown.text = string.Format ("剩余{0}", DateUtils.formatRemainTime (remainSeconds));
							bid.remainTime = remainSeconds - 1;
							pTimerHandler.Reset ();
						} else {
							countDown.text = "已结束";
							WebTransaction checkTransaction = GuildDao.checkMyBid (bid.id, delegate(LomResponse<int> lomResponse) {
								int status = lomResponse.status;
								// Status 0 means this player won, and the response carries the new
								// contribution balance; 1 means lost; 2 calls Reset so the handler
								// runs again and, with remainTime still 0, asks again. In each
								// case the bid button is hidden and the note shown, status 2
								// included.
								if (status == 0) {
									tips.text = "你已得标";
									session.userProperties.guildContrib = lomResponse.data;
									refreshGuildContribText ();
								} else if (status == 1) {
									tips.text = "你未得标";
								} else if (status == 2) {
									pTimerHandler.Reset ();
								} else {
									tips.text = "错误";
								}
								bidButton.gameObject.SetActive (false);
								tips.gameObject.SetActive (true);
							});
							LomWebHandler.handleWebTransaction (this, checkTransaction);
						}
					});
					// Registered on the base class; the panel's destroy callback clears these
					// registrations through ClearUpdateHandlers.
					RegisterUpdateHandler (bidTimerHandler);
					GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
					separator.transform.SetParent (itemRow.transform);
					RectTransform separatorRect = separator.GetComponent<RectTransform> ();
					separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

					scrollZone.attachRow (itemRow);
				}
			});
			LomWebHandler.handleWebTransaction (this, transaction);
		};
		return callback;
	}

	private Action<GameObject> OnCreateGuildPollPanel ()
	{
		// Three outcomes: with polling closed, a fixed notice is shown and no request is made;
		// with polling open and a vote already cast, the voted message; otherwise one page of
		// members is listed for voting.
		Action<GameObject> callback = delegate (GameObject panel) {
			CommonFrameOptionBar commonFrameOptionBar = CommonFrameOptionBar.Create (panel)
					.AddOption ("NO.", 0.1f)
					.AddOption ("名称", 0.3f)
					.AddOption ("身价", 0.3f)
					.AddOption (string.Empty, 0.3f);

			if (!guild.pollEnabled) {
				UiUtils.createNormalText (panel, initBoardWidth * 0.5f, 185, "投票会在每月1号零时开启，并在次日的零时结束！");
			} else {
				WebTransaction transaction = GuildDao.userHasVoted (delegate(bool isVoted) {
					if (isVoted) {
						UiUtils.createNormalText (panel, initBoardWidth * 0.5f, 185, "你已经投过票!");
					} else {
						ScrollZone scrollZone = ScrollZone.Create (this, panel, 402.5f, 162.5f, 805, 326);
						Dictionary<string, object> parameters = new Dictionary<string, object> ();
						parameters.Add ("id", guild.id);
						scrollZone.setupPagination ("/guild/members", parameters, GuildPollListProjection (scrollZone, panel));
						scrollZone.fetchNextPage ();
						scrollZone.DisablePagination ();
					}
				});
				LomWebHandler.handleWebTransaction (this, transaction);
			}
		};
		return callback;
	}

	/// <summary>
	/// Builds member rows with name, salary and a vote button; the panel is captured so a
	/// successful vote can replace the list with the voted message.
	/// </summary>
	private ScrollZoneListProjection GuildPollListProjection (ScrollZone scrollZone, GameObject panel)
	{
		ScrollZoneListProjection listProjection = new ScrollZoneListProjection (delegate(string dataJson) {
			List<User> members = JsonConvert.DeserializeObject<List<User>> (dataJson);

			List<GameObject> rows = new List<GameObject> ();
			float itemHeight = 64f;
			float itemY = itemHeight * 0.5f;
			for (int i = 0; i < members.Count; i++) {
				User member = members [i];

				GameObject row = new GameObject ("memberRow" + i);
				RectTransform rowRectTransform = row.AddComponent<RectTransform> ();
				rowRectTransform.sizeDelta = new Vector2 (initBoardWidth, itemHeight);

				UiUtils.createNormalText (row, 30, itemY, (i + 1).ToString ());
				Text guildNameText = UiUtils.createNormalText (row, 180, itemY, member.name);
				guildNameText.alignment = TextAnchor.MiddleLeft;
				UiUtils.createNormalText (row, 440, itemY, member.salary.ToString ());

				Button voteButton = UiUtils.createButton (row, 685, itemY, "投票");
				voteButton.onClick.AddListener (delegate {
					WebTransaction voteTransaction = GuildDao.userVote (member.id, delegate(LomResponse<int> response) {
						int status = response.status;
						// On status 0 the whole ScrollZone is destroyed and the voted message put
						// in its place, so no second vote can be clicked; statuses 1 and 2 only
						// alert, and any other status shows nothing.
						if (status == 0) {
							Alert ("你已经投了一票给 " + member.name);
							Destroy (scrollZone.gameObject);
							UiUtils.createNormalText (panel, initBoardWidth * 0.5f, 185, "你已经投过票!");
						} else if (status == 1) {
							Alert ("你已经投过票！");
						} else if (status == 2) {
							Alert ("投票失败！");
						}
					});
					LomWebHandler.handleWebTransaction (this, voteTransaction);
				});

				GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
				separator.transform.SetParent (row.transform);
				RectTransform separatorRect = separator.GetComponent<RectTransform> ();
				separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

				rows.Add (row);
			};
			return rows;
		});
		return listProjection;
	}

	private Action<GameObject> OnCreateGuildWarPanel (CommonFrameTab commonFrameTab)
	{
		// The tab reflects the guild's war state from getPreparingWar: status 0 is a war this
		// guild fights, 1 and 2 an alliance on the attacking or defending side, each drawn by an
		// info board. Any other status lists declarable guilds for admins and a no-war notice for
		// everyone else.
		Action<GameObject> callback = delegate (GameObject panel) {
			WebTransaction transaction = WarDao.getPreparingWar (delegate(LomResponse<War> response) {
				int status = response.status;
				War war = response.data;
				if (status == 0) {
					//have war in progress
					createWarInfoBoard (panel, war);
				} else if (status == 1) {
					//as ally senter
					createWarAllyWarInfoBoard (panel, war, WarSide.Attacker);
				} else if (status == 2) {
					//as ally receipt
					createWarAllyWarInfoBoard (panel, war, WarSide.Defender);
				} else {
					if (session.isGuildAdmin) {
						//declare war
						CommonFrameOptionBar commonFrameOptionBar = CommonFrameOptionBar.Create (panel)
														.AddOption ("NO.", 0.1f)
														.AddOption ("公会名", 0.3f)
														.AddOption ("地点", 0.3f)
														.AddOption (string.Empty, 0.3f);

						ScrollZone scrollZone = ScrollZone.Create (this, panel, initBoardWidth * 0.5f, 162.5f, 805, 326);
						scrollZone.setupPagination ("/guild/get-war-guilds", GuildWarListProjection (commonFrameTab, scrollZone, panel));
						scrollZone.fetchNextPage ();
					} else {
						UiUtils.createNormalText (panel, initBoardWidth * 0.5f, 190, "公会没有进行中的战争！");
					}
				}
			});
			LomWebHandler.handleWebTransaction (this, transaction);
		};
		return callback;
	}

	/// <summary>
	/// Rows list each candidate BuildingArea with its guild name and map name. The local guild in
	/// the loop is the target guild and hides the field.
	/// </summary>
	private ScrollZoneListProjection GuildWarListProjection (CommonFrameTab commonFrameTab, ScrollZone scrollZone, GameObject panel)
	{
		ScrollZoneListProjection listProjection = new ScrollZoneListProjection (delegate(string dataJson) {
			List<BuildingArea> buildingAreas = JsonConvert.DeserializeObject<List<BuildingArea>> (dataJson);

			List<GameObject> rows = new List<GameObject> ();
			float itemHeight = 64f;
			float itemY = itemHeight * 0.5f;
			for (int i = 0; i < buildingAreas.Count; i++) {
				BuildingArea buildingArea = buildingAreas [i];
				Guild guild = buildingArea.guild;
				GameObject row = new GameObject ("memberRow" + i);
				RectTransform rowRectTransform = row.AddComponent<RectTransform> ();
				rowRectTransform.sizeDelta = new Vector2 (initBoardWidth, itemHeight);
				Text rankText = UiUtils.createNormalText (row, 30, itemY, (i + 1).ToString ());
				rankText.fontSize = 26;

				Text guildNameText = UiUtils.createNormalText (row, 180, itemY, guild.name);
				guildNameText.alignment = TextAnchor.MiddleLeft;
				guildNameText.fontSize = 26;

				Text buildingAreaText = UiUtils.createNormalText (row, 440, itemY, buildingArea.map.name);
				buildingAreaText.alignment = TextAnchor.MiddleLeft;
				buildingAreaText.fontSize = 26;

				Button voteButton = UiUtils.createButton (row, 685, itemY, "宣战");
				// Declaring goes through GuildResourceUseSceneController, which receives a
				// message, the cost pack from getDeclareWarResourceCost and a callback; declareWar
				// runs only when that callback is given true.
				voteButton.onClick.AddListener (delegate {
					Dictionary<string, object> contextParams = new Dictionary<string, object> ();
					contextParams.Add ("msg",  "发动战争需要花费如下资源，战争胜利后你将会放弃现有的据点并迁移到新的据点！");
					contextParams.Add ("resourceCostPack", getDeclareWarResourceCost ());
					Action<bool>  confirmCallback = delegate(bool confirmed) {
						if(confirmed){
							declareWar(guild.id, commonFrameTab);
						}
					};
					contextParams.Add("callback", confirmCallback);

					LomSceneManager.pushScene (this, typeof (GuildResourceUseSceneController), contextParams, true);
				});

				GameObject separator = ImageUtils.UIImageFromSprite ("guild/guild_scroll_row_separator");
				separator.transform.SetParent (row.transform);
				RectTransform separatorRect = separator.GetComponent<RectTransform> ();
				separatorRect.anchoredPosition = new Vector2 (initBoardWidth * 0.5f, 0);

				rows.Add (row);
			};
			return rows;
		});
		return listProjection;
	}

	/// <summary>
	/// Reuses GuildStoreroom as a cost pack with just the four resources set. Each config key is
	/// WAR_DECLARE_COST formatted with the TileItem name, one lookup per resource.
	/// </summary>
	private GuildStoreroom getDeclareWarResourceCost ()
	{
		GuildStoreroom resCost = new GuildStoreroom ();
		int wood = ConfigDao.getInt (string.Format (WarConstants.WAR_DECLARE_COST, TileItem.Wood.ToString ()));
		int mineral = ConfigDao.getInt (string.Format (WarConstants.WAR_DECLARE_COST, TileItem.Mineral.ToString ()));
		int crystal = ConfigDao.getInt (string.Format (WarConstants.WAR_DECLARE_COST, TileItem.Crystal.ToString ()));
		int diamond = ConfigDao.getInt (string.Format (WarConstants.WAR_DECLARE_COST, TileItem.Diamond.ToString ()));
		resCost.wood = wood;
		resCost.mineral = mineral;
		resCost.crystal = crystal;
		resCost.diamond = diamond;
		return resCost;
	}

	/// <summary>
	/// Status 0 reloads this tab's panel once the success alert is dismissed; statuses 1 to 4
	/// alert, and any other status does nothing.
	/// </summary>
	private void declareWar (int id, CommonFrameTab commonFrameTab)
	{
		WebTransaction webTransaction = WarDao.declare (id, delegate(LomResponse<War> response) {
			int status = response.status;
			if (status == 0) {
				Alert ("宣战成功！", delegate {
					commonFrameTab.reloadFramePanel ();
				});
			} else if (status == 1) {
				Alert ("权限不足");
			} else if (status == 2) {
				Alert ("该公会正处在战争状态，无法宣战！");
			} else if (status == 3) {
				Alert ("你的公会正处在战争状态，无法宣战！");
			} else if (status == 4) {
				Alert ("公会资源不足，无法宣战！");
			}
		});
		LomWebHandler.handleWebTransaction (this, webTransaction);
	}

	/// <summary>
	/// The summary depends on which side the guild field matches: the attacker id, the defender id,
	/// or neither, in which case it stays empty.
	/// </summary>
	private void createWarInfoBoard (GameObject board, War war)
	{
		//you has a war
		Guild attacker = war.attacker;
		Guild defender = war.defender;
		string summary = string.Empty;
		if (guild.id == attacker.id) {
			summary = string.Format ("公会已经发动了对“{0}”的战争", defender.name);
		} else if (guild.id == defender.id) {
			summary = string.Format ("“{0}”已经发动了对本公会的战争", attacker.name);
		}
		Text summaryText = UiUtils.createNormalText (board, initBoardWidth * 0.5f, 335, summary);
		summaryText.fontSize = 30;

		Text startDateTitle = UiUtils.createNormalText (board, 80, 290, "开始时间 ：");
		startDateTitle.fontSize = 26;
		Text startDateText = UiUtils.createNormalText (board, 220, 290, DateUtils.formatTime (war.startDate));
		startDateText.fontSize = 26;
		UiUtils.leftMiddleAlignText (startDateText, 155);

		Text allyTitle = UiUtils.createNormalText (board, 80, 240, "本方盟友：");
		allyTitle.fontSize = 26;
		UiUtils.topAlignText (allyTitle, 245);
		StringBuilder allies = new StringBuilder ();

		// Ally names are joined with a full-width comma and no trailing separator: three allies A,
		// B and C give A，B，C, and no allies give an empty string.
		List<WarAlly> warAllies = war.allies;
		for (int i = 0; i < warAllies.Count; i++) {
			WarAlly warAlly = warAllies [i];
			Guild allyGuild = warAlly.guild;
			allies.Append (allyGuild.name);
			if (i != warAllies.Count - 1) {
				allies.Append ("，");
			}
		}

		Text allyText = UiUtils.createNormalText (board, 220, 240, 500, 30, allies.ToString ());
		allyText.fontSize = 26;
		allyText.horizontalOverflow = HorizontalWrapMode.Wrap;
		allyText.alignment = TextAnchor.MiddleLeft;
		UiUtils.leftTopAlignText (allyText, 155, 245);

		// Only admins get the invite button; it pushes the ally invite scene with an empty
		// parameter dictionary.
		if (session.isGuildAdmin) {
			Button inviteAlly = UiUtils.createButton (board, initBoardWidth * 0.5f, 50, "邀请盟友");
			inviteAlly.onClick.AddListener (delegate {
				Dictionary<string, object> contextParams = new Dictionary<string, object> ();	
				LomSceneManager.pushScene (this, typeof (WarInviteAllySceneController), contextParams, true);
			});
		}

	}

	/// <summary>
	/// Used when this guild is an ally rather than a party to the war. side only orders the two
	/// guild names in the summary, attacker first when helping the attacker and defender first
	/// otherwise. The layout sits slightly lower than createWarInfoBoard and has no invite button.
	/// </summary>
	private void createWarAllyWarInfoBoard (GameObject board, War war, WarSide side)
	{
		Guild attacker = war.attacker;
		Guild defender = war.defender;
		string summary = string.Empty;
		// side  0 as ally  new someting ..... 1 as ally  defend someone
		if (side == WarSide.Attacker) {
			summary = string.Format ("公会加入了“{0}”的盟军队伍，将会发动对“{1}”进攻！", attacker.name, defender.name);
		} else {
			summary = string.Format ("公会加入了“{0}”的盟军队伍，共同抵抗“{1}”的进攻！", defender.name, attacker.name);
		}

		Text summaryText = UiUtils.createNormalText (board, initBoardWidth * 0.5f, 330, 750, 30, summary);
		summaryText.fontSize = 30;
		summaryText.horizontalOverflow = HorizontalWrapMode.Wrap;
		summaryText.alignment = TextAnchor.MiddleLeft;

		Text startDateTitle = UiUtils.createNormalText (board, 80, 275, "开始时间 ：");
		startDateTitle.fontSize = 26;
		Text startDateText = UiUtils.createNormalText (board, 220, 275, DateUtils.formatTime (war.startDate));
		startDateText.fontSize = 26;
		UiUtils.leftMiddleAlignText (startDateText, 155);

		Text allyTitle = UiUtils.createNormalText (board, 80, 230, "盟军队伍：");
		allyTitle.fontSize = 26;
		UiUtils.topAlignText (allyTitle, 235);
		StringBuilder allies = new StringBuilder ();
		List<WarAlly> warAllies = war.allies;
		for (int i = 0; i < warAllies.Count; i++) {
			WarAlly warAlly = warAllies [i];
			Guild allyGuild = warAlly.guild;
			allies.Append (allyGuild.name);
			if (i != warAllies.Count - 1) {
				allies.Append ("，");
			}
		}
		Text allyText = UiUtils.createNormalText (board, 220, 230, 500, 30, allies.ToString ());
		allyText.fontSize = 26;
		allyText.horizontalOverflow = HorizontalWrapMode.Wrap;
		allyText.alignment = TextAnchor.MiddleLeft;
		UiUtils.leftTopAlignText (allyText, 155, 235);
	}

	private Action<GameObject> OnCreateGuildQuitPanel ()
	{
		// On status 0 the guild state is cleared in the session and in this controller before
		// UpdateScene, so the rebuild shows the no-guild tabs, a hidden town button and 0
		// contribution. Status 1 means other members remain, status 3 arena participation, and any
		// other status alerts and leaves the scene.
		Action<GameObject> callback = delegate (GameObject panel) {
			Button quitButton = UiUtils.createButton (panel, initBoardWidth * 0.5f, 185, "退出公会");
			quitButton.onClick.AddListener (delegate {
				Confirm ("确定退出公会", "你的公会贡献币将会清零，如果你是矿主，系统也会解除你的矿场拥有权(个人钻石矿除外)!", delegate(bool confirmed) {
					if (confirmed) {
						WebTransaction transaction = GuildDao.quitGuild (delegate(int status) {
							if (status == 0) {
								session.guild = null;
								guild = null;
								session.isGuildAdmin = false;
								session.userProperties.guildContrib = 0;
								UpdateScene ();
							} else if (status == 1) {
								Alert ("你的公会下还有其他会员！");
							} else if (status == 3) {
								Alert ("你正在出战公会竞技场，需要结束后才可退出！");
							} else {
								Alert ("退出公会失败！");
								SceneBack ();
							}
						});
						LomWebHandler.handleWebTransaction (this, transaction);
					}
				});
			});
		};
		return callback;
	}

	/// <summary>
	/// Sets isOn while isReset is true, so the onValueChanged listener, which Unity runs during the
	/// isOn setter when the value changes, returns at once instead of treating the write as a
	/// click.
	/// </summary>
	private void resetCheckboxValue (Toggle checkbox, out bool isReset, bool isOn)
	{
		isReset = true;
		checkbox.isOn = isOn;
		isReset = false;
	}

	/// <summary>
	/// Checks wood, mineral, crystal and diamond in that order against the configured auction costs
	/// and returns the code of the first one short, 1 to 4, or 0 when all suffice. With wood
	/// sufficient but mineral and crystal short it returns 2.
	/// </summary>
	private int bidResourceEnough (GuildStoreroom storeroom)
	{
		if (storeroom.wood < ConfigDao.getInt (GuildCostConstants.BID_WOOD)) {
			return 1;
		} else if (storeroom.mineral < ConfigDao.getInt (GuildCostConstants.BID_MINERAL)) {
			return 2;
		} else if (storeroom.crystal < ConfigDao.getInt (GuildCostConstants.BID_CRYSTAL)) {
			return 3;
		} else if (storeroom.diamond < ConfigDao.getInt (GuildCostConstants.BID_DIAMOND)) {
			return 4;
		}
		return 0;
	}

	/// <summary>
	/// Same ordering and codes as bidResourceEnough, against the configured cost of adding an arena
	/// user.
	/// </summary>
	private int arenaResourceEnough (GuildStoreroom storeroom)
	{
		if (storeroom.wood < ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_WOOD)) {
			return 1;
		} else if (storeroom.mineral < ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_MINERAL)) {
			return 2;
		} else if (storeroom.crystal < ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_CRYSTAL)) {
			return 3;
		} else if (storeroom.diamond < ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_DIAMOND)) {
			return 4;
		}
		return 0;
	}

	/// <summary>
	/// Adds back exactly what addArenaUserCostReduce subtracts, and only to the local storeroom
	/// copy; no text on screen is redrawn.
	/// </summary>
	private void removeArenaUserCostRefund (GuildStoreroom storeroom)
	{
		storeroom.wood += ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_WOOD);
		storeroom.mineral += ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_MINERAL);
		storeroom.crystal += ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_CRYSTAL);
		storeroom.diamond += ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_DIAMOND);
	}

	/// <summary>
	/// Charges the configured arena cost to the local storeroom copy; the members panel shows no
	/// resource texts to update.
	/// </summary>
	private void addArenaUserCostReduce (GuildStoreroom storeroom)
	{
		storeroom.wood -= ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_WOOD);
		storeroom.mineral -= ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_MINERAL);
		storeroom.crystal -= ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_CRYSTAL);
		storeroom.diamond -= ConfigDao.getInt (GuildCostConstants.ADD_ARENA_USER_DIAMOND);
	}

	/// <summary>
	/// Charges the configured auction cost to the local storeroom copy and redraws the four
	/// warehouse summary texts from the new values.
	/// </summary>
	private void bidCostReduce (GuildStoreroom storeroom, Text woodAmountText, Text mineralAmountText, Text crystalAmountText, Text diamondAmountText)
	{
		storeroom.wood -= ConfigDao.getInt (GuildCostConstants.BID_WOOD);
		storeroom.mineral -= ConfigDao.getInt (GuildCostConstants.BID_MINERAL);
		storeroom.crystal -= ConfigDao.getInt (GuildCostConstants.BID_CRYSTAL);
		storeroom.diamond -= ConfigDao.getInt (GuildCostConstants.BID_DIAMOND);

		woodAmountText.text = storeroom.wood.ToString ();
		mineralAmountText.text = storeroom.mineral.ToString ();
		crystalAmountText.text = storeroom.crystal.ToString ();
		diamondAmountText.text = storeroom.diamond.ToString ();
	}

	/// <summary>
	/// Codes 1 to 4 map to the wood, mineral, crystal and diamond shortage messages, the same order
	/// both resource checks use; any other code alerts with an empty string.
	/// </summary>
	private void alertResourceNotEnough (int code)
	{
		string msg = string.Empty;
		switch (code) {
		case 1:
			msg = "木材不足！";
			break;
		case 2:
			msg = "矿石不足！";
			break;
		case 3:
			msg = "水晶不足！";
			break;
		case 4:
			msg = "钻石不足！";
			break;
		}
		Alert (msg);
	}

	/// <summary>
	/// Reads the balance from the session each time, so callers update
	/// session.userProperties.guildContrib before calling.
	/// </summary>
	private void refreshGuildContribText ()
	{
		guildContribText.text = session.userProperties.guildContrib.ToString ();
	}
}
