using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Privotec.CompositeControl;

namespace Flight.Product
{
    /// <summary>
    /// The risk disclosure of stock-option trading, shown before the first stock-option login and
    /// signed once on this machine: agreeing records the signature
    /// (users\StockOptionUserAgreement.txt) and closes with DialogResult true; declining closes
    /// with false, and the login does not go on.
    /// </summary>
    public class UserAgreementWindow : AgreementWindow
    {
        private static string SignedFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "StockOptionUserAgreement.txt");

        public UserAgreementWindow()
            : base("股票期权交易风险揭示", "股票期权交易具有杠杆性、跨期性、联动性和高风险性等特点，价格波动可能使您在短时间内遭受全部保证金乃至更大的损失。委托与成交结果以交易柜台为准。请在充分了解上述风险后确认是否继续。", "同意", "不同意")
        {
            Width = 460;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public static bool HasSigned() => File.Exists(SignedFile);

        protected override Task OnAgreedAsync()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SignedFile));
            File.WriteAllText(SignedFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return Task.CompletedTask;
        }
    }
}
