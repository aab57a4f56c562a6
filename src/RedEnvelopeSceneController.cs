/*
 * Shows a guild red envelope: the envelope and the recharge button come in through the scene
 * parameters, the header names who recharged and with which package, and every other member's
 * claim is listed in a scroll zone while the current user's own claim goes to a separate text. A
 * timer handler registered with the base class queries the claims for session.redEnvelopeId again
 * and redraws the list. A button added to the canvas returns to the previous scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class RedEnvelopeSceneController : BaseSceneController
{
    public Canvas canvas;
    public GameObject frameSprite;
    public Text rechargeUserText;
    public Text rechargeDescText;
    public Text receivedDiamondText;

    public ScrollZone scrollZone;

    private RechargeButton rechargeSprite;
    private RedEnvelope redEnvelope;
    private GameUserSession session;

    void Start()
    {
        session = GameUserSession.Instance;

        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        // The caller must put both keys in the scene parameters. A missing key throws from the
        // dictionary indexer, and a value of the wrong type fails the cast.
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();

        rechargeSprite = (RechargeButton)sceneParams["rechargeSprite"];
        redEnvelope = (RedEnvelope)sceneParams["redEnvelope"];

        SoundManager.Instance.play(SoundEnum.REDENVELOPE);
        rechargeUserText.text = redEnvelope.rechargeUser.name;
        rechargeDescText.text = string.Format("购买{0}套餐，向公会派送钻石红包",
                                              BuyConstants.ITEMS[redEnvelope.itemIndex].ToString());

        scrollZone.init(this);

        List<RedEnvelopeDetail> red = redEnvelope.redEnvelopeDetails;
        populateRedEnvelopeDetails(red, false);
        // The callback fetches the claims again. Only a status of 0 redraws the list as a refresh
        // and resets the handler, so a failed call leaves the old rows on screen.
        TimerHandler timerHandler = new TimerHandler(5, (pTimerHandler, seconds) =>
        {
            WebTransaction transaction = RedEnvelopeDao.checkRedEnvelopeDetails(session.redEnvelopeId, (lomResponse) =>
            {
                int status = lomResponse.status;

                if (status == 0) {
                    List<RedEnvelopeDetail> redEnvelopeDetails = lomResponse.data;
                    populateRedEnvelopeDetails(redEnvelopeDetails, true);
                    pTimerHandler.Reset();
                }
            });

            LomWebHandler.handleWebTransaction(this, transaction);
        });

        RegisterUpdateHandler(timerHandler);

        Button closeButton = canvas.gameObject.AddComponent<Button>();
        closeButton.onClick.AddListener(() =>
        {
            SceneBack();
        });
    }

    /// <summary>
    /// Clears every row and rebuilds from the given list, so each call replaces what the previous
    /// call drew. A detail whose receiver name equals the session user's name gets no row and sets
    /// the congratulation text instead.
    /// </summary>
    void populateRedEnvelopeDetails(List<RedEnvelopeDetail> redEnvelopeDetails, bool isRefresh)
    {
        scrollZone.detachAllRows();

        float width = 330;
        float height = 35;
        for (int i = 0; i < redEnvelopeDetails.Count; i++) {
            RedEnvelopeDetail redEnvelopeDetail = redEnvelopeDetails[i];

            if (redEnvelopeDetail.receivedUser.name == session.sessionUser.name) {
                receivedDiamondText.text = string.Format("恭贺您抢到了: {0} x", redEnvelopeDetail.amount.ToString());

                // The amount is added to the local diamond total and to the recharge button's
                // label only on the first population. Refreshes hit this branch again with the
                // same detail, and adding it there would count it once per refresh.
                if (!isRefresh) {
                    session.userProperties.diamond += redEnvelopeDetail.amount;
                    rechargeSprite.text.text = session.userProperties.diamond.ToString();
                }
            } else {
                // Rows are 330 by 35, with the text placed at x 95 and at half the row height,
                // 17.5.
                GameObject row = new GameObject("row" + i);
                RectTransform rect = row.AddComponent<RectTransform>();
                rect.sizeDelta = new Vector2(width, height);

                string rowText = string.Format("{0} {1} 抢到了 {2}钻石",
                                               DateUtils.getTime(redEnvelopeDetail.receivedTimeLong),
                                               redEnvelopeDetail.receivedUser.name,
                                               redEnvelopeDetail.amount.ToString());
                Text text = UiUtils.createNormalText(row, 95, height * 0.5f, rowText);
                text.fontSize = 18;
                text.alignment = TextAnchor.MiddleLeft;

                scrollZone.attachRow(row);
            }
        }
    }

    /// <summary>
    /// Forwards each frame to the base class's OnTimerUpdate.
    /// </summary>
    void Update()
    {
        OnTimerUpdate();
    }
}
