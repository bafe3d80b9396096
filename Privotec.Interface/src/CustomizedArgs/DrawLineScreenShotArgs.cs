using System;

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// 绘线工具截图所要保存的参数
    /// </summary>
    public class DrawLineScreenShotArgs : ChartEventArgs
    {
        /// <summary>
        /// 保存图表的文件夹
        /// </summary>
        public String ImageSaveDir { get; set; } = string.Empty;

        /// <summary>
        /// 保存图表的文件名
        /// </summary>
        public String FileName { get; set; } = string.Empty;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="saveDir">保存图表的文件夹</param>
        /// <param name="fileName">保存图表的文件名</param>
        public DrawLineScreenShotArgs(string saveDir, string fileName)
        {
            // Passing null here replaces the empty-string defaults with null.
            this.ImageSaveDir = saveDir;
            this.FileName = fileName;
        }

    }
}
