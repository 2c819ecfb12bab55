/*
 * Keeps a list of selectable items whose selection flags carry over between Burn phases by storing
 * them in the Burn string variable "BaSelectableItemStates". Persist logs the list, turns each
 * item into a state object, serializes the list of states and writes it to that variable.
 * Depersist reads the variable back, deserializes it and copies each saved IsSelected flag onto
 * the items whose Id matches. Log groups the items by selection group and writes them between
 * separator lines. Errors in either direction are logged rather than thrown.
 */
namespace Brimerel.Bootstrapper.Models
{
    using static ChromeleonBa;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Brimerel.Bootstrapper.Interfaces;
    using Brimerel.Bootstrapper.Utilities;

    internal sealed class SelectableItemList : List<SelectableItem>
    {
        /// <summary>
        /// The phase name only serves as the bracketed prefix on every log line.
        /// </summary>
        internal void Depersist(BurnPhase phase)
        {
            this.Depersist(phase.ToString());
        }

        private void Depersist(string phase)
        {
            Logger.Log(LogLevel.Standard, string.Format("[{0}] {1}", phase, "Loading persisted selection states"));

            var serialized = ChromeleonBa.Burn.Variables.GetString("BaSelectableItemStates");

            // If nothing was saved, the items keep whatever selection they already have.
            if (string.IsNullOrWhiteSpace(serialized))
            {
                Logger.Log(LogLevel.Standard, string.Format("[{0}] {1}", phase, "No persisted selection states found"));

                return;
            }

            try
            {
                var itemStates = serialized.DeserializeFromString<List<SelectableItemState>>();

                if (itemStates == null)
                {
                    Logger.Log(LogLevel.Standard, string.Format("[{0}] {1}", phase, "No persisted selection states found"));

                    return;
                }

                // Saved states that match no item are ignored, and if two saved states match the
                // same item, the later one in the list wins.
                foreach (var itemState in itemStates)
                {
                    this.Where(value => value != null && value.Id.IsMatch(itemState.Id))
                        .ToList()
                        .ForEach
                        (
                            value =>
                            {
                                value.IsSelected = itemState.IsSelected;
                            }
                        );
                }

                // Logging after the restore shows the selections that resulted from it.
                this.Log(string.Format("[{0}] {1}", phase, "Loaded persisted selection states"));
            }
            catch (Exception exception)
            {
                Logger.LogError(string.Format("[{0}] {1}", phase, "Error deserializing persisted selection states"), exception);
            }
        }

        internal void Log(string title)
        {
            var messages = new List<string>();
            // Holds the key of the last group that got a header line, so a header with the group's
            // mode and id is written only when the key changes.
            string selectionGroupId = string.Empty;

            foreach (var groupedItem in this.GroupBy(item => item.SelectionGroupId))
            {
                if (!groupedItem.Key.IsMatch(selectionGroupId))
                {
                    selectionGroupId = groupedItem.Key;

                    var firstGroupedItem = groupedItem.FirstOrDefault();

                    if (firstGroupedItem != null)
                    {
                        messages.Add(string.Format("{0}: {1}", firstGroupedItem.ParentSelectionGroupMode, selectionGroupId));
                    }
                }

                // Each item is written on its own line, indented by two tabs, using its string
                // form.
                messages.AddRange(groupedItem.Select(item => string.Format("\t\t{0}", item)));
            }

            if (!messages.Any())
            {
                Logger.Log(LogLevel.Standard, "[SelectableItems] No selectable items");

                return;
            }

            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);

            Logger.Log(LogLevel.Standard, string.Format("{0}:", title));

            messages.ForEach(item => Logger.Log(LogLevel.Standard, item));

            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
        }

        internal void Persist(BurnPhase phase)
        {
            this.Persist(phase.ToString());
        }

        private void Persist(string phase)
        {
            // Logging before saving records exactly what is about to be stored.
            this.Log(string.Format("[{0}] {1}", phase, "Persisting selection states"));

            try
            {
                var itemStates = this.Select(item => item.GetState()).ToList();

                var serialized = itemStates.SerializeToString();
                // This replaces any earlier saved value, so a later Depersist sees the state from
                // the most recent Persist.
                ChromeleonBa.Burn.Variables.SetString("BaSelectableItemStates", serialized);
            }
            catch (Exception exception)
            {
                Logger.LogError(string.Format("[{0}] {1}", phase, "Error persisting selection states"), exception);
            }
        }
    }
}
