using System;

/**
 * 炼金房中玩家可兑换的库存
 */
[Serializable]
public class UserGarrisonAlchemyInfo : BaseEntity
{
    public int dungeonKeyAmount;
    public int ticketAmount;
    public int gearMaterialAmount;
    public int summonCharmAmount;
}
