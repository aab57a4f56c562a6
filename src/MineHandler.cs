/*
 * Lets the player act on a mine on the quest map. A mine the player may collect from goes to
 * gatherMine: their own personal diamond mine, or a non-personal mine held by their guild. Any
 * other mine is reloaded from the server, paired with the player's ambush status and shown in a
 * handling scene whose integer result can lead into attackMine. Both paths chain server
 * transactions and pushed scenes through callbacks. When a scene reports back, the mine's map
 * label is rewritten through refreshMineStatus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class MineHandler : QuestResultHandler {
	
	private QuestSceneController controller;
	
	private GameUserSession session;
	
	private SessionUser sessionUser;
	
	private LomTmxHandler lomTmxHandler;
	
	public MineHandler(QuestSceneController controller, LomTmxHandler lomTmxHandler) {
		this.controller = controller;
		this.lomTmxHandler = lomTmxHandler;
		this.session = GameUserSession.Instance;
		this.sessionUser = session.sessionUser;
	}
	
	public void handle(object resultEntity, Action finishedCallback) {
		GameMine currentMine = (GameMine)resultEntity;
		Guild currentGuild = session.guild;

		User mineUser = currentMine.owner;
		Guild mineGuild = mineUser.guild;
		MineType mineType = currentMine.type;
		// Personal diamond mines are matched by owner id, other types by guild id, which needs
		// both the player and the owner to have a guild. Example: a guild mine whose owner has no
		// guild never takes the gather path.
		if ((mineType == MineType.PersonalDiamond && mineUser.id == session.sessionUser.id)
		    || (currentGuild != null && mineType != MineType.PersonalDiamond && mineGuild != null && mineGuild.id == currentGuild.id))
		{
			gatherMine(currentMine, finishedCallback);
			return;
		}

		WebTransaction getMineTransaction = MineDao.getMine(currentMine.id, delegate(GameMine mine) {
				currentMine.update(mine);
				WebTransaction transaction = MineDao.predatorInfo(delegate(LomResponse<MinePredator> response) {
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					
					parameters.Add("mine", mine);
					parameters.Add("rechargeSprite", controller.rechargeSprite);
					// A predator-info status of 0 is passed on as the ambushing flag.
					parameters.Add("isAmbushing", response.status == 0);
					// Result 1 starts an attack, 3 shows the one-mine limit alert, and any other
					// value ends the interaction through finishedCallback. In every case the label
					// is refreshed first.
					Action<int> callback = delegate(int param) {
						refreshMineStatus(currentMine);
						if(param == 1) {
							// 开始battle
							if(currentGuild != null || currentMine.type == MineType.PersonalDiamond) {
								attackMine(currentMine, finishedCallback);
							} else {
								controller.Alert("你未加入公会，不能攻击占有此矿");
							}
							
						} else if(param == 3) {
							controller.Alert("你只能拥有一个矿场！");
						} else {
							finishedCallback();
						}
					};
					
					parameters.Add("callback", callback);
					
					LomSceneManager.pushScene(controller, typeof(MineHandlingSceneController), parameters, true);
				});
				LomWebHandler.handleWebTransaction(controller, transaction);
			}
		);
		LomWebHandler.handleWebTransaction(controller, getMineTransaction);
	}
	
	private void attackMine(GameMine mine, Action finishedCallback) {
		
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		
		parameters.Add("mine", mine);
		Action<User> callback = delegate(User mineOwner) {
			// A null owner from the attack scene ends the flow with no charge and no battle.
			if(mineOwner != null) {
				UserProperties userProps = session.userProperties;
				
				// Diamonds are only checked here and are taken after the battle, unless the player
				// retreats. Example: with a cost of 50 and 60 diamonds, a win or a loss leaves 10
				// and a retreat leaves 60.
				if(userProps.diamond >= ConfigDao.getInt(CostConstants.MINE_ATTACK_COST)) {
					
					WebTransaction transaction = PartyDao.userPartiesWebTransaction(mineOwner.id, delegate(PartyInfo partyInfo) {
						Dictionary<string, object> param = new Dictionary<string, object>();

						param.Add("rightPlayer", mineOwner);
						param.Add("rightPartyInfo", partyInfo);
						param.Add("battleType", BattleType.Mine);
						
						Action<int> paramCallback = delegate(int battleResult) {
							if(battleResult != BattleResult.STATUS_RETREAT) {
								userProps.diamond -= ConfigDao.getInt(CostConstants.MINE_ATTACK_COST);
							}
							if(battleResult == BattleResult.STATUS_WIN) {
								// On a win the local owner becomes a User built from the session.
								// Its leader is the first card of the first Main party and its
								// guild is the session guild.
								User user = new User();
								user.id = sessionUser.id;
								user.name = sessionUser.name;
								Card leaderCard = session.partyInfoData[QuestMode.Main].parties[0].partyCards[0];
								user.leader = leaderCard;
								
								user.guild = session.guild;
								
								mine.owner = user;
								refreshMineStatus(mine);
							}
							controller.refreshQuestResource();
							MusicManager.Instance.playMusic(MusicEnum.BIRD5);
							finishedCallback();
						};
						
						param.Add("callback", paramCallback);
						LomSceneManager.pushScene(controller, typeof(PreBattleSceneController), param, true);
					});
					LomWebHandler.handleWebTransaction(controller, transaction);
				} else {
					controller.Alert("你的钻石不够！");
					
				}

			}
		};
		
		parameters.Add("callback", callback);
		LomSceneManager.pushScene(controller, typeof(MineAttackSceneController), parameters, true);
	}
	
	
	/// <summary>
	/// Reloads the mine and the player's mine status before showing the gather scene. The scene's
	/// boolean result is ignored; closing always refreshes the label and calls finishedCallback.
	/// </summary>
	private void gatherMine(GameMine currentMine, Action finishedCallback) {
		WebTransaction getMineTransaction = MineDao.getMine(currentMine.id, delegate(GameMine mine) {
				currentMine.update(mine);                                                       
				WebTransaction transaction = MineDao.getUserStatus(delegate(UserMineStatus userMineStatus) {
					Dictionary<string, object> parameters = new Dictionary<string, object>();

					parameters.Add("mine", mine);
					parameters.Add("userMineStatus", userMineStatus);
					Action<bool> callback = delegate(bool param) {
						refreshMineStatus(currentMine);
						finishedCallback();
					};
					
					parameters.Add("callback", callback);
	
					LomSceneManager.pushScene(controller, typeof(MineGatherSceneController), parameters, true);
				});
				LomWebHandler.handleWebTransaction(controller, transaction);
			}
		);
		LomWebHandler.handleWebTransaction(controller, getMineTransaction);
	}

	private void refreshMineStatus(GameMine mine) {
		// Finds the mine's map object by its id under the Mine event group and writes the owner's
		// name into its first child Text.
		GameObject mineObj = lomTmxHandler.EventIdObjectMapping[QuestHeroStatus.Mine][mine.id];
		Text text = mineObj.GetComponentInChildren<Text>();
		text.text = mine.owner.name;
	}
}
