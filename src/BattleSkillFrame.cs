/*
 * Instantiates the battle skill frame prefab, attaches it to a container and returns it, leaving
 * its two text fields for callers to fill.
 */
using System;
using Ui;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class BattleSkillFrame : ModifyableBehaviou
{
    public Text skillText;
    public Text skillEffectText;

    public static BattleSkillFrame Create(GameObject container)
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/battle/BattleSkillFrame"));
        BattleSkillFrame frame = go.GetComponent<BattleSkillFrame>();
        RectTransform rt = go.GetComponent<RectTransform>();
        // The anchored position is read before SetParent and written back afterwards, so the
        // prefab's own position survives the reparenting.
        Vector2 vec = rt.anchoredPosition;

        frame.transform.SetParent(container.transform);
        rt.anchoredPosition = vec;

        return frame;
    }
}
