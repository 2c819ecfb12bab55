namespace Brimerel.Bootstrapper.Utilities
{
    using System;
    using System.Globalization;
    using System.IO;

    using static ChromeleonBa;

    using Properties;

    /// <summary>
    /// A Helper-Class to validate a path.
    /// </summary>
    internal static class FolderValidator
    {
        /// <summary>
        /// The max. characters that are allowed for the path.
        /// The MAXPATH == 260. EW and the data vault folders needs 190 chars, the last directory are limited to 70.
        /// The path of instrument is limited to 190 chars. The 70 chars should be enough for the installation directory.
        /// </summary>
        private const int MaxPathLength = 70;

        /// <summary>
        /// Validates the path respectively the SDD-folder.
        /// </summary>
        /// <param name="folder">Installation folder</param>
        /// <returns>Returns a localized error message or an empty string (OK).</returns>
        internal static string ValidateFolder(string folder)
        {
            // Each exception below maps to one message. The length limit is checked only after
            // every other check has passed, so an over-long path with bad characters reports the
            // characters.
            try
            {
                // Null or empty path?
                if (String.IsNullOrEmpty(folder))
                {
                    return FolderValidatorResources.PathMayNotBeEmpty;
                }

                // Checks if the path format is correct.
                // Throws a NotSupportedException if no colon is found..
                // Throws an ArgumentException if the path contains one or more invalid chars.
                Path.GetFullPath(folder);

                // Is the path rooted?
                bool isRooted = Path.IsPathRooted(folder);
                // The GetFullPath call above is only there to raise format exceptions, and its
                // result is discarded. A relative path such as Foo\Bar passes it and is rejected
                // here.
                if (!isRooted)
                {
                    return FolderValidatorResources.PathIsInvalid;
                }

                // Path is a root (drive letter)? e.g D:\
                string root = Path.GetPathRoot(folder);
                // A bare root such as D:\ is rejected; D:\Foo goes on to the drive check.
                if (root.IsMatchIgnoreCase(folder))
                {
                    return FolderValidatorResources.PathCannotBeRoot;
                }

                // e.g. the path is x:\Foo. Check if x:\ exists.
                if (!Directory.Exists(root))
                {
                    // Only the root has to exist; the folder itself may still be missing.
                    return FolderValidatorResources.DriveDoesNotExist;
                }

                // Is the specified path in the UNC (Universal Naming Convention) form?
                Uri folderUri = new Uri(folder);
                // UNC paths that got past the drive check are rejected here rather than treated as
                // a local folder.
                if (folderUri.IsUnc == true)
                {
                    return FolderValidatorResources.PathIsInvalid;
                }
            }
            catch (ArgumentNullException)
            {
                // Must stay above the ArgumentException handler, because ArgumentNullException
                // derives from it.
                return FolderValidatorResources.PathMayNotBeEmpty;
            }
            catch (ArgumentException)
            {
                return FolderValidatorResources.PathContainsInvalidCharacters;
            }
            catch (NotSupportedException)
            {
                return FolderValidatorResources.PathIsInvalid;
            }
            catch (PathTooLongException)
            {
                return FolderValidatorResources.PathTooLong;
            }
            catch (UriFormatException)
            {
                return FolderValidatorResources.PathIsInvalid;
            }
            catch (InvalidOperationException)
            {
                return FolderValidatorResources.PathIsInvalid;
            }

            // Maximum allowed number of chars.
            if (folder.Length > MaxPathLength)
            {
                // Example: with the limit of 70, C:\ plus a 67-character folder name (70 in all)
                // passes, and one more character fails.
                return FolderValidatorResources.PathTooLong;
            }

            // The path is OK.
            return String.Empty;
        }

        /// <summary>
        /// Makes the path safe and standardized for future processing.
        /// </summary>
        /// <param name="path">Path to be processed</param>
        /// <returns>Sanitized version of the supplied path</returns>
        internal static string SanitizePath(string path)
        {
            // Null, empty or blank input is returned unchanged, without a trailing separator.
            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }

            // Replace the alternate directory separator char with the system default one
            path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // Try to convert root paths to fully qualified paths
            try
            {
                if (Path.IsPathRooted(path))
                {
                    // Example: C:/Foo/../Bar becomes C:\Bar. Relative paths are left as they are.
                    path = Path.GetFullPath(path);
                }
            }
            catch (Exception e)
            {
                // In case the given path is not acceptable the method will raise an exception
                Logger.LogError(string.Format("Failed to sanitize path {0}", path), e);
            }

            // A path represents a directory should always be with a DirectorySeparatorChar so it can be distinguished
            // from the file paths
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)))
            {
                // This also runs when GetFullPath failed, so the unnormalised path still gets the
                // separator. Example: C:/Foo ends up as C:\Foo\.
                path += Path.DirectorySeparatorChar;
            }

            return path;
        }
    }
}
