namespace Privotec.Sdk.Internals
{
    /// <summary>
    /// Whether the SDK's host overrides (server addresses handed out per user) are applied.
    /// </summary>
    public enum HostOverrideEnabledState
    {
        Disabled,
        Enabled,
    }
}
