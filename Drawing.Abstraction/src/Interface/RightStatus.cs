namespace Privotec.Core
{
    /// <summary>
    /// 复权状态
    /// </summary>
    public enum RightStatus
    {
        /// <summary>
        /// Member order defines the underlying values 0, 1, 2; stored or compared numbers break if
        /// reordered.
        /// </summary>
        Exclude,    //不复权
        Forward,    //前复权
        Backward,   //后复权

        /// <summary>Old name of Exclude.</summary>
        NoRight = Exclude
    };
}
