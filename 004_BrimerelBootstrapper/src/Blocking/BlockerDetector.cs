namespace Brimerel.Bootstrapper.Blocking
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using global::Brimerel.Bootstrapper.BootstrapperApplicationData;
    using global::Brimerel.Bootstrapper.Interfaces;
    using global::Brimerel.Bootstrapper.Models;
    using global::Brimerel.Bootstrapper.Properties;
    using global::Brimerel.Bootstrapper.Utilities;

    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    /// <summary>
    /// Detects situations that block the bundle installation/uninstallation.
    /// </summary>
    internal static class BlockerDetector
    {
        /// <summary>
        /// The checks performed to detect blockers.
        /// </summary>
        private static readonly Action[] Checks = new Action[]
        {
            CheckAction, CheckAdditionalCommandLine, CheckConditions, CheckConfiguration, CheckDisplay, CheckMutuallyExclusiveSelection, CheckPackageExtensions, CheckPackageReferences,
            CheckResponseFile, CheckRestartPending, CheckSelectableItems, CheckSelectableItemPackageIds, CheckShortNamesAreUnique, CheckWarnings
        };

        /// <summary>
        /// The blocker detection.
        /// </summary>
        internal static void Detect()
        {
            try
            {
                ChromeleonBa.Logger.Log(LogLevel.Standard, "[Blocker] Checking blockers");
                // Checks run in array order. A check that throws stops all later checks; blockers
                // it already added are kept, and the catch below adds one Fatal blocker.
                Checks.ToList().ForEach(value => value());
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("[Blocker]", exception);

                // Fatal, so an incomplete detection is never dropped as ignorable.
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.DetectFailedMessage, exception.Message)));
            }

            ChromeleonBa.Logger.Log(LogLevel.Standard, ChromeleonBa.Logger.BoldSectionSeparator);
            LogBlockers();

            // Ignore error blockers if state or unattended.
            if (ChromeleonBa.Burn.Blockers.AreBlockersIgnorable)
            {
                ChromeleonBa.Logger.Log(LogLevel.Standard, "[Blocker] Removing ignorable blockers as requested by action/state/command line");
                // Blockers are logged before and after removal so the log shows what was dropped.
                ChromeleonBa.Burn.Blockers.RemoveIgnorableBlockers();
                // Error blockers count as ignored only when no Fatal blocker survives removal.
                // Outside this branch the flag keeps the value it already had.
                ChromeleonBa.Burn.Result.IgnoreErrorBlockers = !ChromeleonBa.Burn.Blockers.HasFatalErrors;

                ChromeleonBa.Logger.Log(LogLevel.Standard, "[Blocker] Removed ignorable blockers, result:");
                LogBlockers();
            }

            ChromeleonBa.Logger.Log(LogLevel.Standard, string.Format("[Blocker] Error blockers are {0}ignored", ChromeleonBa.Burn.Result.IgnoreErrorBlockers ? string.Empty : "not "));
            ChromeleonBa.Logger.Log(LogLevel.Standard, ChromeleonBa.Logger.BoldSectionSeparator);
        }

        /// <summary>
        /// Checks if installation should be performed.
        /// </summary>
        private static void CheckAction()
        {
            // This is not a valid scenario, however if we get here it is probable that the user was on burn less than the minimum version and did not notice
            // or did not read the console output. We block installation so that the user cannot make a mistake: if we default to install the mistake can be
            // catastrophic (file versions are lost because during installation of packages, we check if a newer package already exists and skip installation,
            // in which case the Burn cache is not updated, and since the manifest is taken from the Burn cache we are left in a existent binaries, non-existent
            // Burn cache state).
            if (ChromeleonBa.Burn.Command.Action == LaunchAction.Layout)
            {
                // Layout is refused for every display mode, as a Fatal blocker.
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerActionLayout, ChromeleonBa.Burn.BundleName)));
            }
        }

        /// <summary>
        /// Checks the additional command line.
        /// </summary>
        private static void CheckAdditionalCommandLine()
        {
            foreach (var error in ChromeleonBa.Burn.AdditionalCommandLine.Errors)
            {
                // One Error blocker per parse error. Each blocker's messages are joined with the
                // error message separator.
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, LocalizationHelper.FormatLocalized(Resources.ErrorParsingCommandLine, error.GetMessages(Resources.ErrorMessageSeparator))));
            }
        }

        /// <summary>
        /// Checks if any of the conditions evaluates to false.
        /// </summary>
        private static void CheckConditions()
        {
            // A condition that evaluates to false yields an Error blocker carrying that
            // condition's message.
            var failedConditions = ChromeleonBa.Burn.Manifest.Conditions.Where(item => item.Condition.ConditionIsFalse());

            foreach (var condition in failedConditions)
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, condition.Message));
            }
        }

        /// <summary>
        /// Checks the configuration.
        /// </summary>
        private static void CheckConfiguration()
        {
            Action[] checks = new Action[]
            {
                () =>
                {
                    // Each check throws and is caught in the loop below, so a missing installation
                    // guide still lets the license terms check run. Both failures become Fatal
                    // blockers.
                    if (string.IsNullOrEmpty(ChromeleonBa.Burn.BundleConfiguration.InstallationGuideFile))
                    {
                        throw new FileNotFoundException(LocalizationHelper.FormatLocalized(Resources.ConfigurationFileNotFound, Resources.ConfigurationFileInstallationGuilde));
                    }
                },
                () =>
                {
                    if (string.IsNullOrWhiteSpace(ChromeleonBa.Burn.BundleConfiguration.LicenseTermsFile))
                    {
                        throw new FileNotFoundException(LocalizationHelper.FormatLocalized(Resources.ConfigurationFileNotFound, Resources.ConfigurationFileLicenseTerms));
                    }
                },
            };

            // Catching per check means one exception never hides the next check's result.
            foreach (var check in checks)
            {
                try
                {
                    check();
                }
                catch (Exception ex)
                {
                    ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, ex.Message));
                }
            }
        }

        /// <summary>
        /// Checks the display (full vs passive versus display-less plan).
        /// The default is full.
        /// </summary>
        private static void CheckDisplay()
        {
            // Only Embedded, None and Full are accepted. Any other value, such as Passive, gives
            // an Error blocker.
            if (ChromeleonBa.Burn.Command.Display != Display.Embedded
                && ChromeleonBa.Burn.Command.Display != Display.None
                && ChromeleonBa.Burn.Command.Display != Display.Full)
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, Resources.BlockerDisplayUnsupportedMode));
            }
        }

        /// <summary>
        /// Checks for invalid state in radio button groups.
        /// </summary>
        private static void CheckMutuallyExclusiveSelection()
        {
            // Materialized once because both passes below go over the same groups.
            var radioButtonGroups = ChromeleonBa.Burn.Manifest.SelectionGroups.Where(selectionGroup => selectionGroup.Mode == SelectionGroupMode.RadioButton).ToArray();
            // Stays true only if the authored radio groups are consistent. The runtime check below
            // is meaningful only then.
            bool isAuthoringConsistent = true;

            // detect multiple selection
            foreach (var radioButtonGroup in radioButtonGroups)
            {
                // This first pass looks at the authored RequestState in the manifest. Authoring
                // mistakes are Fatal.
                var items = ChromeleonBa.Burn.Manifest.SelectableItems.Where(item => radioButtonGroup.Id.IsMatch(item.SelectionGroupId)).ToArray();
                var selectedItems = items.Where(item => item.RequestState == RequestState.Present).ToArray();
                if (selectedItems.Length > 1)
                {
                    isAuthoringConsistent = false;
                    var selectedNames = new StringBuilder();

                    foreach (var selectedItem in selectedItems)
                    {
                        // A line break goes before every name except the first, so the list has no
                        // leading or trailing blank line.
                        if (selectedNames.ToString().Any())
                        {
                            selectedNames.AppendLine();
                        }

                        selectedNames.AppendFormat("    • <Bold>{0}</Bold>", selectedItem.DisplayName);
                    }

                    ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemMutuallyExclusiveSelectionInAuthoring, selectedNames)));
                }

                // detect multiple none in one radio button group
                if (items.Count(item => item.IsNone) > 1)
                {
                    isAuthoringConsistent = false;
                    ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemMoreThanOneSingleNone, radioButtonGroup.DisplayName)));
                }
            }

            // With broken authoring, a runtime multiple selection would only repeat the same
            // fault.
            if (!isAuthoringConsistent)
            {
                return;
            }

            // detect multiple selection via state
            foreach (var radioButtonGroup in radioButtonGroups)
            {
                // The second pass looks at the current selection state rather than the authoring.
                // It uses Error severity, so it can be removed as ignorable.
                var items = ChromeleonBa.Burn.SelectableItems.Where(item => radioButtonGroup.Id.IsMatch(item.SelectionGroupId)).ToArray();
                var selectedItems = items.Where(item => item.IsSelected).ToArray();
                if (selectedItems.Length > 1)
                {
                    var selectedNames = new StringBuilder();

                    foreach (var selectedItem in selectedItems)
                    {
                        if (selectedNames.ToString().Any())
                        {
                            selectedNames.AppendLine();
                        }

                        selectedNames.AppendFormat("    • <Bold>{0}</Bold>", selectedItem.DisplayName);
                    }

                    ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemMutuallyExclusiveSelectionDetected, selectedNames)));
                }
            }
        }

        /// <summary>
        /// Checks the package extensions.
        /// </summary>
        private static void CheckPackageExtensions()
        {
            HashSet<string> ids = new HashSet<string>();
            List<string> notUniqueIds = new List<string>();

            foreach (var extension in ChromeleonBa.Burn.Manifest.PackageExtensions)
            {
                // A value is recorded once for each repeat. Three extensions with id A list A
                // twice.
                if (ids.Contains(extension.PackageId, StringComparer.InvariantCulture))
                {
                    notUniqueIds.Add(extension.PackageId);
                }
                else
                {
                    ids.Add(extension.PackageId);
                }
            }

            if (notUniqueIds.Any())
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerPackageExtensionNotUnique, string.Join(Resources.StringJoinSeparator, notUniqueIds))));
                // The missing-package check runs only when extension ids are unique, so the same
                // id is never reported twice.
                return;
            }

            List<string> missingPackages = new List<string>();
            foreach (var extension in ChromeleonBa.Burn.Manifest.PackageExtensions)
            {
                // Each extension must match at least one package in the manifest.
                if (!ChromeleonBa.Burn.Manifest.Packages.Any(package => package.Package.IsMatch(extension.PackageId)))
                {
                    missingPackages.Add(extension.PackageId);
                }
            }

            if (missingPackages.Any())
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerPackageExtensionWithoutPackage, string.Join(Resources.StringJoinSeparator, missingPackages))));
            }
        }

        /// <summary>
        /// Checks the bundle client level package references (attached external manifests).
        /// </summary>
        private static void CheckPackageReferences()
        {
            // Any external reference whose id matches a virtual package id of a bundled package is
            // reported. An external reference must not point at a package inside the bundle.
            var invalidPackageReferences = ChromeleonBa.Burn.Manifest.ExternalPackageReferences.Select(value => value.PackageId).Where(id => ChromeleonBa.Burn.Packages.SelectMany(value => value.VirtualPackageIds).Any(value => value.IsMatch(id))).ToArray();
            if (invalidPackageReferences.Any())
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerExternalPackageIsInternal, string.Join(Resources.StringJoinSeparator, invalidPackageReferences))));
            }
        }

        /// <summary>
        /// Checks the response file, if one is provided, for loading errors.
        /// </summary>
        private static void CheckResponseFile()
        {
            if (!ChromeleonBa.Burn.HasResponseFile)
            {
                return;
            }

            foreach (var exception in ChromeleonBa.Burn.AdditionalCommandLine.ResponseFile.Errors)
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, LocalizationHelper.FormatLocalized(Resources.ErrorLoadingResponseFile, exception.GetMessages(Resources.ErrorMessageSeparator))));
            }

            // When the file failed to load, the file and its path are cleared, so later steps run
            // as though no response file was given.
            if (ChromeleonBa.Burn.AdditionalCommandLine.ResponseFile.Errors.Any())
            {
                ChromeleonBa.Burn.AdditionalCommandLine.ResponseFile = null;
                ChromeleonBa.Burn.AdditionalCommandLine.ResponseFilePath = null;
            }
        }

        /// <summary>
        /// Checks for a pending restart.
        /// </summary>
        private static void CheckRestartPending()
        {
            // A system-wide pending reboot takes precedence. At most one restart blocker is added.
            if (ChromeleonBa.Burn.Variables.GetNumber("RebootPending") != 0)
            {
                // Blocks completely and cannot be ignored because we do not know if the user provided or could provide the correct response file at it is
                // very difficult to impossible to get the LogonUIWatcher to add arguments to Burn when rebooting after install in the full non-interactive
                // host plan. CheckRestartDetected will take care of suppressing an immediate prompt to restart after "silent install".
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, Resources.BlockerRestartSystemPending));
            }
            else if (ChromeleonBa.Burn.IsRestartPending)
            {
                // Can be ignored because "plain silent install" does not require the restart either and checks for the pending restart and disregards it.
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, Resources.BlockerRestartBundlePending));
            }
        }

        /// <summary>
        /// Checks the selectable items.
        /// </summary>
        private static void CheckSelectableItems()
        {
            HashSet<string> ids = new HashSet<string>();
            // This is a set, so each repeated id is listed once no matter how often it repeats.
            HashSet<string> notUniqueIds = new HashSet<string>();

            foreach (var item in ChromeleonBa.Burn.Manifest.SelectableItems)
            {
                if (ids.Contains(item.Id))
                {
                    notUniqueIds.Add(item.Id);
                }
                else
                {
                    ids.Add(item.Id);
                }

                // Exact equality is used here, unlike the IsMatch used by other checks.
                var group = ChromeleonBa.Burn.Manifest.SelectionGroups.FirstOrDefault(selectionGroup => selectionGroup.Id == item.SelectionGroupId);

                // An item pointing at a missing group is Fatal. Its label is then not checked.
                if (group == null)
                {
                    ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemGroupMissing, item.DisplayName, item.SelectionGroupId)));
                }
                else if (!group.IsHidden)
                {
                    if (string.IsNullOrEmpty(item.Label))
                    {
                        ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemLabelMissing, item.DisplayName)));
                    }
                }
            }

            if (notUniqueIds.Any())
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemIdsNotUnique, string.Join(Resources.StringJoinSeparator, notUniqueIds))));
            }
        }

        /// <summary>
        /// Checks the selectable items package ids.
        /// </summary>
        private static void CheckSelectableItemPackageIds()
        {
            List<string> missingPackageIds = new List<string>();

            foreach (var item in ChromeleonBa.Burn.Manifest.SelectableItems)
            {
                // The list is reused and cleared per item, so each blocker names only that item's
                // missing packages.
                missingPackageIds.Clear();
                missingPackageIds.AddRange(item.PackageIds.Where(package => !ChromeleonBa.Burn.Packages.Contains(package)));

                if (missingPackageIds.Any())
                {
                    ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemPackageMissing, item.DisplayName, string.Join(Resources.StringJoinSeparator, missingPackageIds))));
                }
            }
        }

        /// <summary>
        /// Checks that the short names of the selectable items are unique (or unset).
        /// Users may want to pre-select offline or latest update and for this they need to know the package IDs which is fairly hard to find out.
        /// Concise aliases in the form of short names of selectable features makes this much easier, and they also need to be unique.
        /// </summary>
        private static void CheckShortNamesAreUnique()
        {
            var shortNames = ChromeleonBa.Burn.Manifest.SelectableItems.Select(item => item.ShortName).ToArray();
            var found = new HashSet<string>();
            var duplicates = new List<string>();

            foreach (var shortName in shortNames)
            {
                // The comparison ignores case: "Offline" and "offline" count as duplicates. Each
                // repeat after the first is listed.
                if (found.Contains(shortName, StringComparer.OrdinalIgnoreCase))
                {
                    duplicates.Add(shortName);
                }
                else
                {
                    found.Add(shortName);
                }
            }

            if (duplicates.Any())
            {
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerSelectableItemShortNamesNotUnique, string.Join(Resources.StringJoinSeparator, duplicates))));
            }
        }

        /// <summary>
        /// Checks if any of the warning conditions evaluates to false.
        /// </summary>
        private static void CheckWarnings()
        {
            // A warning fires when its condition evaluates to false. Enumeration is deferred until
            // the loop.
            var failedWarningConditions = ChromeleonBa.Burn.Manifest.Warnings.Where(item => item.Condition.ConditionIsFalse());

            foreach (var warning in failedWarningConditions)
            {
                // Warning severity. UserCanResolve is passed through to the blocker.
                ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Warning, warning.Message, warning.UserCanResolve));
            }
        }

        /// <summary>
        /// Logs the blockers that were detected.
        /// </summary>
        private static void LogBlockers()
        {
            if (ChromeleonBa.Burn.Blockers.Any())
            {
                foreach (var blocker in ChromeleonBa.Burn.Blockers)
                {
                    ChromeleonBa.Logger.Log(LogLevel.Standard, blocker.ToString());
                }
            }
            else
            {
                // An explicit line, so an empty result is visible in the log.
                ChromeleonBa.Logger.Log(LogLevel.Standard, "[Blocker] No blockers detected");
            }
        }
    }
}
