/*
 * Builds a level-one or level-five quote panel as a WPF grid and keeps it filled from quote data.
 * The constructor reads one of two row tables (one_configs or five_configs), chosen by MarketGear.
 * It lays out a title column and two value columns, and creates a value TextBlock for each data
 * cell. It keeps those cells in quoteTextBlocks, with their config entry in Tag. UpdateBoard then
 * finds each cell by its config name, formats its text and picks its rise, fall or neutral brush,
 * while ResetBoard puts every cell back to "--". Clicking a cell whose name is in priceLinkedField
 * sends the shown price to the SDK's price-changed event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privotec.UI;
using Privotec.UI.Controls;


namespace Flight.Product.Controls
{

    /// <summary>
    /// A Widget whose Content is a single Grid built once in the constructor; afterwards only the
    /// text and foreground of the value cells change.
    /// </summary>
    public class CodeHQBoard : Widget
    {
        /// <summary>
        /// Three columns: a fixed 50-pixel title column and two equal star columns that hold a
        /// price and a volume, or one value spanning both.
        /// </summary>
        private Grid HqGrid;

        //0:One 1:Five
        private MarketGear _marketGear;
        
        /// <summary>
        /// Padding for value and title cells on every row except the first and last. It is kept
        /// smaller vertically than TopThick and DownThick, so only the edges of the board get extra
        /// room.
        /// </summary>
        private Thickness CommThick = new Thickness(6, 3, 6, 3);
        
        /// <summary>
        /// Used for the first row, and for every row in the rare case where there is only one row,
        /// because the switch to CommThick happens after each row is placed.
        /// </summary>
        private Thickness TopThick=new Thickness(6, 7, 6, 3);
        /// <summary>
        /// Given to the last row only: after row is incremented, it equals configs.Count - 1 just
        /// before the final row is built.
        /// </summary>
        private Thickness DownThick=new Thickness(6, 3, 6, 8);

        /// <summary>
        /// Passed as the ToString format for every price cell. With the default "F2", a price of
        /// 10.3 shows as "10.30", which PriceTextClick can parse back.
        /// </summary>
        public string PriceFormat { get; set; } = "F2";

        /// <summary>
        /// Row table for MarketGear.one. Each inner list is one grid row, and its entries fill
        /// columns 0, 1, 2 in order. A list with exactly one entry becomes a 7-pixel separator row.
        /// The table has 14 rows, 2 of them separators. Value entries with ColumnSpan = 2 occupy
        /// both value columns.
        /// </summary>
        private List<List<HqTextBlock>> one_configs = new List<List<HqTextBlock>>
        {
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    // Title entries only give a label in column 0. They are never added to
                    // quoteTextBlocks, so a title may share its name with a value entry without
                    // confusing the lookup in SetQueto.
                    name = "卖出", isTitle = true
                },
                new HqTextBlock
                {
                    name = "卖出价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "卖出量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "买入", isTitle = true
                },
                new HqTextBlock
                {
                    name = "买入价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "买入量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },

            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                // A lone isSeperator entry turns the whole row into a separator. Its single-entry
                // list is also what makes the constructor give the row a fixed height.
                isSeperator=true
                }
            },

            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "涨停", isTitle = true
                },
                new HqTextBlock
                {
                    name = "涨榜", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "跌停", isTitle = true
                },
                new HqTextBlock
                {
                    name = "跌榜", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    isSeperator = true
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    // The title and the value use the same name "最新". Lookups still hit the value
                    // cell, because only non-title cells are searched.
                    name = "最新", isTitle = true
                },
                new HqTextBlock
                {
                    name = "最新", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice, ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "涨幅", isTitle = true
                },
                new HqTextBlock
                {
                    name = "涨幅", color = FieldValueColor.rise_fall_by_zero, format = FieldValueText.percentage,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "涨跌", isTitle = true
                },
                new HqTextBlock
                {
                    name = "涨跌", color = FieldValueColor.rise_fall_by_zero, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    // No format is set here, unlike the other value entries, so this cell's text
                    // depends on how SetTextByFormatType treats HqTextBlock's default format.
                    name = "成交量", isTitle = true
                },
                new HqTextBlock
                {
                    name = "成交量", color = FieldValueColor.rise_fall_by_preclose,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "持仓", isTitle = true
                },
                new HqTextBlock
                {
                    name = "持仓", color = FieldValueColor.rise_fall_by_preclose,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    // An int value with rise_fall_by_zero, so SetColorByColorType colors it by its
                    // sign. For example, 120 gives DataRise, -5 gives DataFall and 0 gives C1.
                    name = "日增", isTitle = true
                },
                new HqTextBlock
                {
                    name = "日增", color = FieldValueColor.rise_fall_by_zero,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "昨收", isTitle = true
                },
                new HqTextBlock
                {
                    name = "昨收", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "昨结", isTitle = true
                },
                new HqTextBlock
                {
                    name = "昨结", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            }
        };

        /// <summary>
        /// Row table for MarketGear.five, with 16 rows in total. Five ask levels run from the fifth
        /// level down to the first, then a separator, then five bid levels from the first to the
        /// fifth. Limit rows and the previous-close row follow, split by two more separators. Value
        /// names must stay unique, because SetQueto takes the first matching cell.
        /// </summary>
        private List<List<HqTextBlock>> five_configs = new List<List<HqTextBlock>>
        {
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "卖五", isTitle = true
                },
                new HqTextBlock
                {
                    name = "卖五价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "卖五量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },

            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "卖四", isTitle = true
                },
                new HqTextBlock
                {
                    name = "卖四价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "卖四量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },

            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "卖三", isTitle = true
                },
                new HqTextBlock
                {
                    name = "卖三价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "卖三量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "卖二", isTitle = true
                },
                new HqTextBlock
                {
                    name = "卖二价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "卖二量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "卖一", isTitle = true
                },
                new HqTextBlock
                {
                    name = "卖一价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "卖一量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },

            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    isSeperator = true
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "买一", isTitle = true
                },
                new HqTextBlock
                {
                    name = "买一价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "买一量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "买二", isTitle = true
                },
                new HqTextBlock
                {
                    name = "买二价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "买二量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "买三", isTitle = true
                },
                new HqTextBlock
                {
                    name = "买三价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "买三量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "买四", isTitle = true
                },
                new HqTextBlock
                {
                    name = "买四价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "买四量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "买五", isTitle = true
                },
                new HqTextBlock
                {
                    name = "买五价", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice
                },
                new HqTextBlock
                {
                    name = "买五量", color = FieldValueColor.plain, format = FieldValueText.number
                }
            },

            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    isSeperator = true
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "涨停", isTitle = true
                },
                new HqTextBlock
                {
                    name = "涨榜", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "跌停", isTitle = true
                },
                new HqTextBlock
                {
                    name = "跌榜", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    isSeperator = true
                }
            },
            new List<HqTextBlock>
            {
                new HqTextBlock
                {
                    name = "昨收", isTitle = true
                },
                new HqTextBlock
                {
                    name = "昨收", color = FieldValueColor.rise_fall_by_preclose, format = FieldValueText.presice,
                    ColumnSpan = 2
                }
            }
        };

        //用来存贮报价中的TextBlock
        List<TextBlock> quoteTextBlocks = new List<TextBlock>();

        /// <summary>
        /// Names of the value cells that get a hand cursor and a click handler. A name listed here
        /// that has no cell in the current table is simply never matched.
        /// </summary>
        List<string> priceLinkedField = new List<string>()
        {
            "买入价","买一价","买二价","买三价","买四价","买五价",
            "卖出价","卖一价","卖二价","卖三价","卖四价","卖五价",
            "涨榜","跌榜",
            "最新"
        };

        /// <summary>
        /// Volume field names, kept alongside the price names. The constructor shown here reads
        /// only priceLinkedField.
        /// </summary>
        List<string> volumeLinkedField = new List<string>()
        {
            "买入量","买一量","买二量","买三量","买四量","买五量",
            "卖出量","卖一量","卖二量","卖三量","卖四量","卖五量",
        };

        /// <summary>
        /// Builds the whole grid in two passes. The first pass adds one row definition per config
        /// row, so every row exists before any child is placed. The second pass creates the cells.
        /// row counts rows and col counts entries within the row, so with a two-entry row the value
        /// lands in column 1 and spans into column 2 through its ColumnSpan.
        /// </summary>
        public CodeHQBoard(MarketGear marketGear):base()
        {
            // Resource references rather than fixed brushes, so the board follows theme changes to
            // F1 and L1.
            this.SetResourceReference(BackgroundProperty, BrushKeys.F1);
            this.SetResourceReference(BorderBrushProperty, BrushKeys.L1);

            HqGrid = new Grid();
            HqGrid.AddColumns(new GridLength(50, GridUnitType.Pixel), new GridLength(20, GridUnitType.Star), new GridLength(20, GridUnitType.Star));
            _marketGear = marketGear;
            // Any MarketGear value other than one falls back to the five-level table.
            var configs = _marketGear == MarketGear.one ? one_configs : five_configs;

            foreach(var grs in configs)
            {
                // A single-entry row can only be a separator, so it gets a fixed height of 7.
                // Every other row gets an equal star share of the remaining height.
                if(grs.Count==1)
                {
                    HqGrid.AddRow(new GridLength(7));
                }
                else
                {
                    HqGrid.AddRow(new GridLength(10, GridUnitType.Star));
                }
            }

            int row = 0;
            Thickness thick = TopThick;
            foreach(var grs in configs)
            {
                int col = 0;
                foreach(var group in grs)
                {
                    if(group.isSeperator)
                    {
                        var seperator = new Separator();
                        seperator.Height = 1;
                        seperator.HorizontalAlignment = HorizontalAlignment.Stretch;
                        seperator.SetBackgroundKey(BrushKeys.L1);
                        // A separator spans all three columns and ignores the current padding.
                        HqGrid.AddChildFLight(seperator, col, row, 3, 1);

                    }
                    else
                    {
                        if(group.isTitle)
                        {
                            var textblock = new TextBlock()
                            {
                                Text = group.name,
                                Padding = thick,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            textblock.SetForegroundKey(BrushKeys.C1);
                            HqGrid.AddChildFLight(textblock, col, row, group.ColumnSpan, 1);
                        }
                        else
                        {
                            // Value cells start as "--" and keep their config entry in Tag.
                            // SetQueto finds them by Tag, SetTextByFormatType and
                            // SetColorByColorType read it, and the color code writes brushkey back
                            // into it.
                            var textblock = new TextBlock()
                            {
                                Text = "--",
                                Padding = thick,
                                HorizontalAlignment = HorizontalAlignment.Right,
                                VerticalAlignment = VerticalAlignment.Center,
                                Tag = group,
                                MinWidth = 50,
                                TextAlignment=System.Windows.TextAlignment.Right
                            };

                           
                            // Only cells in priceLinkedField react to clicks; volume, percentage
                            // and position cells stay passive.
                            if (priceLinkedField.Contains(group.name))
                            {
                                textblock.Cursor = Cursors.Hand;
                                textblock.MouseDown += PriceTextClick;
                            }

                            HqGrid.AddChildFLight(textblock, col, row, group.ColumnSpan, 1);
                            // Only value cells are collected, and in table order. ResetBoard and
                            // UpdateBoard touch nothing else.
                            quoteTextBlocks.Add(textblock);
                        }
                    }

                    col = col + 1;
                }

                row = row + 1; 
                // Chooses the padding for the next row. When the row just incremented equals
                // configs.Count - 1, the next row is the last one. For one_configs (14 rows), rows
                // 0 to 12 get TopThick or CommThick and row 13 gets DownThick.
                if(row==configs.Count-1)
                {
                    thick = DownThick;
                }
                else
                {
                    thick = CommThick;
                }
            }

            this.Content = HqGrid;
        }

        /// <summary>
        /// Raises the price-changed event with the value currently shown in the clicked cell. The
        /// text is parsed with the current culture, so "--" or any other text that does not parse
        /// raises nothing.
        /// </summary>
        private void PriceTextClick(object obj,MouseEventArgs e)
        {
            
            var textBlock=obj as TextBlock;

            if(textBlock!=null )
            {
                double price = 0;
                if ( double.TryParse(textBlock.Text, out price))
                {
                   
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokeOnOperationPriceChanged(price);

                }
            }

            
        }

        /// <summary>
        /// Clears every value cell to "--" and the neutral C1 foreground. The brushkey values
        /// stored in the Tags are left alone, because SetColorByColorType resets each one before it
        /// recomputes it.
        /// </summary>
        public void ResetBoard()
        {
            foreach(var block in quoteTextBlocks)
            {
                block.Text = "--";
                block.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            }
        }

        /// <summary>
        /// Writes one quote into the board. It derives two reference prices, then sends each field
        /// to its named cell. Calls whose names do not exist in the current table find no cell and
        /// do nothing; the one-level names are not in the five-level table, for example.
        /// </summary>
        public void UpdateBoard(Flight.Quote.QuoteInfo data)
        {
            var quetoBlocks = quoteTextBlocks;

            // compare is the previous settlement price, or the previous close when the settlement
            // is NaN. Limit prices, the previous-close cell and all volumes are colored against
            // compare.
            double compare = double.IsNaN(data.PreSettlementPx) ? data.PreClosePx : data.PreSettlementPx;

            // compareValue starts as compare and may be swapped by the global rise-fall mode: to
            // today's open in TodayOpen mode, or to the previous close in Pre_Close mode, each
            // only when that price is not NaN. For example, with PreSettlementPx NaN, PreClosePx
            // 10 and OpenPrice 10.5 in TodayOpen mode, a LastPrice of 10.3 shows as falling
            // against 10.5. An UpperLimitPx of 11 shows as rising against 10.
            double compareValue = compare;
            //判断升跌模式
            if (Privotec.Api.Quotes.RiseType.ShowRiseType == Privotec.Api.Quotes.RiseType.RiseFallModeType.TodayOpen && (!double.IsNaN(data.OpenPrice)))
            {
                compareValue = data.OpenPrice;
            }
            else if (Privotec.Api.Quotes.RiseType.ShowRiseType == Privotec.Api.Quotes.RiseType.RiseFallModeType.Pre_Close && (!double.IsNaN(data.PreClosePx)))
            {
                compareValue = data.PreClosePx;
            }


            if (_marketGear == MarketGear.one)
            {
                SetQueto<double>("卖出价", data.AskPrice1, compareValue, quetoBlocks, PriceFormat);
                SetQueto<int>("卖出量", data.AskVolume1, compare, quetoBlocks);
                SetQueto<double>("买入价", data.BidPrice1, compareValue, quetoBlocks, PriceFormat);
                SetQueto<int>("买入量", data.BidVolume1, compare, quetoBlocks);
                SetQueto<double>("涨榜", data.UpperLimitPx, compare, quetoBlocks, PriceFormat);
                SetQueto<double>("跌榜", data.LowerLimitPx, compare, quetoBlocks, PriceFormat);
                SetQueto<double>("最新", data.LastPrice, compareValue, quetoBlocks, PriceFormat);
                // No format string is passed, but percentage cells always use "P".
                SetQueto<double>("涨幅", data.RisePercent, compareValue, quetoBlocks);
                SetQueto<double>("涨跌", data.Rise, compareValue, quetoBlocks, PriceFormat);
                SetQueto<int>("成交量", data.Volume, compare, quetoBlocks);
                SetQueto<int>("持仓", data.Position, compare, quetoBlocks);
                SetQueto<int>("日增", data.TodayPosition, compare, quetoBlocks);
                SetQueto<double>("昨收", data.PreClosePx, compare, quetoBlocks, PriceFormat);
                SetQueto<double>("昨结", data.PreSettlementPx, compare, quetoBlocks, PriceFormat);
            }
            else
            {
                SetQueto<double>("卖一价", data.AskPrice1, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("卖二价", data.AskPrice2, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("卖三价", data.AskPrice3, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("卖四价", data.AskPrice4, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("卖五价", data.AskPrice5, compareValue, quetoBlocks, PriceFormat);
                SetQueto<int>("卖一量", data.AskVolume1, compare, quetoBlocks);
                SetQueto<int>("卖二量", data.AskVolume2, compare, quetoBlocks);
                SetQueto<int>("卖三量", data.AskVolume3, compare, quetoBlocks);
                SetQueto<int>("卖四量", data.AskVolume4, compare, quetoBlocks);
                SetQueto<int>("卖五量", data.AskVolume5, compare, quetoBlocks);
                SetQueto<double>("买一价", data.BidPrice1, compareValue, quetoBlocks,PriceFormat);
                SetQueto<double>("买二价", data.BidPrice2, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("买三价", data.BidPrice3, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("买四价", data.BidPrice4, compareValue, quetoBlocks, PriceFormat);
                SetQueto<double>("买五价", data.BidPrice5, compareValue, quetoBlocks, PriceFormat);
                SetQueto<int>("买一量", data.BidVolume1, compare, quetoBlocks);
                SetQueto<int>("买二量", data.BidVolume2, compare, quetoBlocks);
                SetQueto<int>("买三量", data.BidVolume3, compare, quetoBlocks);
                SetQueto<int>("买四量", data.BidVolume4, compare, quetoBlocks);
                SetQueto<int>("买五量", data.BidVolume5, compare, quetoBlocks);
                SetQueto<double>("涨榜", data.UpperLimitPx, compare, quetoBlocks, PriceFormat);
                SetQueto<double>("跌榜", data.LowerLimitPx, compare, quetoBlocks, PriceFormat);
                SetQueto<double>("昨收", data.PreClosePx, compare, quetoBlocks, PriceFormat);
            }
        }

   
        /// <summary>
        /// Looks up the value cell whose Tag name equals name, then sets its text and then its
        /// color. When no cell matches, nothing changes. preSettlePrice is only the reference for
        /// rise_fall_by_preclose cells, whatever was passed in.
        /// </summary>
        private void SetQueto<T>(string name, T quetoValue, double preSettlePrice, List<TextBlock> textBlock, string format = "")
        {
            var block = textBlock.Find((x) =>
            {
                if (x.Tag != null && x.Tag is HqTextBlock && (x.Tag as HqTextBlock).name.Equals(name))
                    return true;
                return false;
            });
            if (block != null)
            {
                SetTextByFormatType(block, quetoValue, format);

                SetColorByColorType(block, quetoValue, preSettlePrice);
            }
        }

        /// <summary>
        /// Chooses the text from the cell's format type. number uses the value's own ToString.
        /// presice and percentage round-trip the value through double.TryParse and show "--" when
        /// the result is NaN or infinite. Otherwise presice uses format, so 3.14159 with "F2" gives
        /// "3.14", and percentage uses "P", so 0.0123 gives about 1.23% depending on culture.
        /// </summary>
        private void SetTextByFormatType<T>(TextBlock textBlock, T quetoValue, string format)
        {
            var tag = textBlock.Tag as HqTextBlock;
            if (tag.format == FieldValueText.number)
            {
                textBlock.Text = quetoValue.ToString();
            }
            else if (tag.format == FieldValueText.presice)
            {
                double doubleValue;
                // A failed parse leaves doubleValue at 0, so the cell then shows zero in the given
                // format.
                double.TryParse(quetoValue.ToString(), out doubleValue);
                if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
                {
                    textBlock.Text = "--";
                    return;
                }
                textBlock.Text = doubleValue.ToString(format);
            }
            else if (tag.format == FieldValueText.percentage)
            {
                double doubleValue;
                double.TryParse(quetoValue.ToString(), out doubleValue);
                if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
                {
                    textBlock.Text = "--";
                    return;
                }
                textBlock.Text = doubleValue.ToString("P");
            }
        }

        /// <summary>
        /// Resets the stored brush to C1 first, so a cell never keeps an old rise or fall color
        /// when no rule applies. rise_fall_by_zero handles both double and int against 0.
        /// rise_fall_by_preclose handles only doubles against preSettlePrice, so an int cell with
        /// that color type (such as the volume and position cells) always ends up C1.
        /// </summary>
        private void SetColorByColorType<T>(TextBlock textBlock, T quetoValue, double preSettlePrice)
        {
            var tag = textBlock.Tag as HqTextBlock;
            tag.brushkey = BrushKeys.C1;
            if (tag.color == FieldValueColor.rise_fall_by_zero)
            {
                if (quetoValue is double)
                {
                    double doubleValue;
                    double.TryParse(quetoValue.ToString(), out doubleValue);
                    tag.brushkey = GetBrushKey(doubleValue, 0);
                }
                else if (quetoValue is int)
                {
                    int intValue;
                    int.TryParse(quetoValue.ToString(), out intValue);
                    tag.brushkey = GetBrushKey(intValue, 0);
                }
            }
            else if (tag.color == FieldValueColor.rise_fall_by_preclose)
            {
                if (quetoValue is double)
                {
                    double doubleValue;
                    double.TryParse(quetoValue.ToString(), out doubleValue);
                    tag.brushkey = GetBrushKey(doubleValue, preSettlePrice);
                }
            }
            // Sets a resource reference, so the color follows theme changes until the next update.
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, tag.brushkey);
        }

        /// <summary>
        /// Returns DataRise when value is above compare, DataFall when below, and C1 when they are
        /// equal.
        /// </summary>
        private string GetBrushKey(int value, int compare)
        {
            if (value > compare)
            {
                return BrushKeys.DataRise;
            }
            else if (value < compare)
            {
                return BrushKeys.DataFall;
            }
            return BrushKeys.C1;
        }

        /// <summary>
        /// Same rule for doubles. Any comparison with NaN is false, so a NaN value or reference
        /// gives C1. For example, if both previous prices are NaN, every price compared against the
        /// reference shows neutral.
        /// </summary>
        private string GetBrushKey(double value, double compare)
        {
            if (value > compare)
            {
                return BrushKeys.DataRise;
            }
            else if (value < compare)
            {
                return BrushKeys.DataFall;
            }
            return BrushKeys.C1;
        }
    }
}
