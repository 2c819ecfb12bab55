/*
 * Presents the property window for a report variable as a single page holding the report formula
 * page. The window asks by index for pages, names and help topics. Only index 0 maps to anything;
 * any other index gets null, an empty name or HelpTopicId.None. The formula page is created on
 * first request and released in Dispose.
 */
using System;
using System.Windows.Forms;
using Dionex.Common.LogicUtil.Commands;
using Brimerel.Chromeleon.ReportVariablesView.PropertyPages;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Dionex.Chromeleon.Help;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;

namespace Brimerel.Chromeleon.ReportVariablesView
{
	internal class ReportVariablePropertyWindowContent : IPropertyWindowContent, IPropertyWindowHelp, IDisposable
	{
		private ReportFormulaPage m_ReportFormulaPropertyPage;

		private readonly DataEnvironment m_DataEnvironment;
		private readonly IReportingContextConverter m_ReportingContextConverter;
		private readonly IReportVariableObjectInteractor m_Interactor;
		private int m_LastActivePageIndex;

		public ReportVariablePropertyWindowContent(IReportVariableObjectInteractor interactor, DataEnvironment dataEnvironment, IReportingContextConverter contextConverter)
		{
			m_Interactor = interactor;
			m_DataEnvironment = dataEnvironment;
			m_ReportingContextConverter = contextConverter;
		}

		/// <summary>
		/// No command target is kept: the setter discards its value and the getter always returns
		/// null.
		/// </summary>
		public IChangeCommandTarget ChangeCommandTarget { get => null; set { } }

		private ReportFormulaPage ReportFormulaPropertyPage
		{
			get
			{
				if (m_ReportFormulaPropertyPage == null)
				{
					m_ReportFormulaPropertyPage = new ReportFormulaPage(m_Interactor, m_DataEnvironment, m_ReportingContextConverter);
				}

				return m_ReportFormulaPropertyPage;
			}
		}

		public Control GetPage(int index)
		{
			// The index is recorded before the switch, so an out-of-range index is remembered as
			// last active even though no page is returned.
			m_LastActivePageIndex = index;

			return index switch
			{
				0 => ReportFormulaPropertyPage,
				_ => null,
			};
		}

		public string GetPageName(int index)
		{
			return index switch
			{
				0 => Properties.Resources.PAGE_NAME_REPORT_FORMULA,
				_ => string.Empty,
			};
		}

		/// <summary>
		/// Must stay in step with the index switches in GetPage, GetPageName and GetHelpTopicId,
		/// which each handle only index 0.
		/// </summary>
		public int NumberOfPages => 1;

		public int LastActivePageIndex => m_LastActivePageIndex;

		public string SourceName => Properties.Resources.ReportVariablePropertyWindowContent_SourceName;

		public HelpTopicId GetHelpTopicId(int index)
		{
			return index switch
			{
				0 => HelpTopicId.PageDASRVFormula,
				_ => HelpTopicId.None,
			};
		}

		public void Dispose()
		{
			if (m_ReportFormulaPropertyPage != null)
			{
				m_ReportFormulaPropertyPage.Dispose();
				// Clearing the field makes a second Dispose do nothing and lets a later GetPage(0)
				// build a new page.
				m_ReportFormulaPropertyPage = null;
			}
		}
	}
}
