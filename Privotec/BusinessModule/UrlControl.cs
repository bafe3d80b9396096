using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// A row of the URL override page (HttpUrlReplacePage): a URL's key, its address and the
    /// address that replaces it. RepeatConfig is the row's override; typing edits its
    /// NewUrlString, which starts from the override in force for the key.
    /// </summary>
    public class UrlControl : StackPanel
    {
        public UrlControl(UrlType key)
        {
            var current = HttpManager.HttpReplaceConfig?.Find(o => o.MatchKeyString == key);
            RepeatConfig = new ReplaceConfig { MatchKeyString = key, NewUrlString = current?.NewUrlString };
            string oldUrl = PrivotecHttpReplaceUrl.ReplaceUrls != null && PrivotecHttpReplaceUrl.ReplaceUrls.TryGetValue(key, out string url) ? url : string.Empty;

            Orientation = Orientation.Vertical;
            Width = 360;
            Children.Add(new TextBlock { Text = key.ToString(), FontWeight = FontWeights.Bold });
            Children.Add(new TextBlock { Text = oldUrl, TextWrapping = TextWrapping.Wrap });
            _newUrlBox.Text = RepeatConfig.NewUrlString ?? string.Empty;
            _newUrlBox.TextChanged += (s, e) => RepeatConfig.NewUrlString = _newUrlBox.Text;
            Children.Add(_newUrlBox);
        }

        private readonly TextBox _newUrlBox = new TextBox();

        /// <summary>Empties the replacing address.</summary>
        public void Clear()
        {
            _newUrlBox.Text = string.Empty;
        }

        public ReplaceConfig RepeatConfig { get; }
    }
}
