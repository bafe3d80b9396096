/*
 * Exposes a settable grid container for a function to draw into.
 */
namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridContainerProvider
	{
		IPaintGridContainer Containers { get; set; }
	}
}
