namespace Brimerel.Bootstrapper.Utilities
{
    using System;
    using System.IO;
    using System.Linq;

    using static ChromeleonBa;

    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    using Properties;

    /// <summary>
    /// A Helper-Class to check the available disk space of the machine.
    /// </summary>
    internal static class InstallSizeValidator
    {
        /// <summary>
        /// Gets the current system drive.
        /// </summary>
        internal static DriveInfo SystemDrive
        {
            get
            {
                // The root of the system folder, e.g. C:\ when the system folder is
                // C:\Windows\System32. Mono on Linux has no system folder: there the root of the
                // temp folder stands for it.
                string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                string systemPath = Path.GetPathRoot(string.IsNullOrEmpty(systemFolder) ? Path.GetTempPath() : systemFolder);

                DriveInfo systemDriveInfo = GetDriveInfoForPath(systemPath);

                // Falls back to drive C when no drive matched or the lookup failed.
                return systemDriveInfo ?? new DriveInfo("C");
            }
        }

        /// <summary>
        /// Gets the <see cref="DriveInfo"/> for the specified path.
        /// </summary>
        /// <param name="path">A path with or without a volume identifier</param>
        /// <returns><see cref="DriveInfo"/> for the given path or null if information couldn't be retrieved.</returns>
        internal static DriveInfo GetDriveInfoForPath(string path)
        {
            try
            {
                DriveInfo[] systemDrives = DriveInfo.GetDrives();

                // Prefix match against drive names such as C:\, ignoring case, and the first match
                // wins. A path without a volume matches nothing and yields null.
                return systemDrives.FirstOrDefault(driveInfo =>
                    path.StartsWith(driveInfo.ToString(), StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception e)
            {
                Logger.LogError(
                    string.Format("[DiskSpaceValidation] Error retrieving drive for '{0}'", path),
                    e);

                return null;
            }
        }

        /// <summary>
        /// Checks if there's enough space for the requested size on the supplied drive.
        /// </summary>
        /// <param name="driveInfo">The disk / partition info of the drive to be checked</param>
        /// <param name="requestedSize">Requested size</param>
        /// <exception cref="ApplicationException">Raised if the available disk space is less than the requested one
        /// </exception>
        internal static void ValidateAvailableSpaceForDrive(DriveInfo driveInfo, ulong requestedSize)
        {
            try
            {
                Logger.Log(
                    LogLevel.Standard,
                    string.Format(
                        "[DiskSpaceValidation] Drive: {0}, Available: {1:#,#} Byte, Requesting: {2:#,#} Byte",
                        driveInfo,
                        driveInfo.AvailableFreeSpace,
                        requestedSize));

                // A requested size of 0 always passes. AvailableFreeSpace honours the user's disk
                // quota, so it can be lower than the drive's total free space.
                if ((ulong)driveInfo.AvailableFreeSpace < requestedSize)
                {
                    throw new ApplicationException(
                        LocalizationHelper.FormatLocalized(
                            InstallSizeValidatorResources.NotEnoughAvailableDiskSpace,
                            driveInfo,
                            ToString(requestedSize),
                            ToString((ulong)driveInfo.AvailableFreeSpace)));
                }
            }
            catch (ApplicationException)
            {
                // Rethrown as it is, so the not-enough-space message is not replaced by the
                // generic retrieval error below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError("[DiskSpaceValidation] Error", ex);
                // Any other failure, such as a drive that is not ready when its free space is
                // read, also surfaces as an ApplicationException. Callers therefore only need to
                // catch that type.
                throw new ApplicationException(
                    LocalizationHelper.FormatLocalized(
                        InstallSizeValidatorResources.AvailableDiskSpaceRetrievalError,
                        ex.Message));
            }
        }

        /// <summary>
        /// Returns a nicely formatted string for the available disk space.
        /// </summary>
        /// <param name="bytes">The bytes</param>
        /// <returns>A formatted, human-readable string representation of the disk size</returns>
        private static string ToString(ulong bytes)
        {
            // Example: 1,610,612,736 bytes is 1536 MB and is shown as 1.5 GB. Exactly 1024 MB is
            // still shown in MB.
            double megaBytes = bytes / 1048576.0;

            if (megaBytes <= 1024)
            {
                return LocalizationHelper.FormatLocalized(
                    InstallSizeValidatorResources.DiskSpaceInMB,
                    megaBytes);
            }

            return LocalizationHelper.FormatLocalized(
                InstallSizeValidatorResources.DiskSpaceInGB,
                megaBytes / 1024.0);
        }
    }
}
