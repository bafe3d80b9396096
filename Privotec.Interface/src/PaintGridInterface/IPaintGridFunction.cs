/*
 * A grid function combines data, container and event access with its component type.
 */
namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridFunction : IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
	{
		PaintGridComponentType ComponentType { get; }
	}
}
