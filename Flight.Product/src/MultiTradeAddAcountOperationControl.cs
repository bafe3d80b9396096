/*
 * Shows a clickable control in a Border that reflects, and can change, whether the account in
 * AddAcountBrokerAccount belongs to the group in ParentGroupID. CurrentGroupID decides which child
 * is shown: the add label when it is null or empty, a checkmark path when it equals ParentGroupID,
 * and the change label otherwise. A click asks ITradeAccountService to reassign the account. On
 * success it writes the new group ID into CurrentGroupID, whose change callback swaps the child
 * again. In the same-group state, hovering swaps the checkmark for the remove label.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class MultiTradeAddAcountOperationControl : Border
    {

        /// <summary>
        /// Checkmark shown while the account is already in ParentGroupID; in that state the hover
        /// handlers swap it with the remove label.
        /// </summary>
        private Path _path;
        private Label _lbAdd;
        private Label _lbRemove;
        private Label _lbChange;

        /// <summary>
        /// Builds the three labels and the path once. Later state changes only swap which one is
        /// the Border's Child, so the click handlers wired here stay attached for the control's
        /// lifetime. The add label starts as the child, which matches the default null
        /// CurrentGroupID; no change callback runs for that default.
        /// </summary>
        public MultiTradeAddAcountOperationControl()
        {
            _path = new Path()
            {
                HorizontalAlignment= HorizontalAlignment.Center,
                VerticalAlignment= VerticalAlignment.Center,
            };
            _lbAdd = new Label() { Content = "添加" ,Cursor=Cursors.Hand,
                                                         HorizontalAlignment=HorizontalAlignment.Center,
                                                         VerticalAlignment=VerticalAlignment.Center
            };
            _lbRemove = new Label() { Content = "移出",
                                      Cursor = Cursors.Hand,
                                                            HorizontalAlignment = HorizontalAlignment.Center,
                                                            VerticalAlignment = VerticalAlignment.Center
            };
            _lbChange = new Label() { Content = "换组" ,
                                                            Cursor = Cursors.Hand,
                                                            HorizontalAlignment = HorizontalAlignment.Center,
                                                            VerticalAlignment = VerticalAlignment.Center
            };

            this.SetBackgroundKey(BrushKeys.Transparent);
            _lbAdd.SetForegroundKey(BrushKeys.Blue6);
            _lbRemove.SetForegroundKey(BrushKeys.Red6);
            this.Cursor = Cursors.Hand;

            // Hover handlers are attached here so they work before CurrentGroupID is ever set.
            // UpdateOnCurrentGroupIDChanged detaches them and reattaches them only in the
            // same-group state.
            this.MouseEnter += this_MouseEnter;
            this.MouseLeave += this_MouseLeave;

            _lbRemove.MouseLeftButtonDown += _lbRemove_MouseLeftButtonDown;
            // The add label shares the change handler: both assign the account to ParentGroupID
            // and differ only in the state in which they are shown.
            _lbAdd.MouseLeftButtonDown += _lbChange_MouseLeftButtonDown;
            _lbChange.MouseLeftButtonDown += _lbChange_MouseLeftButtonDown;
            this.Child = _lbAdd;

            // The as cast yields a null geometry if the resource is not a Geometry.
            // SetResourceReference keeps the fill bound to the C2 brush resource, so it follows
            // later resource changes.
            _path.Data = Application.Current.Resources["Checkmark"] as System.Windows.Media.Geometry;
            _path.SetResourceReference(Path.FillProperty, BrushKeys.C2);
        }
        /// <summary>
        /// Group this control offers to join. It is compared with CurrentGroupID by string equality
        /// and used to look up the group name for the tooltips. It has no change callback, so
        /// changing it alone refreshes neither the child nor the tooltips.
        /// </summary>
        public static readonly DependencyProperty ParentGroupIDProperty = DependencyProperty.Register("ParentGroupID", typeof(string), typeof(MultiTradeAddAcountOperationControl), new PropertyMetadata(null));
        public string ParentGroupID
        {
            get { return (string)GetValue(ParentGroupIDProperty); }
            set { SetValue(ParentGroupIDProperty, value); }
        }

        /// <summary>
        /// Only this property has a change callback, so setting it, including from the click
        /// handlers, is what re-evaluates the displayed child.
        /// </summary>
        public static readonly DependencyProperty CurrentGroupIDProperty = DependencyProperty.Register("CurrentGroupID", typeof(string), typeof(MultiTradeAddAcountOperationControl), new PropertyMetadata(null, OnCurrentGroupIDChanged));
        public string CurrentGroupID
        {
            get { return (string)GetValue(CurrentGroupIDProperty); }
            set { SetValue(CurrentGroupIDProperty, value); }
        }
        private static void OnCurrentGroupIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiTradeAddAcountOperationControl control)
            {
                control.UpdateOnCurrentGroupIDChanged();
            }
        }
        /// <summary>
        /// Hover handlers are removed first so that repeated changes into the same-group state do
        /// not stack duplicate subscriptions; removing a handler that is not subscribed does
        /// nothing. For example, with ParentGroupID "A": null or empty shows the add label, "A"
        /// shows the checkmark with hover swapping, and "B" shows the change label with no hover
        /// swap.
        /// </summary>
        private void UpdateOnCurrentGroupIDChanged()
        {
            this.MouseEnter -= this_MouseEnter;
            this.MouseLeave -= this_MouseLeave;
            // The tooltip lines below show an empty group name when ParentGroupID names no
            // existing group at the time CurrentGroupID changes.
            var TradeGroup = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == this.ParentGroupID);
            _lbAdd.ToolTip = "添加到\"" + TradeGroup?.GroupName + "\"";
            _lbRemove.ToolTip = "移出\"" + TradeGroup?.GroupName + "\"";
            _lbChange.ToolTip = "更换到\"" + TradeGroup?.GroupName + "\"";

            if (string.IsNullOrEmpty(CurrentGroupID))
            {
                this.Child = _lbAdd;
            }
            else if (CurrentGroupID == ParentGroupID)
            {
                this.Child = _path;
                this.MouseEnter += this_MouseEnter;
                this.MouseLeave += this_MouseLeave;
            }
            else
            {
                this.Child = _lbChange;
            }
        }

        /// <summary>
        /// Account passed to SetAccountGroup by both click handlers.
        /// </summary>
        public static readonly DependencyProperty AddAcountBrokerAccountProperty = DependencyProperty.Register("AddAcountBrokerAccount", typeof(BrokerAccount), typeof(MultiTradeAddAcountOperationControl), new PropertyMetadata(null));
        public BrokerAccount AddAcountBrokerAccount
        {
            get { return (BrokerAccount)GetValue(AddAcountBrokerAccountProperty); }
            set { SetValue(AddAcountBrokerAccountProperty, value); }
        }


        /// <summary>
        /// Restores the resting child when the pointer leaves; in the same-group state that is the
        /// checkmark again.
        /// </summary>
        private void this_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CurrentGroupID == null)
            {
                this.Child = _lbAdd;

            }
            else if (CurrentGroupID == ParentGroupID)
            {
                this.Child = _path;
            }
            else
            {
                this.Child = _lbChange;
            }
        }

        /// <summary>
        /// Shows the remove label while the pointer is over the control, so removal is only
        /// reachable from the same-group state.
        /// </summary>
        private void this_MouseEnter(object sender, MouseEventArgs e)
        {
            if (CurrentGroupID == null)
            {
                this.Child = _lbAdd;
            }
            else if (CurrentGroupID == ParentGroupID)
            {
                this.Child = _lbRemove;
            }
            else
            {
                this.Child = _lbChange;
            }
        }

        /// <summary>
        /// Moves the account into ParentGroupID. On success, setting CurrentGroupID to
        /// ParentGroupID fires the change callback, which shows the checkmark and enables the hover
        /// swap. On failure the service's message is shown and CurrentGroupID is left as it was.
        /// </summary>
        private void _lbChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var result = AppService.GetService<ITradeAccountService>().SetAccountGroup(AddAcountBrokerAccount, ParentGroupID);
            if (result.IsError == false)
            {
                this.CurrentGroupID = ParentGroupID;
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, "GeometryGroup.Warning");
            }
        }

        /// <summary>
        /// Clears the account's group by passing string.Empty. Writing string.Empty back makes
        /// UpdateOnCurrentGroupIDChanged take its IsNullOrEmpty branch, so the add label is shown.
        /// </summary>
        private void _lbRemove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var result = AppService.GetService<ITradeAccountService>().SetAccountGroup(AddAcountBrokerAccount, string.Empty);
            if (result.IsError == false)
            {
                this.CurrentGroupID = string.Empty;
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, "GeometryGroup.Warning");
            }
        }
    }
}
