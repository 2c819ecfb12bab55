using System;
using System.Runtime.InteropServices;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Bootstrapper.Models
{
    #region BurnResult Class

    /// <summary>
    /// Base class to support a custom implementation of WiX BootstrapperApplication.
    /// </summary>
    internal abstract class BurnResult : IBurnResult
    {
        /// <summary>
        /// Canceled and Skipped share one value, so a switch can list only one of them.
        /// </summary>
        internal const int Blocked = unchecked ((int) 0x80044000);
        internal const int BlockedRebootRequired = unchecked ((int) 0x8004C000);
        internal const int Canceled = unchecked ((int) 0x642);
        internal const int CancelRebootRequired = unchecked ((int) 0x80048642);
        internal const int Failure = unchecked ((int) 0x643);
        internal const int FailureRebootRequired = unchecked ((int) 0x80048643);
        internal const int IncompleteRebootRequired = unchecked ((int) 0x80048BC7);
        internal const int Skipped = unchecked ((int) 0x642);
        internal const int Success = unchecked ((int) 0);
        internal const int SuccessRebootRequired = unchecked ((int) 0xBC2);
        internal const int SuccessIncomplete = unchecked ((int) 0x80040000);
        internal const int SuccessIncompleteRebootRequired = unchecked ((int) 0x80048000);

        /// <summary>
        /// Initializes a new instance of the <see cref="BurnResult"/> class.
        /// </summary>
        protected BurnResult()
        {
            // ErrorMessage starts empty, not null, and ReturnCode starts at Success. A fresh
            // result is successful unless the flags of the derived type say otherwise.
            ErrorMessage = string.Empty;
            ReturnCode = Success;
        }

        #region Properties

        /// <summary>
        /// Gets a boolean value indication whether the installation has any error blocker or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if any error blocker found; otherwise, <c>false</c>.
        /// </value>
        public abstract bool HasErrorBlockers { get; }

        /// <summary>
        /// Gets or sets a value indicating whether installation should ignore blocking errors and continue.
        /// </summary>
        /// <value>
        /// <c>true</c> to install regardless of any error blockers; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IgnoreErrorBlockers { get; set; }

        /// <summary>
        /// Gets a description for the item execution error.
        /// </summary>
        /// <value>A description for the item execution error or null if none.</value>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Gets the final computed Return Code for this burn result.
        /// </summary>
        /// <value>The final Return Code for this instance.</value>
        public int FinalReturnCode
        {
            // This is recomputed from the flags on every read and never stored, so changing a flag
            // changes it at once.
            get { return ComputeFinalReturnCode(ReturnCode); }
        }

        /// <summary>
        /// Gets the appliance was canceled status property.
        /// </summary>
        /// <value>True if execution was canceled; otherwise, false.</value>
        public bool IsCanceled
        {
            // This is true either from the user flag or from a cancel return code.
            get { return IsCanceledByUser || IsCanceledStatus(ReturnCode); }
        }

        /// <summary>
        /// Gets or sets the canceled state property.
        /// </summary>
        /// <value>
        /// <c>true</c> if execution was canceled by the user; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsCanceledByUser { get; set; }

        /// <summary>
        /// Gets or sets the execution was successful but installation is still pending and will be completed after a system restart.
        /// </summary>
        /// <value>
        /// <c>true</c> if this installation is pending on restart; otherwise, <c>false</c>.
        /// </value>
        public bool IsIncomplete { get; set; }

        /// <summary>
        /// Gets or sets the appliance was marked Restart In The Middle state. It means that the restart has already happened but it is
        /// not finished yet nor complete.
        /// </summary>
        /// <value>
        /// <c>true</c> if restart is in the middle, finished but not complete; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsRestartInTheMiddle { get; set; }

        /// <summary>
        /// Gets the appliance was restarted state property.
        /// </summary>
        /// <value>
        /// <c>true</c> if installation already restarted as requested; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsRestartRequested { get; set; }

        /// <summary>
        /// Gets the appliance success status property.
        /// </summary>
        /// <value>True if execution was successful; otherwise, false.</value>
        public bool IsSuccess
        {
            // This is judged on the final code, so a blocked or skipped item is not a success even
            // when ReturnCode is zero.
            get { return IsSuccessStatus(FinalReturnCode); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether item was skipped or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if item is skipped; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsSkipped { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is vital or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if item is vital; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsVital { get; set; }

        /// <summary>
        /// Gets the last return/exit code returned by running the item.
        /// </summary>
        /// <value>The last item's return/exit code or zero if none.</value>
        public int ReturnCode { get; set; }

        #endregion

        /// <summary>
        /// Computes the final return code.
        /// </summary>
        /// <param name="returnCode">The return code.</param>
        /// <returns></returns>
        private int ComputeFinalReturnCode(int returnCode)
        {
            // Precedence runs: blockers, skip, failing or cancelling ReturnCode, user cancel,
            // restart in the middle, incomplete, success. A restart request only picks the
            // reboot-required form.
            if (HasErrorBlockers)
                return IsRestartRequested ? BlockedRebootRequired : Blocked;
            if (IsSkipped)
                return Skipped;

            // The else belongs to the inner if. A cancel code without a restart reports Skipped,
            // which has the same value as Canceled.
            if (!IsSuccessStatus(returnCode))
                if (!IsCanceledStatus(returnCode))
                    return IsRestartRequested ? FailureRebootRequired : Failure;
                else
                    return IsRestartRequested ? CancelRebootRequired : Skipped;

            // ReturnCode is a success here, so only IsCanceledByUser can make this true.
            if (IsCanceled)
                return IsRestartRequested ? CancelRebootRequired : Skipped;
            // This wins over IsIncomplete and gives the same code whether or not a restart was
            // requested.
            if (IsRestartInTheMiddle)
                return IncompleteRebootRequired;
            if (IsIncomplete)
                return IsRestartRequested ? SuccessIncompleteRebootRequired : SuccessIncomplete;

            return IsRestartRequested ? SuccessRebootRequired : Success;
        }

        /// <summary>
        /// Gets the result description.
        /// </summary>
        /// <param name="hResult">The h result.</param>
        /// <returns></returns>
        internal static string GetHResultDescription(int hResult)
        {
            // Get Exception Message for this result code.
            try
            {
                // Passing -1 makes the exception message depend only on the code, not on any
                // pending COM error info.
                Marshal.ThrowExceptionForHR(hResult, new IntPtr(-1));
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            // Codes of zero or above are not failures, so nothing is thrown and the message is
            // empty.
            return string.Empty;
        }

        /// <summary>
        /// Gets the result description.
        /// </summary>
        /// <param name="returnCode">The return code.</param>
        /// <returns></returns>
        internal static string GetResultDescription(int returnCode)
        {
            // Named results are matched first. Skipped has Canceled's value, so a skipped result
            // is described as "Canceled".
            switch (returnCode)
            {
                case Blocked:
                    return "Blocked";

                case BlockedRebootRequired:
                    return "Blocked and restart required";

                case CancelRebootRequired:
                    return "Cancel and restart required";

                case Failure:
                    return "Failed";

                case FailureRebootRequired:
                    return "Failed and restart required";

                case IncompleteRebootRequired:
                    return "Incomplete and restart required";

                case Canceled:
                    return "Canceled";

                case Success:
                    return "Success";

                case SuccessRebootRequired:
                    return "Success and restart required";

                case SuccessIncomplete:
                    return "Success but incomplete";

                case SuccessIncompleteRebootRequired:
                    return "Success but incomplete and restart required";
            }

            // Get Exception Message for this result code.
            var desc = GetHResultDescription(returnCode);
            // "Unknown" covers codes with neither a named result nor an exception message, such as
            // positive values outside the switch.
            return !string.IsNullOrEmpty(desc) ? desc : "Unknown";
        }

        /// <summary>
        /// The result is a CANCELED condition?
        /// </summary>
        /// <param name="status">The result status.</param>
        /// <returns></returns>
        public bool IsCanceledStatus(int status)
        {
            // Only HRESULT forms count as a cancel: 0x80070642 from Canceled, and
            // CancelRebootRequired as stored. The plain 0x642 does not.
            return !IsSuccessStatus(status) &&
                   (status == HresultFromWin32(Canceled) || status == HresultFromWin32(CancelRebootRequired));
        }

        /// <summary>
        /// The result is a SUCCESS?
        /// </summary>
        /// <param name="status">The result status.</param>
        /// <returns></returns>
        public bool IsSuccessStatus(int status)
        {
            // Several of these have the high bit set, so a negative status is not by itself a
            // failure here. Both 0xBC2 and its HRESULT form 0x80070BC2 count as success.
            return status == Success || status == SuccessIncomplete || status == SuccessIncompleteRebootRequired ||
                   status == SuccessRebootRequired || status == HresultFromWin32(SuccessRebootRequired) ||
                   status == IncompleteRebootRequired || status == HresultFromWin32(IncompleteRebootRequired);
        }

        /// <summary>
        /// Marks as RESTART IN THE MIDDLE.
        /// </summary>
        /// <param name="isInTheMiddle">
        /// if set to <c>true</c> restart occurred in the middle as installation was still incomplete.
        /// </param>
        public void RequestRestart(bool isInTheMiddle)
        {
            // A restart request is never withdrawn here. Each call overwrites the in-the-middle
            // flag, so a later call with false clears an earlier true.
            IsRestartRequested = true;
            IsRestartInTheMiddle = isInTheMiddle;
        }

        /// <summary>
        /// Marks as FAILED.
        /// </summary>
        /// <param name="returnCode">The failure code.</param>
        /// <returns>Returns <c>true</c> if the set was successful; otherwise, <c>false</c>.</returns>
        public bool SetError(int returnCode)
        {
            return SetError(returnCode, string.Empty);
        }

        /// <summary>
        /// Marks as FAILED.
        /// </summary>
        /// <param name="returnCode">The failure code.</param>
        /// <param name="errorMessage">The failure message.</param>
        /// <returns>
        /// Returns <c>true</c> if the set was successful; otherwise, <c>false</c>.
        /// </returns>
        public bool SetError(int returnCode, string errorMessage)
        {
            // The first error wins: once the result is not successful, later errors are refused.
            // Success codes, a user cancel or HasElevationFailed also refuse the error. A refused
            // error returns false and is not logged.
            if (!IsSuccess || IsSuccessStatus(returnCode) || IsCanceledByUser || ChromeleonBa.Burn.HasElevationFailed)
                return false;

            ReturnCode = returnCode;
            // A null message is stored as empty.
            ErrorMessage = string.IsNullOrEmpty(errorMessage) ? string.Empty : errorMessage;
            ChromeleonBa.Logger.Log(LogLevel.Error,
                                    string.Format("[Error] Setting ReturnCode: 0x{0:x}, ErrorMessage: {1}", ReturnCode,
                                                  ErrorMessage));
            return true;
        }

        #region Object implementation

        /// <summary>
        /// Skip is checked first, so a skipped item never shows error details.
        /// </summary>
        public override string ToString()
        {
            if (IsSkipped)
                return string.Format("Skipped, FinalReturnCode: 0x{0:x}", FinalReturnCode);
            // The Incomplete column is true for either incomplete or restart-in-the-middle.
            if (!IsSuccess)
                return string.Format(
                    "FinalReturnCode: 0x{0:x}, ErrorMessage: {1}, RestartRequested: {2}, UserCanceled: {3}, Incomplete: {4}, ReturnCode: 0x{5:x}",
                    FinalReturnCode, ErrorMessage, IsRestartRequested, IsCanceledByUser, IsIncomplete || IsRestartInTheMiddle,
                    ReturnCode);
            return
                string.Format("FinalReturnCode: 0x{0:x}, RestartRequested: {1}, Incomplete: {2}, ReturnCode: 0x{3:x}",
                              FinalReturnCode, IsRestartRequested, IsIncomplete || IsRestartInTheMiddle, ReturnCode);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Converts a Win32 error code to an HRESULT.
        /// </summary>
        /// <param name="win32Error">The Win32 error code to convert.</param>
        /// <returns>The equivalent HRESULT.</returns>
        private static int HresultFromWin32(int win32Error)
        {
            //http://msdn.microsoft.com/en-us/library/windows/desktop/aa378137(v=vs.85).aspx
            uint result = win32Error <= 0
                              ? (uint) win32Error
                              : (((uint) win32Error & 0x0000FFFF) | (7u << 16) | 0x80000000);
            // Values of zero or below pass through unchanged. A positive code keeps its low 16
            // bits, gets facility 7 and the failure bit, e.g. 0x642 becomes 0x80070642.
            return (int) result;
        }

        #endregion
    }

    #endregion
}
