/*
 * A WPF popup that shows a tip text, with either an arrow triangle or a bordered rectangle. It
 * binds its XAML to itself through DataContext, and TipText raises PropertyChanged so the shown
 * text follows later changes. SetTrianglePathData places the arrow horizontally, and the close
 * icon hides the popup and then raises CloseBtn_Click. UpdatePosition makes an open popup
 * recompute its placement by invoking Popup's non-public UpdatePosition through reflection.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.UIControl
{
    public partial class RectWithArrowTipPopup : Popup, INotifyPropertyChanged
    {
        #region private variable

        private string _tipText;
        #endregion

        #region Ctor
        
        public RectWithArrowTipPopup(string text,bool showTriangle)
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against this popup, so TipText must be set after this
            // assignment for its change notification to reach them.
            this.DataContext = this;
            this.TipText = text;
            // The two modes are exclusive: with a triangle the rectangle border is removed, and
            // without one the triangle path is collapsed.
            if (showTriangle)
            {
                this.RectangleBorder.BorderThickness = new Thickness(0);
            }
            else
            {
                this.TrianglePath.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region About property

        public string TipText
        {
            get { return _tipText; }
            set
            {
                _tipText = value;
                this.PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("TipText"));
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// Builds a closed, filled triangle 10 wide and 6 high with its apex at the top; for startX
        /// 20 the points are (20,6), (25,0) and (30,6).
        /// </summary>
        public void SetTrianglePathData(double startX)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
            {
                streamGeometryContext.BeginFigure(new Point(startX,6),true,true);
                streamGeometryContext.LineTo(new Point(startX + 5,0), true,true);
                streamGeometryContext.LineTo(new Point(startX + 10,6), true,true);
                streamGeometryContext.Close();
            }
            this.TrianglePath.Data = streamGeometry;
        }
        #endregion

        #region Event

        /// <summary>
        /// The popup is closed before subscribers are notified.
        /// </summary>
        private void CloseIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.IsOpen = false;
            this.CloseBtn_Click?.Invoke();
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action CloseBtn_Click;

        /// <summary>
        /// Does nothing when the popup is closed, and any exception thrown by the reflective call
        /// is caught and ignored.
        /// </summary>
        public void UpdatePosition()
        {
            try
            {
                if (IsOpen)
                {
                    MethodInfo method = typeof(Popup).GetMethod("UpdatePosition",
                        BindingFlags.Instance | BindingFlags.NonPublic);
                    if (this.IsOpen)
                    {
                        method.Invoke(this, null);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
