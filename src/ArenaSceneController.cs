/*
 * Runs the main arena screen. Start reads the pre-fetched web results for arena info, the
 * continuous-win bonus and the red envelope check. It fills the stat texts, draws the three
 * competitor frames and wires every button. Buttons lead to the reward, ranking, continuous-win,
 * ticket and refresh flows; each runs a web transaction through LomWebHandler or pushes another
 * scene with a callback that updates this scene's state. UpdateBattleFrame rebuilds the competitor
 * visuals from userArenaInfo and fills players, which attack reads by button index. Update counts
 * continuousWin.time down once per second and redraws its texts.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliantAttribute(false)]
public class ArenaSceneController : BaseSceneController
{
    public Canvas canvas;
    public RechargeButton rechargeSprite;

    public Text salaryText;
    public Text hpText;
    public Text atkText;
    public Text ticketText;

    public Text userArenaMight;
    public Text userArenaWin;
    public Text userArenaRank;
    public Text userArenaLose;
    public Text arenaRemainTime;

    public Text cwRateText;
    public Text cwTimeText;
    public Button cwButton;

    public Button[] fightButtons;
    public Button rewardButton;
    public Button rankingButton;
    public Button refreshButton;
    public GameObject[] battleFrames;
    public Text[] nameTexts;
    /// <summary>
    /// Avatar and win/lose images made by UpdateBattleFrame, kept so the next call can destroy them
    /// before drawing again.
    /// </summary>
    private List<GameObject> competitorAvatars = new List<GameObject>();
    private List<GameObject> buttonImages = new List<GameObject>();
	/// <summary>
	/// Slot i holds the competitor behind fight button i. UpdateBattleFrame writes only as many
	/// slots as there are records, so other slots keep their earlier value.
	/// </summary>
	private User[] players = new User[3];
    private ArenaContinuousWin continuousWin;

    // models
    private UserArenaInfo userArenaInfo;
    private GameUserSession session;
    private UserStoreroom storeroom;

    private SmallChatRoom smallChatRoom;

    void Start()
    {
        // init
        Dictionary<string, string> webResults = LomSceneManager.popWebResults();
        // The dictionary indexer throws if the previous scene did not fetch this key, so all three
        // result keys must be present.
        string userArenaInfoResult = webResults["userArenaInfo"];
        userArenaInfo = JsonConvert.DeserializeObject<UserArenaInfo>(userArenaInfoResult);
        string continuousWinResult = webResults["continuousWin"];
        continuousWin = JsonConvert.DeserializeObject<ArenaContinuousWin>(continuousWinResult);

        session = GameUserSession.Instance;
        storeroom = session.userStoreroom;

        SessionUser sessionUser = session.sessionUser;
        // Uses the party stats for the user's current quest mode; the hp and atk texts below come
        // from it.
        PartyInfo partyInfo = session.partyInfoData[sessionUser.questMode];

        string redEnvelopeResults = webResults["checkRedEnvelope"];
        LomResponse<int> checkRedEnvelopeResponse = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeResults);
        // A status of 0 stores the returned envelope id in the session; any other status resets it
        // to 0.
        if (checkRedEnvelopeResponse.status == 0)
        {
            session.redEnvelopeId = checkRedEnvelopeResponse.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }

        salaryText.text = sessionUser.salary.ToString();
        hpText.text = partyInfo.hp.ToString();
        atkText.text = partyInfo.atk.ToString();
        ticketText.text = storeroom.ticket.ToString();

        userArenaMight.text = userArenaInfo.might.ToString();
        userArenaWin.text = userArenaInfo.win.ToString();
        userArenaRank.text = userArenaInfo.rankNumber.ToString();
        userArenaLose.text = userArenaInfo.lose.ToString();
        arenaRemainTime.text = userArenaInfo.remainTime;
        showCwTexts();

        UpdateBattleFrame();

        cwButton.onClick.AddListener(() =>
        {
            // With at least one stored continuous-win item, the player confirms spending one; with
            // none, a scene to get one is pushed instead.
            if (storeroom.continuousWin > 0)
            {
                Confirm("连胜奖励（24小时）", "在竞技场每场战斗你都能获得10%的力量奖励，每连赢一场更可额外获得1%的奖励加成！", (confirmed) =>
                {
                    if (confirmed)
                    {
                        WebTransaction qrTransaction = ArenaDao.addContinuousWin((cwRemainTime) =>
                        {
                            // The local item count drops and the timer restarts only when the
                            // server answers with a positive remaining time; Update then counts
                            // that time down.
                            if (cwRemainTime > 0)
                            {
                                storeroom.continuousWin--;
                                continuousWin.time = cwRemainTime;
                            }
                        });
                        LomWebHandler.handleWebTransaction(this, qrTransaction);
                    }
                });
            }
            else
            {
                Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                sceneParams.Add("rechargeSprite", rechargeSprite);

                // The pushed scene calls back with the new remaining time; only the timer is
                // updated here, and the stored item count is left alone.
                Action<int> callback = (cwRemainTime) =>
                {
                    if (cwRemainTime > 0)
                    {
                        continuousWin.time = cwRemainTime;
                    }
                };
                sceneParams.Add("callback", callback);
                LomSceneManager.pushScene(this, typeof(UseContinuousWinSceneController), sceneParams, true);
            }
        });

        // Each button is wired through initBattleButton, so every listener captures its own index
        // parameter. A lambda written directly in this for loop would capture the one shared loop
        // variable, which ends at 3. fightButtons needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            initBattleButton(i);
        }

        rewardButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            // Fetches the reward list first, then pushes the reward scene with the two keys that
            // ArenaRewardSceneController reads.
            WebTransaction qrTransaction = ArenaDao.getArenaReward((List<Reward> rewards) =>
            {
                Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                sceneParams.Add("rewards", rewards);
                sceneParams.Add("userArenaInfo", userArenaInfo);
                LomSceneManager.pushScene(this, typeof(ArenaRewardSceneController), sceneParams, true);
            });
            LomWebHandler.handleWebTransaction(this, qrTransaction);
        });

        rankingButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            Dictionary<string, object> sceneParams = new Dictionary<string, object>();
            // The ranking scene receives the same UserArenaInfo object this scene holds.
            sceneParams.Add("userArenaInfo", userArenaInfo);
            LomSceneManager.pushScene(this, typeof(ArenaRankingSceneController), sceneParams, true);
        });

        refreshButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            // When the refresh is confirmed, the arena is entered again, and the new UserArenaInfo
            // replaces the current one before the frames are redrawn.
            Action<bool> refreshSceneCallback = (isOk) =>
            {
                // refresh
                if (isOk)
                {
                    WebTransaction qrTransaction = ArenaDao.enter((UserArenaInfo refreshUserArenaInfo) =>
                    {
                        userArenaInfo = refreshUserArenaInfo;
                        UpdateBattleFrame();
                    });
                    LomWebHandler.handleWebTransaction(this, qrTransaction);
                }
            };

            // A positive time opens the refresh purchase scene with the callback; a time of
            // exactly 0 refreshes at once; a negative time does nothing.
            WebTransaction qrTransaction2 = ArenaDao.refresh((time) =>
            {
                if (time > 0)
                {
                    Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                    sceneParams.Add("time", time);
                    sceneParams.Add("rechargeSprite", rechargeSprite);
                    sceneParams.Add("callback", refreshSceneCallback);
                    LomSceneManager.pushScene(this, typeof(UseArenaRefreshSceneController), sceneParams, true);
                }
                else if (time == 0)
                {
                    refreshSceneCallback.Invoke(true);
                }
            });
            LomWebHandler.handleWebTransaction(this, qrTransaction2);
        });

        MusicManager.Instance.stopMusic();
        MusicManager.Instance.playMusic(MusicEnum.LOADING);

        // open smallChatRoom
        smallChatRoom = SmallChatRoom.Create(this, canvas.gameObject);
        ChatRoomEngine.smallChatRoom = smallChatRoom;
    }

    /// <summary>
    /// Shows the remaining time and bonus rate only while the timer is positive; at 0 or below,
    /// both texts are cleared.
    /// </summary>
    private void showCwTexts()
    {
        if (continuousWin.time > 0)
        {
            cwTimeText.text = DateUtils.formatRemainTime(continuousWin.time);
            cwRateText.text = string.Format("+{0}%", continuousWin.rate);
        }
        else
        {
            cwTimeText.text = string.Empty;
            cwRateText.text = string.Empty;
        }
    }

    /// <summary>
    /// Wires one fight button. In a guild arena, the server must allow the attack first. Otherwise
    /// a ticket is needed: below 1, the ticket scene is pushed, and its callback refreshes the
    /// ticket text and attacks once the purchase succeeds.
    /// </summary>
    private void initBattleButton(int index)
    {
        Button button = fightButtons[index];
        button.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            if (ArenaUtils.getSelectedArena().guildArena)
            {
                WebTransaction qrTransaction = ArenaDao.checkAttack((checkAttackOk) =>
                {
                    if (!checkAttackOk)
                    {
                        Alert("你需要公会授权才能战斗！");
                    }
                    else
                    {
                        attack(index);
                    }
                });
                LomWebHandler.handleWebTransaction(this, qrTransaction);
            }
            else
            {
                if (storeroom.ticket < 1)
                {
                    Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                    sceneParams.Add("rechargeSprite", rechargeSprite);
                    Action<bool> buyTicketCallback = (isOk) =>
                    {
                        if (isOk)
                        {
                            ticketText.text = storeroom.ticket.ToString();
                            attack(index);
                        }
                    };
                    sceneParams.Add("callback", buyTicketCallback);
                    LomSceneManager.pushScene(this, typeof(UseArenaTicketSceneController), sceneParams, true);
                }
                else
                {
                    attack(index);
                }
            }
        });
	}

	/// <summary>
	/// Fetches the chosen competitor's party snapshot for the selected arena, then pushes the
	/// pre-battle scene with that player, party and the Arena battle type. The callback passed with
	/// it does nothing.
	/// </summary>
	private void attack(int index)
	{
        User player = players[index];
        WebTransaction qrTransaction = PartySnapDao.getPartySnap(SnapType.Arena, ArenaUtils.getSelectedArenaId(), player.id, (PartyInfo partyInfo) =>
        {
            BattleType battleType = BattleType.Arena;
            Dictionary<string, object> sceneParams = new Dictionary<string, object>();
            sceneParams.Add("rightPlayer", player);
            sceneParams.Add("rightPartyInfo", partyInfo);
            sceneParams.Add("battleType", battleType);
            Action<int> callback = (int dungeonIndex) =>
            {
            };
            sceneParams.Add("callback", callback);
            LomSceneManager.pushScene(this, typeof(PreBattleSceneController), sceneParams, false);
        });
        LomWebHandler.handleWebTransaction(this, qrTransaction);
    }

    /// <summary>
    /// Destroys the avatars and result images of the last draw, then redraws at most three
    /// competitors, even when there are more records.
    /// </summary>
    private void UpdateBattleFrame()
    {
        foreach (GameObject competitorAvatar in competitorAvatars)
        {
            Destroy(competitorAvatar);
        }
        competitorAvatars.Clear();

        foreach (GameObject buttonImage in buttonImages)
        {
            Destroy(buttonImage.gameObject);
        }
        buttonImages.Clear();

        List<UserArenaRecord> userArenaRecords = userArenaInfo.arenaRecords;
        for (int i = 0; i < userArenaRecords.Count && i < 3; i++)
        {
            GameObject battleFrame = battleFrames[i];
            Text nameText = nameTexts[i];

            UserArenaRecord userArenaRecord = userArenaRecords[i];
            User user = userArenaRecord.user;
            players[i] = user;
            nameText.text = user.name;

            // Whether the record is a win is passed to LomImage.Create along with the avatar.
            bool isWin = userArenaRecord.status == UserArenaRecord.UserArenaRecordStatus.Win;
            GameObject avatar = LomImage.Create(this, battleFrame, 117, 209, 100, 100, user.avatar, false, isWin);
            competitorAvatars.Add(avatar);

            Button fightButton = fightButtons[i];
            // NoAction leaves the button usable and visible. Win or Lose disables it, hides it
            // with alpha 0 and shows a result image at (122, 37) in the frame. Any other status
            // leaves the button as it was.
            switch (userArenaRecord.status)
            {
                // fight button
                case UserArenaRecord.UserArenaRecordStatus.NoAction:
                    fightButton.interactable = true;
                    UiUtils.SetAlpha(fightButton.gameObject, 1);
                    break;
                case UserArenaRecord.UserArenaRecordStatus.Win:
                    fightButton.interactable = false;
                    UiUtils.SetAlpha(fightButton.gameObject, 0);

                    GameObject win = ImageUtils.UIImageFromSprite("arena/arena_result_win", battleFrame, 122, 37);
                    buttonImages.Add(win);
                    break;
                case UserArenaRecord.UserArenaRecordStatus.Lose:
                    fightButton.interactable = false;
                    UiUtils.SetAlpha(fightButton.gameObject, 0);

                    GameObject lose = ImageUtils.UIImageFromSprite("arena/arena_result_lose", battleFrame, 122, 37);
                    buttonImages.Add(lose);
                    break;
            }
        }
    }

    public void Update()
    {
        // The callback gets the seconds passed since the last tick. Example: with time 5, a tick
        // of 2 leaves 3, and a tick of 7 clamps the time to 0 so it never goes negative.
        TimerInSecond((secondPassed) =>
        {
            int timeLeft = continuousWin.time - secondPassed;
            if (timeLeft > 0)
            {
                continuousWin.time = timeLeft;
            }
            else
            {
                continuousWin.time = 0;
            }
            showCwTexts();
        });
    }

    // back from smallChatRoom
    public override void SceneBack()
    {
        // After the base handling, the loading music started in Start is replaced by the main
        // background music.
        base.SceneBack();
        MusicManager.Instance.stopMusic();
        MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
    }
}
