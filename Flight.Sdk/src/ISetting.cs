using System.Collections.Generic;

namespace Flight.Sdk
{
    /// <summary>
    /// 本地设置中心
    /// </summary>
    public interface ISetting
    {
        /// <summary>
        /// 获取内容,如果没有返回null
        /// </summary>
        /// <param name="key">本地文档xml节点Key属性下的Value值</param>
        string GetValue(string key);
        /// <summary>
        /// 单个字段进行保存
        /// </summary>
        bool SetValue(string key, string value);
        /// <summary>
        /// 批量字段和值进行保存
        /// </summary>
        bool SetValuePairs(string key, Dictionary<string, string> AttributeDic);
        /// <summary>
        /// 删除本地设置
        /// </summary>
        bool Delete(string key);
        /// <summary>
        /// 添加本地设置
        /// </summary>
        bool Insert(string key, string value);
    }
}
