namespace Drawing.Abstraction.Interface
{
    // K线类型
    public enum KLineType 
    { 
        /// <summary>
        /// 普通K线
        /// </summary>
        NormalKLine, 
        
        /// <summary>
        /// 平均线
        /// </summary>
        AverageKLine, 

        /// <summary>
        /// 实心阴阳线
        /// </summary>
        SolidKLine, 
        
        /// <summary>
        /// 美国线
        /// </summary>
        AmericanLine, 
        
        /// <summary>
        /// 基准线图
        /// </summary>
        BaseLineMap, 
        
        /// <summary>
        /// 折线图
        /// </summary>
        LinearMap, 

        /// <summary>
        /// 面积图
        /// </summary>
        AreaMap,
        
        /// <summary>
        /// 宝塔线
        /// </summary>
        TowerLine, 
    };
}
