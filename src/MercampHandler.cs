/*
 * Handles a quest result by pushing the mercenary camp scene, using the controller given at
 * construction.
 */
using System;

[System.CLSCompliant(false)]
public class MercampHandler : QuestResultHandler 
{
	private BaseSceneController controller;

	public MercampHandler(BaseSceneController controller)
	{
		this.controller = controller;
	}

	public void handle(Object resultEntity, Action finishedCallback)
	{
		LomSceneManager.pushScene(controller, typeof(MercenaryCampSceneController));
	}
}    
