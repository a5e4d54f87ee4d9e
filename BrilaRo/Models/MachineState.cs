/*
 * Machine screens as the gateway reports them. Unknown has the value 0.
 */
namespace BrilaRo.Models
{
    public enum MachineState
    {
        Unknown,
        Home,
        Load,
        Production,
        ToolSetup
    }
}
