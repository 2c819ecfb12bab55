/*
 * Adds the name of the item being applied to a progress bar. The name raises a change notification
 * only when it really differs, so bindings refresh once for each new item.
 */
namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    /// <summary>
    /// The progress of the item the engine is applying now.
    /// </summary>
    public sealed class PackageProgressItemViewModel : ProgressItemViewModel
    {
        private string m_CurrentItemName;

        public PackageProgressItemViewModel(CommonUiViewModel commonUiViewModel) : base(commonUiViewModel)
        {
        }

        public string CurrentItemName
        {
            get { return this.m_CurrentItemName; }
            set
            {
                // String != compares content, so setting the same name again raises no
                // notification.
                if (this.m_CurrentItemName != value)
                {
                    this.m_CurrentItemName = value;
                    this.OnPropertyChanged("CurrentItemName");
                }
            }
        }
    }
}
