using System.Threading.Tasks;
using CoreTests;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Xunit;

namespace Product017bTests
{
    /// <summary>
    /// The trade lock's re-authentication as TradeLockWindow does it: the typed password through
    /// PwdExtension.ConvertInPutPasswordToMd5Encry, then AuthCenter.AuthAsync for the platform
    /// user, with the salt the login box leaves set; against the auth stand-in.
    /// </summary>
    public class TradeLockTests : IClassFixture<QuoteServerFixture>
    {
        private static async Task<bool> UnlockAsync(string typed)
        {
            string pwd = PwdExtension.ConvertInPutPasswordToMd5Encry(typed, NewProtocol.UserName, NewProtocol.UserRecordHistory);
            AuthTokenV1 token = await AuthCenter.AuthAsync.Invoke(NewProtocol.UserName, pwd);
            return !(token == null || token.AuthPublicKey.IsBad || token.Info.IsBad || token.AuthPassport.IsBad);
        }

        [Fact]
        public async Task UnlockPassesWithTheRightOrRememberedPasswordAndRefusesAWrongOne()
        {
            NewProtocol.UserName = "demo";
            AuthCenter.IsNeedSalt = true;
            try
            {
                Assert.True(await UnlockAsync("demo123"));
                Assert.False(await UnlockAsync("wrong"));

                // a remembered password stands in the box in its sent form and is sent as it is
                string saved = PwdExtension.ConvertInPutPasswordToMd5Encry("demo123", "demo", null);
                NewProtocol.UserRecordHistory.UpdateUser(new UserRecord("demo", saved, true, true, "", true));
                Assert.True(await UnlockAsync(saved));
            }
            finally
            {
                AuthCenter.IsNeedSalt = false;
                NewProtocol.UserRecordHistory.Clear();
            }
        }
    }
}
