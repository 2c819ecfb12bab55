/*
 * The blockers found during setup, with queries by severity and kind, a factory for new blockers,
 * and removal of ignorable ones.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    using System.Collections.Generic;

    public interface IBlockerCollection : IEnumerable<IBlocker>
    {
        bool AreBlockersIgnorable { get; }

        bool HasBlockers { get; }

        bool HasErrors { get; }

        bool HasFatalErrors { get; }

        bool HasInformation { get; }

        bool HasUserResolvableBlockers { get; }

        bool HasWarnings { get; }

        void Add(IBlocker blocker);

        IBlocker Create(BlockerSeverity severity, string displayText, bool isUserResolvable = false);

        void RemoveIgnorableBlockers();
    }
}
