// Stand-ins for the Pareto and DeviceNativePlugin namespaces: the game only imports them.
namespace Pareto
{
	internal static class Placeholder { }
}

namespace DeviceNativePlugin
{
	internal static class Placeholder { }
}
