/*
 * Copies the log files of a bootstrapper run into a per-run subfolder of the directory named by
 * the LogFilesBackupDir variable. BackupLogFiles is the only entry point: it resolves that folder,
 * names the subfolder after the timestamp in the bundle log's file name, then runs the
 * exe-package, msi/msp-package, response-file, configuration-result and bundle-log backups in that
 * order. Every backup funnels into CopyFile, which checks both paths, skips some existing targets
 * and logs instead of throwing. Each step catches its own exceptions, so one failing source does
 * not stop the rest.
 */
namespace Brimerel.Bootstrapper.Utilities
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using static ChromeleonBa;

    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    using Models;

    /// <summary>
    /// Provides methods for the log file backup.
    /// </summary>
    internal static class LogFileBackup
    {
        /// <summary>
        /// Performs the backup of all log files of exe packages.
        /// </summary>
        /// <param name="targetDir">Target directory</param>
        private static void BackupExePackageLogFiles(string targetDir)
        {
            try
            {
                Logger.Log(LogLevel.Standard, Logger.SectionSeparator);
                Logger.Log(LogLevel.Standard, "[LogFilesBackup] Exe package log files backup");
                // Each manifest entry gives a package id, a folder expression and a file-name
                // regex; null entries are dropped before the loop.
                foreach (var manifestLogFile in Burn.Manifest.LogFiles.Where((value) => value != null))
                {
                    // An id that the package collection does not resolve yields null here, and the
                    // entry is logged as an error and skipped.
                    var package = Burn.Packages[manifestLogFile.PackageId];
                    if (package == null)
                    {
                        Logger.Log(LogLevel.Error, string.Format("[LogFilesBackup] Package: {0}, unknown manifest log file package", manifestLogFile.PackageId));
                        continue;
                    }

                    // Only packages whose ApplyStatus has a value are backed up; the msi/msp
                    // backup filters packages the same way.
                    if (!package.ApplyStatus.HasValue)
                    {
                        continue;
                    }

                    try
                    {
                        Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] Package: {0}, LogFolder: {1}, Pattern: {2}", manifestLogFile.PackageId, manifestLogFile.Folder.Format(), manifestLogFile.FileNameRegex));

                        // Without a pattern there is nothing to match, so the entry is skipped
                        // after the log line above has recorded it.
                        if (string.IsNullOrWhiteSpace(manifestLogFile.FileNameRegex))
                        {
                            continue;
                        }

                        var logPath = manifestLogFile.Folder.Format();
                        // The folder expression may resolve to an empty or relative path; both are
                        // skipped, because DirectoryInfo would otherwise resolve a relative path
                        // against the working directory.
                        if (string.IsNullOrWhiteSpace(logPath) || !Path.IsPathRooted(logPath))
                        {
                            continue;
                        }

                        // Matching ignores case, so a pattern written in lower case still matches
                        // upper-case file names.
                        var regex = new Regex(manifestLogFile.FileNameRegex, RegexOptions.IgnoreCase);
                        var directoryInfo = new DirectoryInfo(logPath);

                        var foundFile = false;
                        // A file is taken only if its name matches and it was created or last
                        // written at or after the bundle start time (both in UTC), which leaves
                        // out logs from earlier runs in the same folder.
                        foreach (var file in directoryInfo.GetFiles().Where((fileInfo) => regex.IsMatch(fileInfo.Name) && (fileInfo.CreationTimeUtc >= Burn.StartTime.UtcDateTime || fileInfo.LastWriteTimeUtc >= Burn.StartTime.UtcDateTime)).Select((fileInfo) => fileInfo.FullName))
                        {
                            foundFile = true;
                            // Overwrite is false, so CopyFile's timestamp check decides whether an
                            // existing copy in the target is replaced.
                            CopyFile(file, targetDir, false);
                        }

                        if (!foundFile)
                        {
                            Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] Package: {0}, LogFolder: {1}, Pattern: {2}, no matches", manifestLogFile.PackageId, logPath, manifestLogFile.FileNameRegex));
                        }
                    }
                    catch (Exception e)
                    {
                        // This catch is inside the loop, so a bad regex or an unreadable folder
                        // affects only this entry and the remaining entries still run.
                        Logger.LogError("[LogFilesBackup] Error handling manifest log file", e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("[LogFilesBackup] ExePackageLogFiles", e);
            }
        }

        /// <summary>
        /// Performs the backup of all log files of msi/msp packages.
        /// </summary>
        /// <param name="targetDir">Target directory</param>
        private static void BackupMsiPackageLogFiles(string targetDir)
        {
            try
            {
                Logger.Log(LogLevel.Standard, Logger.SectionSeparator);
                Logger.Log(LogLevel.Standard, "[LogFilesBackup] Msi/Msp package log files backup");
                // Selects packages that have an ApplyStatus and no manifest log entry whose id
                // matches; packages with such an entry were already handled by the exe-package
                // backup.
                var manifestPackageIds =
                    Burn.Packages
                        .Where(value => value.ApplyStatus.HasValue && !Burn.Manifest.LogFiles.Any(logFile => logFile.PackageId.IsMatch(value.Id)))
                        .Select(value => value.Id)
                        .ToList();

                // These prefixes are joined to each package id to form variable names, e.g. id
                // Pkg1 gives WixBundleLog_Pkg1 and WixBundleRollbackLog_Pkg1.
                string[] logVariables = { "WixBundleLog_", "WixBundleRollbackLog_" };
                foreach (var packageId in manifestPackageIds)
                {
                    foreach (var logVariable in logVariables)
                    {
                        // A variable that is not set is logged and skipped inside BackupLogFile,
                        // so a package without a rollback log is not an error.
                        BackupLogFile(string.Format("{0}{1}", logVariable, packageId), targetDir, false);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("[LogFilesBackup] Msi/Msp package logging error", e);
            }
        }

        /// <summary>
        /// Performs the backup of all log files.
        /// </summary>
        internal static void BackupLogFiles()
        {
            try
            {
                Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);

                // The value is read formatted, so variable references inside it are resolved
                // before it is used as a path.
                var targetDir = Burn.Variables.GetFormattedString("LogFilesBackupDir");
                if (string.IsNullOrEmpty(targetDir))
                {
                    Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] Variable: {0} is not set, skipping", "LogFilesBackupDir"));
                    return;
                }

                var bundleLogPath = Burn.Variables.GetString("WixBundleLog");
                if (string.IsNullOrWhiteSpace(bundleLogPath))
                {
                    Logger.LogWarning(string.Format("[LogFilesBackup] Variable: {0} is not set, skipping", "WixBundleLog"));
                    return;
                }

                // The timestamp names the subfolder, so the files of one run end up together and
                // apart from other runs.
                var timestamp = ExtractTimestamp(bundleLogPath);

                targetDir = Path.Combine(targetDir, timestamp);
                Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] TargetFolder: {0}", targetDir));
                // If creation fails the whole backup stops here, because every later CopyFile
                // would reject the missing target folder anyway.
                if (!Directory.Exists(targetDir))
                {
                    try
                    {
                        Directory.CreateDirectory(targetDir);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(string.Format("[LogFilesBackup] TargetFolder: {0}", targetDir), e);
                        return;
                    }
                }

                // Each of these calls catches its own exceptions, so a failure in one still lets
                // the ones after it run.
                BackupExePackageLogFiles(targetDir);
                BackupMsiPackageLogFiles(targetDir);
                BackupResponseFile(targetDir);
                BackupConfigurationLogFile(targetDir);

                // This should be the last log file to be backed up as some log events could occur during the other file backups
                BackupBundleLogFile(targetDir);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Performs the backup of the bundle's log file.
        /// </summary>
        /// <param name="targetDir">Target directory</param>
        private static void BackupBundleLogFile(string targetDir)
        {
            Logger.Log(LogLevel.Standard, Logger.SectionSeparator);
            Logger.Log(LogLevel.Standard, "[LogFilesBackup] Bundle log file backup");
            // Overwrite is true, so the bundle log is copied even when a copy already exists in
            // the target.
            BackupLogFile("WixBundleLog", targetDir, true);
        }

        /// <summary>
        /// Performs the backup of the configuration log file.
        /// </summary>
        /// <param name="targetDir">Target directory</param>
        private static void BackupConfigurationLogFile(string targetDir)
        {
            try
            {
                Logger.Log(LogLevel.Standard, Logger.SectionSeparator);
                Logger.Log(LogLevel.Standard, "[LogFilesBackup] Configuration result backup");

                // Both variables must exist; if either is missing the step only logs and returns,
                // without reading the other.
                if (!Burn.Variables.ContainsString("BaPostInstallationResultsFolder"))
                {
                    Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] Variable: {0} is not set, skipping", "BaPostInstallationResultsFolder"));
                    return;
                }

                if (!Burn.Variables.ContainsString("BaPostInstallationResultsFileName"))
                {
                    Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] Variable: {0} is not set, skipping", "BaPostInstallationResultsFileName"));
                    return;
                }

                // The folder value is formatted while the file name is read as is; the result is
                // copied with overwrite, replacing any earlier copy.
                CopyFile(Path.Combine(Burn.Variables.GetFormattedString("BaPostInstallationResultsFolder"), Burn.Variables.GetString("BaPostInstallationResultsFileName")), targetDir, true);
            }
            catch (Exception e)
            {
                Logger.LogError("[LogFilesBackup] Configuration logging error", e);
            }
        }

        /// <summary>
        /// Performs the backup of a bootstrapper variable log file.
        /// </summary>
        /// <param name="logPathVariableName">The name of the variable of the log file</param>
        /// <param name="targetDir">Target directory</param>
        /// <param name="overwrite">Indicator for overwriting the target file</param>
        private static void BackupLogFile(string logPathVariableName, string targetDir, bool overwrite)
        {
            // The variable holds the source file path; an empty value means the log was not
            // produced and nothing is copied.
            var sourceFile = Burn.Variables.GetString(logPathVariableName);
            if (string.IsNullOrEmpty(sourceFile))
            {
                Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] Variable: {0} is not set, skipping", logPathVariableName));
                return;
            }

            CopyFile(sourceFile, targetDir, overwrite);
        }

        /// <summary>
        /// Performs the backup of the response file.
        /// </summary>
        /// <param name="targetDir">Target directory</param>
        private static void BackupResponseFile(string targetDir)
        {
            try
            {
                Logger.Log(LogLevel.Standard, Logger.SectionSeparator);
                Logger.Log(LogLevel.Standard, "[LogFilesBackup] Response file backup");

                if (Burn.HasResponseFile)
                {
                    // The response file path comes from the additional command line and is copied
                    // only when a response file was given.
                    CopyFile(Burn.AdditionalCommandLine.ResponseFilePath, targetDir, false);
                }
            }
            catch (Exception e)
            {
                Logger.LogError("[LogFilesBackup] Response file logging error", e);
            }
        }

        /// <summary>
        /// Performs the backup of a file.
        /// </summary>
        /// <param name="sourceFile">Source file</param>
        /// <param name="targetDir">Target directory</param>
        /// <param name="overwrite">Indicator for overwriting the target file</param>
        private static void CopyFile(string sourceFile, string targetDir, bool overwrite)
        {
            try
            {
                // A source that is empty, relative or absent is logged and skipped, so callers can
                // pass unchecked paths.
                if (string.IsNullOrWhiteSpace(sourceFile) || !Path.IsPathRooted(sourceFile) || !File.Exists(sourceFile))
                {
                    Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] SourceFile: {0} is invalid, skipping", sourceFile));
                    return;
                }

                // The target folder must already exist; CopyFile never creates it, BackupLogFiles
                // does.
                if (string.IsNullOrWhiteSpace(targetDir) || !Path.IsPathRooted(targetDir) || !Directory.Exists(targetDir))
                {
                    Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] TargetFolder: {0} is invalid, skipping", targetDir));
                    return;
                }

                // The copy keeps the source file name, so two sources with the same name in
                // different folders map to one target file.
                var targetFile = Path.Combine(targetDir, Path.GetFileName(sourceFile));
                Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] SourceFile: {0}, TargetFile: {1}", sourceFile, targetFile));

                // With overwrite false an existing target is kept unless the check below shows
                // both files belong to the current run.
                if (!overwrite && File.Exists(targetFile))
                {
                    var sourceFileInfo = new FileInfo(sourceFile);
                    var targetFileInfo = new FileInfo(targetFile);

                    // The copy is skipped when the source was created before the bundle start or
                    // the existing target was last written before it; only when both are newer is
                    // the target replaced.
                    if (sourceFileInfo.CreationTimeUtc < Burn.StartTime.UtcDateTime || targetFileInfo.LastWriteTimeUtc < Burn.StartTime.UtcDateTime)
                    {
                        Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] TargetFile: {0} already exists, skipping", targetFile));
                        return;
                    }
                }

                // The overwrite flag is always true here, since the decision to keep an existing
                // file was already made above.
                File.Copy(sourceFile, targetFile, true);
                Logger.Log(LogLevel.Standard, string.Format("[LogFilesBackup] SourceFile: {0} copied to: {1}", sourceFile, targetFile));
            }
            catch (Exception e)
            {
                // Failures are only logged; no exception leaves CopyFile, so a locked or vanished
                // file does not stop the caller's loop.
                Logger.LogError("[LogFilesBackup] Copy error", e);
            }
        }

        /// <summary>
        /// Extracts the timestamp that is used in the name of the supplied bundle log file.
        /// If the extraction fails the current bundle start date is returned instead.
        /// </summary>
        /// <param name="bundleLogPath">The bundle log file path to extract the timestamp from</param>
        /// <returns>The extracted timestamp or the current bundle start date if the extraction failed</returns>
        private static string ExtractTimestamp(string bundleLogPath)
        {
            try
            {
                // The name part after the last underscore must start with 14 digits read as year
                // (4), month, day, hour, minute and second (2 each); further characters are
                // ignored.
                const string TimestampFormat = "yyyy-MM-dd_HHmmss";

                // Get file name without extension
                var fileNameStem = Path.GetFileNameWithoutExtension(bundleLogPath);

                // Last index of '_' (old are expected to be in the name as well)
                var lastUnderscoreIndex = fileNameStem.LastIndexOf('_');

                // Extract the expected timestamp substring
                var timestampString = fileNameStem.Substring(lastUnderscoreIndex + 1);

                // Convert into DateTime
                var timestamp = new DateTime(
                    int.Parse(timestampString.Substring(0, 4)),
                    int.Parse(timestampString.Substring(4, 2)),
                    int.Parse(timestampString.Substring(6, 2)),
                    int.Parse(timestampString.Substring(8, 2)),
                    int.Parse(timestampString.Substring(10, 2)),
                    int.Parse(timestampString.Substring(12, 2)),
                    DateTimeKind.Local);

                // The parsed parts are rewritten with this format, so a valid part such as
                // 20001231235900 gives the folder name 2000-12-31_235900.
                return timestamp.ToString(TimestampFormat);
            }
            catch (Exception e)
            {
                // Timestamp extraction failed for some reason, return current bundle's start date instead
                Logger.LogError(
                    string.Format("[LogFilesBackup] {0}: Error extracting timestamp, building own", bundleLogPath),
                    e);

                // A part shorter than 14 characters, non-digit characters or an out-of-range value
                // (e.g. month 13) all throw and end here, so the folder is named after the bundle
                // start time instead.
                return Burn.StartTimeString;
            }
        }
    }
}
