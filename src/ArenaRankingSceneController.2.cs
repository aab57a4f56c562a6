/*
 * Builds a paged arena ranking list from the UserArenaInfo passed in through the scene params. A
 * fixed top row shows the player's own rank, and each page fetched from the competitors endpoint
 * is turned into rows by a list projection. The projection and handleDestroy share the pages and
 * otherRewards lists, which hold the bar and reward images so they can be destroyed when the next
 * page replaces them or when the scroll zone raises its destroy event. Start initialises the
 * scroll zone before attaching rows and installs the projection before calling fetchNextPage, so
 * the first page has a projection to render it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliantAttribute(false)]
public class ArenaRankingSceneController : BaseSceneController
{
    public Canvas canvas;
    public ScrollZone scrollZone;

    private UserArenaInfo userArenaInfo;
    private GameObject myReward;
    /// <summary>
    /// Holds the rank-bracket bar images made by the projection for the page now shown;
    /// otherRewards holds the reward-area images made alongside them.
    /// </summary>
    private List <GameObject> pages = new List<GameObject>();
    private List <GameObject> otherRewards = new List<GameObject>();

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        // The direct cast throws if the key is missing or holds another type, so the pushing scene
        // has to supply a UserArenaInfo under this key.
        userArenaInfo = (UserArenaInfo) sceneParams["userArenaInfo"];

        scrollZone.init(this);

        GameObject topRow = createRow(95);
        GameObject myRanking = ImageUtils.UIImageFromSprite("arena/arena_rank_rankbar", topRow, 302f, 47);

        Text myRankingDesc = UiUtils.createNormalText(myRanking, 74f + 50, 47f, string.Format("我的奖励 : 排名{0}", userArenaInfo.rankNumber));
        myRankingDesc.color =  UiUtils.ColorFromHex(0xFFFFC602);
        myRankingDesc.fontStyle = FontStyle.Bold;
        myRankingDesc.fontSize = 24;

        scrollZone.attachRow(topRow);

        // Ties the scroll zone's record limit to the total number of users that the server reports
        // in UserArenaInfo.
        scrollZone.maxPageRecord = userArenaInfo.totalUser;
        PaginationAgent paginationAgent = new PaginationAgent("/arena/get_competitors", new PaginationParams() { 
            pageSize = 20,
            all = 1
        });

        // The agent requests 20 records per page, and the transaction for its first page is handed
        // to the scroll zone rather than run here.
        WebTransaction getCompetitorsWebTransaction = paginationAgent.fetchNextPage();
        scrollZone.setNextPageWebTransaction(getCompetitorsWebTransaction);
        // Destroys the tracked images when the scroll zone reports that it is being destroyed.
        scrollZone.destroyCallbackEvent += () =>
        { 
            handleDestroy();
        };

        ScrollZoneListProjection competitorListProjection = getCompetitorListProjection(scrollZone);
        scrollZone.setupListProjection(competitorListProjection);

        scrollZone.fetchNextPage();
    }

    private void handleDestroy() 
    {
        if (pages.Count > 0)
        {
            foreach (GameObject ranking in pages)
            {
                Destroy(ranking);
            }
        }

        if (otherRewards.Count > 0)
        {
            foreach (GameObject reward in otherRewards)
            {
                Destroy(reward);
            }
        }

        Destroy(myReward);
    }

    private ScrollZoneListProjection getCompetitorListProjection(ScrollZone scrollZone)
    {
        // Each call first destroys and forgets the previous page's images, so the lists only ever
        // track the rows of the latest page.
        ScrollZoneListProjection listProjection = new ScrollZoneListProjection((dataJson) =>
        {
            foreach (GameObject ranking in pages)
            {
                Destroy(ranking);
            }
            pages.Clear();

            foreach (GameObject reward in otherRewards)
            {
                Destroy(reward);
            }
            otherRewards.Clear();

            Page<UserArenaInfo> page = JsonConvert.DeserializeObject<Page<UserArenaInfo>>(dataJson);
            // Advances the scroll zone's record offset by the number of entries in this page.
            scrollZone.PageRecordStart += page.details.Count;
            List<GameObject> rows = new List<GameObject>();


            if (page != null)
            {
                for (int i = 0; i < page.details.Count; i++)
                {
                    GameObject row; 
                    // The first row of a page is 70 high and every later row is 85.
                    if (i == 0) 
                    {
                        row = createRow(70);
                    } 
                    else 
                    {
                        row = createRow(85);
                    }
                    rows.Add(row);

                    // Every sixth row, starting at the first, becomes a rank-bracket header; the
                    // five rows after it become reward rows.
                    if (i % 6 == 0)
                    {
                        GameObject ranking = insertRankingRow(row);
                        pages.Add(ranking);

                        // Bracket number from the row index: i = 0 gives (1)/6+1 = 1, shown as
                        // 1-500; i = 6 gives 7/6+1 = 2, shown as 501-1000; i = 12 gives 3, shown
                        // as 1001-1500.
                        int title = (i + 1) / 6 + 1;

                        Text rankingTitle = UiUtils.createNormalText(ranking, 34f + 50, 25f, string.Format("{0}-{1}名", title * 500 -499, title * 500));
                        rankingTitle.color =  UiUtils.ColorFromHex(0xFFFFC602);
                        rankingTitle.fontStyle = FontStyle.Bold;
                        rankingTitle.fontSize = 20;
                    }
                    else
                    {
                        GameObject otherReward = insertOtherRewardRow(row);
                        otherRewards.Add(otherReward);

                        // Each reward row gets the same fixed amount text, whatever the record
                        // holds.
                        Text rankingTitle = UiUtils.createNormalText(otherReward, 284f, 47f, "100$");
                        rankingTitle.color =  UiUtils.ColorFromHex(0xFFFFFFFF);
                        rankingTitle.fontSize = 22;
                    }
                }
            }
            return rows;
        });
        return listProjection;
    }

    /// <summary>
    /// Parents the rank bar image to the given row and puts it at x 302, about the middle of the
    /// 605-wide row, and y 22.5.
    /// </summary>
    private GameObject insertRankingRow(GameObject rankingRow)
    {
        GameObject ranking = ImageUtils.UIImageFromSprite("arena/arena_rank_rankbar");
        ranking.transform.SetParent(rankingRow.transform);

        RectTransform otherRewardRectTransform = ranking.GetComponent<RectTransform>();
        otherRewardRectTransform.anchoredPosition = new Vector2(302, 22.5f);

        return ranking;
    }

    /// <summary>
    /// Parents the reward-area image to the given row at x 302, y 42, and returns it so the caller
    /// can track it.
    /// </summary>
    private GameObject insertOtherRewardRow(GameObject otherRewardRow)
    {
        GameObject rewardArea = ImageUtils.UIImageFromSprite("arena/arena_rank_rewardarea2");
        rewardArea.transform.SetParent(otherRewardRow.transform);

        RectTransform otherRewardRectTransform = rewardArea.GetComponent<RectTransform>();
        otherRewardRectTransform.anchoredPosition = new Vector2(302, 42);

        return rewardArea;
    }

    /// <summary>
    /// Creates an empty UI row, 605 wide and as high as requested, that the scroll zone stacks.
    /// </summary>
    private GameObject createRow(float height)
    {
        GameObject row = new GameObject("row");
        RectTransform rowRectTransform = row.AddComponent<RectTransform>();
        rowRectTransform.sizeDelta = new Vector2(605, height);
        return row;
    }

}
