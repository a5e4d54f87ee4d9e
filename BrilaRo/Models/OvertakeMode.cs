/*
 * Modes are numbered 0 to 3. None is -1, which keeps it outside that range.
 */
namespace BrilaRo.Models
{
    public enum OvertakeMode
    {
        None = -1,
        Process = 0,
        Parallel = 1,
        Station = 2,
        Part = 3,
    }
}
