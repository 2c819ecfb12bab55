/*
 * Carries the outcome of a run: a return code and an error message, flags for cancel, skip,
 * restart and incomplete, and helpers that classify raw status codes. IsSuccess, IsCanceled,
 * HasErrorBlockers and FinalReturnCode have no setter.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    public interface IBurnResult
    {
        string ErrorMessage { get; }

        int FinalReturnCode { get; }

        bool HasErrorBlockers { get; }

        bool IgnoreErrorBlockers { get; set; }

        bool IsCanceled { get; }

        bool IsCanceledByUser { get; set; }

        bool IsIncomplete { get; set; }

        bool IsRestartInTheMiddle { get; set; }

        bool IsRestartRequested { get; set; }

        bool IsSkipped { get; set; }

        bool IsSuccess { get; }

        bool IsVital { get; set; }

        int ReturnCode { get; set; }

        bool IsCanceledStatus(int status);

        bool IsSuccessStatus(int status);

        void RequestRestart(bool isInTheMiddle);

        /// <summary>
        /// Returns a bool rather than nothing, so callers can branch on the outcome.
        /// </summary>
        bool SetError(int returnCode);

        bool SetError(int returnCode, string errorMessage);
    }
}
