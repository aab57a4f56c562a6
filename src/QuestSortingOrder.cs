/*
 * Holds four static integer ordering values, ascending from LAYER at 10 through ITEM and
 * ContainerCanvas to HERO at 3000.
 */
using UnityEngine;

public class QuestSortingOrder
{
    public QuestSortingOrder() { }

    public static readonly int LAYER = 10;

    public static readonly int ITEM = 1000;

    public static readonly int ContainerCanvas = 2000;

    public static readonly int HERO = 3000;
}
