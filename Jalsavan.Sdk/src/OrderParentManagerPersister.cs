/*
 * Stores a ParentOrderListModel as JSON at a fixed absolute path, optionally encrypting the text
 * with an IContentCrypto. Load decrypts and deserializes the file, returning an empty model when
 * it is missing or when anything fails. When the file is missing, Load first prunes old files in
 * the same folder through ClearHistoryFiles. Save lets any exception reach the caller.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.IO;

namespace Jalsavan.Sdk
{
    public class OrderParentManagerPersister : IConfigPersister
    {
        private readonly string _filePath;
        public Type ConfigType => typeof(ParentOrderListModel);

        public string FilePath => _filePath;

        private IContentCrypto _crypto;

        /// <summary>
        /// A null contentCrypto means plain JSON. The only constructor has two parameters, so a
        /// lookup for a single-string constructor finds none.
        /// </summary>
        public OrderParentManagerPersister(string filePath, IContentCrypto contentCrypto = null)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            _filePath = GetFullPath(filePath);
            _crypto = contentCrypto;
        }

        public object Load()
        {
            try
            {
                // A deletion error during the cleanup is caught below, so Load still returns an
                // empty model.
                if (!File.Exists(_filePath))
                {
                    // Runs only when the current file is missing: every file in the same directory
                    // last written more than 90 days ago is deleted, including files of other
                    // kinds, unless that directory is the application base folder.
                    ClearHistoryFiles();
                    return new ParentOrderListModel();
                }

                var content = File.ReadAllText(_filePath);
                if(_crypto != null)
                {
                    content = _crypto.Decrypt(content);
                }

                // A null parse result becomes an empty list model, so callers never receive null.
                return JsonHelper.DeserializeObjectByString<ParentOrderListModel>(content) ?? new ParentOrderListModel();
            }
            catch (Exception)
            {
                // Nothing is logged here, unlike the other persisters, so a corrupt or
                // undecryptable file silently reads as empty.
                return new ParentOrderListModel();
            }
        }

        public void Save(object config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));

            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Serializes the object as given, without checking that it is a
                // ParentOrderListModel.
                var jsonStr = JsonHelper.SerializeObjectByModel(config);
                if (_crypto != null)
                {
                    jsonStr = _crypto.Encrypt(jsonStr);
                }
                File.WriteAllText(_filePath, jsonStr);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetFullPath(string path)
        {
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>
        /// The cutoff is the local time now minus saveDays. With the default of 90, a file last
        /// written 91 days ago is deleted and one written 89 days ago is kept.
        /// </summary>
        void ClearHistoryFiles(int saveDays = 90)
        {
            var directory = Path.GetDirectoryName(_filePath);
            // Compares full paths with trailing separators trimmed and case ignored, so "C:\App"
            // and "c:\app\" both count as the base folder.
            if (string.Equals(Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                return;
            // Only the top level is scanned; subfolders and their files are left alone.
            var files = Directory.GetFiles(directory);
            foreach (var file in files)
            {
                var finfo = new FileInfo(file);
                if (finfo.LastWriteTime < DateTime.Now.AddDays(-1 * saveDays))
                {
                    finfo.Delete();
                }
            }
        }
    }
}
