/**
 * 封装派遣完之后，战胜兵王得到的商品信息
 */

public class GarrisonItem : BaseEntity
{

    /** TICKET = 0, STAMINA = 1, COIN = 2, COIN_BAG = 3, CARD = 4, SUMMON_CHARM = 5, SUMMON_STONE = 6, DIAMOND = 7, CONTINUOUS_WIN = 8, 
		PILE_OF_DIAMOND = 9 ,WOOD=10 ,MINERAL=11,CRYSTAL=12,GEAR_MATERIAL=13,DUNGEON_KEY=14,DUNGEON_NPC=15,DUNGEON_GEAR=16,
		ATK_HP=17,SPEED_UP=18,INVISIBILITY_POTION=19
	 **/

    public enum GarrisonRewardItem
    {	
		/// <summary>
		/// Declaration order fixes the numbers listed above, from Ticket = 0 to InvisibilityPotion
		/// = 19; adding or moving values shifts the server codes.
		/// </summary>
		Ticket,
		Stamina,
		Coin,
		CoinBag,
		Card,
		SummonCharm,
		SummonStone,
		Diamond,
		ContinuousWin,
		PileOfDiamond,
		Wood,Mineral,
		Crystal,
		GearMaterial,
		DungeonKey,
		DungeonNPC,
		DungeonGear,
		AtkHp,
		SpeedUp,
		InvisibilityPotion}
		;

    /**
	 * 随机获得的物品
	 */
    public GarrisonItem.GarrisonRewardItem item;
    /**
	 * 随机获得的物品数量
	 */
    public int amount;
    /**
	 * 如果获得的是卡牌，用这个属性封装
	 */
    public Card card;
}
