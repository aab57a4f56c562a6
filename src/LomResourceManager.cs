using System;
using System.Collections.Generic;

[CLSCompliant(false)]
public class LomResourceManager
{
	/// <summary>
	/// After login, loads the server data that the screens later read from the DAOs' caches: the
	/// game config, the player's vars, the combo skills and the equipped gear. Runs them as a
	/// queue, so a failure alerts and restarts, and calls finishCallback after the last.
	/// </summary>
	public static void loadGameResource(BaseSceneController controller, Action finishCallback)
	{
		Queue<WebTransaction> webQueue = new Queue<WebTransaction>();
		webQueue.Enqueue(ConfigDao.createWebTransaction());
		webQueue.Enqueue(UserVarDao.createWebTransaction(null));
		webQueue.Enqueue(ComboSkillDao.createWebTransaction());
		webQueue.Enqueue(GearDao.createWebTransaction());
		LomWebHandler.handleWebTransactionQueue(controller, webQueue, finishCallback);
	}
}
