/*
 * Builds the hotel screen: six toggle tabs over a shared frame canvas, each filling its panel with
 * a header bar and a paged scroll list of card offers, item packages, guild or hero rankings, or
 * hero search results. Start fills the header from the session, stores the red-envelope id from a
 * pre-fetched web result, and creates the tabs; createTab gives each tab a panel builder from the
 * matching OnCreate method. Each builder pairs a ScrollZone with an endpoint and a projection that
 * turns one page of JSON into row GameObjects. Row buttons open a purchase scene, buy a package or
 * send guild invites, reporting results through Alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class HotelSceneController : BaseSceneController
{
    /// <summary>
    /// Tab order: the first entry is switched on at start, and each entry's index fixes its x
    /// position in Start.
    /// </summary>
    private static readonly HotelTabEnum[] HOTEL_ENUMS = new HotelTabEnum[]
        {
            HotelTabEnum.CardMarket,
            HotelTabEnum.Shop,
            HotelTabEnum.GuildRanking,
            HotelTabEnum.HeroRanking,
            HotelTabEnum.AloneHeroRanking,
            HotelTabEnum.SearchHero
        };

    public Canvas frameCanvas;
    public Text frameTitleText;
    public Text guildContribText;
    public Text coinText;
    public RechargeButton rechargeSprite;
    /// <summary>
    /// Width of every list row and of the scroll zones (both 805); rows place the diamond icon and
    /// separator at half of it, 402.5.
    /// </summary>
    private float initBoardWidth = 805f;

    /// <summary>
    /// Read from config in Start; buyCard refuses a purchase once the Main-mode card list has this
    /// many cards, so Start must run before any buy button is used.
    /// </summary>
    private int cardsLimited;
    /// <summary>
    /// Set in Start to the session's userProperties; buyPackage subtracts diamonds from it after a
    /// successful purchase.
    /// </summary>
    UserProperties userProps;
    GameUserSession session = GameUserSession.Instance;

    // Use this for initialization
    void Start()
    {
        // These header texts show the values as they are when the scene starts; only buyPackage
        // refreshes coinText later, and guildContribText is not updated anywhere in this class.
        guildContribText.text = session.userProperties.guildContrib.ToString();
        coinText.text = session.userProperties.coin.ToString();

        userProps = GameUserSession.Instance.userProperties;
        cardsLimited = ConfigDao.getInt(CardConstants.CARDS_LIMITED);

        // handle redEnvelope
        Dictionary<string, string> data = LomSceneManager.popWebResults();
        // The results dictionary must hold a "checkRedEnvelope" entry; indexing a missing key
        // throws KeyNotFoundException and Start stops before any tab is created.
        string json = data["checkRedEnvelope"];
        LomResponse<int> r = JsonConvert.DeserializeObject<LomResponse<int>>(json);
        // Status 0 means data carries the envelope id; any other status resets the session id to
        // 0.
        if (r.status == 0) {
            session.redEnvelopeId = r.data;
        } else {
            session.redEnvelopeId = 0;
        }

        // All tabs share one ToggleGroup, so switching one on switches the others off.
        GameObject tabGroupObject = new GameObject("tabGroupObject");
        ToggleGroup tabGroup = tabGroupObject.AddComponent<ToggleGroup>();

        // Tabs start at x = 75 and step by 116, giving 75, 191, 307, 423, 539 and 655 for the six
        // entries, all at y = 30.5.
        float nextX = 75f;
        foreach (HotelTabEnum hotelEnum in HOTEL_ENUMS)
        {
            CommonFrameTab tab = createTab(tabGroup, hotelEnum, nextX, 30.5f);

            // Only the card market tab begins selected.
            if (hotelEnum == HOTEL_ENUMS[0])
            {
                tab.setToggleIsOn(true);
            }
            nextX += 116f;
        }
    }

    /// <summary>
    /// Creates one tab titled from HotelTabEnumValues and sets its OnPanelCreatedCallback to the
    /// builder for that tab; each OnCreate method only returns a fresh delegate and builds nothing
    /// until the delegate is invoked with a panel.
    /// </summary>
    private CommonFrameTab createTab(ToggleGroup tabGroup, HotelTabEnum tabEnum, float x, float y)
    {
        HotelTabEnumValues values = HotelTabEnumValues.getEumValues(tabEnum);
        CommonFrameTab tab = CommonFrameTab.Create(frameCanvas.gameObject, tabGroup, frameTitleText, values.name, x, y);
        switch (tabEnum) {
        case HotelTabEnum.CardMarket:
            tab.OnPanelCreatedCallback = OnCreateCardMarketPanel();
            break;
        case HotelTabEnum.Shop:
            tab.OnPanelCreatedCallback = OnCreateShopPanel();
            break;
        case HotelTabEnum.GuildRanking:
            tab.OnPanelCreatedCallback = OnCreateGuildRankingPanel();
            break;
        case HotelTabEnum.HeroRanking:
            tab.OnPanelCreatedCallback = OnCreateHeroRankingPanel();
            break;
        case HotelTabEnum.AloneHeroRanking:
            tab.OnPanelCreatedCallback = OnCreateAloneHeroRankingPanel();
            break;
        case HotelTabEnum.SearchHero:
            tab.OnPanelCreatedCallback = OnCreateSearchHeroPanel();
            break;
        // Any value not listed falls back to the guild ranking builder.
        default:
            tab.OnPanelCreatedCallback = OnCreateGuildRankingPanel();
            break;
        }
        return tab;
    }

    /// <summary>
    /// Card market builder: a four-column header (widths 0.1, 0.3, 0.3, 0.3) above a scroll zone
    /// paged from /shop/listCardProduct, then a fetchNextPage call straight away.
    /// </summary>
    private Action<GameObject> OnCreateCardMarketPanel()
    {
        Action<GameObject> onCreatePanel = (GameObject panel) =>
        {
            CommonFrameOptionBar introBar = CommonFrameOptionBar.Create(panel);
            introBar.AddOption("NO.", 0.1f);
            introBar.AddOption("英雄", 0.3f);
            introBar.AddOption("消费钻石", 0.3f);
            introBar.AddOption(string.Empty, 0.3f);

            // Same 805 by 326 zone at (402.5, 163) as the other list tabs; only the search tab
            // uses a smaller one.
            ScrollZone scrollZone = ScrollZone.Create(this, panel, 805f/2, 326f/2, 805f, 326f);
            scrollZone.setupPagination ("/shop/listCardProduct", CardMarketProjection (scrollZone));
            scrollZone.fetchNextPage ();
        };
        return onCreatePanel;
    }

    /// <summary>
    /// Turns one card market page into rows. The JSON is a LomResponse whose data is the
    /// CardProduct list; each row is 200 high with content at y = 100: running number at x = 30,
    /// card image at 200 (110 by 165, small image), diamond icon at 402.5, discounted price at
    /// 452.5 and the buy button at 678.
    /// </summary>
    private ScrollZoneListProjection CardMarketProjection(ScrollZone scrollZone) {
        var projection = new ScrollZoneListProjection ((dataJson) => {
            LomResponse<List<CardProduct>> l = JsonConvert.DeserializeObject<LomResponse<List<CardProduct>>>(dataJson);
            List<CardProduct> arr = l.data;
            List<GameObject> rows = new List<GameObject>();
            float height = 200f;
            float defY = height / 2f;

            for (int i = 0; i < arr.Count; i++)
            {
                CardProduct cardProduct = arr[i];
                Card card = cardProduct.cardDTO;
                GameObject row = new GameObject("cardMarketRow" + i);
                RectTransform rt = row.AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(initBoardWidth, height);
                // Numbering continues after rows already in the zone: with 20 rows loaded, the
                // third row of a new page (i = 2) shows 23.
                UiUtils.createNormalText(row, 30, defY, (scrollZone.RowCount + i + 1).ToString());

                CardFrame.Builder().setController(this).setContainer(row).setX(200f).setY(defY).setWidth(110).setHeight(165).setCard(card).setUseSmallImage(true).build();
                GameObject diamondIconGameObject = ImageUtils.UIImageFromSprite("common/common_diamond");
                diamondIconGameObject.transform.SetParent(row.transform);
                RectTransform diamondIconRectTransform = diamondIconGameObject.GetComponent<RectTransform>();
                diamondIconRectTransform.anchoredPosition = new Vector2(initBoardWidth *0.5f, defY);
                UiUtils.createNormalText(row, initBoardWidth * 0.5f + 50, defY, cardProduct.priceAfterDiscount.ToString());

                Button convert = UiUtils.createButton(row, 678f, defY, "招募");
                // cardProduct is declared inside the loop, so each button's closure captures its
                // own product.
                convert.onClick.AddListener(() => {                
                    buyCard(cardProduct);
                });

                GameObject rowSeparatorGameObject = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparatorGameObject.transform.SetParent(row.transform);
                RectTransform rowSeparatorRectTransform = rowSeparatorGameObject.GetComponent<RectTransform>();
                // Separator sits at y = 0 of the row and x = 402.5.
                rowSeparatorRectTransform.anchoredPosition = new Vector2(initBoardWidth *0.5f, 0);
                rows.Add(row);
            }
            return rows;
        });
        return projection;
    }

    /// <summary>
    /// The card limit is checked first: when the Main-mode card list already holds cardsLimited or
    /// more cards, an alert is shown and nothing else happens. Otherwise
    /// CardPurchaseSceneController is pushed with the product, the recharge button and a callback
    /// under the keys "cardProduct", "rechargeSprite" and "callback".
    /// </summary>
    private void buyCard(CardProduct cardProduct) {
        if (session.cardsData [QuestMode.Main].Count >= cardsLimited) {
            Alert("卡牌组已满，不能购买！");
            return;
        }
            
        var param = new Dictionary<string, object>();
        param.Add("cardProduct", cardProduct);
        param.Add("rechargeSprite", rechargeSprite);
        Action<bool> callback = (success) => {
        };
        param.Add("callback", callback);
        LomSceneManager.pushScene (this, typeof(CardPurchaseSceneController), param, true);
    }

    /// <summary>
    /// Package shop builder: header columns 0.1, 0.5, 0.2, 0.2 over a scroll zone paged from
    /// /shop/listPackageProduct, fetched at once.
    /// </summary>
    private Action<GameObject> OnCreateShopPanel()
    {
        Action<GameObject> onCreatePanel = (GameObject panel) =>
        {
            CommonFrameOptionBar introBar = CommonFrameOptionBar.Create(panel);
            introBar.AddOption("NO.", 0.1f);
            introBar.AddOption("商品", 0.5f);
            introBar.AddOption("消费钻石", 0.2f);
            introBar.AddOption(string.Empty, 0.2f);

            ScrollZone scrollZone = ScrollZone.Create(this, panel, 805f / 2, 326f / 2, 805f, 326f);
            scrollZone.setupPagination("/shop/listPackageProduct", ShopProjection(scrollZone));
            scrollZone.fetchNextPage();
        };
        return onCreatePanel;
    }

    /// <summary>
    /// Each shop row is 100 high (content at y = 50) and lays out the package's items from x = 130
    /// in steps of 120, icon 25 above centre and quantity 25 below; a three-item package puts items
    /// at 130, 250 and 370, icons at y = 75 and counts at y = 25. Diamond icon, price and exchange
    /// button use fixed x values 540, 590 and 720.
    /// </summary>
    private ScrollZoneListProjection ShopProjection(ScrollZone scrollZone) {
        var projection = new ScrollZoneListProjection((dataJson) => {
            LomResponse<List<PackageProduct>> l = JsonConvert.DeserializeObject<LomResponse<List<PackageProduct>>>(dataJson);
            List<PackageProduct> arr = l.data;
            List<GameObject> rows = new List<GameObject>();
            float height = 100f;
            float defY = height / 2f;

            for (int i = 0; i < arr.Count; i++)
            {
                GameObject row = new GameObject("shopRow" + i);
                RectTransform rt = row.AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(initBoardWidth, height);
                UiUtils.createNormalText(row, 30f, defY, (scrollZone.RowCount + i + 1).ToString());

                PackageProduct product = arr[i];
                List<PackageItem> items = product.items;
                int startItemPosition = 130;
                for (int j = 0; j < items.Count; j++) {
                    PackageItem item = items[j];
                    // The icon is chosen from the item's type string.
                    ImageUtils.UIImageFromSpriteByType (item.type, row, startItemPosition + j * 120, defY + 25f);
                    UiUtils.createNormalText(row, startItemPosition + j * 120, defY - 25f, item.qty.ToString());
                }

                GameObject diamondIconGameObject = ImageUtils.UIImageFromSprite("common/common_diamond");
                diamondIconGameObject.transform.SetParent(row.transform);
                RectTransform diamondIconRectTransform = diamondIconGameObject.GetComponent<RectTransform>();
                diamondIconRectTransform.anchoredPosition = new Vector2(540, defY);
                UiUtils.createNormalText(row, 590, defY, product.priceAfterDiscount.ToString());

                Button convert = UiUtils.createButton(row, 720f, defY, "兑换");
                // product is per iteration, so each button buys its own package.
                convert.onClick.AddListener(() => {                
                    buyPackage(product);
                });

                GameObject rowSeparatorGameObject = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparatorGameObject.transform.SetParent(row.transform);
                RectTransform rowSeparatorRectTransform = rowSeparatorGameObject.GetComponent<RectTransform>();
                rowSeparatorRectTransform.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);
                rows.Add(row);
            }
            return rows;
        });
        return projection;
    }

    /// <summary>
    /// Asks for confirmation, then sends the purchase through ShopDao and LomWebHandler; cancelling
    /// sends nothing. On status 0 the price is deducted from the local diamond count, the recharge
    /// button's diamond display refreshed, and each item applied to the local user by type and
    /// quantity; the package in the response is not read. Status 10 shows a not-enough-diamonds
    /// alert, any other status a generic error alert.
    /// </summary>
    private void buyPackage(PackageProduct packageProduct) {
        Confirm("提示", "确认兑换", (bool ok) => {
            if (ok) {
                WebTransaction transaction = ShopDao.buyPackageProduct (packageProduct.id, (LomResponse<PackageProduct> response) => {
                    int status = response.status;
                    if (status == 0) {
                        userProps.diamond -= packageProduct.priceAfterDiscount;
                        rechargeSprite.refreshDiamond();
                        List<PackageItem> items = packageProduct.items;
                        for (int i = 0; i < items.Count; i ++) {
                            PackageItem item = items[i];
                            UserUtils.updateLocalUser(item.type, item.qty);
                            // Coin is the only item type shown in this scene's header, so coinText
                            // is the only text refreshed; the match is exact and case-sensitive.
                            if (item.type.Equals("Coin")) {
                                this.coinText.text = session.userProperties.coin.ToString();
                            }
                            
                        }
                    } else if (status == 10) {
                        this.Alert("钻石不足！");
                    } else {
                        this.Alert("出错了！");
                    }
                });
                LomWebHandler.handleWebTransaction(this, transaction);
            }
        });
    }

    /// <summary>
    /// Guild ranking builder: columns 0.15, 0.35, 0.35, 0.15, paged from /guild/list-tops.
    /// </summary>
    private Action<GameObject> OnCreateGuildRankingPanel()
    {
        Action<GameObject> onCreatePanel = (GameObject panel) =>
        {
            CommonFrameOptionBar introBar = CommonFrameOptionBar.Create(panel);
            introBar.AddOption("NO.", 0.15f);
            introBar.AddOption("公会名", 0.35f);
            introBar.AddOption("会长", 0.35f);
            introBar.AddOption("总身价", 0.15f);

            ScrollZone scrollZone = ScrollZone.Create(this, panel, 805f/2, 326f/2, 805f, 326f);
            scrollZone.setupPagination ("/guild/list-tops", GuildListProjection (scrollZone));
            scrollZone.fetchNextPage ();
        };
        return onCreatePanel;
    }
        
    /// <summary>
    /// Unlike the shop lists, this page is a bare JSON array of Guild, not wrapped in LomResponse,
    /// so no status is checked. Rows are 64 high with text at y = 32: number at 30, guild name at
    /// 210, president's name at 488 and total salary at 778, the last three left-aligned.
    /// </summary>
    private ScrollZoneListProjection GuildListProjection(ScrollZone scrollZone) {
        var projection = new ScrollZoneListProjection((dataJson) => {
            List<Guild> arr = JsonConvert.DeserializeObject<List<Guild>>(dataJson);
            List<GameObject> rows = new List<GameObject>();
            float height = 64f;
            float defY = height / 2f;

            for (int i = 0; i < arr.Count; i++)
            {
                Guild t = arr[i];
                GameObject row = new GameObject("guildRow" + i);
                RectTransform rt = row.AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(initBoardWidth, height);
                UiUtils.createNormalText(row, 30f, defY, (scrollZone.RowCount + i + 1).ToString());

                Text nameText = UiUtils.createNormalText(row, 210f, defY, t.name);
                nameText.alignment = TextAnchor.MiddleLeft;

                // Reads t.president.name, so every guild in the response needs a president object.
                Text presidentText = UiUtils.createNormalText(row, 488f, defY, t.president.name);
                presidentText.alignment = TextAnchor.MiddleLeft;

                Text salaryText = UiUtils.createNormalText(row, 778f, defY, t.totalSalary.ToString());
                salaryText.alignment = TextAnchor.MiddleLeft;

                GameObject rowSeparatorGameObject = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparatorGameObject.transform.SetParent(row.transform);
                RectTransform rowSeparatorRectTransform = rowSeparatorGameObject.GetComponent<RectTransform>();
                rowSeparatorRectTransform.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);
                rows.Add(row);
            }
            return rows;
        });
        return projection;
    }

    /// <summary>
    /// Hero ranking builder, paged from /user/list-tops with columns 0.15, 0.35, 0.35, 0.15.
    /// </summary>
    private Action<GameObject> OnCreateHeroRankingPanel()
    {
        Action<GameObject> onCreatePanel = (GameObject panel) =>
        {
            CommonFrameOptionBar introBar = CommonFrameOptionBar.Create(panel);
            introBar.AddOption("NO.", 0.15f);
            introBar.AddOption("名称", 0.35f);
            introBar.AddOption("公会名", 0.35f);
            introBar.AddOption("身价", 0.15f);

            ScrollZone scrollZone = ScrollZone.Create(this, panel, 805f/2, 326f/2, 805f, 326f);
            scrollZone.setupPagination ("/user/list-tops", HeroListProjection (scrollZone));
            scrollZone.fetchNextPage ();
        };
        return onCreatePanel;
    }

    /// <summary>
    /// Also a bare array, here of User, with the same 64-high layout as the guild list: name at
    /// 210, guild name at 488 and salary centred at 743.
    /// </summary>
    private ScrollZoneListProjection HeroListProjection(ScrollZone scrollZone) {
        var projection = new ScrollZoneListProjection((dataJson) => {
            List<User> arr = JsonConvert.DeserializeObject<List<User>>(dataJson);
            List<GameObject> rows = new List<GameObject>();
            float height = 64f;
            float defY = height / 2f;

            for (int i = 0; i < arr.Count; i++)
            {
                User t = arr[i];
                GameObject row = new GameObject("userRow" + i);
                RectTransform rt = row.AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(initBoardWidth, height);
                UiUtils.createNormalText(row, 30f, defY, (scrollZone.RowCount + i + 1).ToString());

                Text nameText = UiUtils.createNormalText(row, 210f, defY, t.name);
                nameText.alignment = TextAnchor.MiddleLeft;

                // A user without a guild gets an empty guild column.
                string guildName = string.Empty;
                if (t.guild != null) {
                    guildName = t.guild.name;
                }
                Text guildNameText = UiUtils.createNormalText(row, 488f, defY, guildName);
                guildNameText.alignment = TextAnchor.MiddleLeft;

                Text salaryText = UiUtils.createNormalText(row, 743f, defY, t.salary.ToString());
                salaryText.alignment = TextAnchor.MiddleCenter;

                GameObject rowSeparatorGameObject = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparatorGameObject.transform.SetParent(row.transform);
                RectTransform rowSeparatorRectTransform = rowSeparatorGameObject.GetComponent<RectTransform>();
                rowSeparatorRectTransform.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);
                rows.Add(row);
            }
            return rows;
        });
        return projection;
    }

    /// <summary>
    /// Builder for the /user/list-tops-alone ranking; its last header column is unlabelled and
    /// holds the invite buttons.
    /// </summary>
    private Action<GameObject> OnCreateAloneHeroRankingPanel()
    {
        Action<GameObject> onCreatePanel = (GameObject panel) =>
        {
            CommonFrameOptionBar introBar = CommonFrameOptionBar.Create(panel);
            introBar.AddOption("NO.", 0.15f);
            introBar.AddOption("名称", 0.35f);
            introBar.AddOption("身价", 0.25f);
            introBar.AddOption(string.Empty, 0.25f);

            ScrollZone scrollZone = ScrollZone.Create(this, panel, 805f/2, 326f/2, 805f, 326f);
            scrollZone.setupPagination ("/user/list-tops-alone", AloneHeroListProjection (scrollZone));
            scrollZone.fetchNextPage ();
        };
        return onCreatePanel;
    }

    /// <summary>
    /// Reads the page as a bare List&lt;User&gt;. Rows show number, name at 210, salary centred at
    /// 498 and, only when session.isGuildAdmin is true, an invite button at 705.
    /// </summary>
    private ScrollZoneListProjection AloneHeroListProjection(ScrollZone scrollZone) {
        var projection = new ScrollZoneListProjection((dataJson) => {
            List<User> arr = JsonConvert.DeserializeObject<List<User>>(dataJson);
            List<GameObject> rows = new List<GameObject>();
            float height = 64f;
            float defY = height / 2f;

            for (int i = 0; i < arr.Count; i++)
            {
                User user = arr[i];
                GameObject row = new GameObject("userRow" + i);
                RectTransform rt = row.AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(initBoardWidth, height);
                UiUtils.createNormalText(row, 30, defY, (scrollZone.RowCount + i + 1).ToString());

                Text nameText = UiUtils.createNormalText(row, 210f, defY, user.name);
                nameText.alignment = TextAnchor.MiddleLeft;

                Text salaryText = UiUtils.createNormalText(row, 498f, defY, user.salary.ToString());
                salaryText.alignment = TextAnchor.MiddleCenter;
                // invite strain to guild
                if ((bool)session.isGuildAdmin) {
                    Button inviteButton = UiUtils.createButton (row, 705f, defY, "邀请");
                    inviteButton.onClick.AddListener(() => {
                        // The invite is sent only after confirmation; the status picks the alert:
                        // 0 sent, 1 the player left a guild recently and must wait 24 hours, 2
                        // already invited, 3 guild full, 4 guild closed to new members, anything
                        // else a generic failure.
                        Confirm("确定邀请加入公会？", string.Format("邀请{0}加入公会？", user.name),
                            (confirmed) => {
                                if (confirmed) {
                                    // user is declared inside the loop, so each button invites the
                                    // user of its own row.
                                    WebTransaction transaction = GuildDao.inviteGuild(user.id, (response) => {
                                        int status = response.status;
                                        if (status == 0) {
                                            Alert("邀请信发出成功！");
                                        } else if (status == 1) {
                                            Alert("对方刚退出公会，请在24小时后发出邀请！");
                                        } else if (status == 2) {
                                            Alert("已邀请过！");
                                        } else if (status == 3) {
                                            Alert("公会人数已达上限！");
                                        } else if (status == 4) {
                                            Alert("公会已关闭入会通道！");
                                        } else {
                                            Alert("邀请失败！");
                                        }
                                    });
                                    LomWebHandler.handleWebTransaction(this, transaction);
                                }
                            });
                    });
                }

                GameObject rowSeparatorGameObject = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparatorGameObject.transform.SetParent(row.transform);
                RectTransform rowSeparatorRectTransform = rowSeparatorGameObject.GetComponent<RectTransform>();
                rowSeparatorRectTransform.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);
                rows.Add(row);
            }
            return rows;
        });
        return projection;
    }

    /// <summary>
    /// Hero search builder. The list starts empty: pagination is set up against /user/search-hero
    /// with an empty "pattern" parameter, then disabled, and nothing is fetched until the search
    /// button is pressed. The option bar moves to y = 287 and the zone shrinks to 267 high to leave
    /// room for the name field and button at y = 335.
    /// </summary>
    private Action<GameObject> OnCreateSearchHeroPanel()
    {
        Action<GameObject> onCreatePanel = (GameObject panel) =>
        {
            // Holds the field's last committed text; onEndEdit updates it, not each keystroke, and
            // the search button's handler reads it.
            string inputHeroName = string.Empty;
            UiUtils.createNormalText(panel, 70, 335, "英雄名：");
            InputField heroInputField = UiUtils.createInputField(panel, 315f, 335f, 390, 40, "输入英雄名");
            heroInputField.onEndEdit.AddListener(delegate(string a) {
                inputHeroName = heroInputField.text;
            });
            CommonFrameOptionBar introBar = CommonFrameOptionBar.Create(panel);
            introBar.AddOption("NO.", 0.15f);
            introBar.AddOption("名称", 0.35f);
            introBar.AddOption("身价", 0.15f);
            introBar.AddOption("排名", 0.15f);
            introBar.AddOption(string.Empty, 0.2f);
            introBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(805f/2, 287f);

            ScrollZone scrollZone = ScrollZone.Create(this, panel, 805f/2, 268f/2, 805f, 267f);
            Dictionary<string, object> rqParams = new Dictionary<string, object>();
            rqParams.Add ("pattern", string.Empty);
            scrollZone.setupPagination("/user/search-hero", rqParams, searchHeroListProjection(scrollZone));
            scrollZone.DisablePagination();

            Button searchButton = UiUtils.createButton(panel, 586, 335, "搜 索");
            searchButton.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 0);
            // Existing rows are removed before the name is checked, so a blank search still clears
            // earlier results. A name that is empty after Trim shows an alert and fetches nothing;
            // otherwise the untrimmed name is URL-escaped as UTF-8 and written into the rqParams
            // dictionary given to setupPagination, and fetchNextPage is called.
            searchButton.onClick.AddListener(() => {
                if (scrollZone.RowCount != 0) {
                    scrollZone.detachAllRows();
                }
                if (!inputHeroName.Trim().Equals(string.Empty)) {
                    rqParams ["pattern"] = WWW.EscapeURL(inputHeroName, System.Text.Encoding.UTF8);
                    scrollZone.fetchNextPage();
                } else {
                    Alert("没有输入名字！");
                }
            });
        };
        return onCreatePanel;
    }

    /// <summary>
    /// Turns search results, a bare List&lt;User&gt;, into rows: number, name at 210, salary
    /// centred at 459, ranking at 620 and, for guild admins, an invite button at 723. An empty
    /// result shows a no-heroes-found alert and returns an empty row list.
    /// </summary>
    private ScrollZoneListProjection searchHeroListProjection(ScrollZone scrollZone) {
        var projection = new ScrollZoneListProjection((dataJson) => {
            List<User> arr = JsonConvert.DeserializeObject<List<User>>(dataJson);
            List<GameObject> rows = new List<GameObject>();
            float height = 64f;
            float defY = height / 2f;

            if (arr.Count == 0) {
                Alert("搜索不到任何英雄！");
            } else {
                for (int i = 0; i < arr.Count; i++)
                {
                    User user = arr[i];
                    GameObject row = new GameObject("userRow" + i);
                    RectTransform rt = row.AddComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(initBoardWidth, height);
                    UiUtils.createNormalText(row, 30, defY, (scrollZone.RowCount + i + 1).ToString());

                    Text nameText = UiUtils.createNormalText(row, 210f, defY, user.name);
                    nameText.alignment = TextAnchor.MiddleLeft;

                    Text salaryText = UiUtils.createNormalText(row, 459f, defY, user.salary.ToString());
                    salaryText.alignment = TextAnchor.MiddleCenter;

                    Text rankingText = UiUtils.createNormalText(row, 620f, defY, user.ranking.ToString());
                    rankingText.alignment = TextAnchor.MiddleLeft;
                    // invite strain to guild
                    if ((bool)session.isGuildAdmin) {
                        Button inviteButton = UiUtils.createButton (row, 723f, defY, "邀请");
                        inviteButton.onClick.AddListener(() => {
                            // Same confirmation and status-to-alert handling as the
                            // list-tops-alone ranking; user is again per iteration, so each button
                            // invites its own row.
                            Confirm("确定邀请加入公会？", string.Format("邀请{0}加入公会？", user.name),
                                (confirmed) => {
                                    if (confirmed) {
                                        WebTransaction transaction = GuildDao.inviteGuild(user.id, (response) => {
                                            int status = response.status;
                                            if (status == 0) {
                                                Alert("邀请信发出成功！");
                                            } else if (status == 1) {
                                                Alert("对方刚退出公会，请在24小时后发出邀请！");
                                            } else if (status == 2) {
                                                Alert("已邀请过！");
                                            } else if (status == 3) {
                                                Alert("公会人数已达上限！");
                                            } else if (status == 4) {
                                                Alert("公会已关闭入会通道！");
                                            } else {
                                                Alert("邀请失败！");
                                            }
                                        });
                                        LomWebHandler.handleWebTransaction(this, transaction);
                                    }
                                });
                        });
                    }

                    GameObject rowSeparatorGameObject = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                    rowSeparatorGameObject.transform.SetParent(row.transform);
                    RectTransform rowSeparatorRectTransform = rowSeparatorGameObject.GetComponent<RectTransform>();
                    rowSeparatorRectTransform.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);
                    rows.Add(row);
                }
            }
            return rows;
        });
        return projection;
    }
}
