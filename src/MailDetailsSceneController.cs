/*
 * Shows one mail's details in its own scene. Start pops the parameters pushed for this scene,
 * which are the mail and an optional caller callback. It fills in the sender, date and subject,
 * then uses the mail's type and activity to choose the body text and which buttons or resource
 * icons to build inside frame. Each action button sends a request through a DAO and hands the
 * returned WebTransaction to LomWebHandler. When an action completes, the page usually leaves with
 * SceneBack and then invokes the stored callback. Start must run before any handler, because every
 * handler reads the mailJson and callback fields that Start assigns.
 */
using Logger;
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 邮件详情页面。
/// </summary>
[CLSCompliant(false)]
public class MailDetailsSceneController : BaseSceneController
{
    /// <summary>
    /// Placeholders are {0} player name, {1} salary and {2} guild name, filled in Start from the
    /// deserialized join application.
    /// </summary>
    private static readonly string GUILD_JOIN_APPLICATION_STR = "玩家{0}（身价{1}）申请加入公会{2}！";
    /// <summary>
    /// Placeholders are {0} guild name and {1} guild total salary, filled in Start from the
    /// deserialized invite application.
    /// </summary>
    private static readonly string GUILD_INVITE_APPLICATION_STR = "公会{0}（公会总身价{1}）邀请你加入公会！";
    /// <summary>
    /// Horizontal position for single buttons and centred text in frame. Two-button layouts use 335
    /// and 555 instead.
    /// </summary>
    private static readonly float FRAME_CENTER = 451;
    /// <summary>
    /// 画布。
    /// </summary>
    public Canvas canvas;

    /// <summary>
    /// 框体。
    /// </summary>
    public GameObject frame;

    /// <summary>
    /// 收件人。
    /// </summary>
    public Text recipientText;

    /// <summary>
    /// 日期。
    /// </summary>
    public Text dateText;

    /// <summary>
    /// 主题。
    /// </summary>
    public Text subjectText;

    /// <summary>
    /// 关闭按钮。
    /// </summary>
    public Button closeButton;

    /// <summary>
    /// 邮件详情。
    /// </summary>
    public Text contentText;

    /// <summary>
    /// 待处理的邮件。
    /// </summary>
    private MailJson mailJson;

    /// <summary>
    /// 回调函数。
    /// </summary>
    private Action callback;

    /// <summary>
    /// 开始。
    /// </summary>
    private void Start()
    {
        // Sets the canvas sorting order to the shared loading-layer value, which decides how this
        // page draws against other canvases.
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        // The pusher must supply the keys mailJson and callback. A missing key throws
        // KeyNotFoundException from the dictionary indexer, and a value of the wrong type throws
        // InvalidCastException at the cast. The callback value may be null, because every call
        // site checks it first.
        Dictionary<string, object> args = LomSceneManager.popSceneParams();
        this.mailJson = (MailJson)args["mailJson"];
        this.callback = (Action)args["callback"];

        this.recipientText.text = string.Format("来自：{0}", this.mailJson.sender.name);
        // The mail date is a Unix timestamp. It is shown as year/month/day with a 24-hour clock,
        // so half past three in the afternoon reads 15:30:00.
        DateTime time = DateUtils.FromUnixTime(this.mailJson.date);
        this.dateText.text = string.Format("日期：{0}", time.ToString("yyyy/MM/dd HH:mm:ss"));
        this.subjectText.text = string.Format("主题：{0}", this.mailJson.subject);

        // Closing only leaves the scene. It never calls callback, so the caller is told only about
        // completed actions.
        this.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
        });

        // Every branch below overwrites this, so the empty value is never displayed.
        string content = string.Empty;

        MailJson.MailActivity mailActivity = this.mailJson.mailActivity;
        MailJson.MailType mailType = this.mailJson.mailType;
        // Order matters here. The Bid and Reward tests check mailType, but the later tests check
        // only mailActivity. A Reward mail therefore takes the reward branch whatever its
        // activity. A Bid mail whose activity is neither BidAcceptance nor BidFine falls through
        // to the activity checks.
        if (mailType == MailJson.MailType.Bid && mailActivity == MailJson.MailActivity.BidAcceptance)
        {
            content = this.mailJson.content;
            this.createBidAcceptanceReceiveButton();
        }
        else if (mailType == MailJson.MailType.Bid && mailActivity == MailJson.MailActivity.BidFine)
        {
            content = this.mailJson.content;
            this.createBidFineReceiveButton();
        }
        else if (mailType == MailJson.MailType.Reward)
        {
            content = this.mailJson.content;
            this.createRewardReceiveButton();
        }
        else if (mailActivity == MailJson.MailActivity.JoinGuildApplication)
        {
            // For this activity, content holds JSON rather than display text. The visible body is
            // rebuilt from the parsed fields through GUILD_JOIN_APPLICATION_STR.
            GuildJoinApplication application = Newtonsoft.Json.JsonConvert.DeserializeObject<GuildJoinApplication>(this.mailJson.content);
            content = string.Format(GUILD_JOIN_APPLICATION_STR, application.userName, application.salary, application.guildName);
            this.createGuildApproveButtons(application);
        }
        else if (mailActivity == MailJson.MailActivity.InviteGuildApplication)
        {
            // As with join applications, content is JSON here. The displayed sentence comes from
            // the guild name and total salary it carries.
            GuildInviteApplication application = Newtonsoft.Json.JsonConvert.DeserializeObject<GuildInviteApplication>(this.mailJson.content);
            content = string.Format(GUILD_INVITE_APPLICATION_STR, application.guildName, application.guildTotalSalary);
            this.createGuildInviteButtons(application);
        }
        else if (mailActivity == MailJson.MailActivity.DailyGuildExpenses)
        {
            GuildDailyExpensesApplication application = Newtonsoft.Json.JsonConvert.DeserializeObject<GuildDailyExpensesApplication>(this.mailJson.content);
            // Only the president greeting goes into contentText. The collected amounts are drawn
            // as icons and counts by showGuildResourceTask.
            content = string.Format("{0}会长，今日公会收集了", application.presidentName);
            this.showGuildResourceTask(application);
        }
        else if (mailActivity == MailJson.MailActivity.WarAllyInvitation)
        {
            // The body text is shown as sent, while the gift pack and the accept and reject
            // buttons are built from mail.data.
            content = this.mailJson.content;
            this.handleWarAllyInvitation(mailJson);
        }
        else if (mailActivity == MailJson.MailActivity.GuildResource)
        {
            // The text comes from content, and the optional resource row is parsed separately from
            // mail.data.
            content = this.mailJson.content;
            this.handleGuildResource(mailJson);
        }
        else if (mailActivity == MailJson.MailActivity.MineAmbush)
        {
            // The text comes from content. The replay button, loot row and claim button depend on
            // the JSON in mail.data.
            content = this.mailJson.content;
            this.handleMineAmbush(mailJson);
        }
        else
        {
            // Any other type and activity pair just shows the raw content, with no extra buttons.
            content = this.mailJson.content;
        }
        // Assigned once after the branch, so the special branches above only need to set content.
        this.contentText.text = content;
    }

    /// <summary>
    /// 创建竞价成功接受按钮。
    /// </summary>
    private void createBidAcceptanceReceiveButton()
    {
        // A single claim button, centred horizontally at y 100 in frame.
        Button button = UiUtils.createButton(this.frame, FRAME_CENTER, 100f, "领取");
        button.onClick.AddListener(() =>
        {
            // Status 0 leaves the scene first and then notifies the caller. Any nonzero status
            // only alerts and keeps the page open, so the button can be pressed again.
            WebTransaction it = MailDao.receiveBid(this.mailJson.id, (int status) =>
            {
                if (status == 0)
                {
                    SceneBack();
                    if (this.callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    base.Alert("领取失败！");
                }
            });
            // The transaction is handed to LomWebHandler along with this controller. The status
            // lambda passed to receiveBid is what handles the reply.
            LomWebHandler.handleWebTransaction(this, it);
        });
    }

    /// <summary>
    /// 竞价失败罚金接受按钮。
    /// </summary>
    private void createBidFineReceiveButton()
    {
        // Same layout as the bid claim button, but this one pays the fine for the mail id.
        Button button = UiUtils.createButton(this.frame, FRAME_CENTER, 100f, "缴纳罚金");
        button.onClick.AddListener(() =>
        {
            // Status 0 closes and notifies. Status 1 reports too few guild contribution coins, and
            // any other status reports a generic failure. Both failure cases leave the page open.
            WebTransaction it = MailDao.payBidFine(this.mailJson.id, (int status) =>
            {
                if (status == 0)
                {
                    SceneBack();
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else if (status == 1)
                {
                    base.Alert("公会贡献币不足！");
                }
                else
                {
                    base.Alert("缴纳罚金失败！");
                }
            });
            LomWebHandler.handleWebTransaction(this, it);
        });
    }

    /// <summary>
    /// 创建竞技场奖励领取按钮。
    /// </summary>
    private void createRewardReceiveButton()
    {
        // Every Reward mail claims through receiveArenaReward with the mail id, whatever its
        // activity.
        Button button = UiUtils.createButton(this.frame, FRAME_CENTER, 100f, "领取奖励");
        button.onClick.AddListener(() =>
        {
            // Success closes and then notifies the caller, while any nonzero status only alerts.
            WebTransaction w = MailDao.receiveArenaReward(this.mailJson.id, (int status) =>
            {
                if (status == 0)
                {
                    SceneBack();
                    if (this.callback != null)
                    {
                        this.callback();
                    }
                }
                else
                {
                    Alert("领取失败！");
                }
            });
            LomWebHandler.handleWebTransaction(this, w);
        });
    }

    /// <summary>
    /// 创建批准、拒绝按钮。
    /// </summary>
    /// <param name="application">加入公会的申请。</param>
    private void createGuildApproveButtons(GuildJoinApplication application)
    {
        // Approve sits on the left at x 335 and reject on the right at x 555, both at y 100.
        Button approveButton = UiUtils.createButton(this.frame, 335f, 100f, "批准");
        approveButton.onClick.AddListener(() =>
        {
            // Sends both the application id and the mail id, so the server can resolve the
            // application and the mail together.
            WebTransaction w = GuildDao.approveJoinGuild(application.id, this.mailJson.id, (int status) =>
            {
                // Built for each reply and passed to Alert. Statuses 0 to 3 each show their
                // message and then run cb, so expired, full and closed outcomes also leave the
                // page and notify the caller, just like success.
                Action cb = new Action(() =>
                {
                    this.SceneBack();
                    if (this.callback != null)
                    {
                        this.callback();
                    }
                });
                if (status == 0)
                {
                    this.Alert("已批准！", cb);
                }
                else if (status == 1)
                {
                    this.Alert("此请求已失效！", cb);
                }
                else if (status == 2)
                {
                    this.Alert("公会人数已达上限！", cb);
                }
                else if (status == 3)
                {
                    this.Alert("公会已关闭入会通道！", cb);
                }
            });
            LomWebHandler.handleWebTransaction(this, w);
        });

        Button rejectButton = UiUtils.createButton(this.frame, 555f, 100f, "拒绝");
        rejectButton.onClick.AddListener(() =>
        {
            // Status 0 means rejected. Any other status is reported as an expired request, and
            // both cases close the page through cb.
            WebTransaction w = GuildDao.rejectJoinGuild(application.id, this.mailJson.id, (int status) =>
            {
                Action cb = new Action(() =>
                {
                    this.SceneBack();
                    if (this.callback != null)
                    {
                        this.callback();
                    }
                });
                if (status == 0)
                {
                    this.Alert("已拒绝！", cb);
                }
                else
                {
                    this.Alert("此请求已失效！", cb);
                }
            });
            LomWebHandler.handleWebTransaction(this, w);
        });
    }

    /// <summary>
    /// 创建接受、拒绝按钮。
    /// </summary>
    /// <param name="application">加入公会的邀请。</param>
    private void createGuildInviteButtons(GuildInviteApplication application)
    {
        // Mirrors the join approval, but acts on an invitation received by this player through
        // acceptInviteGuild.
        Button approveButton = UiUtils.createButton(this.frame, 335f, 100f, "接受");
        approveButton.onClick.AddListener(() =>
        {
            // Statuses 0 to 3 map to joined, invitation expired, guild full and guild closed to
            // new members. Each alert closes the page and notifies the caller through cb.
            WebTransaction w = GuildDao.acceptInviteGuild(application.id, this.mailJson.id, (int status) =>
            {
                Action cb = new Action(() =>
                {
                    this.SceneBack();
                    if (this.callback != null)
                    {
                        this.callback();
                    }
                });
                if (status == 0)
                {
                    this.Alert("加入公会成功！", cb);
                }
                else if (status == 1)
                {
                    this.Alert("此邀请已失效！", cb);
                }
                else if (status == 2)
                {
                    this.Alert("加入失败，公会人数已达上限！", cb);
                }
                else if (status == 3)
                {
                    this.Alert("加入失败，公会已关闭入会通道！", cb);
                }
            });
            LomWebHandler.handleWebTransaction(this, w);
        });

        Button rejectButton = UiUtils.createButton(this.frame, 555f, 100f, "拒绝");
        rejectButton.onClick.AddListener(() =>
        {
            // Any nonzero status is reported as an expired request, and the page closes either
            // way.
            WebTransaction w = GuildDao.rejectInviteGuild(application.id, this.mailJson.id, (int status) =>
            {
                Action cb = new Action(() =>
                {
                    this.SceneBack();
                    if (this.callback != null)
                    {
                        this.callback();
                    }
                });
                if (status == 0)
                {
                    this.Alert("已拒绝！", cb);
                }
                else
                {
                    this.Alert("此请求已失效！", cb);
                }
            });
            LomWebHandler.handleWebTransaction(this, w);
        });
    }

    /// <summary>
    /// 展示公会资源任务。
    /// </summary>
    private void showGuildResourceTask(GuildDailyExpensesApplication application)
    {
        // Draws four icon and count pairs in one row at y 310. Icons sit at x 150, 330, 510 and
        // 690, each scaled to 0.6. Counts sit 120 to the right of their icon, at x 270, 450, 630
        // and 810. The order is wood, mineral, crystal, pile of diamonds.
        float widthCount = 150;
        float heightCount = 310;

        float iconGap = 180;
        float iconOffset = 120;
        float ratio = 0.6f;

        GameObject quest1 = CommonQuestItemUtils.CreateQuestItem(TileItem.Wood, this.frame, widthCount, heightCount);
        UiUtils.SetScale(quest1, ratio);
        Text quest1Text = UiUtils.createNormalText(this.frame, widthCount + iconOffset, heightCount, string.Format("x {0}", application.totalWood));
        quest1Text.fontSize = 22;
        quest1Text.alignment = TextAnchor.UpperLeft;
        quest1Text.color = UiUtils.ColorFromHex(0xff330504);

        GameObject quest2 = CommonQuestItemUtils.CreateQuestItem(TileItem.Mineral, this.frame, widthCount + iconGap, heightCount);
        UiUtils.SetScale(quest2, ratio);
        Text quest2Text = UiUtils.createNormalText(this.frame, widthCount + iconGap + iconOffset, heightCount, string.Format("x {0}", application.totalMineral));
        quest2Text.fontSize = 22;
        quest2Text.alignment = TextAnchor.UpperLeft;
        quest2Text.color = UiUtils.ColorFromHex(0xff330504);

        // The crystal icon alone is placed 3 units higher, at y 313, while its count stays at 310.
        GameObject quest3 = CommonQuestItemUtils.CreateQuestItem(TileItem.Crystal, this.frame, widthCount + iconGap * 2, heightCount + 3);
        UiUtils.SetScale(quest3, ratio);
        Text quest3Text = UiUtils.createNormalText(this.frame, widthCount + iconGap * 2 + iconOffset, heightCount, string.Format("x {0}", application.totalCrystal));
        quest3Text.fontSize = 22;
        quest3Text.alignment = TextAnchor.UpperLeft;
        quest3Text.color = UiUtils.ColorFromHex(0xff330504);

        GameObject quest4 = CommonQuestItemUtils.CreateQuestItem(TileItem.PileOfDiamond, this.frame, widthCount + iconGap * 3, heightCount);
        UiUtils.SetScale(quest4, ratio);
        Text quest4Text = UiUtils.createNormalText(this.frame, widthCount + iconGap * 3 + iconOffset, heightCount, string.Format("x {0}", application.totalDiamond));
        quest4Text.fontSize = 22;
        quest4Text.alignment = TextAnchor.UpperLeft;
        quest4Text.color = UiUtils.ColorFromHex(0xff330504);

        // A separate diamond icon is placed at (245, 250). The salary sentence below leaves a run
        // of spaces before its "x" amount.
        GameObject gemIcon = ImageUtils.UIImageFromSprite("common/common_diamond", this.frame, 245, 250);
        // Uses the overload that also takes a width and height (790 by 100) centred at (450, 210).
        // This gives the long sentence a box to wrap within.
        Text salaryText = UiUtils.createNormalText(this.frame, 450, 210, 790, 100, string.Format("公会支出工资为       x {0}   （其中有{1}人完成了每日公会任务，未完成任务的成员也会根据其身价扣除)", application.totalReduceSalary, application.completedCount));
        salaryText.fontSize = 24;
        salaryText.color = UiUtils.ColorFromHex(0xff5c3328);
        salaryText.alignment = TextAnchor.UpperLeft;
        // Wrap lets the sentence break across lines inside the 790-wide box instead of running
        // past it.
        salaryText.horizontalOverflow = HorizontalWrapMode.Wrap;
    }

    /// <summary>
    /// 处理埋伏结果。
    /// </summary>
    /// <param name="mail">邮件。</param>
    private void handleMineAmbush(MailJson mail)
    {
        // When data is null or empty, nothing extra is drawn, not even the replay button. Only the
        // body text shows.
        string data = mail.data;
        if (!string.IsNullOrEmpty(data))
        {
            MineDespoilResult despoil = Newtonsoft.Json.JsonConvert.DeserializeObject<MineDespoilResult>(data);
            BattleResultRecord record = despoil.battleResultRecord;

            // Starts at x 350 next to the claim button at 550. For a lost battle it is moved to
            // the centre further down.
            Button scanButton = UiUtils.createButton(this.frame, 350, 100, "回放");
            scanButton.onClick.AddListener(() =>
            {
                // Fetches the replay by battle record id. The reply is then pushed as a new
                // PreBattleSceneController scene with the replay and the CommonReplay battle type.
                WebTransaction transaction = MineDao.viewReplay(record.id, (BattleReplay battleReplay) =>
                {
                    Dictionary<string, object> args = new Dictionary<string, object>();
                    args.Add("battleReplay", battleReplay);
                    args.Add("battleType", BattleType.CommonReplay);
                    LomSceneManager.pushScene(this, typeof(PreBattleSceneController), args, true);
                });
                LomWebHandler.handleWebTransaction(this, transaction);
            });

            // The loot row and claim button appear only when the record marks this side as the
            // winner.
            if (record.isWinner)
            {
                float widthCount = 230;
                // widthCount is passed as the y coordinate for the whole loot row. The label sits
                // at x 386, the icon at 516 and the count at 676.
                Text recordText = UiUtils.createNormalText(this.frame, FRAME_CENTER - 65, widthCount, "战利品：");
                recordText.color = UiUtils.ColorFromHex(0xff330504);

                MineType mineType = despoil.mineType;
                float itemX = FRAME_CENTER + 65;
                // A mine type not listed draws no icon, but the count text is still shown.
                switch (mineType)
                {
                    case MineType.Crystal:
                        GameObject item = CommonQuestItemUtils.CreateQuestItem(TileItem.Crystal, this.frame, itemX, widthCount);
                        break;
                    case MineType.Diamond:
                        CommonQuestItemUtils.CreateQuestItem(TileItem.PileOfDiamond, this.frame, itemX, widthCount);
                        break;
                    case MineType.PersonalDiamond:
                        // Personal diamond mines use the single Diamond item scaled to 0.5. The
                        // other items keep their default scale.
                        GameObject qmItem = CommonQuestItemUtils.CreateQuestItem(TileItem.Diamond, this.frame, itemX, widthCount);
                        UiUtils.SetScale(qmItem, 0.5f);
                        break;
                    case MineType.Wood:
                        CommonQuestItemUtils.CreateQuestItem(TileItem.Wood, this.frame, itemX, widthCount);
                        break;
                    case MineType.Mineral:
                        CommonQuestItemUtils.CreateQuestItem(TileItem.Mineral, this.frame, itemX, widthCount);
                        break;
                    default:
                        break;
                }

                Text countText = UiUtils.createNormalText(this.frame, itemX + 160, widthCount, string.Format("×{0}", despoil.amount));
                countText.color = UiUtils.ColorFromHex(0xff330504);

                Button receiveButton = UiUtils.createButton(this.frame, 550, 100, "领取");
                // rewardReceived comes from the parsed mail data and decides the button's starting
                // state. An already-claimed reward gets a disabled button with no listener.
                if (!despoil.rewardReceived)
                {
                    receiveButton.onClick.AddListener(() =>
                    {
                        // This reply handler gets no status. It just relabels the button as
                        // received and disables it in place, without leaving the scene or calling
                        // the caller's callback.
                        WebTransaction transaction = MineDao.receiveAmbushReward(mail.id, () =>
                        {
                            receiveButton.GetComponentInChildren<Text>().text = "已领取";
                            receiveButton.interactable = false;
                        });
                        LomWebHandler.handleWebTransaction(this, transaction);
                    });
                }
                else
                {
                    receiveButton.GetComponentInChildren<Text>().text = "已领取";
                    receiveButton.interactable = false;
                }
            }
            else
            {
                // A lost ambush shows only the replay button, centred at (FRAME_CENTER, 100).
                UiUtils.SetPosition(scanButton.gameObject, new Vector2(FRAME_CENTER, 100));
            }
        }
    }

    /// <summary>
    /// 处理公会同盟邀请。
    /// </summary>
    /// <param name="mail">邮件。</param>
    private void handleWarAllyInvitation(MailJson mail)
    {
        // mail.data is parsed as a WarAlly. Its gift pack is optional, and without one only the
        // two buttons are drawn.
        WarAlly war = Newtonsoft.Json.JsonConvert.DeserializeObject<WarAlly>(mail.data);
        GuildStoreroom store = war.giftPack;
        if (store != null)
        {
            string content = "如果接受同盟请求，你的公会将会获赠以下资源";
            // A heading above the gift pack row, centred at y 265.
            Text nameText = UiUtils.createNormalText(this.frame, FRAME_CENTER, 265, content);
            nameText.color = UiUtils.ColorFromHex(0xff5c3328);
            nameText.fontSize = 26;

            // gapX is used as the row's y coordinate, 220. Icons land at x 200, 350, 500 and 650.
            // Texts sit at x 249, 405, 555 and 705, and each is passed to leftMiddleAlignText with
            // its x minus 20.
            float startX = 50;
            float gapX = 220;
            float iconGap = 150;
            float textGap = 55;

            float iconRatio = 0.6f;
            float textOffset = 20;

            float startCrystalIconX = startX + iconGap;
            // Only the crystal text is pulled 6 units closer to its icon, and the crystal icon is
            // raised 3 units to y 223.
            float crystalTextX = startCrystalIconX + textGap - 6;
            GameObject crystalIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.Crystal, this.frame, startCrystalIconX, gapX + 3);
            UiUtils.SetScale(crystalIcon, iconRatio);
            Text crystalText = UiUtils.createNormalText(this.frame, crystalTextX, gapX, string.Format("x {0}", store.crystal.ToString()));
            crystalText.color = UiUtils.ColorFromHex(0xff330504);
            crystalText.fontSize = 26;
            UiUtils.leftMiddleAlignText(crystalText, crystalTextX - textOffset);

            float startDiamondIconX = startX + iconGap * 2;
            float diamondTextX = startDiamondIconX + textGap;
            GameObject diamondIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.PileOfDiamond, this.frame, startDiamondIconX, gapX);
            UiUtils.SetScale(diamondIcon, iconRatio);
            Text diamondText = UiUtils.createNormalText(this.frame, diamondTextX, gapX, string.Format("x {0}", store.diamond.ToString()));
            diamondText.color = UiUtils.ColorFromHex(0xff330504);
            diamondText.fontSize = 26;
            UiUtils.leftMiddleAlignText(diamondText, diamondTextX - textOffset);

            float startWoodIconX = startX + iconGap * 3;
            float woodTextX = startWoodIconX + textGap;
            GameObject woodIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.Wood, this.frame, startWoodIconX, gapX);
            UiUtils.SetScale(woodIcon, iconRatio);
            Text woodText = UiUtils.createNormalText(this.frame, woodTextX, gapX, string.Format("x {0}", store.wood.ToString()));
            woodText.color = UiUtils.ColorFromHex(0xff330504);
            woodText.fontSize = 26;
            UiUtils.leftMiddleAlignText(woodText, woodTextX - textOffset);

            float startMineralIconX = startX + iconGap * 4;
            float mineralTextX = startMineralIconX + textGap;
            GameObject mineralIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.Mineral, this.frame, startMineralIconX, gapX);
            UiUtils.SetScale(mineralIcon, iconRatio);
            Text mineralText = UiUtils.createNormalText(this.frame, mineralTextX, gapX, string.Format("x {0}", store.mineral.ToString()));
            mineralText.color = UiUtils.ColorFromHex(0xff330504);
            mineralText.fontSize = 26;
            UiUtils.leftMiddleAlignText(mineralText, mineralTextX - textOffset);
        }
        // The id is copied into a local so both button lambdas capture it.
        int mailId = mail.id;
        // Accept does not send a request directly. It opens GuildResourceUseSceneController with a
        // message, the configured cost pack and a bool callback, and the request is sent only if
        // that scene reports true.
        Button approveButton = UiUtils.createButton(frame, 335, 100, "接受");
        approveButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("msg", "加入同盟需要花费如下资源");
            args.Add("resourceCostPack", this.getAllyAcceptResourceCost());
            Action<bool> callback = new Action<bool>((bool confirmed) =>
            {
                if (confirmed)
                {
                    WebTransaction transaction = WarDao.acceptAllyInvitation(mailId, (LomResponse<WarAlly> it) =>
                    {
                        // Status 0 alerts and then closes the page and notifies the caller.
                        // Statuses 1 to 4 report no permission, expired request, guild already at
                        // war and too few guild resources. Any other status shows a generic error,
                        // and all failures keep the page open.
                        int status = it.status;
                        if (status == 0)
                        {
                            Alert("已接受！", new Action(() =>
                            {
                                SceneBack();
                                if (this.callback != null)
                                {
                                    this.callback();
                                }
                            }));
                        }
                        else if (status == 1)
                        {
                            Alert("权限不足！");
                        }
                        else if (status == 2)
                        {
                            Alert("此请求已失效！");
                        }
                        else if (status == 3)
                        {
                            Alert("你的公会正在参与战争，无法接受！");
                        }
                        else if (status == 4)
                        {
                            Alert("公会资源不足，无法接受！");
                        }
                        else
                        {
                            Alert("错误！");
                        }
                    });
                    LomWebHandler.handleWebTransaction(this, transaction);
                }
            });
            args.Add("callback", callback);
            LomSceneManager.pushScene(this, typeof(GuildResourceUseSceneController), args, true);
        });

        Button rejectButton = UiUtils.createButton(frame, 555, 100, "拒绝");
        rejectButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            // Reject sends its request at once, with no confirmation scene. Success closes and
            // notifies, and statuses 1, 2 and other values only alert.
            WebTransaction transaction = WarDao.rejectAllyInvitation(mailId, (LomResponse<WarAlly> it) =>
            {
                int status = it.status;
                if (status == 0)
                {
                    Alert("已拒绝！", new Action(() =>
                    {
                        SceneBack();
                        if (this.callback != null)
                        {
                            this.callback();
                        }
                    }));
                }
                else if (status == 1)
                {
                    Alert("权限不足！");
                }
                else if (status == 2)
                {
                    Alert("此请求已失效！");
                }
                else
                {
                    Alert("错误！");
                }
            });
            LomWebHandler.handleWebTransaction(this, transaction);
        });
    }

    /// <summary>
    /// Draws the same four-resource row as the ally gift pack, at y 280 and without a heading. It
    /// is skipped when data is null or parses to null.
    /// </summary>
    private void handleGuildResource(MailJson mail)
    {
        if (mail.data != null)
        {
            GuildStoreroom store = Newtonsoft.Json.JsonConvert.DeserializeObject<GuildStoreroom>(mail.data);
            if (store != null)
            {
                float startX = 50;
                float gapX = 280;
                float iconGap = 150;
                float textGap = 55;

                float iconRatio = 0.6f;
                float textOffset = 20;

                float startCrystalIconX = startX + iconGap;
                // As in the gift pack row, only the crystal text is pulled 6 units closer, and
                // only the crystal icon is raised 3 units to y 283.
                float crystalTextX = startCrystalIconX + textGap - 6;
                GameObject crystalIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.Crystal, this.frame, startCrystalIconX, gapX + 3);
                UiUtils.SetScale(crystalIcon, iconRatio);
                Text crystalText = UiUtils.createNormalText(this.frame, crystalTextX, gapX, string.Format("x {0}", store.crystal));
                crystalText.color = UiUtils.ColorFromHex(0xff330504);
                crystalText.fontSize = 26;
                UiUtils.leftMiddleAlignText(crystalText, crystalTextX - textOffset);

                float startDiamondIconX = startX + iconGap * 2;
                float diamondTextX = startDiamondIconX + textGap;
                GameObject diamondIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.PileOfDiamond, this.frame, startDiamondIconX, gapX);
                UiUtils.SetScale(diamondIcon, iconRatio);
                Text diamondText = UiUtils.createNormalText(this.frame, diamondTextX, gapX, string.Format("x {0}", store.diamond));
                diamondText.color = UiUtils.ColorFromHex(0xff330504);
                diamondText.fontSize = 26;
                UiUtils.leftMiddleAlignText(diamondText, diamondTextX - textOffset);

                float startWoodIconX = startX + iconGap * 3;
                float woodTextX = startWoodIconX + textGap;
                GameObject woodIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.Wood, this.frame, startWoodIconX, gapX);
                UiUtils.SetScale(woodIcon, iconRatio);
                Text woodText = UiUtils.createNormalText(this.frame, woodTextX, gapX, string.Format("x {0}", store.wood));
                woodText.color = UiUtils.ColorFromHex(0xff330504);
                woodText.fontSize = 26;
                UiUtils.leftMiddleAlignText(woodText, woodTextX - textOffset);

                float startMineralIconX = startX + iconGap * 4;
                float mineralTextX = startMineralIconX + textGap;
                GameObject mineralIcon = CommonQuestItemUtils.CreateQuestItem(TileItem.Mineral, this.frame, startMineralIconX, gapX);
                UiUtils.SetScale(mineralIcon, iconRatio);
                Text mineralText = UiUtils.createNormalText(this.frame, mineralTextX, gapX, string.Format("x {0}", store.mineral));
                mineralText.color = UiUtils.ColorFromHex(0xff330504);
                mineralText.fontSize = 26;
                UiUtils.leftMiddleAlignText(mineralText, mineralTextX - textOffset);
            }
        }
    }

    /// <summary>
    /// Builds a fresh cost pack for each call from config. Each key is
    /// WarConstants.ALLY_ACCEPT_COST formatted with an enum member name. For example,
    /// TileItem.Wood.ToString() yields "Wood", which becomes the key's {0} part.
    /// </summary>
    private GuildStoreroom getAllyAcceptResourceCost()
    {
        // A new object on every call, so the cost scene receives its own copy of the amounts.
        GuildStoreroom cost = new GuildStoreroom();
        int wood = ConfigDao.getInt(string.Format(WarConstants.ALLY_ACCEPT_COST, TileItem.Wood.ToString()));
        int mineral = ConfigDao.getInt(string.Format(WarConstants.ALLY_ACCEPT_COST, TileItem.Mineral.ToString()));
        int crystal = ConfigDao.getInt(string.Format(WarConstants.ALLY_ACCEPT_COST, TileItem.Crystal.ToString()));
        int diamond = ConfigDao.getInt(string.Format(WarConstants.ALLY_ACCEPT_COST, TileItem.Diamond.ToString()));
        cost.wood = wood;
        cost.mineral = mineral;
        cost.crystal = crystal;
        cost.diamond = diamond;
        return cost;
    }
}
