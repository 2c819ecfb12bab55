/*
 * Holds the bindable state of one progress bar: its text, whether it is indeterminate, and a
 * fraction between 0 and 1. Each setter stores the new value and raises PropertyChanged only when
 * the value differs, so repeated equal updates do not refresh the view. The shared
 * CommonUiViewModel is held only through a WeakReference, so this item does not keep it alive.
 * Subclasses reach it through the protected property, which returns null once it has been
 * collected.
 */
namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    using System;
    using WpfHelper.Mvvm;

    /// <summary>
    /// One progress bar with its description.
    /// </summary>
    public class ProgressItemViewModel : ViewModel
    {
        private string m_Description;
        private bool m_IsIndeterminate;
        private double m_ProgressValue;
        private readonly WeakReference m_CommonUiViewModel;

        public ProgressItemViewModel(CommonUiViewModel commonUiViewModel)
        {
            this.m_CommonUiViewModel = new WeakReference(commonUiViewModel);
        }

        public string Description
        {
            get { return this.m_Description; }
            set
            {
                if (this.m_Description != value)
                {
                    this.m_Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public bool IsIndeterminate
        {
            get { return this.m_IsIndeterminate; }
            set
            {
                if (this.m_IsIndeterminate != value)
                {
                    this.m_IsIndeterminate = value;
                    this.OnPropertyChanged("IsIndeterminate");
                }
            }
        }

        /// <summary>
        /// From 0 to 1.
        /// </summary>
        public double ProgressValue
        {
            get { return this.m_ProgressValue; }
            set
            {
                // Exact double comparison: any change, even 0.5 to 0.5000001, raises a
                // notification.
                if (this.m_ProgressValue != value)
                {
                    this.m_ProgressValue = value;
                    this.OnPropertyChanged("ProgressValue");
                }
            }
        }

        protected CommonUiViewModel CommonUiViewModel
        {
            get { return this.m_CommonUiViewModel.Target as CommonUiViewModel; }
        }
    }
}
