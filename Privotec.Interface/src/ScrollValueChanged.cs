/*
 * Callback that carries the new integer scroll value.
 */
namespace Privotec.Interface
{
   public delegate void ScrollValueChanged(int scrollvalue);
}
