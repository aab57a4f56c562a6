using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The summon hall: one SummonFrame per summon, paid with charms or stones while they last and
/// with gems after that (SummonFrame.refreshSummonType switches the frame). The epic summon shows
/// only while a summon activity runs. Summoned cards are shown by SummonFinishSceneController.
/// </summary>
[System.CLSCompliant(false)]
public class SummonSceneController : BaseSceneController
{
    public Canvas canvas;
    public Text summonCharmText;
    public Text summonStoneText;
    public RechargeButton rechargeSprite;
    public Button backButton;

    private static readonly float FRAME_Y = 300f;

    private GameUserSession session;
    private UserProperties userProps;
    private List<SummonFrame> frames = new List<SummonFrame>();

    private void Start()
    {
        session = GameUserSession.Instance;
        // The entry transaction has already refreshed the user properties.
        userProps = session.userProperties;

        Dictionary<string, string> webResults = LomSceneManager.popWebResults();
        string redEnvelopeResult = webResults["checkRedEnvelope"];
        LomResponse<int> redEnvelopeResponse = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeResult);
        if (redEnvelopeResponse.status == 0)
        {
            session.redEnvelopeId = redEnvelopeResponse.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }
        // Only the status of /summon-activity/get is read: 0 means an activity is running.
        LomResponse<object> activityResponse = JsonConvert.DeserializeObject<LomResponse<object>>(webResults[WebRQ.DEFAULT_KEY]);

        frames.Add(SummonFrame.Create("普通召唤", SummonFrame.SummonType.BasicSummonCharm));
        frames.Add(SummonFrame.Create("英雄召唤", SummonFrame.SummonType.HeroSummonStone));
        frames.Add(SummonFrame.Create("冠军召唤", SummonFrame.SummonType.Champion));
        if (activityResponse.status == 0)
        {
            frames.Add(SummonFrame.Create("史诗召唤", SummonFrame.SummonType.EpicSummonStone));
        }
        // The frames are spread evenly across the screen, e.g. three at 284, 568 and 852.
        for (int i = 0; i < frames.Count; i++)
        {
            SummonFrame frame = frames[i];
            frame.transform.SetParent(canvas.transform);
            UiUtils.SetPosition(frame.gameObject, new Vector2(cameraWidth * (i + 1) / (frames.Count + 1), FRAME_Y));
            frame.summonButton.onClick.AddListener(() =>
            {
                summon(frame);
            });
        }
        refreshProps();

        backButton.onClick.AddListener(() =>
        {
            SceneBackButtonClick();
        });
    }

    /// <summary>
    /// Shows the current charm, stone and gem counts and lets each frame fall back to gems when
    /// its items no longer pay for a summon.
    /// </summary>
    private void refreshProps()
    {
        summonCharmText.text = userProps.summonCharm.ToString();
        summonStoneText.text = userProps.summonStone.ToString();
        rechargeSprite.refreshDiamond();
        foreach (SummonFrame frame in frames)
        {
            frame.refreshSummonType();
        }
    }

    private void summon(SummonFrame frame)
    {
        SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
        SummonFrame.SummonType type = frame.CurrentSummonType;
        // Item types are affordable once refreshSummonType has kept them, so only gem types are
        // checked, against the cost the frame shows.
        bool byDiamond = type == SummonFrame.SummonType.BasicDiamond || type == SummonFrame.SummonType.HeroDiamond
            || type == SummonFrame.SummonType.EpicDiamond || type == SummonFrame.SummonType.Champion;
        if (byDiamond && userProps.diamond < int.Parse(frame.summonCostText.text))
        {
            Alert("钻石不足！");
            return;
        }
        WebTransaction transaction = CardDao.summon(frame.getSummmonTypeNumber(type), (List<Card> cards) =>
        {
            // A failed summon comes back as a null or empty list.
            if (cards == null || cards.Count == 0)
            {
                Alert("召唤失败！");
                return;
            }
            // The server has spent the cost and stored the cards, so both are reloaded before
            // the cards are shown.
            Queue<WebTransaction> queue = new Queue<WebTransaction>();
            queue.Enqueue(CardDao.myCardsWebTransaction());
            queue.Enqueue(UserDao.refreshUserPropertiesWebTransaction());
            LomWebHandler.handleWebTransactionQueue(this, queue, () =>
            {
                refreshProps();
                Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                sceneParams.Add("cards", cards);
                LomSceneManager.pushScene(this, typeof(SummonFinishSceneController), sceneParams, true);
            });
        });
        LomWebHandler.handleWebTransaction(this, transaction);
    }
}
