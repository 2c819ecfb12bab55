namespace Brimerel.Bootstrapper.WpfHelper.StockIcons
{
    using System;

    /// <summary>
    /// Flags that specify the icon to retrieve.
    /// </summary>
    [Flags]
    public enum StockIconOptions : uint
    {
        /// <summary>
        /// Specify to retrieve the small version of the icon, as in the small icon in a Windows Explorer
        /// list view. Default is the large icon, as on a desktop.
        /// </summary>
        Small = 0x000000001,

        /// <summary>
        /// Specify to retrieve the shell size version of the icon. The shell size is equal to the value
        /// retrieved by the GetSystemMetrics function using the SM_CXICON and SM_CYICON values.
        /// </summary>
        ShellSize = 0x000000004,

        /// <summary>
        /// Return a handle to the icon, in the memory of the Call/SendMessage API.
        /// </summary>
        Handle = 0x000000100,

        /// <summary>
        /// Return the system icon index value in the iSysImageIndex field of the SHSTOCKICONINFO structure.
        /// </summary>
        SystemIndex = 0x000004000,

        /// <summary>
        /// Add the link overlay to the file's icon.
        /// </summary>
        LinkOverlay = 0x000008000,

        /// <summary>
        /// Blend the icon with the system highlight color.
        /// </summary>
        Selected = 0x000010000
    }
}
