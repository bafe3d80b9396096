/*
 * Pairs a grid's outer data provider with its security grid.
 */
namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridDataProvider
	{
		IPaintGridOuterDataProvider DataProvider { get; set; }
		ISecurityGrid SecurityGrid { get; set; }
	}
}
