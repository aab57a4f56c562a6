// Namespaces that some files name in a `using` line but take nothing from; declared here so those
// lines resolve. Ui: BattlePartyFrame, BattleRevivalFrame, BattleSkillFrame, LomImage,
// NoticeDialogFrame, RechargeButton, RedEnvelopeButton. UiExtension: QuestSceneController.
// Logger, Model: MailDetailsSceneController. Pool: GuildBuilding-, GuildDailyTask- and
// GuildResourceUseSceneController. Lom: CardDisplayFull-, CardEvolution-, CardInfo- and
// CardPurchaseSceneController. Loms: QuestTask-, QuestTreasure- and RechargeSceneController.
namespace Ui { }
namespace UiExtension { }
namespace Logger { }
namespace Model { }
namespace Pool { }
namespace Lom { }
namespace Loms { }
