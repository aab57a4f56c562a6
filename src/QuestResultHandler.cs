/*
 * Handler contract taking an untyped result object and a callback to invoke when handling
 * finishes.
 */
using System;

[CLSCompliant(false)]
public interface QuestResultHandler
{
	void handle(object resultEntity, Action finishedCallback);
}
