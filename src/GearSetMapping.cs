using System;

/**
 * 套装与装备原型的对应，id 是装备原型的 id
 */
[Serializable]
public class GearSetMapping : BaseEntity
{
}
