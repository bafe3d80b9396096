using System.Linq;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 键盘事件扩展(组合键）
    /// </summary>
    public static class KeyboardExtension
    {
        /// <summary>
        /// 判断修饰键是否相等
        /// </summary>
        /// <param name="input_modifiers">输入的修饰键</param>
        /// <param name="modifiers">判断相等的修饰键</param>
        /// <returns></returns>
        public static bool IsEqual(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            // Flags are OR-ed together, so the order and any repeats of the arguments do not
            // matter. With no arguments the expected set is None, so only a press with no
            // modifiers held will match.
            ModifierKeys modifierFlag = ModifierKeys.None;

            foreach (var item in modifiers)
            {
                modifierFlag |= item;
            }

            // This is an exact match, not containment: holding Ctrl+Shift does not satisfy a
            // request for Ctrl alone.
            return modifierFlag == input_modifiers;
        }

        /// <summary>
        /// 是否响应的组合键
        /// </summary>
        /// <param name="input_key_args">输入的键盘事件参数</param>
        /// <param name="key">响应的键</param>
        /// <param name="modifiers">响应的修饰键</param>
        /// <returns></returns>
        public static bool IsKeyPack(this KeyEventArgs input_key_args, Key key, params ModifierKeys[] modifiers)
        {
            return input_key_args.Key == key && input_key_args.KeyboardDevice.Modifiers.IsEqual(modifiers);
        }

        /// <summary>
        /// 是否响应的组合键(包含Alt键系统处理)
        /// </summary>
        /// <param name="input_key_args">输入的键盘事件参数</param>
        /// <param name="key">响应的键</param>
        /// <param name="modifiers">响应的修饰键</param>
        /// <returns></returns>
        public static bool IsKeyPackSpecialAlt(this KeyEventArgs input_key_args, Key key, params ModifierKeys[] modifiers)
        {
            // While Alt is held, WPF reports Key as System and puts the real key in SystemKey, so
            // both are compared here.
            return (input_key_args.Key == key || input_key_args.SystemKey == key) && input_key_args.KeyboardDevice.Modifiers.IsEqual(modifiers);
        }

        /// <summary>
        /// 判断key是否是keys的其中一个
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static bool IsOneOf(this Key key, params Key[] keys)
        {
            // An empty keys list always returns false.
            return keys.Any(r => r == key);
        }

    }
}
