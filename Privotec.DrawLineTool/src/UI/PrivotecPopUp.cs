/*
 * A Popup subclass whose constructor only stores the needAddToList flag, true by default.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Privotec.DrawLineTool.UI
{
	public class PrivotecPopUp : Popup
	{
        private bool _needAddToList;
		public PrivotecPopUp(bool needAddToList = true)
		{
            _needAddToList = needAddToList;
		}
	}
}
