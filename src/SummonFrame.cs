/*
 * Shows one summon option with its title, cost and currency icon, for one of seven summon types.
 * Create instantiates the prefab, and init sets the cost from configuration by type.
 * refreshSummonType later checks the player's charms or stones and may switch a charm or stone
 * frame to its diamond counterpart, replacing the icon and cost. CurrentSummonType returns the
 * type in effect after such a switch, and getSummmonTypeNumber maps a type to a fixed number from
 * a static table.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
[CLSCompliant(false)]
public class SummonFrame : MonoBehaviour {
    public enum SummonType {
        BasicSummonCharm,
        BasicDiamond,
        HeroSummonStone, 
        HeroDiamond,
        Champion,
        EpicSummonStone,
        EpicDiamond
    }
    
    /// <summary>
    /// Filled once in the static constructor, with an entry for each of the seven SummonType
    /// values.
    /// </summary>
    private static readonly Dictionary<SummonType, int> summonTypeNumberMap;
	
	public Text titleText;
	
	public Text subTitleText;
	
	public Text descText;
	
	public Button summonButton;
	
	public Text summonCostText;
	
	public GameObject star3;
	
	public GameObject star4;
	
	private SummonType currentSummonType;
	
	private GameObject costIcon;
	
	static SummonFrame() 
    {
        summonTypeNumberMap = new Dictionary<SummonType, int>();
        summonTypeNumberMap.Add(SummonType.BasicDiamond, 7);
        summonTypeNumberMap.Add(SummonType.BasicSummonCharm, 6);
        
        summonTypeNumberMap.Add(SummonType.HeroDiamond, 3);
        summonTypeNumberMap.Add(SummonType.HeroSummonStone, 2);
        
        summonTypeNumberMap.Add(SummonType.Champion, 5);
        
        summonTypeNumberMap.Add(SummonType.EpicDiamond, 9);
        summonTypeNumberMap.Add(SummonType.EpicSummonStone, 8);
    }
    
    public SummonFrame() 
    {
	}
	
	public static SummonFrame Create(string title, SummonType type) 
    {
		GameObject gameObject = CreateGameObject();
		SummonFrame frame = gameObject.GetComponent<SummonFrame>();
		frame.init(title, type);
		return frame;
	}
	
	private static GameObject CreateGameObject() {
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/summon/SummonFrame"));
		return gameObject;
	}
	
	private void init(string title, SummonType type) {
		titleText.text = title;
		currentSummonType = type;
		// Stays 1 only if the type matches none of the cases below.
		int cost = 1;
		switch(type) {
			case SummonType.BasicDiamond:
				costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
				cost = ConfigDao.getInt(CostConstants.BASIC_SUMMON_DIAMOND_COST);
				break;
			case SummonType.BasicSummonCharm:
				costIcon = ImageUtils.UIImageFromSprite("common/common_summon_charm", summonButton.gameObject, 45, 30.5f);
				cost = ConfigDao.getInt(CostConstants.BASIC_SUMMON_COST);
				break;
			case SummonType.HeroDiamond:
				costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
				cost = ConfigDao.getInt(CostConstants.HERO_SUMMON_DIAMOND_COST);
				break;
			case SummonType.HeroSummonStone:
				costIcon = ImageUtils.UIImageFromSprite("common/common_summon_stone", summonButton.gameObject, 45, 30.5f);
				cost = ConfigDao.getInt(CostConstants.HERO_SUMMON_STONE_COST);
				break;
			case SummonType.Champion:
				costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
				// Champion costs ten times the hero diamond cost: a configured 30 shows as 300.
				cost = ConfigDao.getInt(CostConstants.HERO_SUMMON_DIAMOND_COST) * 10;
				break;
            case SummonType.EpicDiamond:
                costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
                cost = ConfigDao.getInt(CostConstants.HERO_SUMMON_DIAMOND_COST);
                break;
            case SummonType.EpicSummonStone:
                costIcon = ImageUtils.UIImageFromSprite("common/common_summon_stone", summonButton.gameObject, 45, 30.5f);
                cost = ConfigDao.getInt(CostConstants.HERO_SUMMON_STONE_COST);
                break;
		}
		
		summonCostText.text = cost.ToString();
		// Every type except the two basic ones shows star3, hides star4 and gets the subtitle.
		if(type != SummonType.BasicDiamond && type != SummonType.BasicSummonCharm) {
			UiUtils.SetAlpha(this.star3, 1);
			UiUtils.SetAlpha(this.star4, 0);
			subTitleText.text = "星以上";
		}
	}
	
	public void refreshSummonType() {
		// Only the charm and stone types are checked, so a frame on a diamond type is left as it
		// is. No code here switches back from diamond, so once switched the frame keeps the
		// diamond type.
		if(currentSummonType == SummonType.BasicSummonCharm) {
			refreshBasicSummonButton();
		} else if(currentSummonType == SummonType.HeroSummonStone) {
			refreshHeroSummonButton();
        } else if (currentSummonType == SummonType.EpicSummonStone)
        {
            refreshEpicSummonButton();
        }
    }
	
	private void refreshBasicSummonButton() {
		GameUserSession session = GameUserSession.Instance;
		
		UserProperties userProps = session.userProperties;
		
		int maxCardNumber = ConfigDao.getInt(CardConstants.CARDS_LIMITED);
		
		// The number of basic summons the charms pay for, by integer division. Zero means the
		// charms cannot pay for even one.
		int currentSummonNumber = userProps.summonCharm / ConfigDao.getInt(CostConstants.BASIC_SUMMON_COST);
		
		string cost = string.Empty;
		if(currentSummonNumber == 0) {
			currentSummonType = SummonType.BasicDiamond;
			cost = ConfigDao.getInt(CostConstants.BASIC_SUMMON_DIAMOND_COST).ToString();
			
			// 换icon
			GameObject.Destroy(costIcon);
			// The old icon is destroyed before the diamond icon is created, so only one icon sits
			// on the button.
			costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
			
		} else {
			// The count is capped at 10, then at the free card slots, but a full card list still
			// shows the cost of one summon. Example: 25 charms at a cost of 2 give 12, capped to
			// 10. With 95 of 100 cards, 95 + 10 > 100, so 5 summons cost 10.
			if(currentSummonNumber > 10) {
				currentSummonNumber = 10;
			}
			if(session.cardsData[QuestMode.Main].Count == maxCardNumber) {
				currentSummonNumber = 1;
			} else if(session.cardsData[QuestMode.Main].Count + currentSummonNumber > maxCardNumber) {
				currentSummonNumber = maxCardNumber - session.cardsData[QuestMode.Main].Count;
			}
			cost = (ConfigDao.getInt(CostConstants.BASIC_SUMMON_COST) * currentSummonNumber).ToString();
		}
		
		summonCostText.text = cost;
	}
	
	private void refreshHeroSummonButton() {
		GameUserSession session = GameUserSession.Instance;
		
		UserProperties userProps = session.userProperties;
		
		// When the stones are enough nothing changes, and the stone cost set in init stays.
		bool fullSummonStone = userProps.summonStone >= ConfigDao.getInt(CostConstants.HERO_SUMMON_STONE_COST);
		if(!fullSummonStone) {
			currentSummonType = SummonType.HeroDiamond;
			
			// 换icon
			GameObject.Destroy(costIcon);
			costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
			
			summonCostText.text = ConfigDao.getInt(CostConstants.HERO_SUMMON_DIAMOND_COST).ToString();
		}
	}
    
    private void refreshEpicSummonButton() {
        GameUserSession session = GameUserSession.Instance;
		
		UserProperties userProps = session.userProperties;
		
		// Epic stones are checked against the hero stone cost, the same cost init shows for
		// EpicSummonStone.
		bool fullSummonStone = userProps.summonStone >= ConfigDao.getInt(CostConstants.HERO_SUMMON_STONE_COST);
		if(!fullSummonStone) {
			currentSummonType = SummonType.EpicDiamond;
			
			// 换icon
			GameObject.Destroy(costIcon);
			costIcon = ImageUtils.UIImageFromSprite("common/common_diamond", summonButton.gameObject, 45, 30.5f);
			
			summonCostText.text = ConfigDao.getInt(CostConstants.HERO_SUMMON_DIAMOND_COST).ToString();
		}
    }
	
	public SummonType CurrentSummonType {
		get {
			return currentSummonType;
		}
	}
	
	public int getSummmonTypeNumber(SummonType summonType) {
		// Every defined SummonType has an entry. An undefined value cast to the enum makes the
		// indexer throw KeyNotFoundException.
		return summonTypeNumberMap[summonType];
	}
	
	
}
