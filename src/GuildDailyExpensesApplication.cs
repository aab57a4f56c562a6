using System;

namespace Model
{
    /**
     * 公会每日支出（邮件内容）
     */
    [Serializable]
    public class GuildDailyExpensesApplication
    {
        public string presidentName;

        /// <summary>
        /// Resources the guild collected today.
        /// </summary>
        public int totalWood;
        public int totalMineral;
        public int totalCrystal;
        public int totalDiamond;

        /// <summary>
        /// Salary paid out, and how many members finished the daily task.
        /// </summary>
        public int totalReduceSalary;
        public int completedCount;
    }
}
