namespace Fruitizer.Core.Data.Games
{
    /// <summary>
    /// Books the stakes and wins of the games played, for the return to player.
    /// </summary>
    public static class PlayerAccount
    {
        public const double TargetRTP = 0.95;

        private static long staked;
        private static long paid;

        public static void AddStake(int stake)
        {
            staked += stake;
        }

        public static void AddWin(int win)
        {
            paid += win;
        }

        /// <summary>
        /// False while more was paid out than the target return to player allows.
        /// </summary>
        public static bool CheckRTP
        {
            get { return paid <= staked * TargetRTP; }
        }
    }
}
