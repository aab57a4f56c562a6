/*
 * Builds two registries once, in the static constructor, keyed by a scene controller type's simple
 * name: the WebRQ requests each scene needs and, for four scenes, prebuilt WebTransaction objects.
 * Scenes read them back by Type through GetSceneRqs and GetSceneWebTransactions. One red-envelope
 * check object is shared by the lists, and each transaction is built once and returned on every
 * lookup. Query parameters named with AddParamKey are filled in later by LomWebHandler.GetText
 * from the caller's parameter dictionary.
 */
using System;
using System.Collections.Generic;

public class LomSceneWebRQDef
{
    /// <summary>
    /// Maps scene name to request list. Dictionary.Add throws on a repeated key, so each scene may
    /// be registered only once.
    /// </summary>
    private static Dictionary<String, List<WebRQ>> networkRqs = new Dictionary<String, List<WebRQ>>();

    /// <summary>
    /// Maps scene name to transaction list; AddWebTransaction appends to it and allows several
    /// transactions per scene.
    /// </summary>
    private static Dictionary<String, List<WebTransaction>> sceneWebTransactions = new Dictionary<String, List<WebTransaction>>();

    /// <summary>
    /// Runs once, before the first use of any member, so the Dao factory calls below run at class
    /// initialization rather than when a scene opens.
    /// </summary>
    static LomSceneWebRQDef()
    {
        // 通用接口
        WebRQ checkRedEnvelopeWebRQ = new WebRQ {
            Key = "checkRedEnvelope",
            Url = "/redEnvelope/check"
        };

        // The same checkRedEnvelopeWebRQ instance goes into every list except the QuestEnemy and
        // CardInfo ones, so editing it affects all those scenes.
        List<WebRQ> mainRqList = new List<WebRQ>();
        WebRQ unreadMailWebRQ = new WebRQ {
            Url = "/mail/unread-size"
        };
        mainRqList.Add(unreadMailWebRQ);
        mainRqList.Add(checkRedEnvelopeWebRQ);
        // Keys use Type.Name, the name without namespace, matching the lookup in GetSceneRqs.
        networkRqs.Add(typeof(MainSceneController).Name, mainRqList);

        //寄存屋
        List<WebRQ> storageSceneRqList = new List<WebRQ>();
        WebRQ listStorageWebRQ = new WebRQ {
            Url = "/user-storeroom/get"
        };
        storageSceneRqList.Add(listStorageWebRQ);
        storageSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(StoreroomSceneController).Name, storageSceneRqList);
        // Built once here; every StoreroomSceneController lookup gets this same transaction
        // object.
        WebTransaction refreshUserStorage = UserDao.refreshUserStoreroomWebTransaction();
        AddWebTransaction(typeof(StoreroomSceneController).Name, refreshUserStorage);

        // 商店/任务/图鉴
        List<WebRQ> questSceneRqList = new List<WebRQ>();
        WebRQ questDataWebRQ = new WebRQ {
            Url = "/quest/quest-data"
        };
        WebRQ guildDailyTaskWebRQ = new WebRQ {
            Key = "guildDailyTask",
            Url = "/task/get-guild-daily-task"
        };
        questSceneRqList.Add(questDataWebRQ);
        questSceneRqList.Add(guildDailyTaskWebRQ);
        questSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(QuestSceneController).Name, questSceneRqList);

        //宝具精炼商店
        List<WebRQ> gearMakeListSceneRqList = new List<WebRQ>();
        gearMakeListSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(GearMakeListSceneController).Name, gearMakeListSceneRqList);

        // 顶部菜单-联盟页面
        List<WebRQ> guildSceneRqList = new List<WebRQ>();
        guildSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(GuildSceneController).Name, guildSceneRqList);
        // Built with a null argument, as in AccountUtils.login; the same object is returned on
        // every GuildSceneController lookup.
        WebTransaction guildJson = GuildDao.userGuildWebTransaction(null);
        AddWebTransaction(typeof(GuildSceneController).Name, guildJson);

        // 英灵殿
        List<WebRQ> arenaListSceneRqList = new List<WebRQ>();
        WebRQ arenaListStartedWebRQ = new WebRQ {
            Url = "/arena/list-started"
        };
        arenaListSceneRqList.Add(arenaListStartedWebRQ);
        arenaListSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(ArenaListSceneController).Name, arenaListSceneRqList);

        // 英灵殿战斗界面
        List<WebRQ> arenaSceneRqList = new List<WebRQ>();
        WebRQ userArenaInfo = new WebRQ {
            Key = "userArenaInfo",
            Url = "/arena/enter"
        };
        // Marks id as a query parameter. GetText appends it using the value under "id" in the
        // caller's rqParams: for example, rqParams {id: 7} gives the game base URL plus
        // /arena/enter?id=7. If id is missing, the URL ends in /arena/enter?id= with no value.
        userArenaInfo.AddParamKey("id");
        WebRQ continuousWinWebRQ = new WebRQ {
            Key = "continuousWin",
            Url = "/arena/gcw"
        };
        arenaSceneRqList.Add(userArenaInfo);
        arenaSceneRqList.Add(continuousWinWebRQ);
        arenaSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(ArenaSceneController).Name, arenaSceneRqList);

        // 任务敌人信息
        List<WebRQ> questEnemySceneRqList = new List<WebRQ>();
        WebRQ getUserPartiesWebRQ = new WebRQ {
            Url = "/party/user-parties.action"
        };
        // The same id rule applies here: rqParams {id: 3} gives /party/user-parties.action?id=3.
        getUserPartiesWebRQ.AddParamKey("id");
        questEnemySceneRqList.Add(getUserPartiesWebRQ);
        networkRqs.Add(typeof(QuestEnemySceneController).Name, questEnemySceneRqList);

        // 召唤界面
        List<WebRQ> summonSceneRqList = new List<WebRQ>();
        WebRQ getSummonWebRQ = new WebRQ {
            Url = "/summon-activity/get"
        };
        summonSceneRqList.Add(getSummonWebRQ);
        summonSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(SummonSceneController).Name, summonSceneRqList);
        // The mercenary camp below builds a second, separate instance from the same factory, so
        // the two scenes do not share this object.
        WebTransaction refreshUserProperties = UserDao.refreshUserPropertiesWebTransaction();
        AddWebTransaction(typeof(SummonSceneController).Name, refreshUserProperties);

        // 邮件页面
        List<WebRQ> mailSceneRqList = new List<WebRQ>();
        // This is a separate WebRQ with the same URL as the main scene's unread-mail request, so
        // editing one leaves the other unchanged.
        WebRQ unreadMailRQ = new WebRQ {
            Url = "/mail/unread-size"
        };
        mailSceneRqList.Add(unreadMailRQ);
        mailSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(MailSceneController).Name, mailSceneRqList);

        // 联盟建筑界面
        List<WebRQ> guildBuildingSceneRqList = new List<WebRQ>();
        WebRQ enterTownWebRQ = new WebRQ {
            Url = "/guild-building/enter-town"
        };
        // No two requests in this list or the dungeon list share a Key. The first request in each
        // list leaves Key unset, and the others use data2, data3 and checkRedEnvelope.
        WebRQ getGarrisonDataWebRQ = new WebRQ {
            Key = "data2",
            Url = "/garrison/user-info"
        };
        guildBuildingSceneRqList.Add(enterTownWebRQ);
        guildBuildingSceneRqList.Add(getGarrisonDataWebRQ);
        guildBuildingSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(GuildBuildingSceneController).Name, guildBuildingSceneRqList);

        // 副本界面
        List<WebRQ> dungeonSceneRqList = new List<WebRQ>();
        WebRQ getDungeonQuestDataWebRQ = new WebRQ {
            Url = "/dungeon/quest-data"
        };
        WebRQ getDungeonCardsWebRQ = new WebRQ {
            Key = "data2",
            Url = "/dungeon/cards"
        };
        WebRQ getDungeonPartiesWebRQ = new WebRQ {
            Key = "data3",
            Url = "/dungeon/parties"
        };
        dungeonSceneRqList.Add(getDungeonQuestDataWebRQ);
        dungeonSceneRqList.Add(getDungeonCardsWebRQ);
        dungeonSceneRqList.Add(getDungeonPartiesWebRQ);
        dungeonSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(DungeonSceneController).Name, dungeonSceneRqList);

        // 佣兵营地
        List<WebRQ> mercenaryCampSceneRqList = new List<WebRQ>();
        WebRQ itemWebRQ = new WebRQ {
            Url = "/mercamp/list"
        };
        mercenaryCampSceneRqList.Add(itemWebRQ);
        mercenaryCampSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(MercenaryCampSceneController).Name, mercenaryCampSceneRqList);
        WebTransaction refreshMercenaryCampUserProperties = UserDao.refreshUserPropertiesWebTransaction();
        AddWebTransaction(typeof(MercenaryCampSceneController).Name, refreshMercenaryCampUserProperties);

        // 卡片信息
        List<WebRQ> cardInfoRqList = new List<WebRQ>();
        WebRQ combosWebRQ = new WebRQ {
            Url = "/card/combos"
        };
        // Card combos are requested by id. This list, like the quest enemy list, has no
        // red-envelope check.
        combosWebRQ.AddParamKey("id");
        cardInfoRqList.Add(combosWebRQ);
        networkRqs.Add(typeof(CardInfoSceneController).Name, cardInfoRqList);

        //技能卡进化
        List<WebRQ> cardEvolutionSceneRqList = new List<WebRQ>();
        cardEvolutionSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(CardEvolutionSceneController).Name, cardEvolutionSceneRqList);

        //技能卡升级
        List<WebRQ> cardUpgradeSceneRqList = new List<WebRQ>();
        cardUpgradeSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(CardUpgradeSceneController).Name, cardUpgradeSceneRqList);

        // 顶部菜单 - 物品
        List<WebRQ> itemsSceneRqList = new List<WebRQ>();
        itemsSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(BagSceneController).Name, itemsSceneRqList);

        // 顶部菜单 - 住房
        List<WebRQ> hotelSceneRqList = new List<WebRQ>();
        hotelSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(HotelSceneController).Name, hotelSceneRqList);

        // 顶部菜单 - 编队
        List<WebRQ> partySceneRqList = new List<WebRQ>();
        partySceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(PartySceneController).Name, partySceneRqList);

        // 编队详情
        List<WebRQ> partyEditSceneRqList = new List<WebRQ>();
        partyEditSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(PartyEditSceneController).Name, partyEditSceneRqList);

        // 玩家信息
        List<WebRQ> playerInfoSceneRqList = new List<WebRQ>();
        playerInfoSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(PlayerInfoSceneController).Name, playerInfoSceneRqList);

        //狩猎结算
        List<WebRQ> warSceneRqList = new List<WebRQ>();
        warSceneRqList.Add(checkRedEnvelopeWebRQ);
        networkRqs.Add(typeof(WarSceneController).Name, warSceneRqList);
    }

    /// <summary>
    /// Returns null, not an empty list, for a scene type that was never registered, because
    /// TryGetValue leaves rqs at its default. Callers must check for null. Matching uses the simple
    /// type name only.
    /// </summary>
    public static List<WebRQ> GetSceneRqs(Type sceneType)
    {
        List<WebRQ> rqs;
        networkRqs.TryGetValue(sceneType.Name, out rqs);
        return rqs;
    }

    /// <summary>
    /// Returns null for a scene without transactions. The static constructor fills lists only for
    /// the storeroom, guild, summon and mercenary camp scenes.
    /// </summary>
    public static List<WebTransaction> GetSceneWebTransactions(Type sceneType)
    {
        List<WebTransaction> webTransactions;
        sceneWebTransactions.TryGetValue(sceneType.Name, out webTransactions);
        return webTransactions;
    }

    /// <summary>
    /// Creates the scene's list on first use and then appends to it; a transaction added twice
    /// appears twice. This can also be called after initialization, so lists can grow at run time.
    /// </summary>
    public static void AddWebTransaction(String sceneName, WebTransaction webTransaction)
    {
        if (!sceneWebTransactions.ContainsKey(sceneName))
        {
            List<WebTransaction> webTransactions = new List<WebTransaction>();
            sceneWebTransactions.Add(sceneName, webTransactions);
        }
        List<WebTransaction> webActions = sceneWebTransactions[sceneName];
        webActions.Add(webTransaction);
    }
}
