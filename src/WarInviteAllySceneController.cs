/*
 * A frame with two tabs: guilds that can still be invited as allies, and guilds already invited.
 * Start fills the tab names and creates a shared ToggleGroup, then UpdateScene creates both tabs
 * and selects the first. Each tab receives a delegate that, when its panel is created, adds a
 * header bar and a paged ScrollZone. The ScrollZone's projection turns each page of JSON into row
 * GameObjects. An invite button in a candidate row pushes the gift dialog with the guild id and a
 * callback that marks the row on success.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

/**
 * 邀请盟国界面
 * */
[System.CLSCompliant(false)]
public class WarInviteAllySceneController : BaseSceneController
{
    public Canvas canvas;
    public Text frameTitleText;

    public GameObject frame;

    public Button closeButton;

    /// <summary>
    /// Row width, also used to centre the separator at 402.5.
    /// </summary>
    private float initBoardWidth = 805;
    /// <summary>
    /// A shared group, so only one tab toggle can be on at a time.
    /// </summary>
    private ToggleGroup tabGroup;
    /// <summary>
    /// Tab order: the first entry starts selected, and x positions follow this order.
    /// </summary>
    private static readonly WarInviteAllyTapEnum[] TAP_ENUMS = new WarInviteAllyTapEnum[]{WarInviteAllyTapEnum.GuildList, WarInviteAllyTapEnum.InvitedGuildList};

    private enum WarInviteAllyTapEnum
    {
        GuildList,
        InvitedGuildList
    }

    private Dictionary<WarInviteAllyTapEnum, string> tabNameMap = new Dictionary<WarInviteAllyTapEnum, string>();

    // Use this for initialization
    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        tabNameMap.Add(WarInviteAllyTapEnum.GuildList,"未邀请");
        tabNameMap.Add(WarInviteAllyTapEnum.InvitedGuildList,"已邀请");
        GameObject tabGroupObject = new GameObject("tabGroupObject");
        tabGroup = tabGroupObject.AddComponent<ToggleGroup>();
        UpdateScene();
        closeButton.onClick.AddListener(() =>
        {
            SceneBack();
        });
    }
        
    private void UpdateScene()
    {
        // Tabs are placed at x 75 and 191 (75 + 116), both at y 30.5.
        float tabX = 75f;
        foreach (WarInviteAllyTapEnum tapEnum in TAP_ENUMS)
        {
            CommonFrameTab tab = createTab(tabGroup, tapEnum, tabX, 030.5f);
            if (tapEnum == TAP_ENUMS[0])
            {
                tab.setToggleIsOn(true);
            }
            tabX += 116f;
        }
    }

    CommonFrameTab createTab(ToggleGroup tabGroup, WarInviteAllyTapEnum tabEnum, float x, float y)
    {
        // tabNameMap is filled in Start before UpdateScene, so both keys exist here.
        string tabName = tabNameMap[tabEnum];
        CommonFrameTab tab = CommonFrameTab.Create(frame, tabGroup, frameTitleText, tabName, x, y);

        // Any value other than InvitedGuildList falls back to the candidate list.
        switch (tabEnum)
        {
            case WarInviteAllyTapEnum.GuildList:
                // The method runs now and only returns a delegate; the panel contents are built
                // later, when the tab invokes it.
                tab.OnPanelCreatedCallback = OnCreateGuildListPanel();
                break;
            case WarInviteAllyTapEnum.InvitedGuildList:
                tab.OnPanelCreatedCallback = OnCreateInvitedGuildListPanel();
                break;
            default:
                tab.OnPanelCreatedCallback = OnCreateGuildListPanel();
                break;
        }
        return tab;
    }

    private Action<GameObject> OnCreateGuildListPanel()
    {
        Action<GameObject> OnGuildListPanelCreated = (GameObject panel) =>
        {
            CommonFrameOptionBar optionBar = CommonFrameOptionBar.Create(panel);

            // Header column widths are fractions that sum to 1.0 (0.1 + 0.5 + 0.4).
            optionBar.AddOption("NO.", 0.1f);
            optionBar.AddOption("公会名", 0.5f);
            optionBar.AddOption(string.Empty, 0.4f);

            // The zone is 805 by 326 and centred horizontally at 402.5, which matches
            // initBoardWidth.
            ScrollZone scrollZone = ScrollZone.Create(this, panel, 402.5f, 162.5f, 805, 326);

            // The first page is requested right after pagination is set up; later pages go through
            // the same projection.
            scrollZone.setupPagination("/war/ally-candidates", GuildListProjection(scrollZone));

            scrollZone.fetchNextPage();
        };     
        return OnGuildListPanelCreated;
    }

    ScrollZoneListProjection GuildListProjection(ScrollZone scrollZone)
    {
        ScrollZoneListProjection projecttion = new ScrollZoneListProjection
        (dataJson =>
        {
            LomResponse<List<Guild>> response = JsonConvert.DeserializeObject<LomResponse<List<Guild>>>(dataJson);
            List<Guild> guildList = response.data;

            List<GameObject> rowObjects = new List<GameObject>();
            float itemHeight = 64;
            // Text is centred vertically at y 32 within the 64-high row.
            float itemY = itemHeight * 0.5f;

            for (int i = 0; i < guildList.Count; i++)
            {
                Guild guild = guildList[i];

                GameObject row = new GameObject("guildRow" + i);
                RectTransform feedsRowRT = row.AddComponent<RectTransform>();
                // The NO. label below is scrollZone.RowCount + i + 1, read when each page is
                // projected. For example, with RowCount 20 the first row of the page shows 21.
                feedsRowRT.sizeDelta = new Vector2(initBoardWidth, itemHeight);

                //创建NO.文字
                UiUtils.createNormalText(row, 30, itemY, (scrollZone.RowCount + i + 1).ToString());

                //创建公会名字
                Text guildNameText = UiUtils.createNormalText(row, 180, itemY, guild.name);
                guildNameText.alignment = TextAnchor.MiddleLeft;

                //创建邀请按钮
                Button inviteGuildButton = UiUtils.createButton(row, 645, itemY, "邀请");
                // guild and row are declared inside the loop body, so each listener works on its
                // own row and not on the last one.
                inviteGuildButton.onClick.AddListener(() =>
                {
                    Dictionary<string,object> sceneParams = new Dictionary<string, object>();
                    // On a confirmed invite, the button is replaced by "waiting for a response"
                    // text at the same x, so the same guild cannot be invited again from this row.
                    Action<bool> callback = confirmed =>
                    {
                        if (confirmed)
                        {
                            Destroy(inviteGuildButton.gameObject); 
                            UiUtils.createNormalText(row, 645, itemY, "等待回应");
                        }
                    };
                    sceneParams.Add("callback", callback);
                    sceneParams.Add("guildId", guild.id);
                    // These keys match what WarInviteAllyGiftSceneController.Start casts: an int
                    // guildId and an Action<bool> callback.
                    LomSceneManager.pushScene(this, typeof(WarInviteAllyGiftSceneController),sceneParams,true);
                });


                //创建分割线
                GameObject rowSeparator = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparator.transform.SetParent(row.transform);
                RectTransform rowSeparatorRT = rowSeparator.GetComponent<RectTransform>();
                // The separator sits at x 402.5 and y 0 inside the row.
                rowSeparatorRT.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);

                rowObjects.Add(row);
            }
            return rowObjects;
        });
        return projecttion;
    }

    private Action<GameObject> OnCreateInvitedGuildListPanel()
    {
        Action<GameObject> OnInvitedGuildListPanelCreated = (GameObject panel) =>
        {
            CommonFrameOptionBar optionBar = CommonFrameOptionBar.Create(panel);

            optionBar.AddOption("NO.", 0.1f);
            optionBar.AddOption("公会名", 0.5f);
            optionBar.AddOption(string.Empty, 0.4f);

            ScrollZone scrollZone = ScrollZone.Create(this, panel, 402.5f, 162.5f, 805, 326);

            scrollZone.setupPagination("/war/allies", InvitedGuildListProjection(scrollZone));

            scrollZone.fetchNextPage();
        };
        return OnInvitedGuildListPanelCreated;
    }

    ScrollZoneListProjection InvitedGuildListProjection(ScrollZone scrollZone)
    {
        ScrollZoneListProjection projecttion = new ScrollZoneListProjection
        (dataJson =>
        {
            // Each WarAlly supplies the guild and its invitationStatus. The status text takes the
            // x 645 spot that the invite button uses in the other tab, so these rows have no
            // buttons.
            LomResponse<List<WarAlly>> response = JsonConvert.DeserializeObject<LomResponse<List<WarAlly>>>(dataJson);
            List<WarAlly> warAlliesList = response.data;

            List<GameObject> rowObjects = new List<GameObject>();
            float itemHeight = 64;
            float itemY = itemHeight * 0.5f;

            for (int i = 0; i < warAlliesList.Count; i++)
            {
                WarAlly ally = warAlliesList[i];
                Guild guild = ally.guild;
                AllyInvitationStatus invitationStatus = ally.invitationStatus;

                GameObject row = new GameObject("guildRow" + i);
                RectTransform feedsRowRT = row.AddComponent<RectTransform>();
                feedsRowRT.sizeDelta = new Vector2(initBoardWidth, itemHeight);

                //创建NO.文字
                UiUtils.createNormalText(row, 30, itemY, (scrollZone.RowCount + i + 1).ToString());

                //创建公会名字
                Text guildNameText = UiUtils.createNormalText(row, 180, itemY, guild.name);
                guildNameText.alignment = TextAnchor.MiddleLeft;

                //创建状态文字
                AllyInvitationStatusAttributes attributes = AllyInvitationStatusAttributes.For(invitationStatus);
                UiUtils.createNormalText(row, 645, itemY, attributes.desc);

                //创建分割线
                GameObject rowSeparator = ImageUtils.UIImageFromSprite("guild/guild_scroll_row_separator");
                rowSeparator.transform.SetParent(row.transform);
                RectTransform rowSeparatorRT = rowSeparator.GetComponent<RectTransform>();
                rowSeparatorRT.anchoredPosition = new Vector2(initBoardWidth * 0.5f, 0);

                rowObjects.Add(row);
            }
            return rowObjects;
        });
        return projecttion;
    }

}
