/*
 * Shows a guild war's battles as they progress. Start reads the war and a callback, stores the
 * red-envelope check result in the session, and puts the viewing player's side on the left. That
 * side is found from the player's guild, either directly or through an ally. init fetches the
 * battle list and retries every 3 seconds on failure. createReplayList counts finished battles and
 * gives the first row the fighting icon and a countdown. When the countdown ends,
 * scheduleShowNextBattle settles the battle, asks for the next one and either chains through
 * showNextBattle or announces the winner.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Text;

/**
 * 公会的联盟战的页面
 * */
[System.CLSCompliant(false)]
public class WarSceneController : BaseSceneController 
{	
	public Canvas canvas;
	public Button backButton;

	public ScrollZone scrollZone;

	public Text attackerText;
    public Text defenderText;

    public Text leftGuildNameText;
	public Text leftAmountText;
	public Text rightGuildNameText;
	public Text rightAmountText;

	public Text winnerText;

    /// <summary>
    /// callback receives true when leaving with the back button or on status 2, and false when
    /// leaving for a battle replay.
    /// </summary>
    private War war;
    private Action<bool> callback;

    /// <summary>
    /// A single icon is reused for each current battle. It is hidden by moving it to 3000,3000
    /// instead of deactivating it.
    /// </summary>
    private GameObject fightingSprite;

    /// <summary>
    /// The left side is the viewer's side. The sizes are remaining counts, decremented as battles
    /// settle.
    /// </summary>
    private Guild leftSideGuild;
    private int leftSideSize;
    Guild rightSideGuild;
    int rightSideSize;

    SmallChatRoom smallChatRoom;

    // Use this for initialization
    void Start () 
	{
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		GameUserSession session = GameUserSession.Instance;
        
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        war = (War)sceneParams["war"];
		callback = (Action<bool>)sceneParams["callback"];

        // The previous scene must have fetched "checkRedEnvelope", or this lookup throws.
        Dictionary<string, string> webResults = LomSceneManager.popWebResults();
        //判断玩家是否有红包
        string checkRedEnvelopeJson = webResults["checkRedEnvelope"];
        LomResponse<int> checkRedEnvelopeResponse = JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelopeJson);
        // A non-zero status clears any stored envelope id to 0.
        if (checkRedEnvelopeResponse.status == 0)
        {
            session.redEnvelopeId = checkRedEnvelopeResponse.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }

        MusicManager.Instance.stopMusic();
        MusicManager.Instance.playMusic(MusicEnum.GUILD_BATTLE);

		scrollZone.init(this);

        fightingSprite = createFightingSprite(canvas.gameObject);

        StringBuilder attackerString = new StringBuilder();
        attackerString.Append(war.attacker.name);

        StringBuilder defenderString = new StringBuilder();
        defenderString.Append(war.defender.name);

        // A viewer whose guild is neither side nor an ally sees the attacker on the left.
        WarSide inviteSide = WarSide.Attacker;
        Guild labGuild = session.guild;
        if (labGuild != null && labGuild.id == war.attacker.id)
        {
            inviteSide = WarSide.Attacker;
        }
        else if(labGuild != null && labGuild.id == war.defender.id)
        {
            inviteSide = WarSide.Defender;
        }

        List<WarAlly> allies = war.allies;
        // Allies are appended to their side's label with a full-width comma; for example, attacker
        // A with ally C shows "A，C".
        foreach (WarAlly ally in allies)
        {
            Guild guild = ally.guild;
            if (ally.side == WarSide.Attacker)
            {
                attackerString.Append("，");
                attackerString.Append(guild.name);
            }
            else
            {
                defenderString.Append("，");
                defenderString.Append(guild.name);
            }

            // Ally membership can override the direct check above, and later allies override
            // earlier ones.
            if (labGuild != null && labGuild.id == guild.id)
            {
                inviteSide = ally.side;
            }
        }

        if (inviteSide == WarSide.Attacker)
        {
            leftSideGuild = war.attacker;
            rightSideGuild = war.defender;
            leftSideSize = war.attackerSize;
            rightSideSize = war.defenderSize;
        }
        else
        {
            leftSideGuild = war.defender;
            rightSideGuild = war.attacker;
            leftSideSize = war.defenderSize;
            rightSideSize = war.attackerSize;
        }
        attackerText.text = attackerString.ToString();
        defenderText.text = defenderString.ToString();
        leftGuildNameText.text = leftSideGuild.name;
        leftAmountText.text = leftSideSize + string.Empty;
        rightGuildNameText.text = rightSideGuild.name;
        rightAmountText.text = rightSideSize + string.Empty;

        // init runs after the size labels are set, because createReplayList decrements those sizes
        // and rewrites the labels.
        init();

        backButton.onClick.AddListener(() =>
        {
            SceneBackButtonClick();
            callback(true); 
        });

        smallChatRoom = SmallChatRoom.Create(this, canvas.gameObject);
        ChatRoomEngine.smallChatRoom = smallChatRoom;
    }

	void init()
	{
        // Status 0 builds the list and status 2 leaves the scene. Any other status registers a
        // 3-second timer that requests the list again, and that timer resets itself on further
        // failures.
        WebTransaction transaction = WarDao.listBattles(war.id, replayListResponse =>
        {
            if (replayListResponse.status == 0)
            {
                List<BattleReplay> replays = replayListResponse.data;
                createReplayList(replays);
            }
            else if (replayListResponse.status == 2)
            {
                SceneBack();
                callback(true);
            }
            else
            {
                TimerHandler timerHandler = new TimerHandler(3, (pTimerHandler, secondPassed) =>
                {
                    WebTransaction placeHolderTransaction = WarDao.listBattles(war.id, newReplayListResponse =>
                    {
                        int status = newReplayListResponse.status;
                        switch (status)
                        {
                            case 0:
                                List<BattleReplay> replayesList = newReplayListResponse.data;
                                createReplayList(replayesList);
                                break;
                            case 2:
                                SceneBack();
                                callback(true);
                                break;
                            default:
                                pTimerHandler.Reset();
                                break;
                        }
                    });
                    LomWebHandler.handleWebTransaction(this, placeHolderTransaction);
                });
                RegisterUpdateHandler(timerHandler);
            }
        });
        LomWebHandler.handleWebTransaction(this, transaction);
    }

    void createReplayList(List<BattleReplay> replays)
    {
        // Index 0 is treated as the current battle; every other replay counts as finished and
        // lowers the loser's side. For example, with 5 against 5, replays[1] won by the left
        // player and replays[2] won by the right player leave 4 against 4. replays[0] is settled
        // later by its timer.
        for (int i = 0; i < replays.Count; i++)
        {
            BattleReplay replay = replays[i];
            GameObject itemRow = createRow(replay);

            scrollZone.attachRow(itemRow);
            if (i == 0)
            {
                if (replay.time > 0)
                {
                    UiUtils.SetPosition(fightingSprite, new Vector2(3000f, 3000f));
                }
                
                fightingSprite.transform.SetParent(itemRow.transform);
                UiUtils.SetPosition(fightingSprite, new Vector2(312.5f, 42.5f));
                // Only the first row starts a countdown; later battles chain through
                // showNextBattle.
                scheduleShowNextBattle(scrollZone, replay);
            }
            else if (replay.leftPalyerWin)
            {
                rightSideSize--;
            }
            else
            {
                leftSideSize--;
            }

        }
        leftAmountText.text = leftSideSize + string.Empty;
        rightAmountText.text = rightSideSize + string.Empty;
    }

    void scheduleShowNextBattle(ScrollZone scrollZone, BattleReplay currentReplay)
    {
        // settled is captured by the timer closure, so the loser's count drops at most once. This
        // still holds when status 2 resets the timer and it reaches this branch again.
        bool settled = false;
        TimerHandler timerHandler = new TimerHandler((pTimerHandler, secondPassed) =>
        {
            // time counts down by the elapsed seconds on each tick, and Reset keeps the timer
            // running until time reaches 0.
            if (currentReplay.time > 0)
            {
                currentReplay.time = currentReplay.time - secondPassed;
                pTimerHandler.Reset();
            }
            else
            {
                if (!settled)
                {
                    settled = true;
                    if (currentReplay.leftPalyerWin)
                    {
                        rightSideSize--;
                    }
                    else
                    {
                        leftSideSize--;
                    }
                }
                leftAmountText.text = leftSideSize + string.Empty;
                rightAmountText.text = rightSideSize + string.Empty;

                // The icon is hidden while the next battle is requested.
                UiUtils.SetPosition(fightingSprite, new Vector2(3000f, 3000f));

                WebTransaction transaction = WarDao.nextBattle(war.id, currentReplay.id, lomResponse =>
                {
                    int status = lomResponse.status;
                    switch (status)
                    {
                        // Status 0 shows the next battle, 1 ends the war, and 2 waits 3 more
                        // seconds before asking again. Other statuses stop the chain.
                        case 0:
                            showNextBattle(scrollZone, lomResponse.data);
                            break;
                        case 1:
                            UiUtils.SetPosition(fightingSprite, new Vector2(3000f, 3000f));
                            // The winner is taken from the last battle: a left-player win means
                            // the left side won.
                            Guild winner = currentReplay.leftPalyerWin ? leftSideGuild : rightSideGuild;
                            winnerText.text = string.Format("公会{0}取得了战争的最后胜利！", winner.name);
                            MusicManager.Instance.stopMusic();
                            MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
                            break;
                        case 2:
                            currentReplay.time = 3;
                            pTimerHandler.Reset();
                            break;
                        default:
                            break;
                    }
                });
                LomWebHandler.handleWebTransaction(this, transaction);
            }
        });
        RegisterUpdateHandler(timerHandler);
    }

	void showNextBattle(ScrollZone scrollZone, BattleReplay replay)
    {
        // The countdown for the new battle starts before its row exists. The icon moves into the
        // row once addFirst calls back.
        scheduleShowNextBattle(scrollZone, replay);
        GameObject itemRow = createRow(replay);
        scrollZone.addFirst(itemRow, () =>
        {
            UiUtils.SetPosition(fightingSprite, new Vector2(312.5f, 42.5f));
            fightingSprite.transform.SetParent(itemRow.transform);
            UiUtils.SetPosition(fightingSprite, new Vector2(312.5f, 42.5f));
        });
    }

	GameObject createRow(BattleReplay replay)
    {
        // Texts sit at x 150, 312.5 and 475. "VS" shares the icon's x of 312.5, so the icon
        // overlays it.
        GameObject rowObj = ImageUtils.UIImageFromSprite("common/common_item_list");
        Text leftPlayerText = UiUtils.createNormalText(rowObj, 150  , 42.5f, replay.leftPlayer.name);
        leftPlayerText.fontSize = 26;
        leftPlayerText.fontStyle = FontStyle.Bold;

        Text vsText = UiUtils.createNormalText(rowObj, 312.5f, 42.5f, "VS");
        vsText.fontSize = 26;
        vsText.fontStyle = FontStyle.Bold;

        Text rightPlayerText = UiUtils.createNormalText(rowObj, 475  , 42.5f, replay.rightPlayer.name);
        rightPlayerText.fontSize = 26;
        rightPlayerText.fontStyle = FontStyle.Bold;

        // The whole row is the button; clicking it loads that battle's full replay.
        Button scrollButton = rowObj.AddComponent<Button>();
        scrollButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            WebTransaction transaction = WarDao.getBattle(war.id, replay.id, response =>
            {
                if (response.status == 0)
                {
                    BattleReplay battleReplay = response.data;
                    // A battle whose countdown has not finished gets canSkip set to false.
                    if (replay.time > 0)
                    {
                        battleReplay.battleResult.canSkip = false;
                    }
                    Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                    sceneParams.Add("battleReplay", battleReplay);
                    sceneParams.Add("battleType", BattleType.GuildBattle);
                    // The replay scene replaces this one, and its callback reports false to this
                    // scene's caller.
                    Action<int> backToWarScene = (param) =>
                    {
                        callback(false);
                    };
                    sceneParams.Add("callback", backToWarScene);
                    LomSceneManager.replaceScene(this, typeof(PreBattleSceneController), sceneParams,true);
                }
            });
            LomWebHandler.handleWebTransaction(this, transaction);
        });
        return rowObj;
    }

	GameObject createFightingSprite(GameObject container)
    {
        GameObject fightingSprite = ImageUtils.UIImageFromSprite("common/common_atk_icon", container, 312.5f, 42.5f);


        // The icon shrinks and fades from 1 to 0.5, then grows back, and the pair loops.
        ScaleModifier sm1 = new ScaleModifier(1, 0.5f, 0.35f);
        AlphaModifier am1 = new AlphaModifier(1, 0.5f, 0.35f);
        ParallelModifier pm1 = new ParallelModifier(null, sm1, am1);

        ScaleModifier sm2 = new ScaleModifier(0.5f, 1, 0.35f);
        AlphaModifier am2 = new AlphaModifier(0.5f, 1, 0.35f);
        ParallelModifier pm2 = new ParallelModifier(null, sm2, am2);

        
        SequenceModifier modifier = new SequenceModifier(null, null, pm1, pm2);
        LoopModifier loopModifier = new LoopModifier(modifier);
        ModifyableBehaviou modifyable = fightingSprite.AddComponent<ModifyableBehaviou>();
        modifyable.RegisterModifier(loopModifier);

        // The icon starts off-screen until a current battle row adopts it.
        UiUtils.SetPosition(fightingSprite, new Vector2(3000f, 3000f));
		return fightingSprite;
    }

	void Update () 
	{
        // Forwards every frame to OnTimerUpdate from the base controller.
        OnTimerUpdate();
    }
}
