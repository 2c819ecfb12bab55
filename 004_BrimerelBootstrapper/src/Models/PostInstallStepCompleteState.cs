/*
 * Lists the states a post-install step can be in; Unknown comes first, so it is zero and the
 * default.
 */
namespace Brimerel.Bootstrapper.Models
{
    public enum PostInstallStepCompleteState
    {
        Unknown,

        NotRun,

        Skipped,

        Running,

        Canceling,

        Canceled,

        Success,

        Error
    }
}
