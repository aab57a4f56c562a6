/*
 * A serializable pair of the main task's status and its story.
 */
using System;

/**
 * 玩家当前的主线任务；没有任务时是一个空的实例
 */
[Serializable]
public class QuestTask
{
    public UserTaskStatus status;

    public QuestStory questStory;
}
