/*
 * Runs the login or Game Center binding request through LomWebHandler's sequential queue. For
 * login, the delegate handed to UserDao.loginWebTransaction starts a second queue of eight
 * follow-up refreshes when it runs. finishCallback is attached only to that second queue, so it
 * fires after the last follow-up succeeds.
 */
using System;
using System.Collections.Generic;

[CLSCompliant(false)]
public class AccountUtils
{
	public AccountUtils()
	{
	}

	public static void login(BaseSceneController controller, String loginType, String token, Action finishCallback)
	{
		WebTransaction userJson = UserDao.loginWebTransaction(controller, loginType, token, delegate ()
			{
				// Each transaction starts only after the previous one succeeded; any failure
				// alerts and restarts the game, so finishCallback is then skipped.
				Queue<WebTransaction> wqueue = new Queue<WebTransaction>();
				wqueue.Enqueue(GuildDao.userGuildWebTransaction(null));
				wqueue.Enqueue(UserDao.refreshUserStoreroomWebTransaction());
				wqueue.Enqueue(UserDao.refreshUserPropertiesWebTransaction());
				wqueue.Enqueue(CardDao.myCardsWebTransaction());
				wqueue.Enqueue(PartyDao.myPartiesWebTransaction());
				wqueue.Enqueue(TeleporterDao.createWebTransaction());
				wqueue.Enqueue(QuestTaskDao.refresh(controller, delegate (QuestTask obj){ }));
				wqueue.Enqueue(GearSetDao.createWebTransaction());
				LomWebHandler.handleWebTransactionQueue(controller, wqueue, finishCallback);
			}
			);
		Queue<WebTransaction> queue = new Queue<WebTransaction>();
		queue.Enqueue(userJson);
		LomWebHandler.handleWebTransactionQueue(controller, queue, null);
	}

	public static void bindGameCenter(BaseSceneController controller, AppleGameCenterData gameCenterData, Action finishCallback)
	{
		// Here finishCallback goes to UserDao with the transaction itself, and the queue gets no
		// finish action.
		WebTransaction userJson = UserDao.bindGameCenter(controller, gameCenterData, finishCallback);
		Queue<WebTransaction> queue = new Queue<WebTransaction>();
		queue.Enqueue(userJson);
		LomWebHandler.handleWebTransactionQueue(controller, queue, null);
	}
}
