/*
 * Shows a player's profile: guild contribution, coins, stamina bar, name, leader avatar, equipped
 * gears with summed self-effect percentages, and music and sound toggles. Start takes the user
 * from the "user" scene param, or builds one from the session user and the Main mode leader;
 * isSessionUser then gates name editing and the gear button. createGearFrame must run before
 * refreshGears, because refreshGears finds each grid by number in allGearGrids. refreshGears
 * fetches the user's gear grids, replaces the gear sprites, collects their effects and has
 * refreshGearEffectTexts total them. Name edits go through changeName, which takes the diamond
 * cost from the local balance only after the server reports success.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class PlayerInfoSceneController : BaseSceneController
{
	private static readonly float GEAR_GRID_SIZE = 90.0f;

	public Canvas canvas;
	public GameObject gearFrame;
	public GameObject infoFrame;
	public Text guildContribText;
	public Text cointText;
	public GameObject staminaBox;
	public Text hpText;
	public Text atkText;
	public Text defenceText;
	public Toggle musicToggleOpen;
	public Toggle musicToggleClose;
	public Toggle soundToggleOpen;
	public Toggle soundToggleClose;
	CommonStick staminaStick;
	public Button gearButton;
	public Button backButton;
	public RechargeButton rechargeSprite;

	UserProperties userProps;
	User user;
	GameUserSession session;
	SessionUser sessionUser;
	/// <summary>
	/// True when no "user" param was given, so the profile is the session user's own; enables name
	/// editing and the gear button.
	/// </summary>
	bool isSessionUser;
	bool isChildScene;
	/// <summary>
	/// Counts taps on the leader avatar; at 10 addServer runs and resets it to 0.
	/// </summary>
	int avatarClickTimes;

	/// <summary>
	/// Keyed by grid number and filled once by createGearFrame; Dictionary.Add throws on a repeated
	/// key, which is why the second ring grid gets its own number 10.
	/// </summary>
	Dictionary<int, GearGrid> allGearGrids = new Dictionary<int, GearGrid>();
	List<GearEffect> allGearEffect = new List<GearEffect>();
	/// <summary>
	/// Kept so the next refresh can destroy the sprites it replaces.
	/// </summary>
	List<GearSprite> gearSprites = new List<GearSprite>();

	void Start()
	{
		SceneBreadcrumb breadcrumb = LomSceneManager.GetCurrentBreadcrumb();
		isChildScene = breadcrumb.IsChildScene;
		if (isChildScene)
		{
			canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		}
		else
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/MainCamera"));
		}

		session = GameUserSession.Instance;
		sessionUser = session.sessionUser;
		userProps = session.userProperties;

		Dictionary<string, string> results = LomSceneManager.popWebResults();
		string checkRedEnvelope = results["checkRedEnvelope"];
		LomResponse<int> redEnveLopeResp = Newtonsoft.Json.JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelope);
		if (redEnveLopeResp.status == 0)
		{
			session.redEnvelopeId = redEnveLopeResp.data;
		}
		else
		{
			session.redEnvelopeId = 0;
		}

		//获取参数
		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
		if (sceneParams.ContainsKey("user"))
		{
			this.user = (User)sceneParams["user"];
			this.isSessionUser = false;
		}
		else
		{
			SessionUser su = session.sessionUser;
			//fake user
			User fakeUser = new User();
			fakeUser.id = su.id;
			fakeUser.name = su.name;
			// The built user copies only id and name and takes the first card of the first Main
			// mode party as leader.
			Card leaderCard = session.partyInfoData[QuestMode.Main].parties[0].partyCards [0];
			fakeUser.leader = leaderCard;
			this.user = (fakeUser);

			this.isSessionUser = true;
		}

		//持有属性显示
		guildContribText.text = userProps.guildContrib.ToString();
		cointText.text = userProps.coin.ToString();

		//体力条初始化

		int staminaMax = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
		// The bar's full value is the stamina limit user var; the current stamina is then set
		// without animation.
		staminaStick = CommonStick.Create(staminaBox, 157f, 30.2f, staminaMax, CommonStick.CommonStickType.CommmonStamina);
		UiUtils.SetScale(staminaStick.gameObject, 1f);
		UiUtils.SetScale(staminaStick.valueText.gameObject, 1.25f);

		staminaStick.setValueImmediately(userProps.stamina);

		//名字显示
		createNameText();

		//装备栏位置计算
		createGearFrame();
		refreshGears();

		//头像显示
		var cardAvatar = CardAvatar.Create(this, infoFrame, 130.0f, 350f, 170f, 170f, user.leader);
		// Listeners attached by CardAvatar.Create are dropped so a tap only counts toward
		// addServer.
		cardAvatar.button.onClick.RemoveAllListeners();
		cardAvatar.button.onClick.AddListener(() =>
		{
			avatarClickTimes++;
			if (avatarClickTimes >= 10)
			{
				addServer();
			}
		});

		//音乐设置
		if (MusicManager.Instance.disable)
		{
			musicToggleOpen.isOn = false;
			musicToggleClose.isOn = true;
		}
		musicToggleOpen.onValueChanged.AddListener(delegate(bool isOn)
			{
				if (isOn)
				{
					MusicManager.Instance.setDisable(false);
					if (musicToggleClose.isOn)
					{
						SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
					}
				}
				else
				{
					SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
				}
			});
		musicToggleClose.onValueChanged.AddListener(delegate(bool isOn)
			{
				if (isOn)
				{
					MusicManager.Instance.setDisable(true);
					if (musicToggleOpen.isOn)
					{
						SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
					}
				}
				else
				{
					SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
				}
			});

		//声音设置
		if (SoundManager.Instance.disable)
		{
			soundToggleOpen.isOn = false;
			soundToggleClose.isOn = true;
		}
		// Turning sound on enables it first so the click that follows can be heard; turning it off
		// plays nothing.
		soundToggleOpen.onValueChanged.AddListener(delegate(bool isOn)
			{
				if (isOn)
				{
					SoundManager.Instance.setDisable(false);
					SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
				}
			});
		soundToggleClose.onValueChanged.AddListener(delegate(bool isOn)
			{
				if (isOn)
				{
					SoundManager.Instance.setDisable(true);
				}
			});


		//装备
		if (isSessionUser)
		{
			UiUtils.SetAlpha(gearButton.gameObject, 1);
			gearButton.interactable = true;
			
			// Gears and then gear grids are fetched in sequence; only after both return is the
			// equip scene pushed as a child.
			gearButton.onClick.AddListener(() =>
			{
				SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
				var wt = GearDao.getUserGears(gears =>
				{
					var wt2 = GearDao.getUserGearGrids(session.sessionUser.id, userGearGrids =>
					{
						Dictionary<string, object> sceneParams2 = new Dictionary<string, object>();
						sceneParams2.Add("gears", gears);
						sceneParams2.Add("userGearGrids",userGearGrids);
						sceneParams2.Add("isInBlacksmith",false);
						//callback
						Action<bool> callback = (param) =>
						{
							// On return, gears are redrawn and the stamina bar takes a freshly
							// read limit, since the shown full value came from the earlier read.
							refreshGears();

							int newStaminaMax = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
							staminaStick.setFullValue(newStaminaMax);
							staminaStick.refreshValue();
						};
						sceneParams2.Add("callback", callback);
						LomSceneManager.pushScene(this, typeof(GearEquipSceneController), sceneParams2, true);
					});
					LomWebHandler.handleWebTransaction(this, wt2);
				});

				LomWebHandler.handleWebTransaction(this, wt);
			});
		}

		backButton.onClick.AddListener(() =>
		{
			SceneBackButtonClick();
		});
	}

	void addServer()
	{
		this.avatarClickTimes = 0;

		var dialog = DialogFrame.Create(canvas.gameObject, BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, 300, 200);
		InputField passInputField = UiUtils.createInputField(dialog.gameObject, 150, 130, 210, 40, "你想做什么？");

		dialog.confirmButton.onClick.AddListener(delegate
		{
			string choice = passInputField.text;

			// Text matching the fixed string writes two login-server config entries; either button
			// then leaves the scene.
			if ("<HIDDEN_SERVER_PASSWORD>" == choice)
			{
				LomConfigFactory.Instance.setValue(ServerUtils.HIDDEN_LOGIN_SERVER, "{\"name\":\"埃拉西亚\",\"game\":\"lom-server-p1.example\",\"chat\":\"lom-chat-p1.example\"}");
				LomConfigFactory.Instance.setValue(ServerUtils.HIDDEN_LOGIN_SERVER2, "{\"name\":\"Dev\",\"game\":\"lom-server-d1.example\",\"chat\":\"lom-chat-d1.example\"}");
			}

			SceneBack();
		});
		dialog.closeButton.onClick.AddListener(delegate
		{
			SceneBack();
		});

	}

	void createNameText()
	{
		float x = 265;
		float y = 200;
		float width = 210;
		float height = 40;

		InputField nameInputField = UiUtils.createInputField(this.infoFrame, x, y, width, height, user.name);
		nameInputField.text = user.name;
		nameInputField.onEndEdit.AddListener(delegate(string val)
			{
				// Compares with the session user's name; the first change goes straight to
				// changeName, and later ones ask to confirm the diamond cost, restoring the old
				// name on cancel.
				if (!sessionUser.name.Equals(nameInputField.text))
				{
					if (sessionUser.nameChanged)
					{
						Confirm("修改名字", string.Format("改名将会花费{0}钻石", ConfigDao.getInt(CostConstants.NAME_CHANGE_COST)), new System.Action<bool>(confirmed =>
							{
								if (confirmed)
								{
									changeName(nameInputField);
								}
								else
								{
									nameInputField.text = sessionUser.name;
								}
							}));
					}
					else
					{
						changeName(nameInputField);
					}
				}
			});

		//改自己的名字
		nameInputField.interactable = isSessionUser;
	}

	void changeName(InputField nameInputText)
	{
		//服务器存储用户名
		var wt = UserDao.saveName(nameInputText.text, response =>
			{
				int status = response.status;
				switch (status)
				{
					// On success the diamond cost is deducted and the display refreshed only when
					// a change was already used; a first change just sets nameChanged.
					case (int)ReturnStatus.SUCCESS:
					{
						//改名成功
						sessionUser.name = nameInputText.text;

						if (sessionUser.nameChanged)
						{
							userProps.diamond -= ConfigDao.getInt(CostConstants.NAME_CHANGE_COST);
							rechargeSprite.refreshDiamond();
						}
						else
						{
							sessionUser.nameChanged = true;
						}
						break;
					}
					case (int)ReturnStatus.ALREADY_EXISTS:
					{
						//用户名已被占用
						Alert("此名字已被占用！");
						nameInputText.text = sessionUser.name;
						break;
					}
					// Every status other than SUCCESS and ALREADY_EXISTS is shown as too few
					// diamonds, and the field goes back to the stored name.
					default:
					{
						//钻石不足
						Alert("钻石不足！");
						nameInputText.text = sessionUser.name;
						break;
					}
				}
			});
		LomWebHandler.handleWebTransaction(this, wt);
	}

	void createGearFrame()
	{
		foreach (GearType gearType in Enum.GetValues(typeof(GearType)))
		{
			GearTypeAttributes attribute = GearTypeAttributes.For(gearType);

			// Ring gets two grids, every other gear type one; the second ring grid uses fixed
			// position (92, 454) and number 10, the rest come from the type's attributes.
			int gridNumber = gearType == GearType.Ring ? 2 : 1;

			GearGrid[] gearGrids = new GearGrid[gridNumber];
			for (int i = 0; i < gridNumber; i++)
			{
				float gridX;
				float gridY;
				int gridIdx;

				if (gearType == GearType.Ring && i == 1)
				{
					gridX = 92;
					gridY = 454;
					gridIdx = 10;
				}
				else
				{
					gridX = attribute.gridX;
					gridY = attribute.gridY;
					gridIdx = attribute.gridNumber;
				}

				var gearGrid = GearGrid.Create(gearFrame, gridX, gridY, gridIdx);
				UiUtils.SetScale(gearGrid.gameObject, 1f);

				allGearGrids.Add(gridIdx, gearGrid);

				gearGrids[i] = gearGrid;

				// Grids go to first sibling so gear sprites drawn later appear on top.
				gearGrid.transform.SetAsFirstSibling();  //set to back
			}
		}
	}

	void refreshGears()
	{
		var wt = GearDao.getUserGearGrids(user.id, userGearGrids =>
			{
				allGearEffect.Clear();

				foreach (GearSprite oldGearSprite in gearSprites)
				{
					UnityEngine.Object.Destroy(oldGearSprite.gameObject);
				}
				gearSprites.Clear();

				foreach (UserGearGrid userGearGrid in userGearGrids)
				{
					// The indexer throws if the server returns a grid number that createGearFrame
					// never made.
					GearGrid gearGrid = allGearGrids[userGearGrid.gridNumber];

					Gear gear = userGearGrid.gear;
					if (gear != null)
					{
						allGearEffect.AddRange(gear.effects);

						Vector2 position = UiUtils.GetPosition(gearGrid.gameObject);
						GearSprite gearSprite = GearSprite.Create(this, gearFrame, position.x, position.y, 90f, gear, true);
						UiUtils.SetScale(gearSprite.gameObject, 1f);

						gearSprites.Add(gearSprite);
					}
				}

				refreshGearEffectTexts();
			});
		LomWebHandler.handleWebTransaction(this, wt);

	}

	void refreshGearEffectTexts()
	{

		int hpPercent = 0;
		int atkPercent = 0;
		int defencePercent = 0;

		// Only Self effects count, summed as sign times point per type: HP effects of +5 and +3
		// show "+ 8 %".
		foreach (GearEffect gearEffect in allGearEffect)
		{
			int sign = gearEffect.sign;
			int point = gearEffect.point;
			GearApplyParty applyParty = gearEffect.applyParty;

			if (applyParty == GearApplyParty.Self)
			{
				switch (gearEffect.effectType)
				{
					case GearEffectType.HP:
					{
						hpPercent += sign * point;
						break;
					}
					case GearEffectType.ATK:
					{
						atkPercent += sign * point;
						break;
					}
					case GearEffectType.Defence:
					{
						defencePercent += sign * point;
						break;
					}
					default:
						break;
				}
			}
		}

		hpText.text = string.Format("+ {0} %", hpPercent);
		atkText.text = string.Format("+ {0} %", atkPercent); 
		defenceText.text = string.Format("+ {0} %", defencePercent);
	}
}
