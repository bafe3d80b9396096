namespace Privotec.Interface
{

    public enum MouseOrderInstruction
    {
        //GFD: 当日有效（GFD - Good For Day）
        //FOK: 立刻全部成交，否则取消（FOK - Fill Or Kill）
        //FAK: 立即成交剩余取消（FAK - Fill And Kill）
        //GIS: 有效至另一交易时段开始（GIS - Good for Time session）

        GFD = 0,
        /// <summary>
        /// The numbers 0 to 3 are fixed codes, so do not reorder them.
        /// </summary>
        FOK = 1,
        FAK = 2,
        GIS = 3,

        // Names callers use that match no member above.
        None
    }
}
