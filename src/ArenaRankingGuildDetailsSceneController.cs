/*
 * Shows the per-member battle records of one guild in a guild arena ranking. Start takes guildId
 * from the scene parameters and the selected arena id from ArenaUtils. It then points the scroll
 * zone at the guild-ranking-details endpoint with a row projection, loads the first page and hides
 * the page controls. The projection turns each response into rows holding a rank marker, the
 * member's name, a might icon and the might value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 竞技场(公会模式) 公会排行榜 个人战绩明细 场景
/// </summary>
[CLSCompliant(false)]
public class ArenaRankingGuildDetailsSceneController : BaseSceneController {
    public Canvas canvas;

    // 滚动区
    public ScrollZone scrollZone;

    // 开始
    void Start() {
        this.canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        // ------------ 滚动区初始化 ------------
        scrollZone.init(this);

        // 公会编号
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        // The cast needs the pushed value to be a boxed int; the request below sends it as a
        // string.
        int guildId = (int)sceneParams["guildId"];

        // 设置滚动区分页数据加载模式 传入数据(竞技场编号)
        Dictionary<string, object> queryParams = new Dictionary<string, object>();
        // 场景入口注入当前选中的竞技场编号
        queryParams.Add("id", ArenaUtils.getSelectedArenaId());
        queryParams.Add("guildId", guildId.ToString());
        // Set up before fetchNextPage so that the first load uses this endpoint, these parameters
        // and this projection.
        scrollZone.setupPagination("/arena/get-guild-ranking-details", queryParams, populateGuildDetailsArena(scrollZone));

        // 执行第一次数据加载请求
        scrollZone.fetchNextPage();

        // 禁用底部区域的上一页下一页按钮等
        scrollZone.DisablePagination();
    }


    // 填充公会成员战绩明细
    private ScrollZoneListProjection populateGuildDetailsArena(ScrollZone scrollZone) {
        ScrollZoneListProjection arenaProject = new ScrollZoneListProjection((string dataJson) => {
            // 解析响应
            LomResponse<List<ArenaRanking>> serverRankingResponse = JsonConvert.DeserializeObject<LomResponse<List<ArenaRanking>>>(dataJson);
            int status = serverRankingResponse.status;
            List<ArenaRanking> rankingList = new List<ArenaRanking>();
            // This response is wrapped in LomResponse. Any non-zero status leaves the list empty,
            // and the page yields no rows.
            if (status == 0) {
                rankingList = serverRankingResponse.data;
            }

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

                // 创建奖杯图标元素
                if (i < 3) {
                    // The first three entries of each response get the cup sprites
                    // arena_ranking_number_1 to _3, chosen by i alone. Later entries get a number
                    // offset by the rows already in the scroll zone; for example, RowCount 0 and i
                    // 3 gives "4".
                    string cupImage = String.Format("arena/arena_ranking_number_{0}", i + 1);
                    // 共用模板创建
                    GameObject cupObject = ImageUtils.UIImageFromSprite(cupImage);
                    // 加入行父物体
                    cupObject.transform.SetParent(rankingRowObject.transform);
                    // 设置 名次 UI布局 起始坐标
                    RectTransform cupRectTransform = cupObject.GetComponent<RectTransform>();
                    cupRectTransform.anchoredPosition = new Vector2(25f, elementCenterY + 5f);
                    RectTransform localScale = cupObject.GetComponent<RectTransform>();
                    // Cups and might icons are both drawn at 85% scale.
                    localScale.localScale = new Vector3(0.85f, 0.85f, 0f);
                } else {
                    // 创建 名次
                    this.UiUtils.createNormalText(rankingRowObject, 25f, elementCenterY, (scrollZone.RowCount+i+1).ToString());
                }

                // 名字
                Text guildNameText = this.UiUtils.createNormalText(rankingRowObject, 135f, elementCenterY, ranking.user.name);
                guildNameText.alignment= TextAnchor.MiddleLeft;

                // 创建战力图标元素
                GameObject mightObject = ImageUtils.UIImageFromSprite("common/common_might_icon");
                mightObject.transform.SetParent(rankingRowObject.transform);
                RectTransform mightRectTransform = mightObject.GetComponent<RectTransform>();
                mightRectTransform.anchoredPosition = new Vector2(296f, elementCenterY);
                RectTransform srMightScale = mightObject.GetComponent<RectTransform>();
                srMightScale.localScale = new Vector3(0.85f, 0.85f, 0f);

                // 战力
                Text mightText = this.UiUtils.createNormalText(rankingRowObject, 405f, elementCenterY, ranking.might.ToString());
                mightText.alignment= TextAnchor.MiddleLeft;

                // Each row is returned to the scroll zone through the projection's result list;
                // nothing here attaches it.
                rowList.Add(rankingRowObject);
            }

            return rowList;
        });
        
        return arenaProject;
    }


    void Update() {
    }
}
