/*
 * Tests a ModifierKeys flag combination against wanted modifiers, either as a subset that allows
 * extra keys or as an exact match.
 */
using System.Windows.Input;

namespace Privotec.DrawLineTool.UI
{
    internal static class ModifierKeysExtension
    {
        /// <summary>
        /// True when every bit of modifier is set in input_modifiers; with ModifierKeys.None it is
        /// always true.
        /// </summary>
        internal static bool IsOneOf(this ModifierKeys input_modifiers, ModifierKeys modifier)
        {
            return (input_modifiers & modifier) == modifier;
        }

        /// <summary>
        /// An empty modifiers array yields true. With input Control|Shift, Contains(Control) is
        /// true while IsEqual(Control) is false.
        /// </summary>
        internal static bool Contains(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            foreach (var modifier in modifiers)
            {
                if (!input_modifiers.IsOneOf(modifier))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ORs all given modifiers and compares exactly, so extra held keys fail; called with no
        /// arguments, it compares against None.
        /// </summary>
        internal static bool IsEqual(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            ModifierKeys modifier_key = ModifierKeys.None;
            foreach (var modifier in modifiers)
            {
                modifier_key |= modifier;
            }

            return modifier_key == input_modifiers;
        }
    }
}
