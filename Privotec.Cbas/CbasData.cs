namespace Privotec.Cbas
{
    /// <summary>
    /// Hands the batches of usage records on to the sender that subscribes (the data centre's
    /// upload). isRightNow asks the sender to upload at once instead of collecting further.
    /// </summary>
    public static class CbasData
    {
        public static event Action<string, bool> OnPushCbas;

        public static event Action<string, bool> OnPushHardwareCbas;

        internal static void PushCbas(string batch, bool isRightNow)
        {
            OnPushCbas?.Invoke(batch, isRightNow);
        }
    }
}
