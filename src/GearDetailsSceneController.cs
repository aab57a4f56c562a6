/*
 * Reads the gear, a recyclable flag and a recycle callback from the scene params, and collects
 * (text, lit) lines for type, effects and set bonuses. The frame is then sized to the line count,
 * and the name, icon and lines are drawn. Set lines appear only when the gear's candidate is in a
 * set and "equipedGears" was passed. Each bonus is lit once the number of the set's candidates
 * found there reaches its piece count. Recycling asks for a confirm, calls the server, adds the
 * refund to local ore and then closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one gear on a GearDetailsFrame: name, icon, type and effects, and for a gear of a
/// set the set's piece bonuses, lit when the owner's equipped gears ("equipedGears", by candidate
/// id) reach the piece count. A recyclable gear can be melted back into ore.
/// </summary>
[System.CLSCompliant(false)]
public class GearDetailsSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float GRID_SIZE = 150;
    private static readonly float TEXT_LEFT = 205;
    private static readonly float LINE_HEIGHT = 34;

    /// <summary>
    /// RaceHp and RaceAtk reuse the HP and ATK words, because the party name already gives the
    /// race; effectText throws KeyNotFoundException for a type missing here.
    /// </summary>
    private static readonly Dictionary<GearEffectType, string> EFFECT_NAMES = new Dictionary<GearEffectType, string>
    {
        { GearEffectType.HP, "生命" },
        { GearEffectType.ATK, "攻击" },
        { GearEffectType.Defence, "防御" },
        { GearEffectType.AmountSummonCharm, "召唤符获得量" },
        { GearEffectType.AmountCoin, "金币获得量" },
        { GearEffectType.AmountArenaTicket, "竞技场门票获得量" },
        { GearEffectType.AmountArenaMight, "竞技场力量获得量" },
        { GearEffectType.StaminaLimit, "精力上限" },
        { GearEffectType.AntiRevival, "抵抗复活" },
        { GearEffectType.RaceHp, "生命" },
        { GearEffectType.RaceAtk, "攻击" },
        { GearEffectType.SkillEffect, "技能效果" }
    };

    private static readonly Dictionary<GearApplyParty, string> PARTY_NAMES = new Dictionary<GearApplyParty, string>
    {
        { GearApplyParty.Self, "本方团队" },
        { GearApplyParty.Opponent, "敌方团队" },
        { GearApplyParty.SelfHuman, "本方人类" },
        { GearApplyParty.SelfElf, "本方精灵" },
        { GearApplyParty.SelfAngel, "本方天使" },
        { GearApplyParty.SelfDevil, "本方恶魔" },
        { GearApplyParty.OpponentHuman, "敌方人类" },
        { GearApplyParty.OpponentElf, "敌方精灵" },
        { GearApplyParty.OpponentAngel, "敌方天使" },
        { GearApplyParty.OpponentDevil, "敌方恶魔" }
    };

    private Gear gear;
    private bool recyclable;
    private System.Action<bool> recycleCallback;

    private void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        gear = (Gear)sceneParams["gear"];
        // The cast throws unless every caller passes "recyclable", even when it is false.
        recyclable = (bool)sceneParams["recyclable"];
        recycleCallback = (System.Action<bool>)sceneParams["recycleCallback"];

        // Lines are (text, lit); the set part is left out when the gear is in no set, and the
        // callers pass no "equipedGears" for another user's gear outside a set.
        List<KeyValuePair<string, bool>> lines = new List<KeyValuePair<string, bool>>();
        lines.Add(new KeyValuePair<string, bool>("类型：" + GearTypeAttributes.For(gear.gearType).desc, true));
        foreach (GearEffect effect in gear.effects)
        {
            lines.Add(new KeyValuePair<string, bool>(effectText(effect), true));
        }
        // A null result means the candidate is in no set, and then no set lines are added.
        GearSetContainer gearSet = GearSetDao.getGearSet(gear.gearCandidate.id);
        if (gearSet != null && sceneParams.ContainsKey("equipedGears"))
        {
            // The outer keys are candidate ids, so the count below is how many of this set's
            // candidates the owner has equipped.
            Dictionary<int, Dictionary<int, Gear>> equipedGears = (Dictionary<int, Dictionary<int, Gear>>)sceneParams["equipedGears"];
            int equipedCount = 0;
            foreach (GearCandidate candidate in gearSet.candidates)
            {
                if (equipedGears.ContainsKey(candidate.id))
                {
                    equipedCount++;
                }
            }
            lines.Add(new KeyValuePair<string, bool>(string.Format("套装：{0}（{1}/{2}）", gearSet.name, equipedCount, gearSet.candidates.Count), true));
            // Piece bonuses are keyed by SUBSET_KF with the piece count, e.g. "2件套".
            for (int count = 1; count <= gearSet.candidates.Count; count++)
            {
                string key = string.Format(GearSetContainer.SUBSET_KF, count);
                // Piece counts with no bonus defined are skipped.
                if (gearSet.gearSubSetEffects.ContainsKey(key))
                {
                    List<string> texts = new List<string>();
                    foreach (GearEffect effect in gearSet.gearSubSetEffects[key])
                    {
                        texts.Add(effectText(effect));
                    }
                    // Lit only once enough pieces are equipped; e.g. in a set of 4 with 2
                    // equipped, a "2件套" line is lit and a "4件套" line is shown unlit.
                    lines.Add(new KeyValuePair<string, bool>(key + "：" + string.Join("，", texts.ToArray()), equipedCount >= count));
                }
            }
        }

        // Height grows by one line height per line; e.g. 5 lines give 320 + 34 × 5 = 490.
        GearDetailsFrame frame = GearDetailsFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, 320 + LINE_HEIGHT * lines.Count);
        float width = GearDetailsFrame.WIDTH;
        float top = frame.height;

        Text nameText = UiUtils.createNormalText(frame.gameObject, width * 0.5f, top - 70, gear.name);
        nameText.fontSize = 34;
        nameText.color = UiUtils.ColorFromHex(0xfffab103);

        GearSprite.Create(this, frame.gameObject, 110, top - 230, GRID_SIZE, gear);

        // Lines start 160 below the top and step down 34 each, one row per entry in lines.
        float y = top - 160;
        foreach (KeyValuePair<string, bool> line in lines)
        {
            // A 450-wide box centred at TEXT_LEFT + 225 has its left edge at TEXT_LEFT, which the
            // left-middle alignment below keeps.
            Text text = UiUtils.createNormalText(frame.gameObject, TEXT_LEFT + 225, y, 450, 30, line.Key);
            text.fontSize = 24;
            text.color = UiUtils.ColorFromHex(line.Value ? 0xfff8d874 : 0xff8c8c8c);
            text.alignment = TextAnchor.MiddleLeft;
            UiUtils.leftMiddleAlignText(text, TEXT_LEFT);
            y -= LINE_HEIGHT;
        }

        if (recyclable)
        {
            Button recycleButton = UiUtils.createButton(frame.gameObject, width * 0.5f, 60, "回收");
            recycleButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
                recycle();
            });
        }

        frame.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
        });
    }

    /// <summary>
    /// e.g. "本方人类攻击+5%".
    /// </summary>
    private static string effectText(GearEffect effect)
    {
        // A negative sign prints "-" and any other prints "+"; point is written as it is, followed
        // by "%".
        return string.Format("{0}{1}{2}{3}%", PARTY_NAMES[effect.applyParty], EFFECT_NAMES[effect.effectType],
            effect.sign < 0 ? "-" : "+", effect.point);
    }

    /// <summary>
    /// After a confirm, the gear is recycled on the server and the configured refund is added to
    /// the local ore; the caller's recycleCallback gets true only then.
    /// </summary>
    private void recycle()
    {
        // Read once before the confirm, so the message and the ore added afterwards use the same
        // refund.
        int refund = ConfigDao.getInt(CostConstants.GEAR_RECYCLE_REFUND);
        Confirm("回收装备", string.Format("回收{0}可以获得{1}秘矿，确定要回收吗？", gear.name, refund), confirmed =>
        {
            if (!confirmed)
            {
                return;
            }
            WebTransaction transaction = GearDao.recycle(gear.id, response =>
            {
                // Status 0 means success; only then is local ore raised and the callback told, and
                // any other status shows an alert and keeps this scene.
                if (response.status == 0)
                {
                    GameUserSession.Instance.userStoreroom.gearMaterial += refund;
                    // This scene is popped before the caller's callback runs.
                    SceneBack();
                    recycleCallback(true);
                }
                else
                {
                    Alert("出错了！");
                }
            });
            LomWebHandler.handleWebTransaction(this, transaction);
        });
    }
}
