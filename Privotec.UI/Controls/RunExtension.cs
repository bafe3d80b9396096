using System.Windows.Documents;

namespace Privotec.UI.Controls
{
    public static class RunExtension
    {
        /// <summary>
        /// The run's foreground follows the theme brush <paramref name="foregroundKey"/>.
        /// </summary>
        public static void SetForegroundKey(this Run run, string foregroundKey)
        {
            run.SetResourceReference(TextElement.ForegroundProperty, foregroundKey);
        }
    }
}
