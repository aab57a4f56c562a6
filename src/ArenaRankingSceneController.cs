/*
 * Shows the ranking of the selected arena, with the current user's own standing in a fixed header.
 * Start reads the UserArenaInfo passed by the previous scene and draws the header row. It then
 * chooses guild or personal mode from ArenaUtils.getSelectedArena().guildArena. Each mode points
 * the scroll zone at its own endpoint and row projection, loads the first page and hides the page
 * controls. Guild rows carry a button that opens the guild details scene with that row's guild id,
 * and personal rows show the member's guild name when there is one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 竞技场 [当前用户排名] 排行榜场景
/// </summary>
[CLSCompliant(false)]
public class ArenaRankingSceneController : BaseSceneController {
    public Canvas canvas;

    // 滚动区
    public ScrollZone scrollZone;
    
    // 当前用户对象
    private UserArenaInfo userArenaInfo;

    // 用户会话
    private GameUserSession session = GameUserSession.Instance;

    // 开始
    void Start() {
        this.canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        // 场景参数
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        // 当前用户个人竞技场信息
        this.userArenaInfo = (UserArenaInfo) sceneParams["userArenaInfo"];

        // ------------ 滚动区初始化 ------------
        scrollZone.init(this);

        // [当前排名]
        Text myRankText = this.UiUtils.createNormalText(this.canvas.gameObject, 382f, 88f, this.userArenaInfo.rankNumber.ToString());
        myRankText.alignment = TextAnchor.MiddleLeft;

        // [当前名称]
        Text myNameText = this.UiUtils.createNormalText(this.canvas.gameObject, 423f, 88f, this.session.sessionUser.name);
        myNameText.alignment = TextAnchor.MiddleLeft;

        // [Might 战力图标]
        GameObject mightObject = ImageUtils.UIImageFromSprite("common/common_might_icon");
        mightObject.transform.SetParent(this.canvas.gameObject.transform);
        RectTransform mightRectTransform = mightObject.GetComponent<RectTransform>();
        mightRectTransform.anchoredPosition = new Vector2(584f, 88f);
        RectTransform rectTransform = mightObject.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(0.85f, 0.85f, 0f);

        // [战力]
        Text myMightText = this.UiUtils.createNormalText(this.canvas.gameObject, 693f, 88f, this.userArenaInfo.might.ToString());
        myMightText.alignment = TextAnchor.MiddleLeft;

        // 公会竞技场
        if (ArenaUtils.getSelectedArena().guildArena) {
            myMightText.text = this.userArenaInfo.mightOfGuild.ToString();

            // 查看当前玩家是否在工会中
            Guild guild = session.guild;

            // 在公会中
            if (guild != null) {
                myNameText.text = guild.name;
            } else {
                myNameText.text = "你未入工会";
            }

            // 设置滚动区分页数据加载模式 传入数据(竞技场编号)
            Dictionary<string, object> queryParams = new Dictionary<string, object>();
            queryParams.Add("id", ArenaUtils.getSelectedArenaId());
            // The two modes differ only in endpoint and projection; both send the selected arena
            // id as "id".
            scrollZone.setupPagination("/arena/get-guild-ranking", queryParams, populateGuildArena(scrollZone));

            // 执行第一次数据加载请求
            scrollZone.fetchNextPage();

            // 禁用底部区域的上一页下一页按钮等
            scrollZone.DisablePagination();
        } else {
            // 设置滚动区分页数据加载模式 传入数据(竞技场编号)
            Dictionary<string, object> queryParams = new Dictionary<string, object>();
            queryParams.Add("id", ArenaUtils.getSelectedArenaId());
            scrollZone.setupPagination("/arena/get-ranking", queryParams, populatePersonalArena(scrollZone));

            // 执行第一次数据加载请求
            scrollZone.fetchNextPage();

            // 禁用底部区域的上一页下一页按钮等
            scrollZone.DisablePagination();
        }
    }


    // 填充工会排行榜
    private ScrollZoneListProjection populateGuildArena(ScrollZone scrollZone) {
        ScrollZoneListProjection arenaProject = new ScrollZoneListProjection((string dataJson) => {
            // 解析响应
            List<ArenaGuildRanking> rankingList = JsonConvert.DeserializeObject<List<ArenaGuildRanking>>(dataJson);
            
            List<GameObject> rowList = new List<GameObject>();
            float rowHeight = 60f;
            float elementCenterY = rowHeight * 0.5f;
            for (int i = 0; i < rankingList.Count; i++) {
                // 工会排行榜数据对象
                ArenaGuildRanking ranking = rankingList[i];

                // 竞技场条目行
                GameObject rankingRowObject = new GameObject("rankRow" + i);
                RectTransform rowRectTransform = rankingRowObject.AddComponent<RectTransform>();
                rowRectTransform.sizeDelta = new Vector2(560f, rowHeight);

                // 创建奖杯图标 || 创建排名数字元素
                if (i < 3) {
                    // Cup sprites go to the first three entries of each response by index i, while
                    // the numeric rank adds scrollZone.RowCount. With RowCount 20, the entry at i
                    // 5 shows "26".
                    string cupImage = String.Format("arena/arena_ranking_number_{0}", i + 1);
                    // 共用模板创建
                    GameObject cupObject = ImageUtils.UIImageFromSprite(cupImage);
                    // 加入行父物体
                    cupObject.transform.SetParent(rankingRowObject.transform);
                    // 设置 名次 UI布局 起始坐标
                    RectTransform cupRectTransform = cupObject.GetComponent<RectTransform>();
                    cupRectTransform.anchoredPosition = new Vector2(25f, elementCenterY + 5f);
                    RectTransform localScale = cupObject.GetComponent<RectTransform>();
                    localScale.localScale = new Vector3(0.85f, 0.85f, 0f);
                } else {
                    // 创建 名次
                    this.UiUtils.createNormalText(rankingRowObject, 25f, elementCenterY, (scrollZone.RowCount+i+1).ToString());
                }

                // 名字
                Text guildNameText = this.UiUtils.createNormalText(rankingRowObject, 135f, elementCenterY, ranking.guild.name);
                guildNameText.alignment = TextAnchor.MiddleLeft;

                // 创建战力图标元素
                GameObject mightObject = ImageUtils.UIImageFromSprite("common/common_might_icon");
                mightObject.transform.SetParent(rankingRowObject.transform);
                RectTransform mightRectTransform = mightObject.GetComponent<RectTransform>();
                mightRectTransform.anchoredPosition = new Vector2(296f, elementCenterY);
                RectTransform mightScale = mightObject.GetComponent<RectTransform>();
                mightScale.localScale = new Vector3(0.85f, 0.85f, 0f);

                // 战力
                Text mightText = this.UiUtils.createNormalText(rankingRowObject, 405f, elementCenterY, ranking.totalMight.ToString());
                mightText.alignment = TextAnchor.MiddleLeft;
                // Guild total might is tinted RGB (174, 206, 1); the personal rows below leave
                // their might colour unchanged.
                mightText.color = new Color32(174, 206, 1, 255);

                // 个人战绩
                Button battleRecordButton = this.UiUtils.createButton(rankingRowObject, 488f, elementCenterY,"个人战绩");
                // 进入个人战绩 明细
                battleRecordButton.onClick.AddListener(delegate() {
                    // 场景传参
                    Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                    // ranking is a loop-body local, so each button passes its own row's guild id.
                    // The details scene unboxes this value as an int under "guildId".
                    sceneParams.Add("guildId", ranking.guild.id);
                    // 打开个人战绩明细场景
                    LomSceneManager.pushScene(this, typeof(ArenaRankingGuildDetailsSceneController), sceneParams, true);
                });

                rowList.Add(rankingRowObject);
            }

            return rowList;
        });
        
        return arenaProject;
    }
    
    // 填充玩家排行 榜
    private ScrollZoneListProjection populatePersonalArena(ScrollZone scrollZone) {
        ScrollZoneListProjection arenaProject = new ScrollZoneListProjection((string dataJson) => {
            // 解析响应
            List<ArenaRanking> rankingList = JsonConvert.DeserializeObject<List<ArenaRanking>>(dataJson);
            List<GameObject> rowList = new List<GameObject>();
            float rowHeight = 60f;
            float elementCenterY = rowHeight * 0.5f;
            for (int i = 0; i < rankingList.Count; i++) {
                // 竞技场排行榜数据对象
                ArenaRanking ranking = rankingList[i];
                // 竞技场条目行
                GameObject rankingRowObject = new GameObject("rankRow" + i);
                RectTransform rowRectTransform = rankingRowObject.AddComponent<RectTransform>();
                rowRectTransform.sizeDelta = new Vector2(560f, rowHeight);

                // 创建奖杯图标 || 创建排名数字元素
                if (i < 3) {
                    string cupImage = String.Format("arena/arena_ranking_number_{0}", i + 1);
                    // 共用模板创建
                    GameObject cupObject = ImageUtils.UIImageFromSprite(cupImage);
                    // 加入行父物体
                    cupObject.transform.SetParent(rankingRowObject.transform);
                    // 设置 名次 UI布局 起始坐标
                    RectTransform cupRectTransform = cupObject.GetComponent<RectTransform>();
                    cupRectTransform.anchoredPosition = new Vector2(25f, elementCenterY + 5f);
                    RectTransform cupLocalScale = cupObject.GetComponent<RectTransform>();
                    cupLocalScale.localScale = new Vector3(0.85f, 0.85f, 0f);
                } else {
                    // 创建 名次
                    this.UiUtils.createNormalText(rankingRowObject, 25f, elementCenterY, (scrollZone.RowCount+i+1).ToString());
                }

                // 名字
                Text playerNameText = this.UiUtils.createNormalText(rankingRowObject, 135f, elementCenterY, ranking.user.name);
                playerNameText.alignment= TextAnchor.MiddleLeft;

                // 创建战力图标元素
                GameObject mightObject = ImageUtils.UIImageFromSprite("common/common_might_icon");
                mightObject.transform.SetParent(rankingRowObject.transform);
                RectTransform mightRectTransform = mightObject.GetComponent<RectTransform>();
                mightRectTransform.anchoredPosition = new Vector2(296f, elementCenterY);
                RectTransform mightLocalScale = mightObject.GetComponent<RectTransform>();
                mightLocalScale.localScale = new Vector3(0.85f, 0.85f, 0f);

                // 战力
                Text mightText = this.UiUtils.createNormalText(rankingRowObject, 405f, elementCenterY, ranking.might.ToString());
                mightText.alignment= TextAnchor.MiddleLeft;

                // Players without a guild get no guild-name text, leaving that column empty.
                if (ranking.user.guild != null) {
                    // 用户所属公会名称
                    Text guildNameText = this.UiUtils.createNormalText(rankingRowObject, 492f, elementCenterY, ranking.user.guild.name);
                    guildNameText.alignment= TextAnchor.MiddleLeft;
                }

                rowList.Add(rankingRowObject);
            }

            return rowList;
        });
        
        return arenaProject;
    }

    void Update() {
    }
}
