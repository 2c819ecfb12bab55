/*
 * Shows the report variable in the current cell and lets the user edit its formula, number format,
 * fixed channel and fixed component. The constructor wires report-layout, variable and
 * formula-editor events, which all lead to UpdatePageControls. UpdatePageControls re-creates the
 * variable interactor and refills every control. While it does so, m_IsInitializing is set, so the
 * combo boxes' Validated handlers do not write values back during the refill. User edits flow the
 * other way: a committed or selected formula goes through SetFormula, and validated combo boxes go
 * through the SetSelected methods. Dispose detaches all handlers before it drops the interactor.
 */
using Dionex.Common.Controls;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Data.Utilities;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard;
using Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Chromeleon.ReportVariablesView.Extensions;
using Dionex.Common.ReportFormula;
using Dionex.Common.ReportFormula.Categories;
using Syncfusion.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

#nullable enable

namespace Brimerel.Chromeleon.ReportVariablesView.PropertyPages
{
	/// <summary>
	/// Property page for editing the formula, number format, fixed channel and fixed component of a report variable.
	/// </summary>
	public class ReportFormulaPage : UserControl
	{
		/// <summary>
		/// Designer container; it is disposed in Dispose only when disposing is true.
		/// </summary>
		private IContainer? components;
		/// <summary>
		/// Backing field for VariableInteractor. Assign it through that property so the
		/// VariableSettingsChanged subscription moves to the new instance.
		/// </summary>
		private Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables.IChromeleonReportVariableInteractor? m_VariableInteractor;
		/// <summary>
		/// Supplies the context helper, the environment and the report contexts that this page uses
		/// for wizards, channel lists and component lists.
		/// </summary>
		private readonly DataEnvironment m_DataEnvironment;
		/// <summary>
		/// Turns the data environment's context into the reporting context that CreateReportContext
		/// builds on.
		/// </summary>
		private readonly IReportingContextConverter m_ReportingContextConverter;

		/// <summary>
		/// True while UpdatePageControls writes into the controls. The Validated handlers check it
		/// so that a programmatic refill is not sent back to the variable.
		/// </summary>
		private bool m_IsInitializing;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="interactor">The interactor.</param>
		/// <param name="dataEnvironment">The data environment.</param>
		/// <param name="contextConverter">The context converter.</param>
		public ReportFormulaPage(Brimerel.Luna.ReportLayout.Interfaces.Extensions.IReportVariableObjectInteractor interactor, DataEnvironment dataEnvironment, IReportingContextConverter contextConverter)
		{
			// Must be assigned first, because ReportLayoutInteractor is derived from Interactor,
			// and SubscribeEvents and UpdatePageControls below both read it.
			Interactor = interactor;
			m_DataEnvironment = dataEnvironment;
			m_ReportingContextConverter = contextConverter;

			// Creates m_TextBoxFormula and the combo boxes, which every following step uses.
			InitializeComponent();

			AddedFormulaNames = new List<string>();
			// Parses formulas with the current thread's culture; the invariant text is kept
			// separately in the model.
			m_TextBoxFormula.Model.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
			m_TextBoxFormula.AddFocusControl(m_PanelExpression);
			// The standard format list is filled once here, before UpdatePageControls puts the
			// cell's format into the combo text.
			InitFormatControl();
			SubscribeEvents();
			// Fills the controls for the cell that is current when the page is built.
			UpdatePageControls();
		}

		#region Private Properties

		/// <summary>
		/// Gets the report layout interactor.
		/// </summary>
		/// <value>
		/// The report layout interactor.
		/// </value>
		private Brimerel.Luna.ReportLayout.Interfaces.Interactors.IReportLayoutInteractor? ReportLayoutInteractor => Interactor?.SingleCellObjectInteractor?.ReportLayout;

		/// <summary>
		/// Gets/sets the interactor.
		/// </summary>
		/// <value>
		/// The interactor.
		/// </value>
		private Brimerel.Luna.ReportLayout.Interfaces.Extensions.IReportVariableObjectInteractor Interactor { get; set; }

		/// <summary>
		/// Gets or sets the variable interactor.
		/// </summary>
		/// <value>
		/// The variable interactor.
		/// </value>
		private Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables.IChromeleonReportVariableInteractor? VariableInteractor
		{
			get { return m_VariableInteractor; }
			set
			{
				// UpdatePageControls assigns a freshly created interactor on every refresh. The
				// reference check skips the work when the same instance comes back.
				if (!ReferenceEquals(m_VariableInteractor, value))
				{
					if (m_VariableInteractor != null)
					{
						// Detaching from the old interactor keeps handlers from piling up across
						// refreshes. Without it, a discarded interactor would keep calling back
						// into this page.
						m_VariableInteractor.Events.VariableSettingsChanged -= OnVariableSettingsChanged;
					}

					m_VariableInteractor = value;

					if (m_VariableInteractor != null)
					{
						m_VariableInteractor.Events.VariableSettingsChanged += OnVariableSettingsChanged;
					}
				}
			}
		}

		/// <summary>
		/// Gets the added formula names.
		/// </summary>
		/// <value>
		/// All added formula names.
		/// </value>
		private List<string> AddedFormulaNames { get; }

		#endregion

		#region Events

		/// <summary>
		/// Subscribe to required events.
		/// </summary>
		private void SubscribeEvents()
		{
			// Layout events are hooked only once, at construction. If no report layout is
			// reachable, the page refreshes only through variable-setting changes.
			if (ReportLayoutInteractor != null)
			{
				// Any change of sheet, protection, read-only state, cell selection, added cell
				// object or cell number format can change the variable shown, so each one leads to
				// a full refresh.
				ReportLayoutInteractor.Events.ActiveSheetChanged += OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.SheetProtectionChanged += OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.ReadOnlyChanged += OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.CurrentCellSelectionChanged += OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.CellObjectAdded += OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.CurrentCellNumberFormatChanged += OnUpdatePageControlsRequested;
			}

			// The formula editor asks for a context before it offers suggestions, and it reports
			// commits and variable selections so that SetFormula can push the text.
			m_TextBoxFormula.Model.ContextUpdateRequested += OnContextUpdateRequested;
			m_TextBoxFormula.Model.FormulaCommitted += OnTextBoxFormulaModelFormulaCommitted;
			m_TextBoxFormula.Model.VariableSelected += OnTextBoxFormulaModelVariableSelected;
		}

		/// <summary>
		/// Unsubscribe from subscribed events.
		/// </summary>
		private void UnsubscribeEvents()
		{
			// Dispose calls this before it clears Interactor, so ReportLayoutInteractor still
			// resolves to the instance that was subscribed.
			if (ReportLayoutInteractor != null)
			{
				ReportLayoutInteractor.Events.ActiveSheetChanged -= OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.SheetProtectionChanged -= OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.ReadOnlyChanged -= OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.CurrentCellSelectionChanged -= OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.CellObjectAdded -= OnUpdatePageControlsRequested;
				ReportLayoutInteractor.Events.CurrentCellNumberFormatChanged -= OnUpdatePageControlsRequested;
			}

			// Uses the field directly, so the current variable interactor is detached without
			// going through the property setter.
			if (m_VariableInteractor != null)
			{
				m_VariableInteractor.Events.VariableSettingsChanged -= OnVariableSettingsChanged;
			}

			m_TextBoxFormula.Model.ContextUpdateRequested -= OnContextUpdateRequested;
			m_TextBoxFormula.Model.FormulaCommitted -= OnTextBoxFormulaModelFormulaCommitted;
			m_TextBoxFormula.Model.VariableSelected -= OnTextBoxFormulaModelVariableSelected;
		}

		/// <summary>
		/// Called when variable settings changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.EventArgs.VariableSettingsChangedEventArgs"/> instance containing the event data.</param>
		private void OnVariableSettingsChanged(object? sender, Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.EventArgs.VariableSettingsChangedEventArgs e)
		{
			// Refreshes only when the changed variable is on the active sheet.
			// ReportLayoutInteractor is assumed non-null here, because this handler is attached
			// only after a variable interactor was created from it.
			if (e.SheetName.Equals(ReportLayoutInteractor!.Sheet.ActiveSheetName))
			{
				UpdatePageControls();
			}
		}

		/// <summary>
		/// Called when update page controls requested.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnUpdatePageControlsRequested(object? sender, EventArgs e)
		{
			UpdatePageControls();
		}

		/// <summary>
		/// Called when context update requested.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnContextUpdateRequested(object? sender, EventArgs e)
		{
			// The custom formula source and its manager are attached once, on the first request;
			// later requests reuse them.
			if (m_TextBoxFormula.CustomFormulaSource == null)
			{
				m_TextBoxFormula.CustomFormulaSource = GetCustomFormulaSource();
				m_TextBoxFormula.CustomFormulaSourceManager = m_DataEnvironment.ContextHelper.CurrentCustomFormulaSourceManager;
			}

			// The context is rebuilt on every request, so the editor always sees the variable's
			// current fixed channel and fixed component.
			m_TextBoxFormula.Context = CreateReportContext();
		}

		/// <summary>
		/// Called when the user clicks on the help button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnButtonHelpClick(object? sender, EventArgs e)
		{
			m_TextBoxFormula.Model.RequestHelpForCurrentVariable();
		}

		/// <summary>
		/// Called when a variable is selected on the formula model.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnTextBoxFormulaModelVariableSelected(object? sender, EventArgs e)
		{
			SetFormula();
		}

		/// <summary>
		/// Called when a command is committed on the formula model.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnTextBoxFormulaModelFormulaCommitted(object? sender, EventArgs e)
		{
			SetFormula();
		}

		/// <summary>
		/// Button custom formula event handler.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnButtonCustomFormulaClick(object? sender, EventArgs e)
		{
			// The wizard's data source is picked in order: the current sequence first, then the
			// current injection query, and otherwise the sources of the broker stored under
			// "customFormulaData".
			var dataPresentationContextHelper = m_DataEnvironment.ContextHelper;

			var context = CreateReportContext();

			CustomFormulaCreationWizard customFormulaWizard;

			if (dataPresentationContextHelper.CurrentSequence != null)
			{
				customFormulaWizard = new CustomFormulaCreationWizard(context, dataPresentationContextHelper.CurrentSequence);
			}
			else if (dataPresentationContextHelper.CurrentInjectionQuery != null)
			{
				customFormulaWizard = new CustomFormulaCreationWizard(context, dataPresentationContextHelper.CurrentInjectionQuery);
			}
			else
			{
				var broker = m_DataEnvironment.Environment.Context.GetOtherData("customFormulaData").DataObject as CustomFormulaBroker;
				customFormulaWizard = new CustomFormulaCreationWizard(context, broker!.GetSources());
			}

			// The wizard opens with the page's current formula text and the format combo's text
			// already filled in.
			customFormulaWizard.Formula = m_TextBoxFormula.Model.Text;
			customFormulaWizard.Format = m_ComboBoxFormat.Text;
			customFormulaWizard.StartPosition = FormStartPosition.CenterParent;
			// Names of formulas added earlier on this page are passed in, so the wizard can refuse
			// the same name a second time.
			customFormulaWizard.ForbiddenNames = AddedFormulaNames;
			if (customFormulaWizard.ShowDialog(this) == DialogResult.OK)
			{
				var customFormula = customFormulaWizard.CustomFormula;
				if (customFormula == null)
				{
					return;
				}

				(dataPresentationContextHelper.CurrentReportDefinition as ICustomFormulaSource)!.AddCustomFormula(customFormula);
				// Recorded after the formula is added to the current report definition, so the
				// next wizard on this page gets it as a forbidden name.
				AddedFormulaNames.Add(customFormula.Name);
			}
			// The wizard is disposed here after its dialog closes.
			customFormulaWizard.Dispose();
		}

		/// <summary>
		/// Button parameter event handler.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnButtonParameterClick(object? sender, EventArgs e)
		{
			// The parameter dialog opens only when the variable under the cursor has an editor
			// type; UpdatePageControls enables the button on the same test.
			if (GetParameterEditorType() != null)
			{
				var variableCall = m_TextBoxFormula.Model.GetVariableCall();
				var identifier = m_TextBoxFormula.Model.GetIdentifierAtTextPosition();

				// The dialog is built from the variable call and the identifier at the caret, and
				// it uses the same parser localization as the text box.
				using (var editor = ParameterEditorWrapperDialog.Create(variableCall, identifier, m_TextBoxFormula.Model.ParserLocalization))
				{
					try
					{
						// Keeps the formula box from giving up focus while the modal dialog is
						// open. The finally block resets it even if the dialog throws.
						m_TextBoxFormula.ForceKeepFocus = true;
						editor.AllowFormulaCustomization = true;
						if (editor.ShowDialog() == DialogResult.OK)
						{
							// The edited parameters are turned into argument text in the editor's
							// culture, and then they replace the arguments of the variable at the
							// caret.
							var argumentList = editor.EditedParameters.GetArguments(m_TextBoxFormula.Model.ParserLocalization);
							m_TextBoxFormula.Model.ReplaceArgumentsOfCurrentVariable(argumentList);
						}
					}
					finally
					{
						m_TextBoxFormula.ForceKeepFocus = false;
					}
				}
			}
		}

		/// <summary>
		/// Channel combo box validated.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnComboBoxChannelValidated(object? sender, EventArgs e)
		{
			// Validation fired by UpdatePageControls' own writes is ignored; only user edits reach
			// SetSelectedFixedChannel.
			if (m_IsInitializing)
			{
				return;
			}

			SetSelectedFixedChannel();
		}

		/// <summary>
		/// Component combo box validated.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnComboBoxComponentValidated(object? sender, EventArgs e)
		{
			if (m_IsInitializing)
			{
				return;
			}

			SetSelectedFixedComponent();
		}

		/// <summary>
		/// Format combo box validated.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnComboBoxFormatValidated(object? sender, EventArgs e)
		{
			if (m_IsInitializing)
			{
				return;
			}

			SetSelectedNumberFormat();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the formula.
		/// </summary>
		private void SetFormula()
		{
			// Without a variable interactor there is nothing to write to.
			if (VariableInteractor == null)
			{
				return;
			}

			// Any exception raised while changing the formula or the format is discarded, and the
			// page is left as it is.
			try
			{
				// The formula is compared in invariant form, so an unchanged formula is not
				// written again and does not reset the cell format.
				if (VariableInteractor.InvariantReportFormula != m_TextBoxFormula.Model.CultureInvariantText)
				{
					VariableInteractor.ChangeReportFormula(m_TextBoxFormula.Model.CultureInvariantText);
					// A changed formula also resets the cell's number format to the new variable's
					// default. GetDefaultNumberFormat returns a localized string, so it is
					// converted back to invariant form first.
					VariableInteractor.ReportVariableObjectInteractor.SingleCellObjectInteractor.ReportLayout.Sheet.Cells.Formatting.NumberFormat.ChangeCellNumberFormat(GetDefaultNumberFormat().ToInvariantFormat(), false);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets the fixed channel.
		/// </summary>
		private void SetSelectedFixedChannel()
		{
			if (VariableInteractor == null)
			{
				return;
			}

			// The combo text goes to the interactor unchanged, including the special-case entry
			// added in InitChannelControl.
			VariableInteractor.SetSelectedFixedChannel(m_ComboBoxChannel.Text);
		}

		/// <summary>
		/// Sets the fixed component.
		/// </summary>
		private void SetSelectedFixedComponent()
		{
			if (VariableInteractor == null)
			{
				return;
			}

			VariableInteractor.SetSelectedFixedComponent(m_ComboBoxComponent.Text);
		}

		/// <summary>
		/// Sets the selected number format.
		/// </summary>
		private void SetSelectedNumberFormat()
		{
			if (VariableInteractor == null)
			{
				return;
			}

			// The combo shows localized format strings, while the sheet stores invariant ones, so
			// the text is converted before it is written to the current cell.
			var localizedFormat = m_ComboBoxFormat.Text;
			string numberFormat = localizedFormat.ToInvariantFormat();
			ReportLayoutInteractor!.Sheet.Cells.Formatting.NumberFormat.ChangeCellNumberFormat(numberFormat, false);
		}

		/// <summary>
		/// Updates the page controls.
		/// </summary>
		private void UpdatePageControls()
		{
			// A new interactor is requested on every refresh. Through the VariableInteractor
			// setter, this also moves the settings-changed subscription.
			VariableInteractor = Interactor.CreateReportVariableInteractor() as Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables.IChromeleonReportVariableInteractor;

			// The previous flag value is saved and restored instead of being set to false, so a
			// nested refresh does not clear the guard of an outer one.
			var originalInitialize = m_IsInitializing;
			m_IsInitializing = true;
			if (VariableInteractor != null)
			{
				// The formula text must be set first, because the parameter-button test below
				// reads CurrentVariableDescription from the model.
				m_TextBoxFormula.Model.CultureInvariantText = VariableInteractor.InvariantReportFormula;
				// The same invariant formula, parsed on its own, decides whether a channel or a
				// component is needed.
				var formula = new ReportFormula(VariableInteractor.InvariantReportFormula);
				var customFormulaSource = GetCustomFormulaSource();

				// The parameter button is enabled only when an editor type exists for the variable
				// in the formula text.
				m_ButtonParameter.Enabled = ParameterEditorWrapperDialog.GetEditorControlType(m_TextBoxFormula.Model.CurrentVariableDescription) != null;

				UpdateNumberFormatControl();

				// Rebuilds the channel list from all injections before the fixed channel is shown.
				InitChannelControl();
				var requiresChannel = VariableInteractor.RequiresChannel(formula, customFormulaSource);
				// RequiresChannel is passed to GetFixedChannelDisplayValue, so the text shown
				// depends on whether the formula needs a channel; the combo is enabled only in
				// that case.
				m_ComboBoxChannel.Text = VariableInteractor.GetFixedChannelDisplayValue(requiresChannel);
				m_ComboBoxChannel.Enabled = requiresChannel;

				// Component names are loaded again after the channel text is set, so that the list
				// is filtered by the channel just shown.
				InitComponentControl();
				var requiresComponent = VariableInteractor.RequiresComponent(formula, customFormulaSource);
				m_ComboBoxComponent.Text = VariableInteractor.GetFixedComponentDisplayValue(requiresComponent);
				m_ComboBoxComponent.Enabled = requiresComponent;

				Enabled = true;
			}
			else
			{
				m_TextBoxFormula.Model.CultureInvariantText = string.Empty;
				// Without a variable the formula box is cleared and the whole page is disabled.
				Enabled = false;
			}

			m_IsInitializing = originalInitialize;
		}

		/// <summary>
		/// Updates the number format control.
		/// </summary>
		private void UpdateNumberFormatControl()
		{
			// An empty or null cell format is shown as the general format; any other format is
			// converted to the local notation.
			string numberFormat = VariableInteractor!.ReportVariableObjectInteractor.SingleCellObjectInteractor.ReportLayout.Sheet.Cells.Formatting.NumberFormat.NumberFormat;
			if (string.IsNullOrEmpty(numberFormat))
			{
				m_ComboBoxFormat.Text = Constants.GeneralFormat.ToLocalizedFormat();
			}
			else
			{
				m_ComboBoxFormat.Text = numberFormat.ToLocalizedFormat();
			}
		}

		/// <summary>
		/// Gets the default number format.
		/// </summary>
		/// <returns>
		/// The default number format.
		/// </returns>
		private string GetDefaultNumberFormat()
		{
			// Falls back to the general format when no variable is recognized in the formula, or
			// when that variable has no default format.
			if (m_TextBoxFormula.Model.CurrentVariableDescription == null)
			{
				return Constants.GeneralFormat.ToLocalizedFormat();
			}

			if (string.IsNullOrEmpty(m_TextBoxFormula.Model.CurrentVariableDescription.DefaultFormat))
			{
				return Constants.GeneralFormat.ToLocalizedFormat();
			}

			return m_TextBoxFormula.Model.CurrentVariableDescription!.DefaultFormat!.ToLocalizedFormat();
		}

		/// <summary>
		/// Creates the report context from this instance.
		/// </summary>
		/// <returns>
		/// The report context.
		/// </returns>
		private ReportDefinitionReportContext CreateReportContext()
		{
			// A new reporting context is built on every call from the data environment's current
			// state.
			var reportingContext = m_ReportingContextConverter.ConvertToReportingContext(m_DataEnvironment.CreateContext());

			if (VariableInteractor == null)
			{
				// With no variable there is no fixed channel or component, so both are passed as
				// null.
				return reportingContext.CreateReportContext(null, null, false);
			}

			return reportingContext.CreateReportContext(VariableInteractor.FixedChannel, VariableInteractor.FixedComponent, false);
		}

		#endregion

		/// <summary>
		/// Initializes the channel control.
		/// </summary>
		private void InitChannelControl()
		{
			// Without an environment the channel list keeps its previous items, but the component
			// list is still refreshed.
			if (m_DataEnvironment.Environment != null)
			{
				var channelNames = ChannelData.GetChannelDataListFromAllInjections(m_DataEnvironment.ContextHelper, m_DataEnvironment.Environment).Select(data => data.Channel.ChannelName).ToList();
				var specialCases = new List<SpecialCaseComboBox.SpecialCase>();
				// Adds the SelectedChannel entry, whose value is an empty string, ahead of the
				// real channel names.
				specialCases.Add(new SpecialCaseComboBox.SpecialCase(Properties.Resources.SelectedChannel, string.Empty));
				m_ComboBoxChannel.PopulateWithChannels(specialCases, channelNames);
			}

			InitComponentControl();
		}

		/// <summary>
		/// Initializes the component control.
		/// </summary>
		private void InitComponentControl()
		{
			var context = CreateReportContext();
			IEnumerable<Dionex.Chromeleon.Data.IComponent> components;
			// An empty or null channel value loads components without a channel filter; otherwise
			// only that channel's components are loaded.
			if (string.IsNullOrEmpty(m_ComboBoxChannel.TextValue))
			{
				components = ParameterEditorControlUtilities.GetComponents(context);
			}
			else
			{
				components = ParameterEditorControlUtilities.GetComponents(context, m_ComboBoxChannel.TextValue);
			}

			IList<string> names = new List<string>();
			foreach (var component in components)
			{
				// The null-forgiving operators assume that every component has a name.
				names.Add(component.Name!.ToString()!);
			}
			// The list starts with the SelectedComponent special entry, followed by the component
			// names in the order they were read.
			m_ComboBoxComponent.Populate(Properties.Resources.SelectedComponent, names);
		}

		/// <summary>
		/// Initializes the format control.
		/// </summary>
		private void InitFormatControl()
		{
			// Passes true to GetStandardFormats; the resulting strings are the choices offered in
			// the format combo.
			m_ComboBoxFormat.Items.AddRange(FormulaColumnViewModel.GetStandardFormats(true).ToArray());
		}

		/// <summary>
		/// Gets the ICustomFormulaSource.
		/// </summary>
		/// <returns>
		/// The ICustomFormulaSource.
		/// </returns>
		private ICustomFormulaSource? GetCustomFormulaSource()
		{
			// Returns null when the current report definition does not implement
			// ICustomFormulaSource.
			return m_DataEnvironment.ContextHelper.CurrentReportDefinition as ICustomFormulaSource;
		}

		/// <summary>
		/// Gets the Parameter Editor Type.
		/// </summary>
		/// <returns>
		/// The type.
		/// </returns>
		private Type? GetParameterEditorType()
		{
			// Returns null when the variable under the caret has no parameter editor, and that
			// disables the Parameter action.
			return ParameterEditorWrapperDialog.GetEditorControlType(m_TextBoxFormula.Model.CurrentVariableDescription);
		}

		/// <summary>
		/// Updates the layout.
		/// </summary>
		private void UpdateLayout()
		{
			// Every panel, box and separator gets the flow panel's inner width. For example, a
			// width of 320 with a horizontal padding of 10 gives 310.
			int clientWidth = m_FlowLayoutPanel.Width - m_FlowLayoutPanel.Padding.Horizontal;
			m_PanelExpression.Width = clientWidth;
			m_PanelComponent.Width = clientWidth;
			m_PanelChannel.Width = clientWidth;
			m_PanelFormat.Width = clientWidth;
			m_TextBoxFormula.Width = clientWidth;
			m_ComboBoxFormat.Width = clientWidth;
			m_ComboBoxComponent.Width = clientWidth;
			m_ComboBoxChannel.Width = clientWidth;
			m_SeparatorLineExpression.Width = clientWidth;
			m_SeparatorLineChannel.Width = clientWidth;
			m_SeparatorLineComponent.Width = clientWidth;
			m_SeparatorLineFormat.Width = clientWidth;
			// The expression panel ends where the help button's bottom edge is, so the rows below
			// follow straight after it.
			m_PanelExpression.Height = m_ButtonHelp.Location.Y + m_ButtonHelp.Size.Height;
		}

		#region Overrides

		/// <summary>
		/// On when layout is complete.
		/// </summary>
		/// <param name="e">The <see cref="LayoutEventArgs" /> instance containing the event data.</param>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			// Widths are recomputed after each base layout pass, so a resize of the page is
			// reflected in every row.
			UpdateLayout();
		}

		/// <summary>
		/// Dispose all resources.
		/// </summary>
		/// <param name="disposing">Whether to dispose.</param>
		protected override void Dispose(bool disposing)
		{
			// Handlers are detached before Interactor is cleared, because UnsubscribeEvents
			// reaches the layout events through it.
			UnsubscribeEvents();
			Interactor = null!;
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Win Form Designer Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportFormulaPage));
			this.m_BackgroundPanel = new Dionex.Common.Controls.SimpleBackgroundPanel();
			this.m_FlowLayoutPanel = new Dionex.Common.Controls.CustomFlowLayoutPanel();
			this.m_PanelExpression = new Dionex.Common.Controls.DoubleBufferedPanel();
			this.m_ButtonCustomFormula = new Syncfusion.Windows.Forms.ButtonAdv();
			this.m_SeparatorLineExpression = new Dionex.Common.Controls.SeparatorLine();
			this.m_TextBoxFormula = new Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
			this.m_ButtonParameter = new Syncfusion.Windows.Forms.ButtonAdv();
			this.m_ButtonHelp = new Syncfusion.Windows.Forms.ButtonAdv();
			this.m_PanelFormat = new Dionex.Common.Controls.DoubleBufferedPanel();
			this.m_SeparatorLineFormat = new Dionex.Common.Controls.SeparatorLine();
			this.m_ComboBoxFormat = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_PanelChannel = new Dionex.Common.Controls.DoubleBufferedPanel();
			this.m_SeparatorLineChannel = new Dionex.Common.Controls.SeparatorLine();
			this.m_ComboBoxChannel = new Dionex.Common.Controls.SpecialCaseComboBox();
			this.m_PanelComponent = new Dionex.Common.Controls.DoubleBufferedPanel();
			this.m_SeparatorLineComponent = new Dionex.Common.Controls.SeparatorLine();
			this.m_ComboBoxComponent = new Dionex.Common.Controls.SpecialCaseComboBox();
			this.m_LabelHeader = new System.Windows.Forms.Label();
			this.m_BackgroundPanel.SuspendLayout();
			this.m_FlowLayoutPanel.SuspendLayout();
			this.m_PanelExpression.SuspendLayout();
			this.m_PanelFormat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxFormat)).BeginInit();
			this.m_PanelChannel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxChannel)).BeginInit();
			this.m_PanelComponent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxComponent)).BeginInit();
			this.SuspendLayout();
			// 
			// m_BackgroundPanel
			// 
			this.m_BackgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
			this.m_BackgroundPanel.Controls.Add(this.m_FlowLayoutPanel);
			this.m_BackgroundPanel.Controls.Add(this.m_LabelHeader);
			resources.ApplyResources(this.m_BackgroundPanel, "m_BackgroundPanel");
			this.m_BackgroundPanel.Name = "m_BackgroundPanel";
			this.m_BackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Silver;
			// 
			// m_FlowLayoutPanel
			// 
			resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
			this.m_FlowLayoutPanel.BackColor = System.Drawing.Color.Transparent;
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelExpression);
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelFormat);
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelChannel);
			this.m_FlowLayoutPanel.Controls.Add(this.m_PanelComponent);
			this.m_FlowLayoutPanel.DisableScrollToControl = false;
			this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
			// 
			// m_PanelExpression
			// 
			resources.ApplyResources(this.m_PanelExpression, "m_PanelExpression");
			this.m_PanelExpression.BackColor = System.Drawing.Color.Transparent;
			this.m_PanelExpression.Controls.Add(this.m_ButtonCustomFormula);
			this.m_PanelExpression.Controls.Add(this.m_SeparatorLineExpression);
			this.m_PanelExpression.Controls.Add(this.m_TextBoxFormula);
			this.m_PanelExpression.Controls.Add(this.m_ButtonParameter);
			this.m_PanelExpression.Controls.Add(this.m_ButtonHelp);
			this.m_PanelExpression.Name = "m_PanelExpression";
			// 
			// m_ButtonCustomFormula
			// 
			resources.ApplyResources(this.m_ButtonCustomFormula, "m_ButtonCustomFormula");
			this.m_ButtonCustomFormula.BeforeTouchSize = new System.Drawing.Size(27, 23);
			this.m_ButtonCustomFormula.Image = global::Brimerel.Chromeleon.ReportVariablesView.Properties.Resources.AddFormula_16x16;
			this.m_ButtonCustomFormula.IsBackStageButton = false;
			this.m_ButtonCustomFormula.Name = "m_ButtonCustomFormula";
			this.m_ButtonCustomFormula.Click += new System.EventHandler(this.OnButtonCustomFormulaClick);
			// 
			// m_SeparatorLineExpression
			// 
			resources.ApplyResources(this.m_SeparatorLineExpression, "m_SeparatorLineExpression");
			this.m_SeparatorLineExpression.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineExpression.Image = null;
			this.m_SeparatorLineExpression.LineColor = System.Drawing.Color.LightGray;
			this.m_SeparatorLineExpression.Name = "m_SeparatorLineExpression";
			this.m_SeparatorLineExpression.TabStop = false;
			// 
			// m_TextBoxFormula
			// 
			resources.ApplyResources(this.m_TextBoxFormula, "m_TextBoxFormula");
			this.m_TextBoxFormula.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.m_TextBoxFormula.ForceKeepFocus = false;
			this.m_TextBoxFormula.Name = "m_TextBoxFormula";
			this.m_TextBoxFormula.OpenDialogButtonVisible = true;
			// 
			// m_ButtonParameter
			// 
			resources.ApplyResources(this.m_ButtonParameter, "m_ButtonParameter");
			this.m_ButtonParameter.BeforeTouchSize = new System.Drawing.Size(78, 23);
			this.m_ButtonParameter.IsBackStageButton = false;
			this.m_ButtonParameter.Name = "m_ButtonParameter";
			this.m_ButtonParameter.Click += new System.EventHandler(this.OnButtonParameterClick);
			// 
			// m_ButtonHelp
			// 
			resources.ApplyResources(this.m_ButtonHelp, "m_ButtonHelp");
			this.m_ButtonHelp.BeforeTouchSize = new System.Drawing.Size(27, 23);
			this.m_ButtonHelp.Image = global::Brimerel.Chromeleon.ReportVariablesView.Properties.Resources.Help_16x16;
			this.m_ButtonHelp.IsBackStageButton = false;
			this.m_ButtonHelp.Name = "m_ButtonHelp";
			this.m_ButtonHelp.Click += new System.EventHandler(this.OnButtonHelpClick);
			// 
			// m_PanelFormat
			// 
			resources.ApplyResources(this.m_PanelFormat, "m_PanelFormat");
			this.m_PanelFormat.BackColor = System.Drawing.Color.Transparent;
			this.m_PanelFormat.Controls.Add(this.m_SeparatorLineFormat);
			this.m_PanelFormat.Controls.Add(this.m_ComboBoxFormat);
			this.m_PanelFormat.Name = "m_PanelFormat";
			// 
			// m_SeparatorLineFormat
			// 
			resources.ApplyResources(this.m_SeparatorLineFormat, "m_SeparatorLineFormat");
			this.m_SeparatorLineFormat.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineFormat.Image = null;
			this.m_SeparatorLineFormat.LineColor = System.Drawing.Color.LightGray;
			this.m_SeparatorLineFormat.Name = "m_SeparatorLineFormat";
			this.m_SeparatorLineFormat.TabStop = false;
			// 
			// m_ComboBoxFormat
			// 
			resources.ApplyResources(this.m_ComboBoxFormat, "m_ComboBoxFormat");
			this.m_ComboBoxFormat.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_ComboBoxFormat.BeforeTouchSize = new System.Drawing.Size(304, 21);
			this.m_ComboBoxFormat.Name = "m_ComboBoxFormat";
			this.m_ComboBoxFormat.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Silver;
			this.m_ComboBoxFormat.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.m_ComboBoxFormat.Validated += new System.EventHandler(this.OnComboBoxFormatValidated);
			// 
			// m_PanelChannel
			// 
			resources.ApplyResources(this.m_PanelChannel, "m_PanelChannel");
			this.m_PanelChannel.BackColor = System.Drawing.Color.Transparent;
			this.m_PanelChannel.Controls.Add(this.m_SeparatorLineChannel);
			this.m_PanelChannel.Controls.Add(this.m_ComboBoxChannel);
			this.m_PanelChannel.Name = "m_PanelChannel";
			// 
			// m_SeparatorLineChannel
			// 
			resources.ApplyResources(this.m_SeparatorLineChannel, "m_SeparatorLineChannel");
			this.m_SeparatorLineChannel.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineChannel.Image = null;
			this.m_SeparatorLineChannel.LineColor = System.Drawing.Color.LightGray;
			this.m_SeparatorLineChannel.Name = "m_SeparatorLineChannel";
			this.m_SeparatorLineChannel.TabStop = false;
			// 
			// m_ComboBoxChannel
			// 
			resources.ApplyResources(this.m_ComboBoxChannel, "m_ComboBoxChannel");
			this.m_ComboBoxChannel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_ComboBoxChannel.BeforeTouchSize = new System.Drawing.Size(304, 21);
			this.m_ComboBoxChannel.Name = "m_ComboBoxChannel";
			this.m_ComboBoxChannel.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Silver;
			this.m_ComboBoxChannel.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.m_ComboBoxChannel.TextValue = null;
			this.m_ComboBoxChannel.TrimLeadingWhitespace = true;
			this.m_ComboBoxChannel.TrimTrailingWhitespace = true;
			this.m_ComboBoxChannel.Validated += new System.EventHandler(this.OnComboBoxChannelValidated);
			// 
			// m_PanelComponent
			// 
			resources.ApplyResources(this.m_PanelComponent, "m_PanelComponent");
			this.m_PanelComponent.BackColor = System.Drawing.Color.Transparent;
			this.m_PanelComponent.Controls.Add(this.m_SeparatorLineComponent);
			this.m_PanelComponent.Controls.Add(this.m_ComboBoxComponent);
			this.m_PanelComponent.Name = "m_PanelComponent";
			// 
			// m_SeparatorLineComponent
			// 
			resources.ApplyResources(this.m_SeparatorLineComponent, "m_SeparatorLineComponent");
			this.m_SeparatorLineComponent.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineComponent.Image = null;
			this.m_SeparatorLineComponent.LineColor = System.Drawing.Color.LightGray;
			this.m_SeparatorLineComponent.Name = "m_SeparatorLineComponent";
			this.m_SeparatorLineComponent.TabStop = false;
			// 
			// m_ComboBoxComponent
			// 
			resources.ApplyResources(this.m_ComboBoxComponent, "m_ComboBoxComponent");
			this.m_ComboBoxComponent.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_ComboBoxComponent.BeforeTouchSize = new System.Drawing.Size(304, 21);
			this.m_ComboBoxComponent.Name = "m_ComboBoxComponent";
			this.m_ComboBoxComponent.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Silver;
			this.m_ComboBoxComponent.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.m_ComboBoxComponent.TextValue = null;
			this.m_ComboBoxComponent.TrimTrailingWhitespace = true;
			this.m_ComboBoxComponent.Validated += new System.EventHandler(this.OnComboBoxComponentValidated);
			// 
			// m_LabelHeader
			// 
			resources.ApplyResources(this.m_LabelHeader, "m_LabelHeader");
			this.m_LabelHeader.Name = "m_LabelHeader";
			// 
			// ReportFormulaPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_BackgroundPanel);
			this.Name = "ReportFormulaPage";
			this.m_BackgroundPanel.ResumeLayout(false);
			this.m_BackgroundPanel.PerformLayout();
			this.m_FlowLayoutPanel.ResumeLayout(false);
			this.m_FlowLayoutPanel.PerformLayout();
			this.m_PanelExpression.ResumeLayout(false);
			this.m_PanelFormat.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxFormat)).EndInit();
			this.m_PanelChannel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxChannel)).EndInit();
			this.m_PanelComponent.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxComponent)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Fields

		/// <summary>
		/// Designer-created controls, assigned in InitializeComponent.
		/// </summary>
		private SimpleBackgroundPanel m_BackgroundPanel;
		private CustomFlowLayoutPanel m_FlowLayoutPanel;
		private DoubleBufferedPanel m_PanelExpression;
		private ButtonAdv m_ButtonCustomFormula;
		private SeparatorLine m_SeparatorLineExpression;
		/// <summary>
		/// Formula editor whose model holds both the localized text and the culture-invariant text
		/// of the variable's formula.
		/// </summary>
		private Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_TextBoxFormula;
		private ButtonAdv m_ButtonParameter;
		private ButtonAdv m_ButtonHelp;
		private DoubleBufferedPanel m_PanelFormat;
		private SeparatorLine m_SeparatorLineFormat;
		private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxFormat;
		private DoubleBufferedPanel m_PanelChannel;
		private SeparatorLine m_SeparatorLineChannel;
		/// <summary>
		/// Channel and component selectors with a special first entry; TextValue is their selected
		/// value, and that value can be empty.
		/// </summary>
		private SpecialCaseComboBox m_ComboBoxChannel;
		private DoubleBufferedPanel m_PanelComponent;
		private SeparatorLine m_SeparatorLineComponent;
		private SpecialCaseComboBox m_ComboBoxComponent;
		private Label m_LabelHeader;

		#endregion
	}
}
