/*
 * Runs a guild marketplace screen where the player trades a chosen amount of one of eight item
 * types for another at a taxed rate. Start reads the scene parameters, computes the tax, and
 * builds a per-type value table from config. init then builds a left block of the player's items
 * with counts, a right block of target items, two selection slots and the trade button. Clicking
 * tiles sets fromExchangeType and toExchangeType; once both are set, getExchangeRate yields a
 * ratio and updateAmountText turns the unit count into the two shown amounts. Holding the plus or
 * minus controls adjusts that count through Update, and exchange sends it to the server, applying
 * the result locally on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class MarketplaceSceneController : BaseSceneController {
    private static readonly float FRAME_WIDTH = 902;
    private static readonly float FRAME_HEIGHT = 600;
    /// <summary>
    /// 451, the horizontal middle of the 902-wide frame, used to centre the title, manage button
    /// offset and trade button.
    /// </summary>
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    public Canvas canvas;
    public GameObject frame;
    public Button closeButton;

    /// <summary>
    /// Shows how many from-items the current trade costs; updateAmountText turns it red when the
    /// player holds fewer.
    /// </summary>
    public Text leftAmountText;

    public Text rightAmountText;

    /// <summary>
    /// The eight tradable types, in the order both selection slots are filled and the value table
    /// is built; getItemAmountByType and createItem also handle Diamond, which is not in this list.
    /// </summary>
    private static readonly TileItem[] ITEM_TYPES = new TileItem[] {
        TileItem.Ticket,
        TileItem.Coin,
        TileItem.ContinuousWin,
        TileItem.DungeonKey,
        TileItem.GearMaterial,
        TileItem.Stamina,
        TileItem.SummonCharm,
        TileItem.SummonStone
    };

    private Marketplace marketplace;
    private GuildTown guildTown;
    private Action<int> callback;
    private RechargeButton rechargeSprite;
    private GameUserSession session;
    private UserProperties userProps;
    private UserStoreroom storeroom;

    /// <summary>
    /// Tax as a whole percentage, the sum of the marketplace's system and own rates; remainAfterTax
    /// is 100 minus it, so 3 + 7 gives 10 and 90.
    /// </summary>
    private decimal taxRate;
    private decimal remainAfterTax;
    /// <summary>
    /// Per-type value filled once by initExchangeRates; getExchangeRate compares the two chosen
    /// entries.
    /// </summary>
    private Dictionary<TileItem, decimal> exchangeRates = new Dictionary<TileItem, decimal>();

    /// <summary>
    /// Units of whichever side has multiple 1 in currentExchangeRatePair; 0 while no pair exists,
    /// otherwise at least 1.
    /// </summary>
    private int currentExchangeUnitAmount;
    private ExchangeRatePair currentExchangeRatePair;
    /// <summary>
    /// Hidden copies of all eight item sprites inside the left and right selection slots; focusGrid
    /// makes only the chosen one visible.
    /// </summary>
    private Dictionary<TileItem, GameObject> leftGridSprites = new Dictionary<TileItem, GameObject>();
    private Dictionary<TileItem, GameObject> rightGridSprites = new Dictionary<TileItem, GameObject>();
    /// <summary>
    /// Count labels of the player's items, keyed by type; only left-side tiles add entries.
    /// </summary>
    private Dictionary<TileItem, Text> amountTexts = new Dictionary<TileItem, Text>();

    private TileItem fromExchangeType;
    private TileItem toExchangeType;

    /// <summary>
    /// Hold-to-repeat state for the minus control: Update repeats while the flag is set, shortening
    /// the delay each time, and releasing resets the delay to initdelayTime.
    /// </summary>
    private bool isDecreaseDown = false;
    private float decreaseLastClick;
    private static readonly float initdelayTime = 0.5f;
    private float decreaseDelayTime = initdelayTime;

    private bool isIncreaseDown = false;
    private float increaseLastClick;
    private float increaseDelayTime = initdelayTime;

    /// <summary>
    /// Amounts last committed by updateAmountText; exchange checks and applies these, not the unit
    /// count.
    /// </summary>
    private int exchangeFromItemAmount;
    private int exchangeToItemAmount;

    /// <summary>
    /// Pair of multiples built by getExchangeRate, which always sets one of From and To to 1; the
    /// other says how many of that side match one unit of the side set to 1.
    /// </summary>
    public class ExchangeRatePair {
        private decimal from;
        private decimal to;

        public ExchangeRatePair() {}

        public decimal getFrom() {
            return from;
        }

        public void setFrom(decimal from) {
            this.from = from;
        }

        public decimal getTo() {
            return to;
        }

        public void setTo(decimal to) {
            this.to = to;
        }
    }

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        // Each key must be present in the pushed parameters, or the indexer throws
        // KeyNotFoundException.
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        marketplace = (Marketplace)sceneParams["marketplace"];
        guildTown = (GuildTown)sceneParams["guildTown"];
        callback = (Action<int>)sceneParams["callback"];
        rechargeSprite = (RechargeButton)sceneParams["rechargeSprite"];
        session = GameUserSession.Instance;
        userProps = session.userProperties;
        storeroom = session.userStoreroom;

        // The tax must be known before init puts it in the title and before getExchangeRate
        // divides by remainAfterTax.
        taxRate = getTaxRate();
        remainAfterTax = 100 - decimal.ToInt32(taxRate);
        initExchangeRates();

        init();
    }

    private void init() {
        GuildBuildingType buildingType = marketplace.buildingType;
        GuildBuildingTypeAttributes attrs = GuildBuildingTypeAttributes.For(buildingType);
        int taxInInt = decimal.ToInt32(taxRate);
        string name = $"{attrs.buildingName}（税率：{taxInInt}%）";
        Text titleText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, FRAME_HEIGHT - 45, name);
        titleText.color = UiUtils.ColorFromHex(0xff330504);
        titleText.fontStyle = FontStyle.Bold;
        // Closing returns to the previous scene and reports 0 to the caller's callback.
        closeButton.onClick.AddListener(() => {
            SceneBack();
            callback(0);
        });

        if (session.IsGuildAdmin(guildTown.guild)) {
            Button manageButton = UiUtils.createButton(frame.gameObject, FRAME_CENTER + 250, FRAME_HEIGHT - 40, "管理");
            manageButton.onClick.AddListener(() => {
                manageMarketplace();
            });
        }

        // Left block: three columns 110 apart and rows 120 apart; with eight tiles the last cell
        // of the third row stays empty.
        float row1Y = 480;
        float row2Y = 360;
        float row3Y = 240;
        float column1X = 105;
        float column2X = 215;
        float column3X = 325;

        insertItem(TileItem.Ticket, column1X, row1Y, true);
        insertItem(TileItem.Coin, column2X, row1Y, true);
        insertItem(TileItem.ContinuousWin, column3X, row1Y, true);
        insertItem(TileItem.DungeonKey, column1X, row2Y, true);
        insertItem(TileItem.GearMaterial, column2X, row2Y, true);
        insertItem(TileItem.Stamina, column3X, row2Y, true);
        insertItem(TileItem.SummonCharm, column1X, row3Y, true);
        insertItem(TileItem.SummonStone, column2X, row3Y, true);

        // Right block mirrors the left 470 units further right, as choices of what to receive;
        // these tiles get no count label.
        float row1YInTheirs = 480;
        float row2YInTheirs = 360;
        float row3YInTheirs = 240;
        float column1in1 = 575;
        float column2in1 = 685;
        float column3in1 = 795;

        insertItem(TileItem.Ticket, column1in1, row1YInTheirs, false);
        insertItem(TileItem.Coin, column2in1, row1YInTheirs, false);
        insertItem(TileItem.ContinuousWin, column3in1, row1YInTheirs, false);
        insertItem(TileItem.DungeonKey, column1in1, row2YInTheirs, false);
        insertItem(TileItem.GearMaterial, column2in1, row2YInTheirs, false);
        insertItem(TileItem.Stamina, column3in1, row2YInTheirs, false);
        insertItem(TileItem.SummonCharm, column1in1, row3YInTheirs, false);
        insertItem(TileItem.SummonStone, column2in1, row3YInTheirs, false);

        // One selection slot under each block, both starting with all eight sprites hidden.
        GameObject leftGrid = ImageUtils.UIImageFromSprite("common/common_item_grid", frame, 190, 80);
        UiUtils.SetScale(leftGrid, 0.7f);
        initGridItems(leftGrid, leftGridSprites);
        GameObject rightGrid = ImageUtils.UIImageFromSprite("common/common_item_grid", frame, 710, 80);
        UiUtils.SetScale(rightGrid, 0.7f);
        initGridItems(rightGrid, rightGridSprites);

        Button exchangeButton = UiUtils.createButton(frame.gameObject, FRAME_CENTER, 55, "交易");
        exchangeButton.onClick.AddListener(() => {
            exchange();
        });
    }

    /// <summary>
    /// Creates one invisible sprite per tradable type in the slot; Add throws on a repeated key, so
    /// each dictionary can be filled only once.
    /// </summary>
    private void initGridItems(GameObject grid, Dictionary<TileItem, GameObject> gridSprites) {
        foreach (TileItem type in (IEnumerable<TileItem>)ITEM_TYPES) {
            GameObject item = createItem(grid, type);
            UiUtils.SetAlpha(item, 0);
            gridSprites.Add(type, item);
        }
    }

    /// <summary>
    /// Makes a clickable tile that selects itemType for its side; for own items the label 55 below
    /// is the one updateItemAmountByType rewrites.
    /// </summary>
    private void insertItem(TileItem itemType, float x, float y, bool isMyItem) {
        GameObject itemContainer = ImageUtils.UIImageFromSprite("common/common_item_grid", frame, x, y);
        Button itemButton = itemContainer.AddComponent<Button>();
        itemButton.onClick.AddListener(() => {
            focusGrid(itemType, isMyItem);
        });
        createItem(itemContainer, itemType);
        UiUtils.SetScale(itemContainer, 0.6f);

        if (isMyItem) {
            int amount = getItemAmountByType(itemType);
            Text amountText = UiUtils.createNormalText(frame, x, y - 55, amount.ToString());
            amountText.color = UiUtils.ColorFromHex(0xff330504);
            amountText.fontSize = 28;
            amountTexts.Add(itemType, amountText);
        }
    }

    /// <summary>
    /// Reads the player's current count from the session's storeroom or user properties; a type not
    /// listed here, such as TileItem.NotSet, reads as 0.
    /// </summary>
    private int getItemAmountByType(TileItem itemType) {
        int itemAmount = 0;
        if (itemType == TileItem.Ticket) {
            itemAmount = storeroom.ticket;
        } else if (itemType == TileItem.Stamina) {
            itemAmount = storeroom.stamina;
        } else if (itemType == TileItem.Coin) {
            itemAmount = userProps.coin;
        } else if (itemType == TileItem.SummonCharm) {
            itemAmount = userProps.summonCharm;
        } else if (itemType == TileItem.SummonStone) {
            itemAmount = userProps.summonStone;
        } else if (itemType == TileItem.Diamond) {
            itemAmount = userProps.diamond;
        } else if (itemType == TileItem.ContinuousWin) {
            itemAmount = storeroom.continuousWin;
        } else if (itemType == TileItem.GearMaterial) {
            itemAmount = storeroom.gearMaterial;
        } else if (itemType == TileItem.DungeonKey) {
            itemAmount = storeroom.dungeonKey;
        }
        return itemAmount;
    }

    /// <summary>
    /// Builds the icon at half of 135 and 138, then applies a per-type scale; types not in the
    /// switch keep the scale CreateQuestItem gave them.
    /// </summary>
    private GameObject createItem(GameObject container, TileItem itemType) {
        float bgSize = 135 * 0.5f;
        float itemSize = 138 * 0.5f;
        GameObject item = CommonQuestItemUtils.CreateQuestItem(itemType, container, bgSize, itemSize);
        switch (itemType) {
            case TileItem.Coin: {
                UiUtils.SetScale(item, 2f);
                break;
            }
            case TileItem.SummonStone: {
                UiUtils.SetScale(item, 0.68f);
                break;
            }
            case TileItem.Diamond: {
                UiUtils.SetScale(item, 0.5f);
                break;
            }
            case TileItem.GearMaterial: {
                UiUtils.SetScale(item, 0.5f);
                break;
            }
            case TileItem.DungeonKey: {
                UiUtils.SetScale(item, 0.5f);
                break;
            }
        }

        return item;
    }

    /// <summary>
    /// Writes a new count to the same session field getItemAmountByType reads, then refreshes the
    /// label; the final lookup needs a type with a left-side label, or it throws
    /// KeyNotFoundException.
    /// </summary>
    private void updateItemAmountByType(TileItem itemType, int itemAmount) {
        if (itemType == TileItem.Ticket) {
            storeroom.ticket = itemAmount;
        } else if (itemType == TileItem.Stamina) {
            storeroom.stamina = itemAmount;
        } else if (itemType == TileItem.Coin) {
            userProps.coin = itemAmount;
        } else if (itemType == TileItem.SummonCharm) {
            userProps.summonCharm = itemAmount;
        } else if (itemType == TileItem.SummonStone) {
            userProps.summonStone = itemAmount;
        } else if (itemType == TileItem.Diamond) {
            userProps.diamond = itemAmount;
        } else if (itemType == TileItem.ContinuousWin) {
            storeroom.continuousWin = itemAmount;
        } else if (itemType == TileItem.GearMaterial) {
            storeroom.gearMaterial = itemAmount;
        } else if (itemType == TileItem.DungeonKey) {
            storeroom.dungeonKey = itemAmount;
        }

        amountTexts[itemType].text = itemAmount.ToString();
    }

    private decimal getTaxRate() {
        int systemRate = marketplace.systemRate;
        int rate = systemRate + marketplace.rate;
        return rate;
    }

    /// <summary>
    /// Values are rounded to 6 places, midpoint away from zero. Ticket, stamina, continuous win and
    /// dungeon key store 1 / cost, so a cost of 8 gives 0.125; coin and gear material store the
    /// config value itself; the two summon types store one config value divided by another. A
    /// divisor of 0 from config throws DivideByZeroException.
    /// </summary>
    private void initExchangeRates() {
        foreach (TileItem type in (IEnumerable<TileItem>)ITEM_TYPES) {
            if (type == TileItem.Ticket) {
                int coinCross = ConfigDao.getInt(CostConstants.ARENA_TICKET_COST);
                decimal coinRate = coinCross;
                decimal rate = decimal.Round(1 / coinRate, 6, MidpointRounding.AwayFromZero);
                exchangeRates.Add(type, rate);
            } else if (type == TileItem.Stamina) {
                int staminaCost = ConfigDao.getInt(CostConstants.STAMINA_COST);
                decimal ergsCost = staminaCost;
                decimal rate = decimal.Round(1 / ergsCost, 6, MidpointRounding.AwayFromZero);
                exchangeRates.Add(type, rate);
            } else if (type == TileItem.Coin) {
                int midasRate = ConfigDao.getInt(CostConstants.DIAMON_COIN_COST);
                decimal diamonCost = midasRate;
                exchangeRates.Add(type, diamonCost);
            } else if (type == TileItem.SummonCharm) {
                int charmCost = ConfigDao.getInt(CostConstants.BASIC_SUMMON_COST);
                decimal charmCostDecimal = charmCost;
                int charmDiamondCost = ConfigDao.getInt(CostConstants.BASIC_SUMMON_DIAMOND_COST);
                decimal diamondCost = charmDiamondCost;
                decimal rate = decimal.Round(charmCostDecimal / diamondCost, 6, MidpointRounding.AwayFromZero);
                exchangeRates.Add(type, rate);
            } else if (type == TileItem.SummonStone) {
                int stoneCost = ConfigDao.getInt(CostConstants.HERO_SUMMON_STONE_COST);
                decimal stoneCostDecimal = stoneCost;
                int stoneDiamondCost = ConfigDao.getInt(CostConstants.HERO_SUMMON_DIAMOND_COST);
                decimal diamondCost = stoneDiamondCost;
                decimal rate = decimal.Round(stoneCostDecimal / diamondCost, 6, MidpointRounding.AwayFromZero);
                exchangeRates.Add(type, rate);
            } else if (type == TileItem.ContinuousWin) {
                int echoCost = ConfigDao.getInt(CostConstants.CONTINUOUS_WIN_COST);
                decimal echoCrossDecimal = echoCost;
                decimal diamondCost = echoCrossDecimal;
                decimal rate = decimal.Round(1 / diamondCost, 6, MidpointRounding.AwayFromZero);
                exchangeRates.Add(type, rate);
            }else if (type == TileItem.GearMaterial) {
                int originiumCrystalCost = ConfigDao.getInt(CostConstants.DIAMOND_GEAR_MATERIAL_COST);
                decimal originiumCrystalCostDecimal = originiumCrystalCost;
                exchangeRates.Add(type, originiumCrystalCostDecimal);
            } else if (type == TileItem.DungeonKey) {
                int dungeonKeyCost = ConfigDao.getInt(CostConstants.DUNGEON_KEY_COST);
                decimal dungeonKeyCostDecimal = dungeonKeyCost;
                decimal rate = decimal.Round(1 / dungeonKeyCostDecimal, 6, MidpointRounding.AwayFromZero);
                exchangeRates.Add(type, rate);
            }
        }
    }

    /// <summary>
    /// Press and release handler for the minus control; releasing restores the 0.5 s delay so the
    /// next hold starts slow again.
    /// </summary>
    public void decreaseDown(bool isDown) {
        isDecreaseDown = isDown;
        if (!isDown) {
            decreaseDelayTime = initdelayTime;
        }
    }

    /// <summary>
    /// Same as decreaseDown, for the plus control.
    /// </summary>
    public void increaseDown(bool isDown) {
        isIncreaseDown = isDown;
        if (!isDown) {
            increaseDelayTime = initdelayTime;
        }
    }

    /// <summary>
    /// Ignores a pick of the type already chosen on the other side, so a trade never has the same
    /// from and to type.
    /// </summary>
    private void focusGrid(TileItem type, bool isMyItem) {
        if ((isMyItem && type == toExchangeType) || (!isMyItem && type == fromExchangeType)) {
            return;
        }

        SoundManager.Instance.play(SoundEnum.CARDPACK);
        // Shows the chosen sprite in that side's slot and hides the other seven.
        Dictionary<TileItem, GameObject> grids = isMyItem ? leftGridSprites : rightGridSprites;
        foreach (KeyValuePair<TileItem, GameObject> gridEntry in grids) {
            GameObject gameObject = gridEntry.Value;
            if (gridEntry.Key == type) {
                UiUtils.SetAlpha(gameObject, 1);
            } else {
                UiUtils.SetAlpha(gameObject, 0);
            }
        }

        displayExchangeRate(type, isMyItem);
    }

    /// <summary>
    /// Every new pick restarts at one unit; while either side is still NotSet the pair is cleared
    /// and both labels show 0.
    /// </summary>
    private void displayExchangeRate(TileItem type, bool isMyItem) {
        if (isMyItem) {
            fromExchangeType = type;
        } else {
            toExchangeType = type;
        }

        if (fromExchangeType != TileItem.NotSet && toExchangeType != TileItem.NotSet) {
            currentExchangeUnitAmount = 1;
            currentExchangeRatePair = getExchangeRate(fromExchangeType, toExchangeType);
            updateAmountText();
        } else {
            currentExchangeRatePair = null;
            currentExchangeUnitAmount = 0;
            leftAmountText.text = "0";
            rightAmountText.text = "0";
        }
    }

    /// <summary>
    /// Adds the tax to the from value by dividing by the after-tax share, then puts the larger
    /// value over the smaller. Example: tax 20 gives remainAfterTax 80, and a from value of 0.125
    /// becomes 0.15625. Against a to value of 0.05 that is larger, so From = 3.125 and To = 1;
    /// against 0.5 it is smaller, so From = 1 and To = 3.2. A tax of 100 makes remainAfterTax 0 and
    /// throws DivideByZeroException.
    /// </summary>
    private ExchangeRatePair getExchangeRate(TileItem fromItemType, TileItem toItemType) {
        ExchangeRatePair exchangeRatePair = new ExchangeRatePair();
        decimal fromRate = exchangeRates[fromItemType];
        decimal fromRateCopy = DecimalUtils.HalfDown(fromRate * 100 / remainAfterTax, 6);
        decimal toRate = exchangeRates[toItemType];

        if (fromRateCopy.CompareTo(toRate) > 0) {
            decimal rate = decimal.Round(fromRateCopy / toRate, 6, MidpointRounding.AwayFromZero);
            exchangeRatePair.setFrom(rate);
            exchangeRatePair.setTo(1);
        } else {
            decimal rate = decimal.Round(toRate / fromRateCopy, 6, MidpointRounding.AwayFromZero);
            exchangeRatePair.setFrom(1);
            exchangeRatePair.setTo(rate);
        }
        return exchangeRatePair;
    }

    private void increase() {
        if (currentExchangeRatePair == null) {
            return;
        }

        SoundManager.Instance.play(SoundEnum.CARDPACK);

        currentExchangeUnitAmount += 1;
        updateAmountText();
    }

    private void decrease() {
        if (currentExchangeRatePair == null || currentExchangeUnitAmount == 1) {
            return;
        }

        SoundManager.Instance.play(SoundEnum.CARDPACK);
        currentExchangeUnitAmount -= 1;
        updateAmountText();
    }

    /// <summary>
    /// Needs a non-null currentExchangeRatePair. Scales the multiple that is not 1 by the unit
    /// count and rounds up through float: To 3.2 at 2 units gives left 2 and right ceil(6.4) = 7,
    /// and From 3.125 at 3 units gives left ceil(9.375) = 10 and right 3.
    /// </summary>
    private void updateAmountText() {
        int leftAmount;
        int rightAmount;
        decimal fromMultiple = currentExchangeRatePair.getFrom();
        decimal toMultiple = currentExchangeRatePair.getTo();

        if (fromMultiple.CompareTo(1) == 0) {
            leftAmount = currentExchangeUnitAmount;
            float tmp = (float) (toMultiple * currentExchangeUnitAmount);
            rightAmount = (int) Math.Ceiling(tmp);
        } else {
            float tmp = (float) (fromMultiple * currentExchangeUnitAmount);
            leftAmount = (int) Math.Ceiling(tmp);
            rightAmount = currentExchangeUnitAmount;
        }

        // New amounts are committed if affordable, or at one unit so a pair always shows;
        // otherwise the labels and committed amounts keep their previous values.
        int hasAmount = getItemAmountByType(fromExchangeType);
        bool isTheAmountDisplayForTheSpecifiedItemInCache =
            hasAmount >= leftAmount || currentExchangeUnitAmount == 1;
        if (isTheAmountDisplayForTheSpecifiedItemInCache) {
            exchangeFromItemAmount = leftAmount;
            exchangeToItemAmount = rightAmount;
            leftAmountText.text = leftAmount.ToString();
            rightAmountText.text = rightAmount.ToString();
        }

        // When unaffordable, the left label turns red and the unit count steps back, so holding
        // plus cannot climb past what the player holds.
        if (hasAmount < leftAmount) {
            leftAmountText.color = Color.red;
            if (currentExchangeUnitAmount != 1) {
                currentExchangeUnitAmount -= 1;
            }
        } else {
            leftAmountText.color = Color.white;
        }
    }

    /// <summary>
    /// Hides this frame and opens the building info scene; when it reports back, the value goes to
    /// this scene's own caller and this scene closes too.
    /// </summary>
    private void manageMarketplace() {
        UiUtils.SetAlpha(frame, 0);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("guildTown", guildTown);
        parameters.Add("building", marketplace);
        parameters.Add("rechargeSprite", rechargeSprite);
        // The local callback shadows the field, hence this.callback inside.
        Action<int> callback = (param) => {
            this.callback(param);
            SceneBack();
        };
        parameters.Add("callback", callback);
        LomSceneManager.pushScene(this, typeof(GuildBuildingInfoSceneController), parameters, true);
    }

    /// <summary>
    /// Does nothing until updateAmountText has committed an amount. The balance check is repeated
    /// here because a one-unit trade is committed even when unaffordable.
    /// </summary>
    private void exchange() {
        if (exchangeFromItemAmount == 0) {
            return;
        }

        int hasAmount = getItemAmountByType(fromExchangeType);
        if (exchangeFromItemAmount > hasAmount) {
            Alert("物品数量不足！");
            return;
        }

        // The server receives the unit count, not the shown amounts. On status 0 the local counts
        // change by the committed amounts and the selection returns to NotSet; status 1 shows the
        // shortage alert; other statuses change nothing here.
        WebTransaction webTransaction = MarketplaceDao
            .exchange(fromExchangeType, toExchangeType, currentExchangeUnitAmount,
                (LomResponse<int> response) => {
                    int status = response.status;
                    if (status == 0) {
                        int fromAmount = getItemAmountByType(fromExchangeType);
                        int toAmount = getItemAmountByType(toExchangeType);

                        updateItemAmountByType(fromExchangeType, fromAmount - exchangeFromItemAmount);
                        updateItemAmountByType(toExchangeType, toAmount + exchangeToItemAmount);
                        UiUtils.SetAlpha(leftGridSprites[fromExchangeType], 0);
                        UiUtils.SetAlpha(rightGridSprites[toExchangeType], 0);
                        currentExchangeRatePair = null;
                        currentExchangeUnitAmount = 0;
                        exchangeFromItemAmount = 0;
                        exchangeToItemAmount = 0;
                        leftAmountText.text = "0";
                        rightAmountText.text = "0";
                        fromExchangeType = TileItem.NotSet;
                        toExchangeType = TileItem.NotSet;
                        Alert("交易成功！");
                    } else if (status == 1) {
                        Alert("物品数量不足！");
                    }
                }
            );
        LomWebHandler.handleWebTransaction(this, webTransaction);
    }

    /// <summary>
    /// Repeats a held control on a speeding schedule. A press fires at once if more than 0.5 s have
    /// passed since the last step, then delays run 0.5, 0.45, 0.40 s and so on, down to 0.01 s for
    /// minus and 0.002 s for plus. A delay shorter than a frame means one step per frame.
    /// </summary>
    private void Update() {
        if (isDecreaseDown && (Time.time - decreaseLastClick > decreaseDelayTime)) {
            decrease();
            decreaseLastClick = Time.time;
            decreaseDelayTime -= 0.05f;
            if (decreaseDelayTime < 0.01f) {
                decreaseDelayTime = 0.01f;
            }
        }

        if (isIncreaseDown && (Time.time - increaseLastClick > increaseDelayTime)) {
            increase();
            increaseLastClick = Time.time;
            increaseDelayTime -= 0.05f;
            if (increaseDelayTime < 0.002f) {
                increaseDelayTime = 0.002f;
            }
        }
    }
}
