/*
 * Combines the window CopyData, general messaging and Dll messaging contracts into one service,
 * initialized with startup arguments and a product type.
 */
using System.Windows;
using System.Windows.Interop;

namespace Flight.API
{
    public interface ICommunicateService:ICopyDatable,ICommunicable,IDllMessageable
    {
        ProductType productType { get; set; }
        
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="args">启动参数</param>
        void Init(string[] args, ProductType type);
    }
}
