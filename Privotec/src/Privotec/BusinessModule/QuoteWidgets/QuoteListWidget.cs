using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// A security list of the layout: the codes of its source with their names and latest prices
    /// (QuoteRows), followed while the widget is shown. A row the user selects is handed on
    /// (OnPicked); a security cast to the list (OnkeyboardHandle) is selected without being handed on.
    /// </summary>
    public abstract class QuoteListWidget : Widget, IkeyboardHandle
    {
        private readonly ListView _list = new ListView();
        private readonly QuoteRows _quotes = new QuoteRows(new[] { QuoteFields.latest });
        private Security _selected;
        private bool _feeding;
        private bool _selecting;
        private int _reload;

        protected QuoteListWidget()
        {
            var view = new GridView();
            view.Columns.Add(Column("代码", nameof(QuoteRow.Code)));
            view.Columns.Add(Column("名称", nameof(QuoteRow.Name)));
            view.Columns.Add(Column("最新", nameof(QuoteRow.Latest)));
            _list.View = view;
            _list.SelectionChanged += (sender, e) =>
            {
                if (!_selecting && _list.SelectedItem is QuoteRow row)
                {
                    _selected = row.Security;
                    OnPicked(row.Security);
                }
            };
            Content = _list;
            _quotes.Changed += () => Dispatcher.BeginInvoke(new Action(Refresh));
        }

        /// <summary>The securities the list shows.</summary>
        protected abstract Task<List<Security>> GetSecurities();

        /// <summary>Hands on the security of the row the user selected.</summary>
        protected abstract void OnPicked(Security security);

        public void OnkeyboardHandle(object obj, KeyboardElfResultCastArgs e)
        {
            if (e?.NewSecurity != null)
            {
                _selected = e.NewSecurity;
                Refresh();
            }
        }

        public override void StartDataFeed()
        {
            _feeding = true;
            Reload();
        }

        public override void StopDataFeed()
        {
            _feeding = false;
            _quotes.Stop();
        }

        /// <summary>
        /// Shows the list's securities again (its source changed), while the widget is shown; a
        /// reload overtaken by a later one, or ending after the widget was hidden, is dropped.
        /// </summary>
        protected async void Reload()
        {
            if (!_feeding)
            {
                return;
            }
            int reload = ++_reload;
            try
            {
                var securities = await GetSecurities();
                if (reload == _reload && _feeding)
                {
                    await _quotes.Load(securities);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(GetType().Name + " load error:" + ex);
            }
        }

        private void Refresh()
        {
            _selecting = true;
            _list.ItemsSource = _quotes.Rows;
            _list.Items.Refresh();
            _list.SelectedItem = _quotes.Rows.FirstOrDefault(r => r.Security.Equals(_selected));
            _selecting = false;
        }

        private static GridViewColumn Column(string header, string path)
        {
            return new GridViewColumn { Header = header, DisplayMemberBinding = new Binding(path) };
        }
    }
}
