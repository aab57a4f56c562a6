/*
 * Serializable record of one saved battle and whether it was won.
 */
using System;

namespace Model
{
    /**
     * 保存的战斗记录，id 用于查看回放
     */
    [Serializable]
    public class BattleResultRecord : BaseEntity
    {
        public bool isWinner;
    }
}
