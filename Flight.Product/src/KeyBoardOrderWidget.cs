/*
 * Wraps a KeyBoardOrderControl as a widget's content and disposes the control along with the
 * widget.
 */
using Flight.Product.Controls;
using System;

namespace Flight.Product
{
    public class KeyBoardOrderWidget : Widget, IDisposable
    {
        private KeyBoardOrderControl _keyboardControl;
        
        public KeyBoardOrderWidget()
        {
            _keyboardControl = new KeyBoardOrderControl();
            this.Content = _keyboardControl;
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing the widget removes the inner control's trader subscription and disposes
            // its child controls.
            _keyboardControl?.Dispose();
        }
        #endregion
    }
}
