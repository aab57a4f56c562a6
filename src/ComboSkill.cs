using System;
using System.Collections.Generic;

/**
 * 组合技：指定的几张卡在同一队伍时生效
 */
[Serializable]
public class ComboSkill : BaseEntity
{
    public string name;

    /// <summary>
    /// Icon image uri, loaded with LomImage.
    /// </summary>
    public string icon;

    public List<SkillOperation> operations;

    /// <summary>
    /// The cards the combo needs; their id holds the template id.
    /// </summary>
    public List<Card> cards;
}
