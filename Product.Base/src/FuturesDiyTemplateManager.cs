/*
 * Builds per-account paths for template cover PNGs and deletes cover files that are no longer
 * used. A single lazily created instance goes with a static directory set from the logged-in
 * account. GetCoverImageUrl creates folders as needed and returns a file path, while
 * DeleteTemplateCoverImage scans the same images subfolder and removes every file not listed. Both
 * methods read the directory, so GetInstance must be called first.
 */
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalsavan.Sdk;

namespace Product.Base
{
    /// <summary>
    /// Manages template cover images under the current account's FuturesDiy folder. The folder is
    /// fixed at the first GetInstance call.
    /// </summary>
    public class FuturesDiyTemplateManager
    {
        private static FuturesDiyTemplateManager instance;

        private static readonly object lockObject = new object();
        private static string directory = string.Empty;

        public FuturesDiyTemplateManager()
        {
        }

        public static FuturesDiyTemplateManager GetInstance()
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new FuturesDiyTemplateManager();
                        string account = NewProtocol.CurrentToken.Info.Account;
                        directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{account}" + @"\FuturesDiy");
                    }
                }

            }
            return instance;
        }

        /// <summary>
        /// 模板封面图地址
        /// </summary>
        public string GetCoverImageUrl(string templateID)
        {

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            string imagesDir = Path.Combine(directory, "DiyCoverImages");

            if (!Directory.Exists(imagesDir))
                Directory.CreateDirectory(imagesDir);


            // Only the path is built; no file is checked or written, so templateID "T1" yields
            // "...\DiyCoverImages\T1.png" whether or not it exists.
            return Path.Combine(imagesDir, templateID+".png");
        }

        /// <summary>
        /// 清理废弃模板图片
        /// </summary>
        public void DeleteTemplateCoverImage(IEnumerable<string> usedImages)
        {
            string imagesDir = Path.Combine(directory, "DiyCoverImages");
            if (!Directory.Exists(imagesDir))
                return;

            string[] fileList = Directory.GetFiles(imagesDir);
            foreach (var file in fileList)
            {
                // Per-file try, so one locked file does not stop the rest from being cleaned up.
                try
                {
                    // Matching is exact string equality against the paths GetFiles returns, so
                    // listed entries must look like GetCoverImageUrl results; a null list deletes
                    // every file.
                    if (usedImages == null || !usedImages.Contains(file))
                        File.Delete(file);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError(ex.ToString());
                }

            }
        }

    }
}
