/*
 * Handles a dungeon gate on the quest map. While resources are being shipped it only shows an
 * alert; otherwise it opens a confirmation scene. On confirm it spends the gate's free entry or a
 * dungeon key, or falls back to a key scene, before entering. Entry is a server request: success
 * changes the hero status and plays a teleport, and only when the teleport ends does the mode
 * switch and the dungeon scene open.
 */
using System;
using System.Collections.Generic;

[CLSCompliant(false)]
public class DungeonGateHandler : QuestResultHandler {
	
	private QuestSceneController controller;
	
	private GameUserSession session;
	
	public DungeonGateHandler(QuestSceneController controller) {
		this.controller = controller;
		this.session = GameUserSession.Instance;
	}

	public void handle(object resultEntity, Action finishedCallback) {
		if(session.sessionUser.questStatus == QuestStatus.MineShipping) {
			controller.Alert("资源运送途中，无法进入此门！");
			return;
		}
		QuestTreasureData questData = (QuestTreasureData)resultEntity;
		
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		
		Action<bool> callback = delegate(bool confirmed) {
			// A declined confirmation does nothing. The free entry is always tried before the key
			// count.
			if(confirmed) {
				// 打开的是限时副本，开启过一次后就不能用关卡钥匙开启了
				if(questData.dongeonFree) {
					// 不需要钥匙进入，修改当前门的状态
					questData.dongeonFree = false;
					doEnterDungeon();
				} else {
					UserStoreroom userStoreroom = session.userStoreroom;
					if(userStoreroom.dungeonKey > 0) {
						// The key is taken from the local storeroom count before doEnterDungeon
						// sends its request, not after the server answers.
						userStoreroom.dungeonKey--;
						doEnterDungeon();
					} else {
						// 打开充值界面
						Dictionary<string, object> param = new Dictionary<string, object>();
						
						param.Add("rechargeSprite", controller.rechargeSprite);
						// Entry from the key scene happens only when it reports true, and the
						// diamond display is refreshed first.
						Action<bool> paramCallback = delegate(bool isOk) {
							if(isOk) {
								controller.rechargeSprite.refreshDiamond();
								doEnterDungeon();
							}
						};
						
						param.Add("callback", paramCallback);
						LomSceneManager.pushScene(controller, typeof(UseDungeonKeySceneController), param, true);
					}
				}
			}
		};
		parameters.Add("callback", callback);
		parameters.Add("questTreasureData", questData);
		LomSceneManager.pushScene(controller, typeof(EnterDungeonSceneController), parameters, true);
	}
	
	private void doEnterDungeon() {
		WebTransaction transaction = DungeonDao.enter(delegate(bool isServerOk) {
			if(isServerOk) {
				controller.changeHeroStatus(QuestHeroStatus.Started);
				controller.Player.teleport(delegate {
					// Quest mode becomes Dungeon only inside the teleport callback, so it changes
					// after the effect ends and right before the dungeon scene is pushed.
					session.sessionUser.questMode = QuestMode.Dungeon;
					LomSceneManager.pushScene(controller, typeof(DungeonSceneController));
				});
			}
		});
		LomWebHandler.handleWebTransaction(controller, transaction);
	}
}
