/*
 * Static lookup tables that pair WPF keys, or integer key codes, with the text shown for them in
 * hot-key settings. Each table is built by a collection initializer when the class is first
 * touched, so adding a key that is already present throws during type initialization. The sets
 * overlap: punctuation and numpad digits appear both in the display table and in the not-ownable
 * table, and PageDown, Enter and Space appear in both the display and ownable tables. In the
 * integer-code table two codes share each digit label, for example 96 and 48 both give "0", so
 * mapping a label back to a code is not unique.
 */
using System.Collections.Generic;
using System.Windows.Input;
namespace Jalsavan.Sdk
{
    /// <summary>
    ///快捷键记忆字典
    /// </summary>
    public class HotKeyDictionaries
    {
        #region 快捷键功能组合框内容
       /// <summary>
       /// Only punctuation, numpad digits, PageDown, Enter, Space and the four arrow keys have
       /// labels here. A lookup for any other key, such as a letter or a top-row digit, finds
       /// nothing.
       /// </summary>
       public static Dictionary<Key, string> KeyAndStringConvertDic = new Dictionary<Key, string>(){
            { Key.OemMinus, "-"},{ Key.OemPlus, "="},{ Key.OemPipe, "\\"},{ Key.OemQuestion, "/"},{ Key.OemOpenBrackets, "["},
            { Key.OemCloseBrackets, "]"},{ Key.OemSemicolon, ";"},{ Key.OemQuotes, "'"},{ Key.OemPeriod, "."},
               { Key.OemTilde, "`"},{Key.NumPad1, "1"},{Key.NumPad2, "2"},{Key.NumPad3, "3"},{Key.NumPad4, "4"},{Key.NumPad5, "5"},{Key.NumPad6, "6"},{Key.NumPad7, "7"},{Key.NumPad8, "8"},{Key.NumPad9, "9"},{Key.NumPad0, "0"},
            { Key.PageDown, "PageDown"},{ Key.Enter, "Enter"},{ Key.Space, "空格"},{ Key.Left, "←"},
            { Key.Right, "→"},{ Key.Up, "↑"},{ Key.Down, "↓"}};
        #endregion

        #region 不能被客户拥有的快捷键
        /// <summary>
        /// 快捷键组合不能被拥有的快捷键
        /// </summary>
        public static Dictionary<Key, string> CanNotOwnInputKeysDic = new Dictionary<Key, string>(){
            { Key.OemMinus, "-"},{ Key.OemPlus, "="},{ Key.OemPipe, "\\"},{ Key.OemQuestion, "/"},{ Key.OemOpenBrackets, "["},
            { Key.OemCloseBrackets, "]"},{ Key.OemSemicolon, ";"},{ Key.OemQuotes, "'"},{ Key.OemPeriod, "."},
               { Key.OemTilde, "`"},{ Key.NumPad0, "0"},{Key.NumPad1, "1"},{Key.NumPad2, "2"},{Key.NumPad3, "3"},{Key.NumPad4, "4"},{Key.NumPad5, "5"},{Key.NumPad6, "6"},{Key.NumPad7, "7"},{Key.NumPad8, "8"},{Key.NumPad9, "9"} };
        #endregion

        #region 可以被客户拥有的快捷键
        /// <summary>
        ///除去不能被主菜单拥有的快捷键组合
        /// </summary>
        public static Dictionary<Key, string> CanOwnInputKeysDic = new Dictionary<Key, string>(){{Key.Tab, "Tab"},{Key.Insert, "Insert"},{Key.Home, "Home"},
              { Key.End, "End"},{ Key.PageUp, "PageUp"},{Key.PageDown, "PageDown"},{Key.Enter, "Enter"},{Key.Space, "空格"}};
        #endregion

        /// <summary>
        /// 热键字典
        /// </summary>
        public static Dictionary<int, string> InpuKeyForRegisterDic = new Dictionary<int, string>(){
            { 189, "-"},{ 187, "="},{ 220, "\\"},{ 191, "/"},{ 219, "["},{ 221, "]"},{ 186, ";"},{ 222, "'"},{ 190, "."},{ 192, "`"},
            {9,"Tab"},{45,"Insert"},{36,"Home" },{35, "End"},{33, "PageUp"},{34,"PageDown"},{13,"Enter"},{ 32, "空格"},{ 37, "←"},{ 39, "→"},{ 38, "↑"},{ 40, "↓"},
            {112,"F1"},{113,"F2"},{114,"F3"},{115,"F4"},{116,"F5"},{117,"F6"},{118,"F7"},{119,"F8"},{120,"F9"},{121,"F10"},{122,"F11"},{123,"F12"},
            {96,"0"},{48,"0"},{97,"1"},{49,"1"},{98,"2"},{50,"2"},{99,"3"},{51,"3"},{100,"4"},{52,"4"},{101,"5"},{53,"5"},{102,"6"},{54,"6"},
            {103,"7"},{55,"7"},{104,"8"},{56,"8"},{105,"9"},{57,"9"}
        };
        /// <summary>
        /// readonly stops the field from being reassigned but does not stop the dictionary's
        /// contents from being changed; the other tables lack even that. Top-row and numpad digits
        /// share a label, so "5" can come from D5 or NumPad5, and letters map to their capitals.
        /// </summary>
        public readonly static Dictionary<Key, string> KeyBoardTradeDic = new Dictionary<Key, string>(){
                    { Key.D0, "0"},{ Key.D1, "1"},{ Key.D2, "2"},{ Key.D3, "3"},{ Key.D4, "4"},{ Key.D5, "5"},{ Key.D6, "6"},{ Key.D7, "7"},{ Key.D8, "8"},{ Key.D9, "9"},
               {Key.NumPad0, "0"},{Key.NumPad1, "1"},{Key.NumPad2, "2"},{Key.NumPad3, "3"},{Key.NumPad4, "4"},{Key.NumPad5, "5"},{Key.NumPad6, "6"},{Key.NumPad7, "7"},{Key.NumPad8, "8"},{Key.NumPad9, "9"},
                {Key.A,"A"},{ Key.B, "B"},{ Key.C, "C"},{ Key.D, "D"},{ Key.E, "E"},{ Key.F, "F"},{ Key.G, "G"},
               {Key.H,"H"},{ Key.I, "I"},{ Key.J, "J"},{ Key.K, "K"},{ Key.L, "L"},{ Key.M, "M"},{ Key.N, "N"},
               {Key.O,"O"},{ Key.P, "P"},{ Key.Q, "Q"},{ Key.R, "R"},{ Key.S, "S"},{ Key.T, "T"},{ Key.U, "U"},
               {Key.V,"V"},{ Key.W, "W"},{ Key.X, "X"},{ Key.Y, "Y"},{ Key.Z, "Z"}};
    }
}
