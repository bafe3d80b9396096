/*
 * Holds the resource keys for theme brushes as static read-only string properties. The class only
 * supplies names and holds no brushes, so a brush is found by passing one of these keys to a
 * resource lookup.
 */
namespace Privotec.UI
{
    /// <summary>
    /// Keys of the brush resources in the theme dictionaries (Themes/Brushes.xaml): F = backgrounds,
    /// C/T = text, L = lines, Data* = rise/fall colours, the named colours in shades 1 (light) to 10 (dark).
    /// </summary>
    public sealed class BrushKeys
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so the keys are reached
        /// only through the type, as in BrushKeys.F1.
        /// </summary>
        private BrushKeys()
        {
        }
        /// <summary>
        /// Each key is its property name with the prefix "Brush.", so Acknowledge7ActionText gives
        /// "Brush.Acknowledge7ActionText". These getter-only properties are set once when the type
        /// initializes and cannot change at run time. If a string here is edited while the resource
        /// keeps its old key, lookups through this property stop finding the brush.
        /// </summary>
        public static string Acknowledge7ActionText { get; } = "Brush.Acknowledge7ActionText";
        /// <summary>
        /// Only the shades listed here have keys; Blue1 and Blue7, for example, have none, so using
        /// a missing shade needs a new property with the same prefix first.
        /// </summary>
        public static string Blue2 { get; } = "Brush.Blue2";
        public static string Blue3 { get; } = "Brush.Blue3";
        public static string Blue4 { get; } = "Brush.Blue4";
        public static string Blue5 { get; } = "Brush.Blue5";
        public static string Blue6 { get; } = "Brush.Blue6";
        public static string Blue8 { get; } = "Brush.Blue8";
        public static string C1 { get; } = "Brush.C1";
        public static string C2 { get; } = "Brush.C2";
        public static string C3 { get; } = "Brush.C3";
        public static string C4 { get; } = "Brush.C4";
        public static string C5 { get; } = "Brush.C5";
        public static string C6 { get; } = "Brush.C6";
        public static string Cyan8 { get; } = "Brush.Cyan8";
        public static string DataFall { get; } = "Brush.DataFall";
        public static string DataFieldValue { get; } = "Brush.DataFieldValue";
        public static string DataRise { get; } = "Brush.DataRise";
        public static string DataUnchanged { get; } = "Brush.DataUnchanged";
        public static string Drop { get; } = "Brush.Drop";
        public static string F0 { get; } = "Brush.F0";
        public static string F1 { get; } = "Brush.F1";
        public static string F2 { get; } = "Brush.F2";
        public static string F3 { get; } = "Brush.F3";
        public static string F4 { get; } = "Brush.F4";
        public static string F5 { get; } = "Brush.F5";
        public static string Gold4 { get; } = "Brush.Gold4";
        public static string Gold6 { get; } = "Brush.Gold6";
        public static string Gold7 { get; } = "Brush.Gold7";
        public static string Gold8 { get; } = "Brush.Gold8";
        public static string Gray1 { get; } = "Brush.Gray1";
        /// <summary>
        /// The properties are sorted as text rather than by number, which is why Gray10 comes
        /// before Gray3; new keys should keep this order.
        /// </summary>
        public static string Gray10 { get; } = "Brush.Gray10";
        public static string Gray3 { get; } = "Brush.Gray3";
        public static string Gray5 { get; } = "Brush.Gray5";
        public static string Gray6 { get; } = "Brush.Gray6";
        public static string Gray7 { get; } = "Brush.Gray7";
        public static string Gray8 { get; } = "Brush.Gray8";
        public static string Gray9 { get; } = "Brush.Gray9";
        public static string Green4 { get; } = "Brush.Green4";
        public static string Green5 { get; } = "Brush.Green5";
        public static string Green6 { get; } = "Brush.Green6";
        public static string Green8 { get; } = "Brush.Green8";
        public static string L1 { get; } = "Brush.L1";
        public static string L2 { get; } = "Brush.L2";
        public static string L3 { get; } = "Brush.L3";
        public static string L4 { get; } = "Brush.L4";
        public static string N1 { get; } = "Brush.N1";
        public static string Orange6 { get; } = "Brush.Orange6";
        public static string Orange7 { get; } = "Brush.Orange7";
        public static string Purple6 { get; } = "Brush.Purple6";
        public static string Purple7 { get; } = "Brush.Purple7";
        public static string Red4 { get; } = "Brush.Red4";
        public static string Red5 { get; } = "Brush.Red5";
        public static string Red6 { get; } = "Brush.Red6";
        public static string Red8 { get; } = "Brush.Red8";
        public static string T1 { get; } = "Brush.T1";
        public static string T2 { get; } = "Brush.T2";
        public static string T3 { get; } = "Brush.T3";
        /// <summary>
        /// Transparent follows the same prefix rule, so it names the theme resource
        /// "Brush.Transparent", not the framework's own Brushes.Transparent.
        /// </summary>
        public static string Transparent { get; } = "Brush.Transparent";
        public static string Yellow1 { get; } = "Brush.Yellow1";
        public static string Yellow5 { get; } = "Brush.Yellow5";
    }
}
