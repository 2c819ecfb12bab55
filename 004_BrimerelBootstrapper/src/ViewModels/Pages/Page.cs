namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Enumeration of pages in the order of navigation.
    /// </summary>
    internal enum Page
    { 
        /// <summary>
        /// Undefined is zero, the default value. Later members use implicit numbering, so inserting
        /// one shifts every value after it.
        /// </summary>
        Undefined = 0,

        CancelPrompt,

        RebootPrompt,

        Blocked,

        Preparation,

        Welcome,

        Maintenance,

        Customize,

        FilesInUse,

        ResolveSource,

        Progress,

        Configuration,

        InstallationQualification,

        Finished
    }
}
