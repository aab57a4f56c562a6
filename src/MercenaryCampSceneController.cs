/*
 * Shows the mercenary camp as slots laid out three per row, each holding either a mercenary card
 * to recruit or a cover with a countdown to its next refresh. Start reads the camp list and a
 * red-envelope check from web results fetched before the scene opened. It stores the red-envelope
 * id on the session and builds one sprite per slot, keyed by slot id in campGridEntities. Update
 * counts each slot down once per second and, at zero, asks the server for a new mercenary through
 * refreshGrid, one slot at a time via isRefreshingGrid. updateGrid redraws a slot from its data
 * after any change.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MercenaryCampSceneController : BaseSceneController {
    private static readonly float GRID_WIDTH = 160;
    private static readonly float GRID_HEIGHT = 240;

    public Canvas canvas;
    public Text guildContribText;
    public Text coinText;
    public RechargeButton rechargeSprite;
    public Button partyButton;

    /// <summary>
    /// Slot data from the server; nextRereshTime is counted down locally in seconds.
    /// </summary>
    private List<MercenaryCampGrid> mercampGrids;
    private UserProperties userProps;
    /// <summary>
    /// True while an automatic refresh is in flight; Update starts no other until the response
    /// clears it.
    /// </summary>
    private bool isRefreshingGrid = false;

    /// <summary>
    /// Slot id to its sprite; ids must be unique or Add throws.
    /// </summary>
    private Dictionary<int, MercenaryCampGridSprite> campGridEntities = new Dictionary<int, MercenaryCampGridSprite>();

    private void Start() {
        GameUserSession session = GameUserSession.Instance;
        // The default key holds the camp list and checkRedEnvelope holds an int response; a
        // missing key throws KeyNotFoundException.
        Dictionary<string, string> variables = LomSceneManager.popWebResults();
        string resposeText = variables[WebRQ.DEFAULT_KEY];
        LomResponse<List<MercenaryCampGrid>> campResponse = JsonConvert.DeserializeObject<LomResponse<List<MercenaryCampGrid>>>(resposeText);
        mercampGrids = campResponse.data;
        userProps = session.userProperties;
        string checkRedEnvelopeText = variables["checkRedEnvelope"];
        LomResponse<int> redEnvelopeResponse = JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelopeText);
        // Any non-zero status stores 0 as the red-envelope id.
        if (redEnvelopeResponse.status == 0) {
            session.redEnvelopeId = redEnvelopeResponse.data;
        } else {
            session.redEnvelopeId = 0;
        }

        guildContribText.text = userProps.guildContrib.ToString();
        coinText.text = userProps.coin.ToString();

        MusicManager.Instance.playMusic(MusicEnum.MERCAMP_BG);

        // Slots start at (135, 435) and step 185 to the right; after every third, x resets and y
        // drops 265, so the fourth slot sits at (135, 170).
        float x = 135;
        float y = 435;
        for (int i = 0; i < mercampGrids.Count; i++) {
            MercenaryCampGrid mercenaryCampGrid = mercampGrids[i];
            MercenaryCampGridSprite mercenaryCampGridSprite = MercenaryCampGridSprite.Create(canvas.gameObject, x, y);
            campGridEntities.Add(mercenaryCampGrid.id, mercenaryCampGridSprite);
            // Adds one second to the server value before the first display, as refreshGrid also
            // does with fresh data.
            mercenaryCampGrid.nextRereshTime = ++mercenaryCampGrid.nextRereshTime;
            mercenaryCampGridSprite.countdownText.text = DateUtils.formatRemainTime((int) mercenaryCampGrid.nextRereshTime);
            // The lambda captures this iteration's slot, so each button refreshes its own slot.
            mercenaryCampGridSprite.refreshButton.onClick.AddListener(() => {
                refreshGrid(mercenaryCampGrid);
            });
            updateGrid(mercenaryCampGrid);

            x += GRID_WIDTH + 25;
            if ((i + 1) % 3 == 0) {
                x = 135;
                y -= GRID_HEIGHT + 25;
            }
        }

        partyButton.onClick.AddListener(() => {
            LomSceneManager.pushScene(this, typeof(PartySceneController), new Dictionary<string, object>(), true);
        });
    }

    /// <summary>
    /// Replaces whatever card or cover the slot showed. With a mercenary, the card's own listeners
    /// are swapped for recruiting and the countdown sits at mid-height; without one, a cover fills
    /// the slot and the countdown sits 80 lower. In both cases the retry button is hidden, disabled
    /// and sent to the back, and the card or cover is also sent to the back so other children draw
    /// over it.
    /// </summary>
    private void updateGrid(MercenaryCampGrid mercenaryCampGrid) {
        MercenaryCampGridSprite campGridSprite = campGridEntities[mercenaryCampGrid.id];
        GameObject cardSprite = campGridSprite.cardSprite;
        if (cardSprite != null) {
            Destroy(cardSprite.gameObject);
        }
        Text countdownText = campGridSprite.countdownText;
        float centerX = GRID_WIDTH * 0.5f;
        float centerY = GRID_HEIGHT * 0.5f;
        MercenaryCard card = mercenaryCampGrid.mercenary;
        if (card != null) {
            Card cardTemplate = card.card;
            CardFrame cardFrame = CardFrame.Builder()
                .setController(this)
                .setContainer(campGridSprite.gameObject)
                .setX(centerX)
                .setY(centerY)
                .setWidth(GRID_WIDTH)
                .setHeight(GRID_HEIGHT)
                .setCard(cardTemplate)
                .build();
            cardFrame.button.onClick.RemoveAllListeners();
            cardFrame.button.onClick.AddListener(() => {
                recruiting(mercenaryCampGrid);
            });
            cardFrame.transform.SetAsFirstSibling();
            campGridSprite.cardSprite = cardFrame.gameObject;
            UiUtils.SetPositionY(countdownText.gameObject, GRID_HEIGHT * 0.5f);
            UiUtils.SetAlpha(countdownText, 1);
        } else {
            GameObject cardSprite2 = ImageUtils.UIImageFromSprite("common/common_card_cover", campGridSprite.gameObject, centerX, centerY);
            campGridSprite.cardSprite = cardSprite2.gameObject;
            UiUtils.SetSizeDelta(cardSprite2, new Vector2(GRID_WIDTH, GRID_HEIGHT));
            cardSprite2.transform.SetAsFirstSibling();

            countdownText.text = DateUtils.formatRemainTime((int)mercenaryCampGrid.nextRereshTime);
            UiUtils.SetPositionY(countdownText.gameObject, GRID_HEIGHT * 0.5f - 80);
            UiUtils.SetAlpha(countdownText, 1);
        }

        UiUtils.SetAlpha(campGridSprite.refreshButton.gameObject, 0);
        campGridSprite.refreshButton.interactable = false;
        campGridSprite.refreshButton.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Opens the recruiting scene for the slot; only a true result empties the slot, restarts its
    /// countdown from refreshInterval and refreshes the coin label from userProps.
    /// </summary>
    private void recruiting(MercenaryCampGrid mercenaryCampGrid) {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("mercenaryCampGrid", mercenaryCampGrid);
        parameters.Add("rechargeSprite", rechargeSprite);
        System.Action<bool> callback = (bool recruited) => {
            if (recruited) {
                mercenaryCampGrid.mercenary = null;
                mercenaryCampGrid.nextRereshTime = mercenaryCampGrid.refreshInterval;
                updateGrid(mercenaryCampGrid);
                coinText.text = userProps.coin.ToString();
            }
        };
        parameters.Add("callback", callback);
        LomSceneManager.pushScene(this, typeof(MercenaryRecruitingSceneController), parameters, true);
    }

    /// <summary>
    /// The countdown is hidden first and shown again by updateGrid only on success. Status 0 stores
    /// the new mercenary and the timer plus one, and marks Success; any other status marks Error
    /// and brings the retry button to the front. For statuses other than 0 and -1, the in-flight
    /// flag clears only when the alert closes, so no automatic refresh starts while it is open.
    /// </summary>
    private void refreshGrid(MercenaryCampGrid mercenaryCampGrid) {
        WebTransaction webTransaction = MercenaryDao.refresh
            (mercenaryCampGrid.id, (LomResponse<MercenaryCampGrid> response) => {
                int status = response.status;
                MercenaryCampGridSprite campGridSprite = campGridEntities[mercenaryCampGrid.id];
                Text countdownText = campGridSprite.countdownText;
                UiUtils.SetAlpha(countdownText, 0);
                if (status == 0) {
                    MercenaryCampGrid newMercenaryCampGrid = response.data;
                    mercenaryCampGrid.mercenary = newMercenaryCampGrid.mercenary;
                    mercenaryCampGrid.nextRereshTime = newMercenaryCampGrid.nextRereshTime + 1;
                    countdownText.text = DateUtils.formatRemainTime((int)mercenaryCampGrid.nextRereshTime);
                    campGridSprite.refreshStatus = MercenaryCampGridSprite.CampGridRefreshStatus.Success;
                    updateGrid(mercenaryCampGrid);
                    isRefreshingGrid = false;
                } else if (status == -1) {
                    campGridSprite.refreshStatus = MercenaryCampGridSprite.CampGridRefreshStatus.Error;
                    UiUtils.SetAlpha(campGridSprite.refreshButton.gameObject, 1);
                    campGridSprite.refreshButton.interactable = true;
                    campGridSprite.refreshButton.transform.SetAsLastSibling();
                    isRefreshingGrid = false;
                } else {
                    campGridSprite.refreshStatus = MercenaryCampGridSprite.CampGridRefreshStatus.Error;
                    UiUtils.SetAlpha(campGridSprite.refreshButton.gameObject, 1);
                    campGridSprite.refreshButton.interactable = true;
                    campGridSprite.refreshButton.transform.SetAsLastSibling();
                    Alert("出错了！", () => {
                        isRefreshingGrid = false;
                    });
                }
            });
        LomWebHandler.handleWebTransaction(this, webTransaction);
    }

    private void Update() {
        // The callback receives the whole seconds passed since its last run.
        TimerInSecond((int secondPassed) => {
            foreach (MercenaryCampGrid mercenaryCampGrid in mercampGrids) {
                MercenaryCampGridSprite campGridSprite = campGridEntities[mercenaryCampGrid.id];

                // Only one automatic refresh runs at a time, for slots not yet refreshed or last
                // refreshed successfully; a slot being refreshed (Ready) or failed (Error, which
                // has its retry button) is left alone.
                bool isTimeToFresh = mercenaryCampGrid.nextRereshTime == 0 && (campGridSprite.refreshStatus == MercenaryCampGridSprite.CampGridRefreshStatus.None || campGridSprite.refreshStatus == MercenaryCampGridSprite.CampGridRefreshStatus.Success);
                if (isTimeToFresh && !isRefreshingGrid) {
                    campGridSprite.refreshStatus = MercenaryCampGridSprite.CampGridRefreshStatus.Ready;
                    refreshGrid(mercenaryCampGrid);
                    isRefreshingGrid = true;
                }

                // The label shows the value before subtracting, and the count stops at 0 so the
                // check above can start a refresh on a later tick.
                bool isRefreshSuccessOrNoRefreshCountdownBarExists = mercenaryCampGrid.nextRereshTime >= 0;
                if (isRefreshSuccessOrNoRefreshCountdownBarExists) {
                    Text countdownText = campGridSprite.countdownText;
                    countdownText.text = DateUtils.formatRemainTime((int)mercenaryCampGrid.nextRereshTime);
                    mercenaryCampGrid.nextRereshTime -= secondPassed;
                    if (mercenaryCampGrid.nextRereshTime < 0) {
                        mercenaryCampGrid.nextRereshTime = 0;
                    }
                }
            }
        });
    }
}
