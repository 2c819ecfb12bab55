/*
 * Translates between combo-box display strings and an interactor's fixed channel and component,
 * with localized resource placeholders standing for no fixed value. Setters turn display text into
 * a stored name or null and pass on only real changes. Getters map stored names back to display
 * text, and the Requires methods defer to the report formula.
 */
using System;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Data.Utilities;
using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Dionex.Chromeleon.Functionality.DataItemUtilities;
using Dionex.Common.ReportFormula;
using Brimerel.Chromeleon.ReportVariablesView.Properties;
using Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables;

namespace Brimerel.Chromeleon.ReportVariablesView.Extensions
{
	internal static class ChromeleonReportVariableInteractorExtensions
	{
		public static string SelectedChannelDisplayValue
		{
			get { return Resources.SelectedChannel; }
		}

		public static string SelectedComponentDisplayValue
		{
			get { return Resources.SelectedComponent; }
		}

		public static void SetSelectedFixedChannel(this IChromeleonReportVariableInteractor interactor, string selectedChannelDisplayValue)
		{
			// An empty cell object id means no cell is bound, so the selection is dropped without
			// touching the interactor.
			if (interactor.ReportVariableObjectInteractor.SingleCellObjectInteractor.CellObjectId == Guid.Empty)
			{
				return;
			}

			// Null or empty input becomes null directly; any other text is converted to a channel
			// name before the placeholder check below.
			string fixedChannelName = string.IsNullOrEmpty(selectedChannelDisplayValue) ? null : ChannelHelpers.GetChannelName(selectedChannelDisplayValue);

			// If we are actually using the placeholder then set it to null
			if (fixedChannelName == SelectedChannelDisplayValue)
			{
				fixedChannelName = null;
			}

			// ChangeFixedChannel is called only on a real difference, so selecting the same
			// channel again issues no redundant change.
			if (interactor.FixedChannel != fixedChannelName)
			{
				interactor.ChangeFixedChannel(fixedChannelName);
			}
		}

		public static void SetSelectedFixedComponent(this IChromeleonReportVariableInteractor interactor, string selectedComponentDisplayValue)
		{
			if (interactor.ReportVariableObjectInteractor.SingleCellObjectInteractor.CellObjectId == Guid.Empty)
			{
				return;
			}

			// Unlike channels, component text is kept as shown, with no name conversion.
			string fixedComponentName = string.IsNullOrEmpty(selectedComponentDisplayValue) ? null : selectedComponentDisplayValue;

			// If we are actually using the placeholder then set it to null
			if (fixedComponentName == SelectedComponentDisplayValue)
			{
				fixedComponentName = null;
			}

			if (interactor.FixedComponent != fixedComponentName)
			{
				interactor.ChangeFixedComponent(fixedComponentName);
			}
		}

		public static string GetFixedChannelDisplayValue(this IChromeleonReportVariableInteractor interactor, bool formulaRequiresChannel)
		{
			string fixedChannelName = interactor.FixedChannel;

			// Both conditions must hold: a stored channel name with formulaRequiresChannel false
			// still displays the placeholder.
			return !string.IsNullOrEmpty(fixedChannelName) && formulaRequiresChannel
				? ProcessingMethodUtilities.TryGetChannelLocalizedName(fixedChannelName)
				: SelectedChannelDisplayValue;
		}

		public static string GetFixedComponentDisplayValue(this IChromeleonReportVariableInteractor interactor, bool formulaRequiresComponent)
		{
			string fixedComponentName = interactor.FixedComponent;

			// Same rule as the channel getter: the placeholder is shown unless a component is
			// stored and the formula requires one.
			return !string.IsNullOrEmpty(fixedComponentName) && formulaRequiresComponent ? ProcessingMethodUtilities.TryGetChannelLocalizedName(fixedComponentName) : SelectedComponentDisplayValue;
		}

		public static bool RequiresChannel(this IChromeleonReportVariableInteractor interactor, ReportFormula reportFormula, ICustomFormulaSource customFormulaSource)
		{
			return reportFormula.RequiresChannel(customFormulaSource);
		}

		public static bool RequiresComponent(this IChromeleonReportVariableInteractor interactor, ReportFormula reportFormula, ICustomFormulaSource customFormulaSource)
		{
			return reportFormula.RequiresComponent(customFormulaSource);
		}
	}
}
