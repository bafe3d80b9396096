using System.Text;
using System.Xml.Linq;
using Privotec.Util;

namespace Privotec.Core
{
    /// <summary>
    /// The logins remembered on this machine, the latest first, and which one is active. Saved as
    /// XML (<c>&lt;UserRecordHistory active=".."&gt;&lt;User .../&gt;</c>) in the encoded form
    /// <see cref="StringCodingExtension.D"/> reads.
    /// </summary>
    public class UserRecordHistory : List<UserRecord>
    {
        private string _activeUserName = string.Empty;

        public UserRecord FindUserhistoryRecord(string inputedUserName) => Find(r => r.InputedUserName == inputedUserName);

        /// <summary>The record of the last login; null when none is remembered.</summary>
        public UserRecord GetActiveUser() => FindUserhistoryRecord(_activeUserName);

        public void SetActiveUser(UserRecord record)
        {
            UpdateUser(record);
            _activeUserName = record.InputedUserName;
        }

        /// <summary>Puts a record first, in place of the user's earlier one.</summary>
        public void UpdateUser(UserRecord record)
        {
            RemoveAll(r => r.InputedUserName == record.InputedUserName);
            Insert(0, record);
        }

        /// <summary>
        /// The guest of this machine: the remembered one, or one the auth server registers; a bad
        /// record when the server cannot be reached.
        /// </summary>
        public async Task<UserRecord> GetGuestUser()
        {
            UserRecord guest = Find(r => r.IsGuest());
            if (guest != null)
                return guest;
            string password = await AuthCenter.RegisterGuestAsync().ConfigureAwait(false);
            return new UserRecord(string.IsNullOrEmpty(password) ? string.Empty : "guest", password, true, true, string.Empty, false);
        }

        /// <summary>Takes the records of a saved history in place of these.</summary>
        public void ImportConfig(XElement element)
        {
            Clear();
            _activeUserName = (string)element.Attribute("active") ?? string.Empty;
            foreach (XElement user in element.Elements("User"))
            {
                Add(new UserRecord((string)user.Attribute("name"), (string)user.Attribute("password"), (bool?)user.Attribute("saved") ?? false,
                    true, (string)user.Attribute("expire"), (bool?)user.Attribute("salt") ?? false)
                {
                    IsNeedConfirmAuthType = (bool?)user.Attribute("confirmauthtype") ?? false,
                    NeetPromptChangePassword = (bool?)user.Attribute("promptchangepassword") ?? false,
                });
            }
        }

        public void Save(string path)
        {
            var element = new XElement("UserRecordHistory", new XAttribute("active", _activeUserName),
                this.Select(r => new XElement("User", new XAttribute("name", r.InputedUserName), new XAttribute("password", r.SavedPassword),
                    new XAttribute("saved", r.IsPasswordSaved), new XAttribute("expire", r.ExpireTimestamp), new XAttribute("salt", r.IsSaltAuth),
                    new XAttribute("confirmauthtype", r.IsNeedConfirmAuthType), new XAttribute("promptchangepassword", r.NeetPromptChangePassword))));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, element.ToString().E(), Encoding.ASCII);
        }
    }
}
