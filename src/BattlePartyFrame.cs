/*
 * Builds and animates one side's party panel in a battle screen. Create instantiates the prefab
 * and positions it, then init copies the party's stats and builds either the top layout (avatars,
 * red HP bar) or the bottom layout (card frames, green HP bar), as chosen by isTopFrame. The
 * isBottom flag set there later decides the directions and offsets of every animation. The
 * animating methods register modifier sequences on a ModifyableBehaviou of the card container, a
 * card, a combo icon or the attack text, so they return at once and report finished steps through
 * callbacks. Attack values, status icons and combo icons are kept in fields and maps so they can
 * be changed or removed later.
 */
using System;
using System.Collections.Generic;
using Ui;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class BattlePartyFrame : ModifyableBehaviou
{
    public static int WIDTH = 312;
    public static int HEIGHT = 150;

    /// <summary>
    /// Size passed to each bottom CardFrame.
    /// </summary>
    public static int CARD_WIDTH = 100;
    public static int CARD_HEIGHT = 150;

    /// <summary>
    /// Size and spacing unit of the top avatars; AVATAR_HEIGHT also places the top frame image at
    /// AVATAR_HEIGHT - 5 = 68.
    /// </summary>
    public static int AVATAR_WIDTH = 73;
    public static int AVATAR_HEIGHT = 73;

    /// <summary>
    /// Offsets for the hit shake in beenHit, doubled and added to the card container's current
    /// position; the first and last entries are zero, so the path ends where it began.
    /// </summary>
    private static readonly Vector2[] POINTS = {
        new Vector2(0, 0),
        new Vector2(-2, 2),
        new Vector2(0, 4),
        new Vector2(1, 4),
        new Vector2(2, 3),
        new Vector2(2, -3),
        new Vector2(1, -3),
        new Vector2(-2, 0),
        new Vector2(-2, 1),
        new Vector2(0, 1),
        new Vector2(1, 0),
        new Vector2(0, -1),
        new Vector2(-1, 0),
        new Vector2(0, 2),
        new Vector2(0, 0)
    };

    public GameObject cardContainer;

    /// <summary>
    /// Anchored position read in init, after Create has placed the object; exposed through getInitX
    /// and getInitY.
    /// </summary>
    float initX;
    float initY;

    /// <summary>
    /// Keyed by combo id; both frames skip duplicate ids.
    /// </summary>
    Dictionary<int, GameObject> comboSpriteMap = new Dictionary<int, GameObject>(); // <combo_id, sprite go>
    /// <summary>
    /// Indexed by party slot; a slot with a null card stays null here, and useSkill reads entries
    /// by the same index.
    /// </summary>
    GameObject[] cardSprites = new GameObject[4]; // <card_index, sprite go>
    /// <summary>
    /// Holds at most one icon per IconType; showIcon uses Count to place each new icon.
    /// </summary>
    Dictionary<IconType, GameObject> iconMap = new Dictionary<IconType, GameObject>(); // <IconType, sprite go>

    CommonStick hpBar;
    Text atkText;

    /// <summary>
    /// Changed at once by setAtk while the text is still animating; origAtk keeps the party's
    /// starting value for revertAtk and for picking the text colour.
    /// </summary>
    int atk; // 战力
    
    int origAtk; // 原始战力
    /// <summary>
    /// Set only through setDefence; beenHit removes the Defence icon when this is zero or below.
    /// </summary>
    int defence; // 防御
    int protection; // 通用防护
    int gearProtection; // 装备防护

    Party party;

    bool isDead;
    BaseSceneController controller;
    /// <summary>
    /// True for the bottom layout; flips the direction of the skill and attack moves and selects
    /// the icon positions.
    /// </summary>
    bool isBottom;

    bool prepared;

    public enum IconType
    {
        Defence, Attack, Confuse
    }

    /// <summary>
    /// Parents the instance before setting its position so the anchored position is relative to the
    /// container; init then reads that position back into initX and initY.
    /// </summary>
    public static BattlePartyFrame Create(BaseSceneController controller, GameObject container, float x, float y, Party party, bool isTopFrame)
    {
        GameObject go = CreateGameObject();

        BattlePartyFrame bpf = go.GetComponent<BattlePartyFrame>();
        RectTransform rectTransform = go.GetComponent<RectTransform>();

        go.transform.SetParent(container.transform);
        rectTransform.anchoredPosition = new Vector2(x, y);

        bpf.init(controller, party, isTopFrame);

        return bpf;
    }

    void init(BaseSceneController controller, Party party, bool isTopFrame)
    {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        this.controller = controller;
        this.party = party;

        this.initX = anchoredPosition.x;
        this.initY = anchoredPosition.y;

        this.atk = party.atk;
        this.origAtk = party.atk;
        this.protection = party.protection;
        this.gearProtection = party.gearProtection;

        // The bottom branch also lowers the card container to y 8, which becomes the rest y that
        // attack and beenHit start from.
        if (isTopFrame)
        {
            createTopFrame();
            createTopCard();
        }
        else
        {
            RectTransform ctr = cardContainer.GetComponent<RectTransform>();
            Vector2 ap = ctr.anchoredPosition;
            ctr.anchoredPosition = new Vector2(ap.x, 8.0f);

            isBottom = true;

            createBottomFrame();
            createBottomCard();
        }

        // Must follow the frame builders, which assign atkText; setAtk registers its number
        // animation on this component.
        atkText.gameObject.AddComponent<ModifyableBehaviou>();
    }

    static GameObject CreateGameObject()
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/battle/BattlePartyFrame"));
        return go;
    }

    void createBottomCard()
    {
        // Card x is 60 + 65·i by slot index, so an empty slot leaves a gap: slot 3 sits at x 255.
        float xGap = 60;

        for (int i = 0; i < party.partyCards.Length; i++)
        {
            Card card = party.partyCards[i];

            if (card == null)
            {
                continue;
            }

            CardFrame cf = CardFrame.Builder().
                setController(controller).
                setContainer(cardContainer).
                setX(xGap + 65 * i).
                setY(75).
                setWidth(CARD_WIDTH).
                setHeight(CARD_HEIGHT).
                setCard(card).
                setClickable(false).
                build();

            cardSprites[i] = cf.gameObject;
        }
    }

    void createTopCard()
    {
        float xGap = 0;
        // This local hides the initX field; avatars are centred from 10 + 73/2 = 46.5 and spaced
        // 73 apart, so slot 2 is at x 192.5, and skipped slots leave gaps.
        float initX = 10 + AVATAR_WIDTH * 0.5f;

        for (int i = 0; i < party.partyCards.Length; i++)
        {
            Card card = party.partyCards[i];

            if (card == null)
            {
                continue;
            }
            
            CardAvatar cf = CardAvatar.Create(controller,
                cardContainer,
                initX + (AVATAR_WIDTH + xGap) * i,
                AVATAR_HEIGHT * 0.5f,
                AVATAR_WIDTH,
                AVATAR_HEIGHT,
                card,
                false);

            cardSprites[i] = cf.gameObject;
        }
    }

    // 上方阵营
    void createTopFrame()
    {
        // The HP bar, attack text and combo icons are children of this image, so they sit relative
        // to it.
        GameObject frameSprite = ImageUtils.UIALBImageFromSprite("battle/battle_party_top", gameObject, 0, AVATAR_HEIGHT - 5);

        hpBar = CommonStick.Create(frameSprite, 156, 22, party.fullHp, CommonStick.CommonStickType.HpRed);
        hpBar.setValueImmediately(party.hp);

        atkText = UiUtils.createNormalText(frameSprite, 90, 58, party.atk.ToString());

        List<ComboSkill> comboSkills = party.comboSkills;
        // Combo icons start at x 166 and step 42 per icon added; skipped duplicates don't advance
        // x, so the third distinct combo lands at 250.
        int comboX = 166;

        if (comboSkills != null)
        {
            foreach (ComboSkill comboSkill in comboSkills)
            {
                if (!comboSpriteMap.ContainsKey(comboSkill.id))
                {
                    GameObject comboicon = LomImage.Create(controller, frameSprite, comboX, 58.5f, 38, 38, comboSkill.icon);
                    // useCombo and flashCombo register their animations on this component.
                    comboicon.AddComponent<ModifyableBehaviou>();
                    comboX += 42;

                    comboSpriteMap.Add(comboSkill.id, comboicon);
                }
            }
        }
    }

    // 下方阵营
    void createBottomFrame()
    {
        // Same layout as the top frame, but with a green bar, the image at the origin, and combo
        // icons starting one unit further right at 167.
        GameObject frameSprite = ImageUtils.UIALBImageFromSprite("battle/battle_party_bottom", gameObject, 0, 0);

        hpBar = CommonStick.Create(frameSprite, 158, 61, party.fullHp, CommonStick.CommonStickType.HpGreen);
        hpBar.setValueImmediately(party.hp);
        atkText = UiUtils.createNormalText(frameSprite, 88, 27, party.atk.ToString());

        List<ComboSkill> comboSkills = party.comboSkills;
        int comboX = 167;

        if (comboSkills != null)
        {
            foreach (ComboSkill comboSkill in comboSkills)
            {
                if (comboSpriteMap.ContainsKey(comboSkill.id))
                {
                    continue;
                }

                GameObject comboicon = LomImage.Create(controller, frameSprite, comboX, 26.5f, 38, 38, comboSkill.icon);
                comboicon.AddComponent<ModifyableBehaviou>();
                comboX += 42;

                comboSpriteMap.Add(comboSkill.id, comboicon);
            }
        }
    }

    public void removeComboSprite(int comboId)
    {
        // Indexing throws KeyNotFoundException for an id that was never added.
        GameObject.Destroy(comboSpriteMap[comboId]);
    }

    public void useSkill(int cardIndex, Action onFirstStepFinishedCallback, Action onFinishedCallback)
    {
        GameObject frame = cardSprites[cardIndex];
        RectTransform rectTransform = frame.GetComponent<RectTransform>();
        float x = rectTransform.anchoredPosition.x;
        float y = rectTransform.anchoredPosition.y;

        // Bottom cards move up 40 and top avatars move down 30; a bottom card at y 75 goes to 115
        // and back.
        float anotherY = isBottom ? y + 40.0f : y - 30.0f;

        GameObject fcsSprite = isBottom ? ImageUtils.UIImageFromSprite("battle/battle_card_skill_fcs") :
            ImageUtils.UIImageFromSprite("battle/battle_avatar_skill_fcs");
        fcsSprite.transform.SetParent(frame.transform);
        RectTransform rt = fcsSprite.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = new Vector2(0, 0);

        Vector3 scale = rectTransform.localScale;
        // The highlight is a child of the card and inherits its scale; inverting that scale keeps
        // the image at its own size, e.g. a card at scale 0.5 gives the highlight 2.0.
        rt.localScale = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1.0f);

        MoveModifier moveModifier = new MoveModifier(new Vector2(x, y), new Vector2(x, anotherY), 0.2f);
        MoveModifier reverseModifier = new MoveModifier(new Vector2(x, anotherY), new Vector2(x, y), 0.2f);

        ModifierListener ml1 = new ModifierListener()
        {
            OnModifierStarted = delegate(IModifier modifier)
            {
            },
            OnModifierFinished = delegate(IModifier modifier)
            {
                // Both callbacks are called without a null check, so callers must pass non-null
                // actions.
                onFirstStepFinishedCallback();
            }
        };

        moveModifier.AddModifierListener(ml1);

        ModifierListener ml2 = new ModifierListener()
        {
            OnModifierStarted = delegate(IModifier modifier)
            {
            },
            OnModifierFinished = delegate(IModifier modifier)
            {
                GameObject.Destroy(fcsSprite);
                onFinishedCallback();
            }
        };

        reverseModifier.AddModifierListener(ml2);

        // Move out for 0.2 s, hold 0.2 s, move back 0.2 s, then a 1.0 s tail; onFinishedCallback
        // fires when the move back ends, before that tail.
        IModifier[] modiferArr = {
            moveModifier,
            new DelayModifier(0.2f),
            reverseModifier,
            new DelayModifier(1.0f)
        };

        SequenceModifier sm = new SequenceModifier(null, null, modiferArr);

        // Top slots hold a CardAvatar and bottom slots a CardFrame, so one of the two lookups
        // finds the animation host.
        ModifyableBehaviou mb = frame.GetComponent<CardAvatar>();

        if (mb == null) 
        {
            mb = frame.GetComponent<CardFrame>();
        }

        mb.RegisterModifier(sm);
    }

    public void showIcon(IconType type)
    {
        if (iconMap.ContainsKey(type))
        {
            return;
        }

        // Icons are laid out in order of addition, 38 apart: the second icon shown goes to x 47, y
        // 152 on the bottom frame or x 51, y -52 on the top.
        int iconIndex = iconMap.Count;

        float x;
        float y;

        if (isBottom)
        {
            x = 9 + 38 * iconIndex;
            y = 152.0f;
        }
        else 
        {   // top
            x = 13 + 38 * iconIndex;
            y = -52.0f;
        }

        string spriteName = string.Empty;

        switch (type)
        {
            case IconType.Attack:
                spriteName = "battle/battle_icon_attack";
                break;

            case IconType.Confuse:
                spriteName = "battle/battle_icon_confuse";
                break;

            case IconType.Defence:
                spriteName = "battle/battle_icon_defence";
                break;

            default:
                
                break;
        }

        // The icons are children of the card container, so they move with it during the attack and
        // hit animations.
        GameObject sprite = ImageUtils.UIALBImageFromSprite(spriteName, cardContainer, x, y);
        iconMap.Add(type, sprite);
    }

    public void removeIcon(IconType type)
    {
        // Removing an absent type does nothing, so the cleanup at the end of an attack can call
        // this unconditionally.
        if (!iconMap.ContainsKey(type))
        {
            return;
        }

        GameObject sprite = iconMap[type];

        iconMap.Remove(type);
        GameObject.Destroy(sprite);
    }

    public void attack(Action upFinishedCallback, Action downFinishedCallback)
    {
        RectTransform rectTransform = cardContainer.GetComponent<RectTransform>();
        float x = rectTransform.anchoredPosition.x;
        float y = rectTransform.anchoredPosition.y;

        // deltaY is a relative lunge, while otherDeltaY is an absolute y for the recoil: bottom at
        // rest y 8 goes 8 → 121 → -12 → 8, top goes y → y-80 → y+15 → y.
        float deltaY = isBottom ? 113 : -80;
        float otherDeltaY = isBottom ? y - 20 : y + 15;

        MoveModifier mm = new MoveModifier(new Vector2(x, y), new Vector2(x, y + deltaY), 0.08f);

        ModifierListener ml1 = new ModifierListener()
        {
            OnModifierStarted = delegate(IModifier modifier)
            {
            },
            OnModifierFinished = delegate(IModifier modifier)
            {
                // Unlike in useSkill, both callbacks here may be null.
                if (upFinishedCallback != null)
                {
                    upFinishedCallback();
                }
            }
        };

        mm.AddModifierListener(ml1);

        MoveModifier mm2 = new MoveModifier(new Vector2(x, y + deltaY), new Vector2(x, otherDeltaY), 0.11f);

        MoveModifier mm3 = new MoveModifier(new Vector2(x, otherDeltaY), new Vector2(x, y), 0.11f);

        ModifierListener ml2 = new ModifierListener()
        {
            OnModifierStarted = delegate(IModifier modifier)
            {
            },
            OnModifierFinished = delegate(IModifier modifier)
            {
                // When the return move ends, the Attack and Confuse icons are cleared and the
                // attack value animates back to origAtk before the caller is told.
                removeIcon(IconType.Attack);
                removeIcon(IconType.Confuse);
                revertAtk();
                if (downFinishedCallback != null)
                {
                    downFinishedCallback();
                }
            }
        };

        mm3.AddModifierListener(ml2);

        // The whole sequence lasts 0.3 + 0.08 + 0.11 + 0.11 = 0.6 s.
        IModifier[] modiferArr = {
            new DelayModifier(0.3f),
            mm,
            mm2,
            mm3
        };

        SequenceModifier sm = new SequenceModifier(null, null, modiferArr);

        ModifyableBehaviou mb = cardContainer.GetComponent<ModifyableBehaviou>();
        mb.RegisterModifier(sm);
    }

    public void beenHit()
    {
        MovePath mp = new MovePath(POINTS.Length);

        RectTransform rectTransform = cardContainer.GetComponent<RectTransform>();
        float x = rectTransform.anchoredPosition.x;
        float y = rectTransform.anchoredPosition.y;

        float Ratio = 2.0f;

        foreach (Vector2 point in POINTS)
        {
            mp.To(new Vector2(x + point.x * Ratio, y + point.y * Ratio));
        }

        ModifyableBehaviou mb = cardContainer.GetComponent<ModifyableBehaviou>();
        // The shake runs for 0.4 s over 15 points; the Defence check below runs right away, not
        // after the shake.
        mb.RegisterModifier(new PathModifier(mp, null, 0.4f));

        if (this.getDefence() <= 0)
        {
            removeIcon(IconType.Defence);
        }
    }

    public void useCombo(int comboId)
    {
        GameObject sprite = comboSpriteMap[comboId];

        RectTransform rectTransform = sprite.GetComponent<RectTransform>();
        float initScale = rectTransform.localScale.x;

        // Grows to 1.8 times the starting x scale over 1 s, then fades to transparent over another
        // 1 s, because the sequence runs its steps one after another.
        ScaleModifier sm = new ScaleModifier(1.0f * initScale, 1.8f * initScale, 1.0f);
        AlphaModifier am = new AlphaModifier(1.0f, 0.0f, 1.0f);

        IModifier[] modiferArr = { sm, am };
        SequenceModifier sem = new SequenceModifier(null, null, modiferArr);
        sprite.GetComponent<ModifyableBehaviou>().RegisterModifier(sem);
    }

    public void flashCombo(int comboId)
    {
        GameObject sprite = comboSpriteMap[comboId];

        RectTransform rectTransform = sprite.GetComponent<RectTransform>();
        float initScale = rectTransform.localScale.x;

        // Bounces to 1.5, then 0.8, then 1.4, then back to 1.0 times the starting scale over 1.35
        // s in total, so the icon ends at its original size.
        ScaleModifier sm1 = new ScaleModifier(1.0f * initScale, 1.5f * initScale, 0.4f);
        ScaleModifier sm2 = new ScaleModifier(1.5f * initScale, 0.8f * initScale, 0.4f);
        ScaleModifier sm3 = new ScaleModifier(0.8f * initScale, 1.4f * initScale, 0.3f);
        ScaleModifier sm4 = new ScaleModifier(1.4f * initScale, 1.0f * initScale, 0.25f);

        IModifier[] modiferArr = { sm1, sm2, sm3, sm4 };
        SequenceModifier sem = new SequenceModifier(null, null, modiferArr);
        sprite.GetComponent<ModifyableBehaviou>().RegisterModifier(sem);
    }

    public int getAtk()
    {
        return this.atk;
    }

    public void setAtk(int atk)
    {
        // getAtk returns the new value at once, while the text counts up or down from the old
        // value over 0.5 s.
        NumberTextModifier ntm = new NumberTextModifier(this.atk, atk, 0.5f);

        ModifierListener ml = new ModifierListener()
        {
            OnModifierStarted = delegate(IModifier obj)
            {
            },
            OnModifierFinished = delegate(IModifier obj)
            {
                // The new value is compared with origAtk: with origAtk 100, setAtk(120) ends
                // green, setAtk(80) red and setAtk(100) white.
                if (atk == origAtk)
                {
                    atkText.color = new Color32(255, 255, 255, 255);
                }
                else if (atk > origAtk)
                {
                    atkText.color = new Color32(90, 214, 30, 255);
                }
                else if (atk < origAtk)
                {
                    atkText.color = new Color32(255, 0, 0, 255);
                }
            }
        };

        ntm.AddModifierListener(ml);
        this.atk = atk;

        atkText.gameObject.GetComponent<ModifyableBehaviou>().RegisterModifier(ntm);
    }

    public void revertAtk()
    {
        setAtk(this.origAtk);
    }

    public int getDefence()
    {
        return this.defence;
    }

    public void setDefence(int defence)
    {
        this.defence = defence;
    }

    public int getProtection()
    {
        return this.protection;
    }

    public int getGearProtection()
    {
        return this.gearProtection;
    }

    public bool IsDead
    {
        get
        {
            return this.isDead;
        }
        set
        {
            this.isDead = value;
        }
    }

    public CommonStick getHpBar()
    {
        return this.hpBar;
    }

    public void setHpBar(CommonStick hpBar)
    {
        this.hpBar = hpBar;
    }

    public int getHp()
    {
        // HP is stored only in the bar; its value is cast to int.
        return (int)this.hpBar.getValue();
    }

    public void setHp(int hp)
    {
        // Goes through setValue, unlike the setValueImmediately calls used when the frames are
        // built.
        this.hpBar.setValue(hp);
    }

    public float getInitX()
    {
        return this.initX;
    }

    public float getInitY()
    {
        return this.initY;
    }

    public bool IsBottom
    {
        get
        {
            return this.isBottom;
        }
    }

    public bool Prepared
    {
        get
        {
            return prepared;
        }
        set
        {
            this.prepared = value;
        }
    }

    public Party getParty()
    {
        return this.party;
    }
}
