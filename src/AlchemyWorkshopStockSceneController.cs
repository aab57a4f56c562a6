/*
 * Shows the alchemy workshop's stock in a dialog and lets the player exchange each stocked
 * product. Start builds the frame, the title, a hidden stock-full warning and the close button,
 * then requests the user's stock. The response callback builds one row per entry of PRODUCT_ITEMS,
 * each with an icon, an amount label and an exchange button. Each button asks for confirmation
 * with the configured price and sends an exchange request. On success it lowers the locally held
 * amount by the configured unit and rewrites that row's label. The stock object from the first
 * response is shared by all rows and updated in place.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 加载工坊库存场景
/// </summary>
[CLSCompliant(false)]
public class AlchemyWorkshopStockSceneController : BaseSceneController {
    private static readonly float FRAME_WIDTH = 700f;
    private static readonly float FRAME_HEIGHT = 450f;
    /// <summary>
    /// Horizontal centre of the 700-wide frame, 350. Titles and amount labels sit here, while icons
    /// sit at 30% of the width (210) and buttons at 75% (525).
    /// </summary>
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;


    public Canvas canvas;

    private BaseDialogFrame frame;

    private void Start() {

        this.canvas.sortingOrder = LayerUtils.Increase();
        // 获取底框
        this.frame = UiUtils.createBaseDialogFrame(this.canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);

        // Row order in the layout follows this array, with entry 0 as the top row. Every type
        // listed here needs a branch in both the icon chain and the exchange chain below; without
        // one, its label shows 0 and an exchange leaves the label unchanged.
        TileItem[] PRODUCT_ITEMS = {
            TileItem.DungeonKey
            , TileItem.Ticket
            , TileItem.GearMaterial
            , TileItem.SummonCharm
        };

        // 弹出框标题 (位于弹出框的中央顶部 move to top of dialog 50px)
        Text title = this.UiUtils.createNormalText(this.frame.gameObject, FRAME_CENTER, FRAME_HEIGHT - 50f, "炼金房库存");
        title.color = this.UiUtils.ColorFromHex(0xff330504);
        title.fontSize = 28;
        title.fontStyle = FontStyle.Bold;

        // 仓库已满 提示
        Text reachLimitText = this.UiUtils.createNormalText(this.frame.gameObject, FRAME_CENTER, 40f, "库存到达上限，生产已停止！");
        reachLimitText.color = this.UiUtils.ColorFromHex(0xffff0000);
        // Hidden until the stock response reports status 1; a successful exchange hides it again.
        reachLimitText.gameObject.SetActive(false);

        // 关闭按钮注册点击事件
        this.frame.closeButton.onClick.AddListener(()=> {
            this.SceneBack();
        });

        // The rows are built only inside this callback. The transaction is handed to
        // LomWebHandler.handleWebTransaction at the end of Start, so before that the dialog holds
        // only the frame, title, hidden warning and close button.
        WebTransaction loadUserAlchemyStockTrans = AlchemyWorkshopDao.getUserAlchemyStock(delegate (LomResponse<UserGarrisonAlchemyInfo> response) {
            if (response.status == 1) {
                reachLimitText.gameObject.SetActive(true);
            }

            // 条目行位置( 条目间距 70px)
            float contentStartHeight = FRAME_HEIGHT - 130f;
            // Rows step 70 units downward from 320 (450 - 130): row 0 at 320, row 1 at 250, row 2
            // at 180 and row 3 at 110. The icon, label and button of a row share that y.
            float rowHeight = 70f;

            // 加载库存转换
            UserGarrisonAlchemyInfo userGarrisonAlchemyInfo = response.data;
            for (int row = 0; row < PRODUCT_ITEMS.Length; row++) {
                // productType, productAmount and the row's label are declared inside the loop
                // body, so each button's closure sees its own row's values rather than those of
                // the last row.
                TileItem productType = PRODUCT_ITEMS[row];
                // 产物数量
                int productAmount = 0;

                //创建产物图片
                GameObject imageObject;
                if (productType == TileItem.DungeonKey) {
                    imageObject = ImageUtils.UIImageFromSprite("common/common_dungeon_key", frame.gameObject, FRAME_WIDTH * 0.30f, contentStartHeight - rowHeight * row);
                    this.UiUtils.SetScale(imageObject, 0.5f);
                    productAmount = userGarrisonAlchemyInfo.dungeonKeyAmount;
                } else if (productType == TileItem.Ticket) {
                    imageObject = ImageUtils.UIImageFromSprite("common/common_arena_ticket", frame.gameObject, FRAME_WIDTH * 0.30f, contentStartHeight - rowHeight * row);
                    productAmount = userGarrisonAlchemyInfo.ticketAmount;
                    this.UiUtils.SetScale(imageObject, 0.7f);
                } else if (productType == TileItem.GearMaterial) {
                    imageObject = ImageUtils.UIImageFromSprite("gear/gearMaterial", frame.gameObject, FRAME_WIDTH * 0.30f, contentStartHeight - rowHeight * row);
                    this.UiUtils.SetScale(imageObject, 0.35f);
                    productAmount = userGarrisonAlchemyInfo.gearMaterialAmount;
                } else if(productType == TileItem.SummonCharm) {
                    imageObject = ImageUtils.UIImageFromSprite("common/common_summon_charm_big", frame.gameObject, FRAME_WIDTH * 0.30f, contentStartHeight - rowHeight * row);
                    productAmount = userGarrisonAlchemyInfo.summonCharmAmount;
                    this.UiUtils.SetScale(imageObject, 0.6f);
                }

                // decription
                string amountDesc = string.Format("  x  {0}", productAmount);
                
                Text productAmountDescText = this.UiUtils.createNormalText(this.frame.gameObject, FRAME_CENTER, contentStartHeight - rowHeight * row, amountDesc);
                // 修改字号 
                productAmountDescText.fontSize = 28;
                productAmountDescText.color = this.UiUtils.ColorFromHex(0xff330504);
                productAmountDescText.alignment = TextAnchor.UpperLeft;

                // 兑换按钮
                Button exchangeButton = this.UiUtils.createButton(this.frame.gameObject, FRAME_WIDTH * 0.75f, contentStartHeight - rowHeight * row, "兑换");
                exchangeButton.onClick.AddListener(()=> {
                    SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

                    // 发起兑换请求
                    // load exchange price
                    int ticketPrice = ConfigDao.getInt(GuildBuildingEffectConstants.ALCHEMYWORKSHOP_EXCHANGE_PRICE);
                    this.Confirm("确定兑换？", string.Format("兑换将会花费你{0}公会贡献币！", ticketPrice), delegate(bool confirmed) {
                        if (confirmed) {
                            // Server status codes: 0 is success, 1 means not enough guild
                            // contribution coins, 2 means not enough stock, and anything else is a
                            // generic failure.
                            WebTransaction submitExchangeTransaction = AlchemyWorkshopDao.exchange(productType, delegate (LomResponse<UserGarrisonAlchemyInfo> exchangeResponse) {
                                if (exchangeResponse.status == 0) {
                                    reachLimitText.gameObject.SetActive(false);
                                    this.Alert("兑换成功！");
                                    // update product amount
                                    int amount = 0;
                                    // The stored amount is reduced by the configured unit for this
                                    // type and is not replaced from exchangeResponse. For example,
                                    // 10 dungeon keys with a unit of 3 leaves 7, and the label
                                    // becomes "  x  7".
                                    if (productType == TileItem.DungeonKey) {
                                        amount = ConfigDao.getInt(GuildBuildingEffectConstants.ALCHEMYWORKSHOP_UNIT_AMOUNT_DUNGEONKEY);
                                        userGarrisonAlchemyInfo.dungeonKeyAmount -= amount;
                                        productAmount = userGarrisonAlchemyInfo.dungeonKeyAmount;
                                    } else if(productType == TileItem.SummonCharm){
                                        amount = ConfigDao.getInt(GuildBuildingEffectConstants.ALCHEMYWORKSHOP_UNIT_AMOUNT_SUMMONCHARM);
                                        userGarrisonAlchemyInfo.summonCharmAmount -= amount;
                                        productAmount = userGarrisonAlchemyInfo.summonCharmAmount;
                                    }else if (productType == TileItem.Ticket) {
                                        amount = ConfigDao.getInt(GuildBuildingEffectConstants.ALCHEMYWORKSHOP_UNIT_AMOUNT_TICKET);
                                        userGarrisonAlchemyInfo.ticketAmount -= amount;
                                        productAmount = userGarrisonAlchemyInfo.ticketAmount;
                                    }else if (productType == TileItem.GearMaterial) {
                                        amount = ConfigDao.getInt(GuildBuildingEffectConstants.ALCHEMYWORKSHOP_UNIT_AMOUNT_GEARMATERIAL);
                                        userGarrisonAlchemyInfo.gearMaterialAmount -= amount;
                                        productAmount = userGarrisonAlchemyInfo.gearMaterialAmount;
                                    }
                                    productAmountDescText.text = string.Format("  x  {0}", productAmount);
                                }else if (exchangeResponse.status == 1) {
                                    this.Alert("公会贡献币不足！");
                                }else if (exchangeResponse.status == 2) {
                                    this.Alert("库存不足！");
                                }else {
                                    this.Alert("兑换失败！");
                                }
                            });
                            // Submitted the same way as the stock request; the status handling
                            // above runs in this transaction's callback.
                            LomWebHandler.handleWebTransaction(this, submitExchangeTransaction);
                        }
                    });
                });
            }
        });
        LomWebHandler.handleWebTransaction(this, loadUserAlchemyStockTrans);
    }

}
