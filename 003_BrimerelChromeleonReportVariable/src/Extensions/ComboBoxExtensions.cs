/*
 * Fills combo boxes with channel and component choices, each list starting with the same localized
 * placeholder that the interactor extensions treat as no fixed value. Components are listed either
 * unfiltered or for the channel currently shown in the channel box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dionex.Chromeleon.Data.Utilities;
using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Chromeleon.ReportVariablesView.Properties;

namespace Brimerel.Chromeleon.ReportVariablesView.Extensions
{
    internal static class ComboBoxExtensions
    {
        public static void PopulateChannels(this ComboBox comboBox, DataEnvironment dataEnvironment)
        {
            // Clearing first lets the method be called again to refresh the list without
            // duplicating entries.
            comboBox.Items.Clear();
            
            comboBox.Items.Add(Resources.SelectedChannel);

            // Channel names are gathered across all injections in the data environment and
            // collected into a list before the combo box is filled.
            var channelNames = ChannelData.GetChannelDataListFromAllInjections(dataEnvironment.ContextHelper, dataEnvironment.Environment)
                .Select(data => data.Channel.ChannelName).ToList();

            foreach (string channelName in channelNames)
            {
                // Items hold localized names, so the selected text must be converted back to a
                // channel name when stored.
                comboBox.Items.Add(ProcessingMethodUtilities.TryGetChannelLocalizedName(channelName));
            }
        }

        public static void PopulateComponents(this ComboBox comboBox, Dionex.Common.ReportFormula.IReportObject reportContext, string channelText)
        {
            comboBox.Items.Clear();

            comboBox.Items.Add(Resources.SelectedComponent);

            // With no report context the box holds only the placeholder.
            if (reportContext != null)
            {
                // Component lists are filtered by the text shown in the channel box; with the
                // placeholder showing, components are added without a channel filter.
                if (string.Equals(channelText, Resources.SelectedChannel, StringComparison.OrdinalIgnoreCase))
                {
                    ParameterEditorControlUtilities.AddComponentNames(reportContext, comboBox);
                }
                else
                {
                    // The MS quantitation display name, matched case-insensitively, is replaced by
                    // the literal internal channel name; any other text is used unchanged as the
                    // filter.
                    string channelName = string.Equals(channelText, Dionex.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName, StringComparison.OrdinalIgnoreCase)
                        ? @"MS_Quantitation"
                        : channelText;

                    ParameterEditorControlUtilities.AddComponentNames(reportContext, channelName, comboBox);
                }
            }
        }
    }
}
