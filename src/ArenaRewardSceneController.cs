/*
 * Shows arena rewards in two tabs, one for might milestones and one for rank brackets. Start
 * splits the passed rewards by type, then builds a tab-bar row with two toggles in one ToggleGroup
 * and a description row whose texts stay empty until a tab is chosen. Each toggle's listener
 * destroys the previous highlight bar, detaches the other tab's rows, rewrites the description
 * texts and attaches freshly built rows for its own tab. The local lists mightRows and rankRows
 * are captured by both listeners, so each tab knows which rows to detach. insertRewardItems lays
 * out the items of one reward inside a grid image for either tab.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliantAttribute(false)]
public class ArenaRewardSceneController : BaseSceneController
{
    public Canvas canvas;
    public ScrollZone scrollZone;

    /// <summary>
    /// The highlight image behind the selected tab; each tab switch destroys it and creates the
    /// image for the new tab.
    /// </summary>
    private GameObject barGameObject;
    private UserArenaInfo userArenaInfo;
    /// <summary>
    /// Filled once in Start: Might rewards go here and every other type goes to rankRewards.
    /// </summary>
    private List<Reward> mightRewards = new List<Reward>();
    private List<Reward> rankRewards = new List<Reward>();

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        userArenaInfo = (UserArenaInfo)sceneParams["userArenaInfo"];
        // Both keys must be present with these exact types, or the cast or lookup throws before
        // anything is built.
        List<Reward> rewards = (List<Reward>)sceneParams["rewards"];
        foreach (Reward reward in rewards)
        {
            if (reward.type == Reward.Type.Might)
            {
                mightRewards.Add(reward);
            } 
            else
            {
                rankRewards.Add(reward);
            }
        }

        scrollZone.init(this);

        // bar tab
        GameObject barRow = createRow(60);
        GameObject go = new GameObject("tabGroupObject");
        // The group lets only one of the two toggles be on at a time, so only one listener runs
        // per switch to a tab.
        ToggleGroup group = go.AddComponent<ToggleGroup>();

        GameObject toggle1Object = (GameObject)Instantiate(Resources.Load("Prefabs/arena/arenaToggle"));
        toggle1Object.transform.SetParent(barRow.transform);
        RectTransform toggle1RectTransform = toggle1Object.GetComponent<RectTransform>();
        // The two toggles sit in the same 60-high row at x 175 and x 420.
        toggle1RectTransform.anchoredPosition = new Vector2(175, 35);
        Toggle toggle1 = toggle1Object.GetComponent<Toggle>();
        toggle1.group = group;

        GameObject toggle2Object = (GameObject)Instantiate(Resources.Load("Prefabs/arena/arenaToggle"));
        toggle2Object.transform.SetParent(barRow.transform);
        RectTransform toggle2RectTransform = toggle2Object.GetComponent<RectTransform>();
        toggle2RectTransform.anchoredPosition = new Vector2(420, 35);
        Toggle toggle2 = toggle2Object.GetComponent<Toggle>();
        toggle2.group = group;

        scrollZone.attachRow(barRow);

        // reward description
        GameObject rewardDesc = createRow(181);
        GameObject rewardDescBg = ImageUtils.UIImageFromSprite("arena/arena_reward_desc");
        rewardDescBg.transform.SetParent(rewardDesc.transform);
        rewardDescBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(302, 90);

        // This overload also takes a width and height; both description texts start empty and are
        // filled by whichever tab listener runs.
        Text descTitleText = UiUtils.createNormalText(rewardDescBg, 290, 140 , 487, 70, string.Empty);
        descTitleText.color =  UiUtils.ColorFromHex(0xFF683905);
        descTitleText.fontStyle = FontStyle.Bold;
        descTitleText.fontSize = 24;

        Text descText = UiUtils.createNormalText(rewardDescBg, 290, 75 , 487, 70, string.Empty);
        descText.color =  UiUtils.ColorFromHex(0xFF683905);
        descText.alignment = TextAnchor.UpperLeft;
        descText.fontSize = 18;
        // Wrapping keeps the long description inside its 487-wide box instead of running past it.
        descText.horizontalOverflow = HorizontalWrapMode.Wrap;

        scrollZone.attachRow(rewardDesc);

        // Captured by both listeners: each listener replaces its own list with new rows, and the
        // other listener reads the latest list to detach those rows.
        List<GameObject> mightRows = new List<GameObject>();
        List<GameObject> rankRows = new List<GameObject>();
        toggle1.onValueChanged.AddListener((bool on) =>
        {
            if (on)
            {
                Destroy(barGameObject);

                // Rank rows are only detached from the scroll zone here; they are not destroyed.
                if (rankRows.Count > 0)
                {
                    foreach (GameObject r in rankRows)
                    {
                        scrollZone.detachRow(r);
                    }
                }

                descTitleText.text = "已 领 取 奖 励 : 0/13";
                // Shows the issued reward count from UserArenaInfo against the number of might
                // reward tiers.
                descTitleText.text = string.Format("已 领 取 奖 励 : {0}/{1}", userArenaInfo.issuedReward, mightRewards.Count.ToString());
                descText.text = "在战斗中胜利可获得力量，从而赢得奖励。以下列表显示了你完成每个阶段时可以获得的奖励。达到力量要求后，系统会将奖励发送到你的宝库中。";

                // The new highlight image is created inside the bar row at x 302, y 30.
                barGameObject = ImageUtils.UIImageFromSprite("arena/arena_reward_might_button", barRow, 302, 30);
                // Moving the image to the first sibling draws it under the toggles, because Unity
                // UI draws earlier siblings first.
                barGameObject.transform.SetAsFirstSibling();

                // Builds a new set of rows on every switch to this tab rather than reusing earlier
                // ones.
                mightRows = populateMightRows();
                foreach (GameObject mightRow in mightRows) 
                {
                    scrollZone.attachRow(mightRow);
                }
            }
        });
        // Toggle raises onValueChanged only when the value actually changes, so the might tab is
        // built here only if the prefab starts switched off.
        toggle1.isOn = true;

        toggle2.onValueChanged.AddListener((bool on) =>
        {
            if (on)
            {
                Destroy(barGameObject);

                if (mightRows.Count > 0)
                {
                    foreach (GameObject m in mightRows)
                    {
                        scrollZone.detachRow(m);
                    }
                }

                // The rank tab's title shows the player's current rank number.
                descTitleText.text = string.Format("你 的 排 名 : {0}", userArenaInfo.rankNumber);
                descText.text = "只有最强大的英雄才配获得最丰厚的奖励！以下列表显示了你名列前茅时能够获得的奖励。完成赛季的战斗后，就会根据排名获得奖励。";
           
                barGameObject = ImageUtils.UIImageFromSprite("arena/arena_reward_rank_button", barRow, 302, 30);
                barGameObject.transform.SetAsFirstSibling();

                rankRows = populateRankRows();
                foreach (GameObject rankRow in rankRows)
                {
                    scrollZone.attachRow(rankRow);
                }
            }
        });
    }

    /// <summary>
    /// Creates an empty UI row, 605 wide and as high as requested, for the scroll zone to stack.
    /// </summary>
    private GameObject createRow(float height)
    {
        var row = new GameObject("row");
        RectTransform rowRectTransform = row.AddComponent<RectTransform>();
        rowRectTransform.sizeDelta = new Vector2(605, height);
        return row;
    }

#region rows
    /// <summary>
    /// Makes one 344-high row per might reward. Each row holds a grid image centred at (302, 172)
    /// and a badge at (90, 288) showing the reward's min value, then the reward's items.
    /// </summary>
    private List<GameObject> populateMightRows()
    {
        List<GameObject> rows = new List<GameObject>();
        foreach (Reward mightReward in mightRewards)
        {
            GameObject row = createRow(344);

            GameObject rewardGrid = ImageUtils.UIImageFromSprite("arena/arena_reward_grid");
            rewardGrid.transform.SetParent(row.transform);
            rewardGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(302, 172);

            GameObject mightPoint = ImageUtils.UIImageFromSprite("arena/arena_reward_might_point");
            mightPoint.transform.SetParent(rewardGrid.transform);
            mightPoint.GetComponent<RectTransform>().anchoredPosition = new Vector2(90, 288);
            Text pointNumber = UiUtils.createNormalText(mightPoint, 42, 25 , mightReward.min.ToString());

            insertRewardItems(mightReward.rewardItems, rewardGrid);
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// Makes one 344-high row per rank reward, with a bold title showing the reward's min and max
    /// rank above its items in the grid.
    /// </summary>
    private List<GameObject> populateRankRows()
    {
        List<GameObject> rows = new List<GameObject>();
        foreach (Reward rankReward in rankRewards)
        {
            GameObject row = createRow(344);

            GameObject rewardGrid = ImageUtils.UIImageFromSprite("arena/arena_reward_grid");
            rewardGrid.transform.SetParent(row.transform);
            rewardGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(302, 172);

            Text desc = UiUtils.createNormalText(rewardGrid, 302, 290 , string.Format("排名: {0} - {1}",rankReward.min.ToString(),rankReward.max.ToString()));
            desc.color =  UiUtils.ColorFromHex(0xFFF9B552);
            desc.fontStyle = FontStyle.Bold;
            desc.fontSize = 24;

            insertRewardItems(rankReward.rewardItems, rewardGrid);
            rows.Add(row);
        }

        return rows;
    }

    /// <summary>
    /// Lays out a reward's items from left to right inside the grid. Card items use a step of 194
    /// minus 15 from the second item on, so x = 97, 276, 455. Other items use the full step, so x =
    /// 97, 291, 485, at y 100. Each non-card item gets a common grid image with an icon, a count
    /// and a name. An item whose type matches none of the branches still gets the grid and count,
    /// with an empty name.
    /// </summary>
    private void insertRewardItems(List<RewardItem> rewardItems, GameObject rewardGrid)
    {
        float unitWidth = 194;
        float initRowX = unitWidth * 0.5f;
        float initRowY = 100;
        float initQuestItemX = 67.5f;
        float initQuestItemY = 69;

        for (int i = 0; i < rewardItems.Count; i++)
        {
            var rewardItem = rewardItems[i];
            RewardItem.ArenaRewardItemType type = rewardItem.type;
            if (type == RewardItem.ArenaRewardItemType.Card)
            {
                Card card = rewardItem.card;
                // Example: for i = 2 the card is placed at x = 97 + (194 - 15) * 2 = 455 and y =
                // 115, and its count text at x 535, y 42.
                float gap = i > 0 ? 15 : 0;
                CardFrame.Builder().setController(this).setContainer(rewardGrid).setX(initRowX + (unitWidth - gap) * i).setY(initRowY + 15).setWidth(110).setHeight(165).setCard(card).build();
                Text amountText = UiUtils.createNormalText(rewardGrid, initRowX + (unitWidth - gap) * i + 80, 42, string.Format("×{0}",rewardItem.amount));
                amountText.color = UiUtils.ColorFromHex(0xFFAECE01);
                amountText.fontSize = 28;
            }
            else
            {
                // The item grid is centred at x 97 + 194 * i; the icon inside it is placed near
                // (67.5, 69), with small per-type offsets and scales.
                GameObject itemGrid = ImageUtils.UIImageFromSprite("common/common_item_grid", rewardGrid, initRowX + unitWidth * i, initRowY);
                string itemName = string.Empty;
                if (type == RewardItem.ArenaRewardItemType.Ticket)
                {
                    GameObject ticketTitle = CommonQuestItemUtils.CreateQuestItem(TileItem.Ticket, itemGrid, initQuestItemX, initQuestItemY);
                    UiUtils.SetScale(ticketTitle, 1f);
                    itemName = "竞技场门票";
                } 
                else if (type == RewardItem.ArenaRewardItemType.Stamina)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.Stamina, itemGrid, initQuestItemX-10, initQuestItemY-5);
                    UiUtils.SetScale(titleObject, 1f);
                    itemName = "精力药水";
                } 
                else if (type == RewardItem.ArenaRewardItemType.GuildContribution)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateGuildContribCoin(itemGrid, initQuestItemX, initQuestItemY+3);
                    UiUtils.SetScale(titleObject, 1f);
                    itemName = "公会贡献币";
                }
                else if (type == RewardItem.ArenaRewardItemType.Diamond)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.Diamond, itemGrid, initQuestItemX, initQuestItemY+3);
                    UiUtils.SetScale(titleObject, 0.8f);
                    itemName = "钻石";
                }
                else if (type == RewardItem.ArenaRewardItemType.CoinBag)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.CoinBag, itemGrid, initQuestItemX, initQuestItemY+3);
                    UiUtils.SetScale(titleObject, 1f);
                    itemName = "小袋金币";
                }
                else if (type == RewardItem.ArenaRewardItemType.SummonStone)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.SummonStone, itemGrid, initQuestItemX, initQuestItemY+3);
                    UiUtils.SetScale(titleObject, 0.5f);
                    itemName = "召唤石";
                }
                else if (type == RewardItem.ArenaRewardItemType.SummonCharm)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.SummonCharm, itemGrid, initQuestItemX, initQuestItemY+3);
                    UiUtils.SetScale(titleObject, 0.7f);
                    itemName = "召唤符";
                }
                else if (type == RewardItem.ArenaRewardItemType.ContinuousWin)
                {
                    // This icon keeps the scale CreateQuestItem gives it, because its result is
                    // not kept and not rescaled.
                    CommonQuestItemUtils.CreateQuestItem(TileItem.ContinuousWin, itemGrid, initQuestItemX, initQuestItemY+3);
                    itemName = "连胜";
                }
                else if (type == RewardItem.ArenaRewardItemType.GearMaterial)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.GearMaterial, itemGrid, initQuestItemX, initQuestItemY+5);
                    UiUtils.SetScale(titleObject, 0.5f);
                    itemName = "秘矿";
                }
                 else if (type == RewardItem.ArenaRewardItemType.DungeonKey)
                {
                    GameObject titleObject = CommonQuestItemUtils.CreateQuestItem(TileItem.DungeonKey, itemGrid, initQuestItemX, initQuestItemY+3);
                    UiUtils.SetScale(titleObject, 0.8f);
                    itemName = "时光之石";
                }

                // The count is right-aligned in the grid's lower right, at (50, 22).
                Text amountText = UiUtils.createNormalText(itemGrid, 50, 22, string.Format("×{0}", rewardItem.amount));
                amountText.color = UiUtils.ColorFromHex(0xFFAECE01);
                amountText.fontSize = 30;
                amountText.alignment = TextAnchor.LowerRight;

                // The name sits above the icon at the icon's x, y 165, and shows whatever the
                // matching branch set.
                Text itemNameText = UiUtils.createNormalText(itemGrid, initQuestItemX, 165, itemName);
                itemNameText.color = UiUtils.ColorFromHex(0xFFFFE8C6);
                itemNameText.fontSize = 24;
            }
        }
    }
#endregion
}
