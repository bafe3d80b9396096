/*
 * A Popup that, each time it opens, finds the native window hosting its content and calls
 * SetWindowPos with HWND_NOTOPMOST. This places that window above all non-topmost windows while
 * keeping its size and not activating it.
 */
using Privotec.DrawLineTool.Util;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Privotec.DrawLineTool.UI
{
	public class PrivotecTopMostPopup : Popup
	{
		private const int HWND_NOTOPMOST = -2;
		private const int SWP_NOSIZE = 0x0001;
		private const int SWP_NOACTIVATE = 0x0010;

		public PrivotecTopMostPopup()
			: base()
		{
			this.Opened += HandleOpend;
		}

		void HandleOpend(object sender, EventArgs e)
		{
			UpdateWindow();
		}

		void UpdateWindow()
		{
            // With no Child there is no hosted content whose window could be looked up.
            if (this.Child == null)
            {
                return;
            }
            // The HwndSource of the content exists once the popup is open, which is why this runs
            // from Opened.
            var hwndSource = (HwndSource)PresentationSource.FromVisual(this.Child);
            var hwnd = hwndSource.Handle;
            
            WinApi.RECT rect = new WinApi.RECT();
            int flags = SWP_NOSIZE | SWP_NOACTIVATE;
            // Position comes from the current window rect and the size is kept, so only the
            // z-order changes.
            if (WinApi.GetWindowRect(hwnd, out rect) == true)
			{
                WinApi.SetWindowPos(hwnd, HWND_NOTOPMOST, rect.left, rect.top, (int)this.Width, (int)this.Height, flags);
		    }
		}

	}
}
