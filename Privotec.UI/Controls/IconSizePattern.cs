namespace Privotec.UI.Controls
{
    /// <summary>
    /// The size patterns of an icon (PrivotecIcon.SizePatternDictionary gives each its pixel size).
    /// Callers spell some patterns differently; those names are aliases of one member.
    /// </summary>
    public enum IconSizePattern
    {
        Tiny = 0,
        Mini = 1,
        Middle = 2,
        Control = 3,
        DialogPrompt = 4,
        Bigger = 5,
        Big = 6,
        LargeLogo = 7,
        Temp1 = 8,
        Temp2 = 9,
        Temp3 = 10,
        Temp4 = 11,
        /// <summary>No fixed size: layout decides.</summary>
        Adaptive = 12,
        Pattern12 = 13,
        Small = 14,
        Medium = 15,
        S12 = Pattern12,
        Size12 = Pattern12,
        X12 = Pattern12,
        _12 = Pattern12,
        small = Small,
        Size1 = Small,
        H1 = Medium,
        Size2 = Medium,
        Normal = Tiny,
        Default = Control,
        Larger = Mini,
        XLarge = LargeLogo,
        Auto = Adaptive,
        LayoutRoot = Adaptive,
    }
}
