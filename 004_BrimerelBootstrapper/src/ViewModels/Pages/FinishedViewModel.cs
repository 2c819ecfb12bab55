/*
 * Backs the final wizard page: it builds a fixed list of report sections and derives the finish
 * button text and restart message from the Burn result. Cancelling is turned off, since the work
 * is already done.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Brimerel.Bootstrapper.Properties;
using Brimerel.Bootstrapper.ViewModels.CustomControls;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
   public sealed class FinishedViewModel : PageViewModel
   {
      #region Fields
      private ObservableCollection<ReportSectionViewModel> m_Sections;
      #endregion

      #region Properties
      public override bool CanCancel
      {
         get { return false; }
      }

      public ObservableCollection<ReportSectionViewModel> Sections
      {
         // Created on first access, so the constructor's Add calls create the collection.
         get { return m_Sections ?? (m_Sections = new ObservableCollection<ReportSectionViewModel>()); }
      }

      public string FinishOrRestartButtonText
      {
         // Restart text shows only when a restart is requested and not suppressed; if it is
         // suppressed, the button says Finish.
         get { return (IsRestartRequested && !Burn.IsRestartSuppressed) ? Resources.RestartNowButtonText : Resources.FinishButtonText; }
      }

      public bool IsRestartRequested
      {
         get { return Burn.Result.IsRestartRequested; }
      }

      public string RestartRequestMessage
      {
         // A suppressed restart gives the manual-restart message instead. Without a restart
         // request this is empty.
         get { return IsRestartRequested ? (Burn.IsRestartSuppressed ? Resources.ManualRestartRequiredMessage : Resources.RestartRequiredMessage) : string.Empty; }
      }

      public ICommand OpenLinkCommand
      {
         // Reuses the base class's process-start command for links.
         get { return StartProcessCommand; }
      }
      #endregion

      #region Constructors
      internal FinishedViewModel(CommonUiViewModel commonUiViewModel)
         : base(Page.Finished, commonUiViewModel)
      {
         // Sections appear in the order they are added.
         Sections.Add(new InstallReportSectionViewModel(this));
         Sections.Add(new ConfigurationReportSectionViewModel(this));
         Sections.Add(new InstallationQualificationReportSectionViewModel(this));
      }
      #endregion

      /// <summary>
      /// Left empty because CanCancel is false, so cancel requests do nothing here.
      /// </summary>
      internal override void ConfirmCancel()
      {
      }

      internal override void RequestCancel()
      {
      }
   }
}
