using System;
using System.Text;
using System.Threading.Tasks;
using CoreTests;
using Privotec.Core;
using Privotec.Core.Operations;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The login box's password rule against the auth stand-in: a typed password logs in, the form
    /// the box saves comes back for a prefilled box and, decoded as the box decodes it, logs in
    /// again; a wrong password is refused.
    /// </summary>
    public class LoginBoxPasswordTests : IClassFixture<QuoteServerFixture>
    {
        [Fact]
        public async Task TypedAndSavedPasswordsLogInWrongOneRefused()
        {
            // the login box leaves the auth server's salt on: the password goes as its MD5
            AuthCenter.IsNeedSalt = true;
            try
            {
                var history = new UserRecordHistory();
                string typed = "demo123".ConvertInPutPasswordToMd5Encry("demo", history);
                Assert.False((await AuthCenter.AuthAsync("demo", typed)).Info.IsBad);

                var saved = new UserRecord("demo", typed.ConvertSavePasswordToBase64Md5Encry(), true, true, string.Empty, AuthCenter.IsNeedSalt);
                history.Add(saved);
                string prefilled = saved.SavedPassword.ConvertInPutPasswordToMd5Encry("demo", history);
                Assert.Equal(saved.SavedPassword, prefilled);
                string decoded = Encoding.ASCII.GetString(Convert.FromBase64String(prefilled));
                Assert.False((await AuthCenter.AuthAsync("demo", decoded)).Info.IsBad);

                Assert.True((await AuthCenter.AuthAsync("demo", "demo124".ConvertInPutPasswordToMd5Encry("demo", history))).Info.IsBad);
            }
            finally
            {
                AuthCenter.IsNeedSalt = false;
            }
        }
    }
}
