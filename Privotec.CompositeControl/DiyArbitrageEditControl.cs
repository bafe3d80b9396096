using Flight.Base;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Core;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The editor of one DIY arbitrage contract of the user's list (ArbitrageContractsModel): its
    /// formula (legs, operators, ratios, e.g. "rb2605 - 2 * hc2605"), its name and trade strategy,
    /// with the initiative leg under GeneralTrigger. Saving writes the list back through the config
    /// accessor, which announces the change (DiyArbitrageContractManager). A contract a strategy is
    /// running on is not changed.
    /// </summary>
    public class DiyArbitrageEditControl : UserControl
    {
        /// <summary>
        /// Numbers not followed by a letter, codes starting with a letter, and single operator or
        /// bracket characters. "rb2605 - 2 * hc2605" gives rb2605, -, 2, *, hc2605. Spaces and any
        /// other characters are dropped without error.
        /// </summary>
        private static readonly Regex Tokens = new Regex(@"\d+(\.\d+)?(?![A-Za-z])|[A-Za-z][A-Za-z0-9]*|[-+*/()]");

        private readonly DiyArbitrageOperation _operation;
        private readonly Security _security;
        private readonly DiyArbitrageContractVM _vm = new DiyArbitrageContractVM();
        private readonly TextBox _tbFormula = new TextBox { MinWidth = 280 };
        private readonly TextBox _tbName = new TextBox { MinWidth = 280, MaxLength = 20 };
        private readonly ComboBox _cbStrategy = new ComboBox { DisplayMemberPath = "Value", SelectedValuePath = "Key" };
        private readonly ComboBox _cbInitiativeLeg = new ComboBox { DisplayMemberPath = nameof(DiyLeg.CodeStr) };
        private DiyArbitrageParseInfo _parseInfo;

        public DiyArbitrageEditControl(DiyArbitrageOperation operation, Security security)
        {
            _operation = operation;
            _security = security;
            DataContext = _vm;
            _cbStrategy.ItemsSource = _vm.ArbitrageStrategyDic;
            _cbStrategy.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, nameof(DiyArbitrageContractVM.SelectedStrategy));
            // A new strategy can change which leg acts as the initiative leg, so the leg is
            // recomputed.
            _cbStrategy.SelectionChanged += (s, e) => _vm.UpdateInitiativeLeg();
            _cbInitiativeLeg.ItemsSource = _vm.LegDic;
            _cbInitiativeLeg.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, nameof(DiyArbitrageContractVM.InitiativeLeg));
            _tbName.SetBinding(TextBox.TextProperty, nameof(DiyArbitrageContractVM.Name));
            // Parsed on leaving the box, and again by Save, so an edit typed without leaving the
            // box is still read.
            _tbFormula.LostFocus += async (s, e) => await ParseFormula();

            var panel = new StackPanel { MinWidth = 300 };
            foreach (var (label, control) in new (string, FrameworkElement)[] { ("公式", _tbFormula), ("名称", _tbName), ("交易策略", _cbStrategy), ("主动腿", _cbInitiativeLeg) })
            {
                panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 8, 0, 4) });
                panel.Children.Add(control);
            }
            Content = panel;
        }

        /// <summary>
        /// Opens the editor: Add starts an empty contract, any other operation edits the contract of
        /// the security.
        /// </summary>
        public static async void ShowDiyArbitrageEditWindow(Window owner, DiyArbitrageOperation operation, Security security)
        {
            var control = new DiyArbitrageEditControl(operation, security);
            var window = new DialogWindow(DialogWindowType.DiyContent, new DialogWindowViewModel
            {
                Title = operation.GetDescription(),
                LeftButtonText = "保存",
                CheckBoxVisibility = Visibility.Collapsed,
            })
            { Owner = owner };
            window.DiyContentControl.Content = control;
            window.OnLeftButtonClick += async () =>
            {
                var error = await control.Save();
                if (error == null)
                {
                    window.Close(StandardDialogResult.Left);
                }
                else
                {
                    window.WarnText = error;
                }
            };
            // An Add, or an edit with no security, opens empty.
            if (operation != DiyArbitrageOperation.Add && security != null)
            {
                // Loaded before ShowDialog so the boxes are filled when the window appears.
                // ShowDialog blocks until the window closes.
                await control.Load();
            }
            window.ShowDialog();
        }

        private async Task Load()
        {
            await _vm.LoadData(_security);
            _parseInfo = new DiyArbitrageParseInfo(DiyArbitrageContractManager.TryGetDiyArbitrageContract(_security).Detail);
            // Single-space joining is the same form ParseFormula compares against.
            _tbFormula.Text = string.Join(" ", _parseInfo.GetInfixShowList());
        }

        /// <summary>
        /// Reads the formula box into legs, operators and ratios; a code that names no contract
        /// leaves the formula unread (null).
        /// </summary>
        private async Task<bool> ParseFormula()
        {
            var text = _tbFormula.Text ?? "";
            // A formula whose tokens are unchanged (spacing ignored) keeps the current parse and
            // view-model data. Leaving the box without an edit therefore does not reset the chosen
            // legs.
            if (_parseInfo != null && string.Join(" ", _parseInfo.GetInfixShowList()) == string.Join(" ", Tokens.Matches(text).Cast<Match>().Select(m => m.Value)))
            {
                return true;
            }
            var parseInfo = new DiyArbitrageParseInfo();
            foreach (Match token in Tokens.Matches(text))
            {
                var value = token.Value;
                if (ExpressionParse.IsOperator(value) || ExpressionParse.IsBracket(value))
                {
                    // Brackets are stored as operator items too.
                    parseInfo.AddItem(new ExpItemInfo { ItemType = ExpItemType.OperatorType, Content = value });
                }
                else if (char.IsDigit(value[0]))
                {
                    // A number is a ratio.
                    parseInfo.AddItem(new ExpItemInfo { ItemType = ExpItemType.CoefficientType, Content = value });
                }
                else
                {
                    var security = QuerySupport.ConvertSymbolToSecurity(value);
                    if (security == null)
                    {
                        // One unknown code drops the whole parse, so Save then reports an invalid
                        // formula.
                        _parseInfo = null;
                        return false;
                    }
                    // The stored content is the security's code, not the text typed.
                    parseInfo.AddItem(new ExpItemInfo { ItemType = ExpItemType.SecurityType, Security = security, Content = security.Code.ToString() });
                }
            }
            _parseInfo = parseInfo;
            // Rebuilds the legs and the initiative-leg choices from the new formula.
            await _vm.UpdateData(parseInfo);
            return true;
        }

        /// <summary>
        /// Writes the contract into the user's list: a new one under a code no contract holds, an
        /// edited one under its own code (a new one prices with its legs' most decimals). Returns the
        /// reason when nothing is saved.
        /// </summary>
        private async Task<string> Save()
        {
            // At least one leg is required. A formula of numbers and operators alone is refused.
            if (!await ParseFormula() || _parseInfo == null || !_parseInfo.GetAllSecurities().Any())
            {
                return "请输入有效的套利公式";
            }
            if (string.IsNullOrWhiteSpace(_vm.Name))
            {
                return "请输入组合名称";
            }
            var config = AppService.ConfigAccessor;
            // Works on a copy, so any refusal below leaves the stored list untouched.
            var contracts = new List<ArbitrageContract>(config.Get<ArbitrageContractsModel>()?.ContractList ?? new List<ArbitrageContract>());
            // An edit finds its contract by code. If no contract matches, it is saved as a new
            // one.
            var old = _operation == DiyArbitrageOperation.Add ? null : contracts.FirstOrDefault(r => r.Code == _security?.Code.ToString());
            if (old != null && DiyArbitrageContractManager.IsRunning(_security))
            {
                return "该组合正在运行策略，请先停止策略";
            }
            // Names must be unique across the list (exact, case-sensitive match), not counting the
            // contract being edited.
            if (contracts.Any(r => r.Name == _vm.Name && r != old))
            {
                return "组合名称已存在";
            }
            // An edit keeps its own digits. A new contract takes the most decimals among its
            // distinct legs, so legs with 0 and 1 decimals give 1.
            var arg = _vm.GetAddArbitrageContractArg(_parseInfo, _vm.Name, old?.Digits ?? _parseInfo.GetDistinctSecurities().Max(CodeDecimalHelper.GetCodeDecimal));
            if (arg.PrefixExpression == null)
            {
                return "请输入有效的套利公式";
            }
            var contract = new ArbitrageContract
            {
                Name = arg.Name,
                Code = old?.Code ?? NewCode(contracts),
                Detail = arg.PrefixExpression,
                CreateTime = old?.CreateTime ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Digits = arg.Digits,
            };
            // Trade arguments are copied in through a temporary contract.
            contract.CopyTradeArgs(new ArbitrageContract
            {
                TradeStrategy = arg.Strategy,
                AllOrderType = arg.AllOrderType,
                InitiativeLeg = arg.InitiativeLeg,
                InitiativeOrderType = arg.InitiativeOrderType,
                InitiativeFollowType = arg.InitiativeFollowType,
                UnInitiativeFollowType = arg.UnInitiativeFollowType,
                FollowTickAmount = arg.FollowTickAmount,
                FollowCount = arg.FollowCount,
                IsRiskManagementOpen = arg.IsRiskManagementOpen,
                SendOrderArgList = arg.SendOrderArgList,
            });
            if (old != null)
            {
                // Replaced in place so the list keeps its order.
                contracts[contracts.IndexOf(old)] = contract;
            }
            else
            {
                contracts.Add(contract);
            }
            // The whole list is written back, replacing the stored one.
            config.SetProperty<ArbitrageContractsModel, List<ArbitrageContract>>(m => m.ContractList, contracts);
            return null;
        }

        private static string NewCode(List<ArbitrageContract> contracts)
        {
            // Takes the smallest unused number from 1, so with DIY1 and DIY3 taken it gives DIY2.
            // A code freed by removal is reused.
            var number = 1;
            while (contracts.Any(r => r.Code == $"DIY{number}"))
            {
                number++;
            }
            return $"DIY{number}";
        }
    }
}
