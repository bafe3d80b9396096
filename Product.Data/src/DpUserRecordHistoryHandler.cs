/*
 * Passes user-record lookups, saves and updates to UserRecordHistory, and builds credentials from
 * DataCenter.UserToken and NewProtocol's user name and password.
 */
namespace Product.Data;

using Flight.Base;
using UserRecord = Privotec.Core.UserRecord;
using Privotec.Interface;
using static Jalsavan.Sdk.NewProtocol;
using Input = Jalsavan.Sdk.NewProtocol;

internal class DpUserRecordHistoryHandler : IUserRecordHistoryService
    {
        public UserRecord? FindUserhistoryRecord(string userName)
        {
        return UserRecordHistory.FindUserhistoryRecord(userName);
        }

        /// <summary>
        /// Item1 is the entered user name and Item2 the entered password, both read from the
        /// token's Info.
        /// </summary>
        public Tuple<string, string> GetAccountInfo()
        {
            return  new Tuple<string, string>(DataCenter.UserToken.Info.InputUserName,DataCenter.UserToken.Info.InputPassword);
		}
        public AuthCenterTokenModel GetAuthToken()
        {
            // Each token part falls back to an empty string when the token or that part is
            // missing, while the user name and password come from NewProtocol instead.
            return new AuthCenterTokenModel() { AuthPublicKey = DataCenter.UserToken?.AuthPublicKey?.OriginalResonse ?? "", AuthSessionInfo = DataCenter.UserToken?.Info?.OriginalString ?? "", AuthPassport = DataCenter.UserToken?.AuthPassport?.OriginalString ?? "", InputedUserName = Input.UserName, Password = Input.Password };
        }
        public void Save(string path)

        {
        UserRecordHistory.Save( path);
        }

 
        public void UpdateUser(UserRecord record)
        {
        UserRecordHistory.UpdateUser(record);
        }
    }
