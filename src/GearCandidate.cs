using System;

/**
 * 装备原型：同一原型打造出的装备属于同一套装
 */
[Serializable]
public class GearCandidate : BaseEntity
{
}
