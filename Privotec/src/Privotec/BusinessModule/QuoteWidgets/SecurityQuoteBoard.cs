/*
 * Builds a grid with one row per line, holding a label cell and then one right-aligned value cell
 * per field, and keeps each field paired with its cell. One QuoteRows instance covers the fields
 * of every line, and Follow loads it with only the linked security. Each Changed event is passed
 * to the UI thread, where Refresh copies that security's values into the cells. Loading happens
 * only while the feed is started, and stopping ends the pushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI.Controls;
using Privotec.Core;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// A quote board of the linked security:
    /// one line per label with the values of its fields, from the security's snapshot and then its
    /// pushes (QuoteRows), while the board is shown.
    /// </summary>
    public abstract class SecurityQuoteBoard : LinkedSecurityWidget
    {
        private readonly List<(QuoteField Field, TextBlock Text)> _values = new List<(QuoteField, TextBlock)>();
        private readonly QuoteRows _quotes;
        private bool _feeding;

        protected SecurityQuoteBoard(params (string Label, QuoteField[] Fields)[] lines)
        {
            var grid = new Grid();
            // The column count is the longest line's field count plus one for the label: the
            // header's four-field line gives five columns.
            for (int column = 0; column <= lines.Max(l => l.Fields.Length); column++)
            {
                grid.AddColumn(new GridLength(1, GridUnitType.Star));
            }
            foreach (var line in lines)
            {
                grid.AddRow(GridLength.Auto);
                grid.AddChild(new TextBlock { Text = line.Label, Margin = new Thickness(4, 2, 4, 2) }, grid.RowDefinitions.Count - 1);
                for (int i = 0; i < line.Fields.Length; i++)
                {
                    var text = new TextBlock { Text = "--", Margin = new Thickness(4, 2, 4, 2), TextAlignment = TextAlignment.Right };
                    // Column 0 holds the label, so field i goes into column i + 1.
                    grid.AddChild(text, grid.RowDefinitions.Count - 1, i + 1);
                    _values.Add((line.Fields[i], text));
                }
            }
            Content = grid;
            // QuoteRows adds the security name and drops duplicate fields, so a field that appears
            // on several lines is requested once, and every cell for it shows the same value.
            _quotes = new QuoteRows(lines.SelectMany(l => l.Fields));
            _quotes.Changed += () => Dispatcher.BeginInvoke(new Action(Refresh));
        }

        public override void StartDataFeed()
        {
            _feeding = true;
            Follow();
        }

        public override void StopDataFeed()
        {
            _feeding = false;
            _quotes.Stop();
        }

        protected static (string, QuoteField[]) Line(string label, params QuoteField[] fields) => (label, fields);

        protected override async void Follow()
        {
            // While hidden, or for a null or bad security, no request is made and the cells keep
            // their text; StartDataFeed calls this again later.
            if (!_feeding || security.IsNullOrBad())
            {
                return;
            }
            try
            {
                await _quotes.Load(new[] { security });
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(GetType().Name + " load error:" + ex);
            }
        }

        private void Refresh()
        {
            // Only one security is loaded, so there is at most one row; before any load, every
            // cell shows "--".
            var row = _quotes.Rows.FirstOrDefault();
            foreach (var value in _values)
            {
                value.Text.Text = row == null ? "--" : row.Text(value.Field);
            }
        }
    }
}
