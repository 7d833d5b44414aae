// Stand-in for the shared framework's ThrustCarbonConfig (Pelvirio.ApplicationFramework), which no
// registry serves: ApplicationOptions holds one, and nothing reads a member of it.
namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon
{
    /// <summary>
    /// Carbon reporting settings; none is read here.
    /// </summary>
    public class ThrustCarbonConfig
    {
    }
}
