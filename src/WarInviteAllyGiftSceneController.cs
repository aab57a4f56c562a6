/*
 * A dialog where a guild picks how much wood, mineral, crystal and diamond to send as a gift with
 * an ally invitation. Start reads the target guildId and an Action<bool> from the scene params,
 * builds the frame, and fills the per-resource dictionaries. The public Down methods receive true
 * on press and false on release; they set flags that Update polls to repeat steps, with intervals
 * that get shorter while a button is held. Confirm packs the amounts into a GuildStoreroom and
 * calls WarDao.inviteAlly. Status 0 closes the dialog and reports true, while close and cancel
 * report false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/**
 * 邀请盟国时选择礼物的确认界面
 * */
[System.CLSCompliant(false)]
public class WarInviteAllyGiftSceneController : BaseSceneController
{
    /// <summary>
    /// Size passed to BaseDialogFrame.Create, centred on the camera.
    /// </summary>
    private static readonly float FRAME_WIDTH = 800;
    private static readonly float FRAME_HEIGHT = 500;

    /// <summary>
    /// Start and Update iterate over these four items. Every per-resource dictionary gets keys only
    /// for these, so looking up any other TileItem throws KeyNotFoundException.
    /// </summary>
    private static readonly TileItem[] items = new TileItem[]{TileItem.Wood, TileItem.Mineral, TileItem.Crystal, TileItem.Diamond};

    public Canvas canvas;
    public GameObject container;

    private int guildId;
    /// <summary>
    /// Receives true only after a successful invitation, and false when the dialog is closed or
    /// cancelled.
    /// </summary>
    private System.Action<bool> callback;
    
    private BaseDialogFrame frame;

    public Text woodAmountText;
    public Text mineralAmountText;
    public Text crystalAmountText;
    public Text diamondAmountText;

    private Dictionary<TileItem, Text> amountTexts = new Dictionary<TileItem, Text>();

    /// <summary>
    /// Current gift amounts. They start at 0, and increase and decrease keep them between 0 and the
    /// configured limit.
    /// </summary>
    private Dictionary<TileItem, int> amounts = new Dictionary<TileItem, int>();
    
    /// <summary>
    /// Starting interval in seconds between repeated steps while a button is held. Releasing a
    /// button restores it.
    /// </summary>
    private static readonly float initdelayTime = .5f;
    /// <summary>
    /// Per-resource repeat intervals, lowered by 0.05 after every step that Update takes.
    /// </summary>
    private Dictionary<TileItem, float> decreaseDelayTimes = new Dictionary<TileItem, float>();
    private Dictionary<TileItem, float> increaseDelayTimes = new Dictionary<TileItem, float>();

    /// <summary>
    /// Press flags, plus the Time.time of the last step for each resource, read by Update.
    /// </summary>
    private Dictionary<TileItem, bool> isDecreaseDowns = new Dictionary<TileItem, bool>();
    private Dictionary<TileItem, float> decreaseLastClicks = new Dictionary<TileItem, float>();

    private Dictionary<TileItem, bool> isIncreaseDowns = new Dictionary<TileItem, bool>();
    private Dictionary<TileItem, float> increaseLastClicks = new Dictionary<TileItem, float>();

    public Button cancelButton;
    public Button confirmButton;

    // Use this for initialization
    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        
        // The pushing scene must supply "guildId" as a boxed int and "callback" as an
        // Action<bool>, or these casts throw.
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        guildId = (int)sceneParams["guildId"];
        callback = (System.Action<bool>)sceneParams["callback"];

        frame = BaseDialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);

        // Moves the inspector-built content into the dialog frame so it is shown inside it.
        container.transform.SetParent(frame.transform);

        frame.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
            callback(false);
        });

        cancelButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            SceneBack();
            callback(false); 
        });

        confirmButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            // getAllyGift is called at click time, so the amounts shown at that moment are sent.
            WebTransaction transaction = WarDao.inviteAlly(guildId, getAllyGift(),response =>
            {
                int status = response.status;
                // Status 0 closes the dialog and reports true. Statuses 1 to 4 only show an alert
                // and leave the dialog open, so the amounts can be changed and sent again; status
                // 4 asks for that. Other statuses do nothing.
                switch (status)
                {
                    case 0:
                        SceneBack();
                        callback(true); 
                        break;
                    case 1:
                        Alert("只有会长才能邀请！");
                        break;
                    case 2:
                        Alert("没有准备中的战争！");
                        break;
                    case 3:
                        Alert("盟友邀请数量已达上限！");
                        break;
                    case 4:
                        Alert("公会资源不足，请调整礼物数量！");
                        break;
                    default:
                        break;
                }

            });
            LomWebHandler.handleWebTransaction(this,transaction);
        });

        // Every dictionary must be seeded before Update reads it. Dictionary.Add throws on a
        // duplicate key.
        foreach (TileItem item in items)
        {
            decreaseDelayTimes.Add(item, initdelayTime);
            increaseDelayTimes.Add(item, initdelayTime);

            isDecreaseDowns.Add(item, false);
            decreaseLastClicks.Add(item, 0);
            isIncreaseDowns.Add(item, false);
            increaseLastClicks.Add(item, 0);

            amounts.Add(item, 0);
        }

        // Links each resource to its label from the public fields, so increase and decrease can
        // update the right Text.
        amountTexts.Add(TileItem.Wood, woodAmountText);
        amountTexts.Add(TileItem.Mineral, mineralAmountText);
        amountTexts.Add(TileItem.Crystal, crystalAmountText);
        amountTexts.Add(TileItem.Diamond, diamondAmountText);
    }

    GuildStoreroom getAllyGift()
    {
        GuildStoreroom gift = new GuildStoreroom();
        int woodAmount = amounts[TileItem.Wood];
        int mineralAmount = amounts[TileItem.Mineral];
        int crystalAmount = amounts[TileItem.Crystal];
        int diamondAmount = amounts[TileItem.Diamond];
        gift.wood = woodAmount;
        gift.mineral = mineralAmount;
        gift.crystal = crystalAmount;
        gift.diamond = diamondAmount;
        return gift;
    }

    /// <summary>
    /// Shared pattern for all eight handlers: true starts repeating in Update; false stops it and
    /// resets the interval, so the next hold starts slowly again.
    /// </summary>
    public void woodDecreaseDown(bool isDown)
    {
        isDecreaseDowns[TileItem.Wood] = isDown;
        if (!isDown)
        {
            decreaseDelayTimes[TileItem.Wood] = initdelayTime;
        }
    }

    public void woodIncreaseDown(bool isDown)
    {
        isIncreaseDowns[TileItem.Wood] = isDown;
        if (!isDown)
        {
            increaseDelayTimes[TileItem.Wood] = initdelayTime;
        }
    }

    public void mineralDecreaseDown(bool isDown)
    {
        isDecreaseDowns[TileItem.Mineral] = isDown;
        if (!isDown)
        {
            decreaseDelayTimes[TileItem.Mineral] = initdelayTime;
        }
    }

    public void mineralIncreaseDown(bool isDown)
    {
        isIncreaseDowns[TileItem.Mineral] = isDown;
        if (!isDown)
        {
            increaseDelayTimes[TileItem.Mineral] = initdelayTime;
        }
    }

    public void crystalDecreaseDown(bool isDown)
    {
        isDecreaseDowns[TileItem.Crystal] = isDown;
        if (!isDown)
        {
            decreaseDelayTimes[TileItem.Crystal] = initdelayTime;
        }
    }

    public void crystalIncreaseDown(bool isDown)
    {
        isIncreaseDowns[TileItem.Crystal] = isDown;
        if (!isDown)
        {
            increaseDelayTimes[TileItem.Crystal] = initdelayTime;
        }
    }

    public void diamondDecreaseDown(bool isDown)
    {
        isDecreaseDowns[TileItem.Diamond] = isDown;
        if (!isDown)
        {
            decreaseDelayTimes[TileItem.Diamond] = initdelayTime;
        }
    }

    public void diamondIncreaseDown(bool isDown)
    {
        isIncreaseDowns[TileItem.Diamond] = isDown;
        if (!isDown)
        {
            increaseDelayTimes[TileItem.Diamond] = initdelayTime;
        }
    }

    void increase(TileItem resourceType)
    {
        // The limit is read from config on every step rather than cached.
        int limit = getResourceLimit(resourceType);
        int newAmount = amounts[resourceType] + 1;
        // Example: with limit 5 and amount 5, newAmount is 6, so neither the amount nor the label
        // changes.
        if (newAmount <= limit)
        {
            amounts[resourceType] = newAmount;
            amountTexts[resourceType].text = newAmount.ToString();
        }
    }

    void decrease(TileItem resourceType)
    {
        int newAmount = amounts[resourceType] - 1;
        // The amount never goes below zero; at 0 the step is ignored.
        if (newAmount >= 0)
        {
            amounts[resourceType] = newAmount;
            amountTexts[resourceType].text = newAmount.ToString();
        }
    }

    int getResourceLimit(TileItem resourceType)
    {
        // The key template is formatted with the enum name, for example "Wood".
        string key = string.Format(WarConstants.ALLY_GIFT_LIMIT, resourceType.ToString());
        int limit = ConfigDao.getInt(key);
        return limit;
    }

    // Update is called once per frame
    void Update ()
    {
        foreach (TileItem item in items)
        {
            // A step fires when the button is held and more than the current interval has passed
            // since the last step. The interval then drops by 0.05: 0.5, 0.45, 0.40 and so on.
            // After about ten steps it reaches the 0.010 floor. Update runs once per frame, so at
            // most one step per direction is taken each frame.
            if (isDecreaseDowns[item] && Time.time - decreaseLastClicks[item] > decreaseDelayTimes[item])
            {
                decrease(item);

                decreaseLastClicks[item] = Time.time;
                decreaseDelayTimes[item] -= 0.05f;

                if (decreaseDelayTimes[item] < 0.010f)
                {
                    decreaseDelayTimes[item] = 0.010f;
                }

            }

            // Increase follows the same pattern, but with a lower floor of 0.002, so holding it
            // speeds up further than decrease does.
            if (isIncreaseDowns[item] && Time.time - increaseLastClicks[item] > increaseDelayTimes[item])
            {
                increase(item);

                increaseLastClicks[item] = Time.time;
                increaseDelayTimes[item] -= 0.05f;

                if (increaseDelayTimes[item] < 0.002f)
                {
                    increaseDelayTimes[item] = 0.002f;
                }
            }
        }

    }
}
