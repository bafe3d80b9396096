/*
 * Displays the POutput stream of LogHelper.Quote in a read-only rich text box. AppendLog appends
 * each message as-is, with no timestamp or level tag, and colours it through a static
 * level-to-brush table shared by all instances.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Privotec.Sdk;
using Privotec.Util;
using Serilog.Events;

namespace Privotec.BusinessModule
{
	internal class PerformancePage : UserControl
	{
		private static Dictionary<LogEventLevel, Brush> LogBrushDictionary { get; } = new Dictionary<LogEventLevel, Brush>()
			{
				{ LogEventLevel.Debug, Brushes.DarkCyan },
				{ LogEventLevel.Information, Brushes.White },
				{ LogEventLevel.Warning, Brushes.Cornsilk },
				{ LogEventLevel.Error, Brushes.IndianRed },
				{ LogEventLevel.Fatal, Brushes.Red }
			};

		private RichTextBox LogBox { get; }

		public PerformancePage()
		{
			LogBox = new RichTextBox()
			{
				IsReadOnly = true,
				AcceptsReturn = true,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto
			};
			LogBox.SetValue(MarginProperty, ThickNessHelper.zero);
			var s = new Style(typeof(Paragraph));
			s.Setters.Add(new Setter(Paragraph.MarginProperty, ThickNessHelper.zero));
			// The implicit zero-margin Paragraph style keeps appended entries without gaps between
			// them.
			LogBox.Resources.Add(typeof(Paragraph), s);
			LogHelper.Quote.POutput += new LogHelper.Quote.LogOutputEventHandler(AppendLog);
			this.Content = LogBox;
		}

		private void AppendLog(string log_content, LogEventLevel LogLevel)
		{
			// InvokeAsync moves the append to the UI thread; the brush is read straight from the
			// static table by level.
			Dispatcher.InvokeAsync(() =>
			{
				TextRange _logContent = new TextRange(this.LogBox.Document.ContentEnd, this.LogBox.Document.ContentEnd)
				{
					Text = log_content
				};
				_logContent.ApplyPropertyValue(TextElement.ForegroundProperty, LogBrushDictionary[LogLevel]);
			});
		}
	}
}
