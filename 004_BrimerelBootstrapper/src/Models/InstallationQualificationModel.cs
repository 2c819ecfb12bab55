/*
 * Runs a qualification step whose implementation is loaded at run time from an assembly and type
 * named in the bundle configuration, and turns that object's notifications into this model's
 * events. InitializeCore creates the object and hooks its Progress event to OnStepProgress, while
 * OnStepPropertyChanged copies each reported value into the matching local property. Setters that
 * see a real change call NotifyPropertyChanged, which forwards CanCancel and State, drops
 * ReportUrl and turns everything else into QualificationProgress. NotifyComplete ends the step
 * with the last counts and report location.
 */
using System;
using System.ComponentModel;
using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.Models
{
	internal sealed class InstallationQualificationModel : PostInstallStepModelBase
	{
		public event EventHandler QualificationBegin;

		public event EventHandler<InstallationQualificationCompleteEventArgs> QualificationComplete;

		public event EventHandler<InstallationQualificationProgressEventArgs> QualificationProgress;

		/// <summary>
		/// Text of the task the loaded object is working on; the setter returns early when IsMatch
		/// says the new text matches the stored one, so a repeated identical task raises no
		/// progress event.
		/// </summary>
		internal string CurrentTask
		{
			get
			{
				return m_CurrentTask;
			}
			private set
			{
				if (m_CurrentTask.IsMatch(value))
				{
					return;
				}
				m_CurrentTask = value;
				NotifyPropertyChanged("CurrentTask");
			}
		}

		/// <summary>
		/// Error count copied from the loaded object; besides its own progress event, it decides
		/// the state reported in NotifyProgress.
		/// </summary>
		internal int NumberOfErrors
		{
			get
			{
				return m_NumberOfErrors;
			}
			private set
			{
				if (m_NumberOfErrors == value)
				{
					return;
				}
				m_NumberOfErrors = value;
				NotifyPropertyChanged("NumberOfErrors");
			}
		}

		internal int NumberOfWarnings
		{
			get
			{
				return m_NumberOfWarnings;
			}
			private set
			{
				if (NumberOfWarnings == value)
				{
					return;
				}
				m_NumberOfWarnings = value;
				NotifyPropertyChanged("NumberOfWarnings");
			}
		}

		internal int Progress
		{
			get
			{
				return m_Progress;
			}
			private set
			{
				if (m_Progress == value)
				{
					return;
				}
				m_Progress = value;
				NotifyPropertyChanged("Progress");
			}
		}

		internal Uri ReportUrl
		{
			get
			{
				return m_ReportUrl;
			}
			// Notifies even for an equal value, but NotifyPropertyChanged drops ReportUrl, so
			// storing it raises no event; it is read only when NotifyComplete builds its
			// arguments.
			private set
			{
				m_ReportUrl = value;
				NotifyPropertyChanged("ReportUrl");
			}
		}

		protected override object InitializeCore()
		{
			string installationQualificationAssembly = Burn.BundleConfiguration.InstallationQualificationAssembly;
			// Both configuration values must be present; when either is empty the step is marked
			// Skip and returns null without recording an error.
			if (string.IsNullOrEmpty(installationQualificationAssembly))
			{
				Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, "[InstallationQualification] Assembly is not set in the bundle configuration");
				Skip = true;
				return null;
			}
			string installationQualificationTypeName = Burn.BundleConfiguration.InstallationQualificationTypeName;
			if (string.IsNullOrEmpty(installationQualificationTypeName))
			{
				Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, "[InstallationQualification] Type name is not set in the bundle configuration");
				Skip = true;
				return null;
			}
			Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("[InstallationQualification] AssemblyPath: {0}", installationQualificationAssembly));
			Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("[InstallationQualification] TypeName: {0}", installationQualificationTypeName));
			try
			{
				object instance = CreateDynamicInstance(installationQualificationAssembly, installationQualificationTypeName, new object[0]);
				var progressChangedEventHandler = new ProgressChangedEventHandler(OnStepProgress);
				// The event is bound at run time, so an object without a compatible Progress event
				// throws here and lands in the catch below, which records an install failure
				// instead of skipping.
				dynamic dynamicInstance = instance;
				dynamicInstance.Progress += progressChangedEventHandler;
				return instance;
			}
			catch (Exception ex)
			{
				Logger.LogError("[InstallationQualification] Error creating class instance", ex);
				Result.SetError(Constants.ERROR_INSTALL_FAILURE, LocalizationHelper.FormatLocalized(Properties.Resources.InstallationQualificationInvocationError, new object[]
				{
					ex.Message
				}));
			}
			// Reached only after creating or hooking the object failed; unlike the
			// empty-configuration cases, Skip stays unset.
			return null;
		}

		protected override void NotifyBegin()
		{
			Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, "[InstallationQualification] Begin");
			try
			{
				if (QualificationBegin != null)
				{
					QualificationBegin(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				Burn.Logger.LogError(ex);
			}
		}

		protected override void NotifyComplete(PostInstallStepCompleteState state)
		{
			try
			{
				Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("[InstallationQualification] Complete, State: {0}", state));
				// The return code is set before subscribers run, so it stays set even when a
				// handler throws.
				Result.ReturnCode = GetReturnCodeFromState(state);
				// Copying the delegate first means a handler removed between the null check and
				// the call cannot cause a null reference.
				EventHandler<InstallationQualificationCompleteEventArgs> eventHandler = QualificationComplete;
				if (eventHandler != null)
				{
					eventHandler(this, new InstallationQualificationCompleteEventArgs(state, NumberOfErrors, NumberOfWarnings, ReportUrl));
				}
			}
			catch (Exception ex)
			{
				Logger.LogError("[InstallationQualification] Notify complete error", ex);
			}
		}

		private void NotifyProgress()
		{
			try
			{
				EventHandler<InstallationQualificationProgressEventArgs> eventHandler = QualificationProgress;
				if (eventHandler != null)
				{
					// While Running, any error makes the reported state Error: Running with
					// NumberOfErrors 2 reports Error, Running with 0 reports Running, and any
					// other state is passed on as it is whatever the count.
					eventHandler(this, new InstallationQualificationProgressEventArgs(Progress, CurrentTask, (State == PostInstallStepCompleteState.Running && NumberOfErrors > 0) ? PostInstallStepCompleteState.Error : State));
				}
			}
			catch (Exception ex)
			{
				Logger.LogError("[InstallationQualification] Notify progress error", ex);
			}
		}

		/// <summary>
		/// CanCancel and State reach the base notification only, ReportUrl raises nothing, and
		/// every other name, including null, raises QualificationProgress instead of a base
		/// notification.
		/// </summary>
		protected override void NotifyPropertyChanged(string propertyName)
		{
			string text = propertyName;
			if (text != null)
			{
				if (text == "CanCancel" || text == "State")
				{
					base.NotifyPropertyChanged(propertyName);
					return;
				}
				if (text == "ReportUrl")
				{
					return;
				}
			}
			NotifyProgress();
		}

		private void OnStepProgress(object sender, ProgressChangedEventArgs progressChangedEventArgs)
		{
			try
			{
				// Goes through the setter, so an unchanged percentage raises nothing.
				Progress = progressChangedEventArgs.ProgressPercentage;
			}
			catch (Exception ex)
			{
				Logger.LogError("[InstallationQualification] Progress error", ex);
			}
		}

		/// <summary>
		/// Each recognised name reads the member of the same name from StepInstance at run time and
		/// casts it; a missing member or one of another type throws and is logged below. Message is
		/// accepted but copies nothing, and unknown or null names are logged as errors.
		/// </summary>
		protected override void OnStepPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			try
			{
				string propertyName;
				if ((propertyName = propertyChangedEventArgs.PropertyName) != null)
				{
					if (!(propertyName == "CanCancel"))
					{
						if (!(propertyName == "CurrentTask"))
						{
							if (!(propertyName == "Message"))
							{
								if (!(propertyName == "NumberOfErrors"))
								{
									if (!(propertyName == "NumberOfWarnings"))
									{
										if (!(propertyName == "ReportUrl"))
										{
											if (!(propertyName == "State"))
											{
												Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, string.Format("[InstallationQualification] Unhandled property: {0}", propertyChangedEventArgs.PropertyName));
											}
											else
											{
												// The loaded object's State is cast to a string and
												// stored in StateString, not in State.
												StateString = (string) StepInstance.State;
											}
										}
										else
										{
											ReportUrl = (Uri) StepInstance.ReportUrl;
										}
									}
									else
									{
										NumberOfWarnings = (int) StepInstance.NumberOfWarnings;
									}
								}
								else
								{
									NumberOfErrors = (int) StepInstance.NumberOfErrors;
								}
							}
						}
						else
						{
							CurrentTask = (string) StepInstance.CurrentTask;
						}
					}
					else
					{
						CanCancel = (bool) StepInstance.CanCancel;
					}
				}
				else
				{
					Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, string.Format("[InstallationQualification] Unhandled property: {0}", propertyChangedEventArgs.PropertyName));
				}
			}
			catch (Exception ex)
			{
				Logger.LogError("[InstallationQualification] Property changed error", ex);
			}
		}

		private string m_CurrentTask;

		private Uri m_ReportUrl;

		private int m_NumberOfWarnings;

		private int m_NumberOfErrors;

		private int m_Progress;
	}
}
