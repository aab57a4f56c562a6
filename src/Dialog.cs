/*
 * One line of an encounter dialog: who speaks and the text.
 */
using System;

/**
 * 遭遇敌人时的对话
 */
[Serializable]
public class Dialog
{
    public QuestDialogSpeaker speaker;

    public string content;
}
