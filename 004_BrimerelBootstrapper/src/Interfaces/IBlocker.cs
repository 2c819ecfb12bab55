/*
 * A condition that blocks setup, shown with text and severity.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    public interface IBlocker
    {
        string DisplayText { get; }

        bool IsIgnorable { get; }

        bool IsUserResolvable { get; }

        BlockerSeverity Severity { get; }
    }
}
