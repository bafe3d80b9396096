using System;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A selectable button of a choice grid (brokers, counters): the selected one is outlined in
    /// the accent colour; becoming selected raises Selected.
    /// </summary>
    public class CornerButton : Button
    {
        private bool isSelected;

        public CornerButton()
        {
            BorderThickness = new Thickness(1);
            SetResourceReference(BackgroundProperty, BrushKeys.F3);
            SetResourceReference(BorderBrushProperty, BrushKeys.L2);
        }

        /// <summary>
        /// Raised with the button when it becomes selected.
        /// </summary>
        public event Action<object> Selected;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                SetResourceReference(BorderBrushProperty, value ? BrushKeys.Blue6 : BrushKeys.L2);
                if (value)
                {
                    Selected?.Invoke(this);
                }
            }
        }
    }
}
