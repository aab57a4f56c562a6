/*
 * Decides what happens when the player reaches a building area, choosing among three paths by
 * quest status and guild ownership. While resources are being shipped, only an area owned by the
 * session's own guild can be entered, after a finish-gather request and a confirmation scene; any
 * other area shows an alert. An area that already has a guild is entered directly. An unowned area
 * can be occupied when the session has a guild: the player confirms the configured resource cost,
 * then an occupy request's status picks between entering the area and an alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CLSCompliant(false)]
public class BuildingAreaHandler : QuestResultHandler
{
    private BaseSceneController controller;
    private GameUserSession session;

    public BuildingAreaHandler(BaseSceneController controller)
    {
        this.controller = controller;
        this.session = GameUserSession.Instance;
    }

    public void handle(object resultEntity, Action finishedCallback)
    {
        // The cast assumes the result entity is a BuildingArea; any other type throws
        // InvalidCastException here.
        BuildingArea area = (BuildingArea)resultEntity;
        Guild buildingAreaGuild = area.guild;
        Guild sessionGuild = session.guild;

        if (session.sessionUser.questStatus == QuestStatus.MineShipping)
        {
            // Guilds are compared by id, so two Guild instances for the same guild still match; a
            // null guild on either side fails the check.
            if (buildingAreaGuild != null && sessionGuild != null && buildingAreaGuild.id == sessionGuild.id)
            {
                WebTransaction transaction = MineDao.finishGather((LomResponse<UserMineStatus> response) =>
                {
                    Dictionary<string, object> gatherData = new Dictionary<string, object>();
                    gatherData.Add("response", response);

                    // The gather scene reports true to continue into the area; false ends the
                    // handler through finishedCallback instead.
                    Action<bool> gatherCallback = (isOk) =>
                    {
                        if (isOk)
                        {
                            enterBuildingArea();
                        }
                        else
                        {
                            finishedCallback.Invoke();
                        }
                    };
                    gatherData.Add("callback", gatherCallback);

                    LomSceneManager.pushScene(controller, typeof(MineGatherFinishShippingSceneController), gatherData, true);
                });

                LomWebHandler.handleWebTransaction(controller, transaction);
            }
            else
            {
                controller.Alert("资源运送途中，无法进入此城堡！");
            }
        }
        else if (buildingAreaGuild != null)
        {
            enterBuildingArea();
        }
        else
        {
            if (sessionGuild == null)
            {
                controller.Alert("只有公会会长才能占领此城堡！");
                return;
            }

            Dictionary<string, object> occupyResourceCostPack = new Dictionary<string, object>();

            occupyResourceCostPack.Add("msg", "占领该城堡需要花费如下资源");
            occupyResourceCostPack.Add("resourceCostPack", getOccupyResourceCost());

            // Runs when the resource-use scene closes: declining ends the handler at once, while
            // confirming sends the occupy request.
            Action<bool> callback = (confirmed) =>
            {
                if (confirmed)
                {
                    WebTransaction transaction = BuildingAreaDao.occupy((LomResponse<BuildingArea> response) =>
                    {
                        // Status 0 means the occupation succeeded and the area opens; statuses 1
                        // to 4 each show their own alert, and any other status shows nothing.
                        // finishedCallback runs after the switch for every status.
                        switch (response.status)
                        {
                            case 0: enterBuildingArea();
                                break;
                            case 1: controller.Alert("只有会长才能占领！");
                                break;
                            case 2: controller.Alert("这座城堡已被其他公会占领！");
                                break;
                            case 3: controller.Alert("资源不足！");
                                break;
                            case 4: controller.Alert("你的公会已经拥有一座城堡！");
                                break;
                        }
                        finishedCallback.Invoke();
                    });
                    LomWebHandler.handleWebTransaction(controller, transaction);
                }
                else
                {
                    finishedCallback.Invoke();
                }
            };

            occupyResourceCostPack.Add("callback", callback);
            LomSceneManager.pushScene(controller, typeof(GuildResourceUseSceneController), occupyResourceCostPack, true);
        }
    }

    /// <summary>
    /// Reads the four occupation costs from config into a fresh GuildStoreroom, so each call
    /// reflects the config values current at that moment.
    /// </summary>
    private GuildStoreroom getOccupyResourceCost()
    {
        GuildStoreroom st = new GuildStoreroom();

        int OCCUPY_WOOD = ConfigDao.getInt(GuildBuildingConstants.OCCUPY_WOOD);
        int OCCUPY_MINERAL = ConfigDao.getInt(GuildBuildingConstants.OCCUPY_MINERAL);
        int OCCUPY_CRYSTAL = ConfigDao.getInt(GuildBuildingConstants.OCCUPY_CRYSTAL);
        int OCCUPY_DIAMOND = ConfigDao.getInt(GuildBuildingConstants.OCCUPY_DIAMOND);

        st.wood = OCCUPY_WOOD;
        st.mineral = OCCUPY_MINERAL;
        st.crystal = OCCUPY_CRYSTAL;
        st.diamond = OCCUPY_DIAMOND;

        return st;
    }
    
    private void enterBuildingArea()
    {
		MusicManager.Instance.stopMusic();
		LomSceneManager.pushScene(controller, typeof(GuildBuildingSceneController));
		MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
    }
}
