/*
 * Builds the on-screen view of one card inside a canvas-based prefab. init writes the card's hp,
 * attack and level into the text fields and nudges their positions per race. It then spawns star,
 * evolution-tier, frame and cover sprites from Resources and starts a coroutine on the scene
 * controller that downloads the cover image. The card and controller passed to init are stored, so
 * displayCardInfo, revertCardAttributes and the Card property depend on init having run first. A
 * click, when enabled, opens the card info scene, which reports back through the public callback
 * field and the locked label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[CLSCompliant(false)]
public class CardFrame : ModifyableBehaviou
{
    /// <summary>
    /// Reference card width; init divides the requested width by it to get a uniform scale, so a
    /// width of 146 gives 0.5.
    /// </summary>
    public static readonly float CARD_WIDTH = 292;
    public static readonly float CARD_HEIGHT = 438;

    public Canvas canvas;
    public Text hpText;
    public Text atkText;
    public Text levelText;
    public Text cardLockedText;
    public Button button;
    /// <summary>
    /// Passed to the info scene under the "depositable" key each time the card is clicked.
    /// </summary>
    public bool depositable = false;
    /// <summary>
    /// Invoked with true when the info scene calls back with 0; see displayCardInfo.
    /// </summary>
    public Action<bool> callback;

    private BaseSceneController controller;
    private Card card;

    public static CardFrameBuilder Builder()
    {
        return new CardFrameBuilder();
    }

    /// <summary>
    /// Only width drives the scale, so the prefab's aspect ratio is kept whatever height is passed.
    /// </summary>
    public void init(BaseSceneController controller, float width, float height, Card card,
        int sortingOrder, bool clickable, bool useSmallImage)
    {
        this.card = card;
        this.controller = controller;
        float scale = width / CARD_WIDTH;

        // The offsets below are added to the positions the texts hold at this point. Human and any
        // other race keep the prefab layout unchanged.
        var hpLocalPosition = hpText.transform.localPosition;
        var atkLocalPosition = atkText.transform.localPosition;
        var levelLocalPosition = levelText.transform.localPosition;

        var race = card.race;
        if (race == Race.Devil)
        {
            hpText.transform.localPosition = new Vector3(hpLocalPosition.x, hpLocalPosition.y - 4, hpLocalPosition.z);
            atkText.transform.localPosition = new Vector3(atkLocalPosition.x, atkLocalPosition.y - 4, atkLocalPosition.z);
            levelText.transform.localPosition = new Vector3(levelLocalPosition.x + 4, levelLocalPosition.y - 1, levelLocalPosition.z);
        }
        else if (race == Race.Elf)
        {
            hpText.transform.localPosition = new Vector3(hpLocalPosition.x, hpLocalPosition.y - 3, hpLocalPosition.z);
            atkText.transform.localPosition = new Vector3(atkLocalPosition.x, atkLocalPosition.y - 3, atkLocalPosition.z);
            levelText.transform.localPosition = new Vector3(levelLocalPosition.x + 3, levelLocalPosition.y - 2, levelLocalPosition.z);
        }
        else if (race == Race.Angel)
        {
            hpText.transform.localPosition = new Vector3(hpLocalPosition.x, hpLocalPosition.y - 5, hpLocalPosition.z);
            atkText.transform.localPosition = new Vector3(atkLocalPosition.x, atkLocalPosition.y - 5, atkLocalPosition.z);
            levelText.transform.localPosition = new Vector3(levelLocalPosition.x + 3, levelLocalPosition.y + 1, levelLocalPosition.z);
        }

        hpText.text = card.hp.ToString();
        atkText.text = card.atk.ToString();
        levelText.text = card.level.ToString();

        float starSpriteStartPositionX = -55.0f;
        // One star sprite per card.star, spaced 30 units apart from x = -55 on y = 195; three
        // stars land at -55, -25 and 5.
        for (int i = 0; i < card.star; i++)
        {
            GameObject starSprite = (GameObject)Instantiate(Resources.Load("Prefabs/card/common_star"));
            // 需要放在canvas里面才能显示
            starSprite.transform.SetParent(canvas.transform);
            // 重新设置这个星星的位置
            starSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(starSpriteStartPositionX + i * 30, 195.0f);
        }

        // With star 0 the result is 1 and the whole tier block is skipped; star 1 or 2 gives 2,
        // and star 3 or 4 gives 3.
        int maxEvoTier = getMaxEvoTier(card);

        if (maxEvoTier >= 2)
        {
            string gridSpritePath;
            string stickSpritePath;
            float gridBaseX;
            float factor;
            float stickBaseX;
            float stickFactor;
            // Each race picks its own grid and stick prefabs plus offsets. gridBaseX is the
            // 36-unit spacing used by both loops, factor is the row's y, stickBaseX is the first
            // grid x and stickFactor is the first stick x.
            switch (card.race)
            {
                case Race.Angel:
                    gridSpritePath = "Prefabs/card/common_card_frame_tier_grid_angel";
                    stickSpritePath = "Prefabs/card/common_card_frame_tier_stick_angel";
                    gridBaseX = 36.0f;
                    factor = -207.0f;
                    stickBaseX = 36.5f;
                    stickFactor = 1.0f;
                    break;
                case Race.Devil:
                    gridSpritePath = "Prefabs/card/common_card_frame_tier_grid_devil";
                    stickSpritePath = "Prefabs/card/common_card_frame_tier_stick_devil";
                    gridBaseX = 36.0f;
                    factor = -215.0f;
                    stickBaseX = 26.0f;
                    stickFactor = -10.5f;
                    break;
                case Race.Elf:
                    gridSpritePath = "Prefabs/card/common_card_frame_tier_grid_elf";
                    stickSpritePath = "Prefabs/card/common_card_frame_tier_stick_elf";
                    gridBaseX = 36.0f;
                    factor = -216.0f;
                    stickBaseX = 26.0f;
                    stickFactor = -10.5f;
                    break;
                case Race.Human:
                    gridSpritePath = "Prefabs/card/common_card_frame_tier_grid_human";
                    stickSpritePath = "Prefabs/card/common_card_frame_tier_stick_human";
                    gridBaseX = 36.0f;
                    factor = -213.0f;
                    stickBaseX = 37.0f;
                    stickFactor = 1.5f;
                    break;
                default:
                    gridSpritePath = string.Empty;
                    stickSpritePath = string.Empty;
                    gridBaseX = 0.0f;
                    factor = 0;
                    stickBaseX = 0.0f;
                    stickFactor = 0.0f;
                    break;
            }
            // One grid per tier beyond the second: maxEvoTier 3 gives one grid, placed at x =
            // stickBaseX (36.5 for Angel) and y = factor.
            int gridAlreadyEvoTime = maxEvoTier - 2;
            for (int i = 0; i < gridAlreadyEvoTime; i++)
            {
                GameObject tierGrid = (GameObject)Instantiate(Resources.Load(gridSpritePath));
                // 需要放在canvas里面才能显示
                tierGrid.transform.SetParent(canvas.transform);
                tierGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(stickBaseX + i * gridBaseX, factor);
            }

            // One stick per tier the card has reached beyond the first, placed 1.5 units below the
            // grids; an Angel at tier 3 gets two, at x = 1.0 and 37.0 with y = -208.5.
            int stickAlreadyEvoTime = card.tier - 1;
            for (int i = 0; i < stickAlreadyEvoTime; i++)
            {
                GameObject tierStick = (GameObject)Instantiate(Resources.Load(stickSpritePath));
                // 需要放在canvas里面才能显示
                tierStick.transform.SetParent(canvas.transform);
                tierStick.GetComponent<RectTransform>().anchoredPosition = new Vector2(stickFactor + i * gridBaseX, factor - 1.5f);
            }
        }

        // Frame and cover are each moved to first sibling in turn. The cover, moved last, ends at
        // index 0 and is drawn behind the frame, which in turn sits behind the stars, tiers and
        // texts.
        string framePath = getSpritePath(card.race);
        GameObject cardFrameSprite = (GameObject)Instantiate(Resources.Load(framePath));
        cardFrameSprite.transform.SetParent(canvas.transform);
        cardFrameSprite.transform.SetAsFirstSibling();
        cardFrameSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        GameObject cardImageSprite = (GameObject)Instantiate(Resources.Load("Prefabs/card/common_card_cover_small"));
        cardImageSprite.transform.SetParent(canvas.transform);
        cardImageSprite.transform.SetAsFirstSibling();
        cardImageSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        // Runs on the controller's coroutine, so the texture arrives after init returns;
        // useSmallImage picks card.smallImage over card.image.
        controller.StartCoroutine(
            LomWebHandler.GetTexture(useSmallImage ? card.smallImage : card.image, cardImageSprite)
        );

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        //调整位置大小
        rectTransform.localScale = new Vector3(scale, scale, 0);
        //设置排列顺序
        canvas.sortingOrder = sortingOrder;

        // A Button is always added and stored in the public field, but clicks open the info scene
        // only when clickable is true.
        button = this.gameObject.AddComponent<Button>();
        if (clickable)
        {
            button.onClick.AddListener(() => { displayCardInfo(); });
        }
        //被锁的卡片，添加一个“被锁定”的标记
        if (card.locked)
        {
            // Unlocked cards leave the label at whatever alpha the prefab gives it.
            cardLockedText.SetAlpha(1.0f);
        }
    }

    /// <summary>
    /// Opens CardInfoSceneController with the template id, the depositable flag, a callback and the
    /// card. A card whose id is Card.EMPTY_ID is first fetched as template details through CardDao,
    /// so in that case the scene is pushed only when that web transaction returns.
    /// </summary>
    private void displayCardInfo()
    {
        var sceneParams = new Dictionary<string, object>();
        // The info scene reports back with an int: 0 forwards true to callback, 1 re-syncs the
        // locked label with card.locked, and any other value is ignored.
        Action<int> b = delegate(int param)
        {
            if (param == 0)
            {
                callback(true);
            }
            else if (param == 1)
            {
                //卡片是否上锁．
                if (card.locked)
                {
                    cardLockedText.SetAlpha(1.0f);
                }
                else
                {
                    cardLockedText.SetAlpha(0.0f);
                }
            }
        };
        sceneParams.Add("depositable", depositable);
        sceneParams.Add("id", card.cardTemplate.id);
        sceneParams.Add("callback", b);

        if (card.id == Card.EMPTY_ID)
        {
            var trans = CardDao.getTemplateCardInfo(card.cardTemplate.id, cardDetail =>
            {
                sceneParams.Add("card", cardDetail);
                LomSceneManager.pushScene(controller, typeof(CardInfoSceneController), sceneParams, true);
            });
            LomWebHandler.handleWebTransaction(controller, trans);
        }
        else
        {
            sceneParams.Add("card", card);
            LomSceneManager.pushScene(controller, typeof(CardInfoSceneController), sceneParams, true);
        }
    }

    /// <summary>
    /// Shows another card's numbers in a highlight color without storing that card, so
    /// revertCardAttributes can restore the stored card's numbers and the normal color.
    /// </summary>
    public void updateCardAttributes(Card card)
    {
        hpText.text = card.hp.ToString();
        hpText.color = UiUtils.ColorFromHex(0xff5ad61eU);
        atkText.text = card.atk.ToString();
        atkText.color = UiUtils.ColorFromHex(0xff5ad61eU);
        levelText.text = card.level.ToString();
        levelText.color = UiUtils.ColorFromHex(0xff5ad61eU);
    }

    public void revertCardAttributes()
    {
        hpText.text = card.hp.ToString();
        hpText.color = UiUtils.ColorFromHex(0xffffe3b0U);
        atkText.text = card.atk.ToString();
        atkText.color = UiUtils.ColorFromHex(0xffffe3b0U);
        levelText.text = card.level.ToString();
        levelText.color = UiUtils.ColorFromHex(0xffffe3b0U);
    }

    public void setPosition(float x, float y)
    {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

        rectTransform.anchoredPosition = new Vector2(x, y);
    }

    private string getSpritePath(Race race)
    {
        switch (race)
        {
            case Race.Angel:
                return "Prefabs/card/common_card_frame_angel";
            case Race.Devil:
                return "Prefabs/card/common_card_frame_devil";
            case Race.Elf:
                return "Prefabs/card/common_card_frame_elf";
            case Race.Human:
                return "Prefabs/card/common_card_frame_human";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Uses integer division, (star + 1) / 2 + 1, so star 5 gives 3 + 1 = 4.
    /// </summary>
    private static int getMaxEvoTier(Card card)
    {
        return (card.star + 1) / 2 + 1;
    }

    /// <summary>
    /// Null until init has run.
    /// </summary>
    public Card Card { get { return card; } }
}
