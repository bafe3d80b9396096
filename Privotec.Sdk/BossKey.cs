namespace Privotec.Sdk
{
    /// <summary>
    /// The boss key (HotkeyEnum.BossKey): each press toggles between hiding the client (BossCome)
    /// and showing it again (BossLeave).
    /// </summary>
    public class BossKey
    {
        public static BossKey Current { get; } = new BossKey();

        public event EventHandler<BossKeyComeArgs> BossCome;

        public event EventHandler<BossKeyLeaveArgs> BossLeave;

        /// <summary>
        /// True while the client is hidden by the boss key.
        /// </summary>
        public bool IsBossCome { get; private set; }

        public void Press()
        {
            IsBossCome = !IsBossCome;
            if (IsBossCome)
            {
                BossCome?.Invoke(this, new BossKeyComeArgs());
            }
            else
            {
                BossLeave?.Invoke(this, new BossKeyLeaveArgs());
            }
        }
    }
}
