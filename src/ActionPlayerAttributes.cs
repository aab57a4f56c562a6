/*
 * Maps each ActionPlayer side to its display text. The static constructor fills the table once,
 * and For looks a side up. The Dictionary indexer throws KeyNotFoundException for a value that was
 * never registered.
 */
using System;
using System.Collections.Generic;

/**
 * 进攻方、被攻方枚举
 */
public enum ActionPlayer
{
    You,
    Opponent
}

/**
 * 进攻方、被攻方视图属性
 */
public class ActionPlayerAttributes {
	
    private static Dictionary<ActionPlayer, ActionPlayerAttributes> DATA = new Dictionary<ActionPlayer, ActionPlayerAttributes>();


    public String desc;

    static ActionPlayerAttributes()
    {
        init(ActionPlayer.You, "你");
        init(ActionPlayer.Opponent, "对方");
    }

    public ActionPlayerAttributes(String desc)
    {
        this.desc = desc;
    }

    private static void init(ActionPlayer item,String desc)
    {
        ActionPlayerAttributes record = new ActionPlayerAttributes(desc);
        DATA.Add(item, record);
    }

    public static ActionPlayerAttributes For(ActionPlayer item)
    {
        return DATA[item];
    }


}
