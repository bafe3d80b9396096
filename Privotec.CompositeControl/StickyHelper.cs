using System;
using System.IO;
using System.Xml.Linq;
using Jalsavan.Sdk;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The sticky notes that the user pins on securities, kept in users\&lt;account&gt;\Sticky.xml and
    /// read once; ReloadNotesXml drops the copy in memory so the next read takes the file as it is
    /// now (the watchlist markings were changed in another process).
    /// </summary>
    public static class StickyHelper
    {
        private static XDocument notes;

        /// <summary>
        /// The notes document, empty when there is no file or no signed-in user.
        /// </summary>
        public static XDocument Notes => notes ?? (notes = Load());

        public static void ReloadNotesXml()
        {
            notes = null;
        }

        private static XDocument Load()
        {
            var account = NewProtocol.CurrentToken?.Info?.Account;
            var path = account == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "Sticky.xml");
            return path != null && File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Notes"));
        }
    }
}
