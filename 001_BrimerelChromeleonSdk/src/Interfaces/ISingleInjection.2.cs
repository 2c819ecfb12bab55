/*
 * Declares read-only flags for appending to an existing sequence, which blocks to include, and
 * layout preservation.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces
{
    public interface ISingleInjection
    {
        bool AppendToExistingSequence { get; }
        bool IncludeHeaderBlock { get; }
        bool IncludeBracketBlock { get; }
        bool IncludeFooterBlock { get; }
        bool PreserveLayout { get; }
    }
}
