/*
 * Loads a list of option kinds from a web category endpoint, keeps it in one shared holder and
 * exposes each kind as a bindable item. The holder fetches lazily on the first request or on
 * demand. It unwraps the JSON "data" field and swaps in the new list only when parsing succeeds,
 * so a failed fetch leaves the previous list in place.
 */
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Jalsavan.Sdk.FuturePro.FuturesWebDataHelper;

namespace Jalsavan.Sdk
{
    public class OptionKindClass
    {
        private static OptionKindClass _instance;
        /// <summary>
        /// Starts empty, which GetOptionKindList treats as not yet loaded. A refresh assigns a new
        /// list instance, so references handed out earlier keep the old items.
        /// </summary>
        private List<OptionKind> _optionKinds = new List<OptionKind>();

        public List<OptionKind> OptionKinds
        {
            get { return _optionKinds; }
        }

        private OptionKindClass()
        {
        }
        /// <summary>
        /// Creates the single holder on the first call and returns the same object on every later
        /// call.
        /// </summary>
        public static OptionKindClass Getinstance()
        {
            if (_instance == null)
            {
                _instance = new OptionKindClass();
            }
            return _instance;
        }

        public async Task ReInitOptionKind()
        {
            await GetOptionKindInfo();
        }
        public async Task<List<OptionKind>> GetOptionKindList()
        {
            // An empty list triggers a fetch, so if an earlier fetch failed or returned no items,
            // the next call tries again.
            if (_optionKinds.Count == 0)
            {
                await GetOptionKindInfo();
            }

            return _optionKinds;
        }

        private async Task GetOptionKindInfo()
        {
            try
            {
                var responseStr = await Jalsavan.Sdk.FuturePro.FuturesWebDataHelper.GetFuturesDataAsStringAsync(HttpManager.GetReplaceUrl(UrlType.Main_CategoryApi), Jalsavan.Sdk.FuturePro.FuturesDataType.OPTION);
                // A null or empty response ends the fetch early and keeps the current list.
                if (string.IsNullOrEmpty(responseStr))
                {
                    return;
                }
                var result = JsonHelper.GetJObjectByString(responseStr);
                if (result != null)
                {
                    // A missing "data" key gives null here, and the list is replaced only when
                    // deserialization yields a non-null list.
                    var dataStr = result["data"]?.ToString();
                    var data = JsonParser.Instanse.DeserializeToStr<List<OptionKind>>(dataStr);
                    if (data != null)
                    {
                        _optionKinds = data;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the fetch or parsing is logged here and not rethrown, so
                // callers awaiting the task see no error.
                LogHelper.Quote.LogError(e.ToString());
            }
        }
    }

    public class OptionKind : NotifyPropertyChanged
    {
        public string is_futures { get; set; }
        public string display_name { get; set; }
        public string link_code { get; set; }
        public string link_name { get; set; }
        public string market_code { get; set; }

        public string futures_code { get; set; }
        /// <summary>
        /// Holds BadMarket until something assigns a real market.
        /// </summary>
        public Privotec.Core.Market Market { get; set; } = Privotec.Core.Market.BadMarket;
        public string MarketName { get; set; }

        private bool _isSelected;
        public bool IsSelected {
            get
            {
                return _isSelected;
            }
            set
            {
                // Raises the IsSelected change notification only when the new value differs from
                // the stored one.
                this.OnPropertyChanged<bool>(value, ref this._isSelected, "IsSelected");
            }
        }

        private double _itemWidth;
        public double ItemWidth
        {
            get
            {
                return _itemWidth;
            }
            set
            {
                this.OnPropertyChanged<double>(value, ref this._itemWidth, "ItemWidth");
            }
        }

        private double _itemFontSize;
        public double ItemFontSize
        {
            get
            {
                return _itemFontSize;
            }
            set
            {
                this.OnPropertyChanged<double>(value, ref this._itemFontSize, "ItemFontSize");
            }
        }
    }
}
