namespace Privotec.UI
{
    /// <summary>
    /// The theme's named opacity levels (OpacityN is N tenths), for MakeOpacityBrushKey.
    /// </summary>
    public static class OpacityKeys
    {
        public const double Opacity7 = 0.7;
    }
}
