/*
 * Shows application log messages in a read-only rich text box, coloured by Serilog level, with
 * optional auto-scroll. The constructor subscribes Quote_LogOutput to LogHelper.Quote.LogOutput;
 * each message is marshalled to the UI thread and appended at the end of the document with a
 * timestamp and a short level tag. Levels missing from the two lookup tables fall back to the
 * Information tag and brush.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Privotec.Sdk;
using Privotec.UI.Controls;
using Privotec.Util;
using Serilog.Events;

namespace Privotec.BusinessModule
{
	internal class LoggerPage : UserControl
	{
		private CheckBox _autoScrollCheckBox;

		private Dictionary<LogEventLevel, Brush> LogBrushDictionary { get; } = new Dictionary<LogEventLevel, Brush>()
		{
			{ LogEventLevel.Debug, Brushes.DarkCyan },
			{ LogEventLevel.Information, Brushes.White },
			{ LogEventLevel.Warning, Brushes.Cornsilk },
			{ LogEventLevel.Error, Brushes.IndianRed },
			{ LogEventLevel.Fatal, Brushes.Red }
		};

		private Dictionary<LogEventLevel, string> LogLevelSortNameDic { get; } = new Dictionary<LogEventLevel, string>()
		{
			{ LogEventLevel.Debug, "[DBG]" },
			{ LogEventLevel.Information, "[INF]" },
			{ LogEventLevel.Warning, "[WAR]" },
			{ LogEventLevel.Error, "[ERR]" },
			{ LogEventLevel.Fatal, "[FTL]" }
		};

		private RichTextBox _logBox { get; }

		public LoggerPage()
		{
			_logBox = new RichTextBox()
			{
				IsReadOnly = true,
				AcceptsReturn = true,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
				BorderThickness = new Thickness(0.0)
			};
			_autoScrollCheckBox = new CheckBox
			{
				Content = "日志自动滚动",
				IsChecked = false,
				Margin = new Thickness(3.0, 5.0, 0.0, 5.0),
				Foreground = Brushes.Cyan
			};
			_logBox.SetValue(MarginProperty, ThickNessHelper.zero);
			Style paragraphStyle = new Style(typeof(Paragraph));
			paragraphStyle.Setters.Add(new Setter(Paragraph.MarginProperty, ThickNessHelper.zero));
			// Registering an implicit Paragraph style removes the default paragraph margins, so
			// appended lines sit without gaps.
			_logBox.Resources.Add(typeof(Paragraph), paragraphStyle);

			LogHelper.Quote.LogOutput += new LogHelper.Quote.LogOutputEventHandler(this.Quote_LogOutput);

			
			var dockPanel = new DockPanel();
			dockPanel.AddChild(_autoScrollCheckBox, Dock.Top);
			dockPanel.AddChild(_logBox, Dock.Top);
			this.Content = dockPanel;
		}

		private void Quote_LogOutput(string content,Serilog.Events.LogEventLevel logLevel)
		{
			// BeginInvoke queues the append on the UI thread so the event can be raised from a
			// non-UI thread; entries appear in dispatcher order.
			Dispatcher.BeginInvoke((Action)(() =>
			{
				// An empty range at ContentEnd turns setting Text into an append.
				TextRange textRange = new TextRange(this._logBox.Document.ContentEnd, this._logBox.Document.ContentEnd);
				string logLevelText = this.LogLevelSortNameDic[LogEventLevel.Information];
				if (this.LogLevelSortNameDic.ContainsKey(logLevel))
					logLevelText = this.LogLevelSortNameDic[logLevel];
				textRange.Text = string.Format("{0} {1} {2}", DateTime.Now.ToString("HH:mm:ss.fff"), logLevelText, content);
				if (!this.LogBrushDictionary.TryGetValue(logLevel, out Brush logBrush))
					logBrush = this.LogBrushDictionary[LogEventLevel.Information];
				textRange.ApplyPropertyValue(TextElement.ForegroundProperty, logBrush);

				bool? isChecked = _autoScrollCheckBox.IsChecked;
				// Scrolls only when the checkbox is true; null or false leaves the view where it
				// is.
				if (isChecked.GetValueOrDefault() == true & isChecked.HasValue)
					this._logBox.ScrollToEnd();
			}));
		}
	}
}
