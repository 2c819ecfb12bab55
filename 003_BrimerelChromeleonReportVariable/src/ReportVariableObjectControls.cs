/*
 * Supplies the ribbon tab and property window for a report variable object in the layout view.
 * Both are built on first read and then cached. Each gets its interactor by asking
 * ChangeCommandTarget for the report variable status id, so ChangeCommandTarget must be set before
 * either property yields anything. The data environment, context converter and sheet dialogs
 * passed in are handed on to the created controls, and Dispose releases whichever of the two was
 * created.
 */
using System;
using System.Collections.Generic;
using Dionex.Common.LogicUtil.Commands;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Brimerel.Chromeleon.ReportVariablesView.RibbonGroups;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;
using Brimerel.Luna.ReportLayout.View.WinForms;

namespace Brimerel.Chromeleon.ReportVariablesView
{
	public class ReportVariableObjectControls : IPrinterLayoutObjectControls, IDisposable
	{
		private ToolStripTabItem m_RibbonTabItem;
		private ReportVariablePropertyWindowContent m_PropertyWindowContent;

		private readonly DataEnvironment m_DataEnvironment;
		private readonly IReportingContextConverter m_ReportingContextConverter;
		private readonly ISheetDialogs m_SheetDialogs;

		public ReportVariableObjectControls(DataEnvironment dataEnvironment, IReportingContextConverter contextConverter, ISheetDialogs sheetDialogs)
		{
			m_DataEnvironment = dataEnvironment;
			m_ReportingContextConverter = contextConverter;
			m_SheetDialogs = sheetDialogs;
		}

		public IList<ToolStripTabItem> RibbonTabItems
		{
			get
			{
				IReportVariableObjectInteractor interactor;

				// Without a command target there is no interactor to build from, so an empty list
				// is returned and nothing is cached; a later read, after the target is set, builds
				// the tab.
				if (ChangeCommandTarget == null)
				{
					return new List<ToolStripTabItem>();
				}

				if (m_RibbonTabItem == null)
				{
					// The cast lets a null result through, but any other object that is not an
					// interactor throws InvalidCastException.
					interactor = (IReportVariableObjectInteractor)ChangeCommandTarget.QueryStatus(ReportVariableChangeCommandTarget.StatusId_ReportVariableObjectInteractor, null);
					m_RibbonTabItem = new ReportVariableRibbonToolStripItem(interactor, m_DataEnvironment, m_ReportingContextConverter, m_SheetDialogs);
					m_RibbonTabItem.Name = "m_RibbonTabItem";
				}

				// A new list is returned on each read, always wrapping the same cached tab.
				return new List<ToolStripTabItem>{ m_RibbonTabItem };
			}
		}

		public IChangeCommandTarget ChangeCommandTarget { get; set; }

		public IPropertyWindowContent PropertyWindowContent
		{
			get
			{
				IReportVariableObjectInteractor interactor;

				if (ChangeCommandTarget == null)
				{
					return null;
				}

				// Once built, the content keeps the interactor from its first read; replacing
				// ChangeCommandTarget later does not rebuild it.
				if (m_PropertyWindowContent == null)
				{
					interactor = (IReportVariableObjectInteractor)ChangeCommandTarget.QueryStatus(ReportVariableChangeCommandTarget.StatusId_ReportVariableObjectInteractor, null);
					m_PropertyWindowContent = new ReportVariablePropertyWindowContent(interactor, m_DataEnvironment, m_ReportingContextConverter);
				}

				return m_PropertyWindowContent;
			}
		}

		public BarItems ContextMenuItems { get; }

		public void Dispose()
		{
			if (m_RibbonTabItem != null)
			{
				m_RibbonTabItem.Dispose();
			}

			if (m_PropertyWindowContent != null)
			{
				m_PropertyWindowContent.Dispose();
			}
		}
	}
}
