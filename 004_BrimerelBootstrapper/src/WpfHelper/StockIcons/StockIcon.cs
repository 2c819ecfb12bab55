/*
 * Turns a shell stock icon identifier and its options into a WPF BitmapSource through
 * SHGetStockIconInfo. Each read of Bitmap calls the shell again and always adds the Handle option,
 * so the shell returns an icon handle. That icon is copied into a bitmap, and the handle is
 * destroyed in a finally block, so it is released even if the conversion throws.
 */
namespace Brimerel.Bootstrapper.WpfHelper.StockIcons
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// A Windows stock icon as a WPF bitmap.
    /// </summary>
    public sealed class StockIcon
    {
        private readonly StockIconIdentifier m_Identifier;
        private readonly StockIconOptions m_Options;

        public StockIcon(StockIconIdentifier identifier, StockIconOptions options)
        {
            m_Identifier = identifier;
            m_Options = options;
        }

        /// <summary>
        /// Read from the shell on each access; the icon handle is freed once the bitmap is made.
        /// </summary>
        public BitmapSource Bitmap
        {
            get
            {
                // cbSize must hold the marshalled size of the struct before the call, because the
                // shell checks it against the layout it expects.
                var info = new SHSTOCKICONINFO { cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO)) };
                // A failing HRESULT throws here, before the try block, so DestroyIcon never runs
                // for a handle the shell did not return.
                Marshal.ThrowExceptionForHR(SHGetStockIconInfo(m_Identifier, m_Options | StockIconOptions.Handle, ref info));
                try
                {
                    return Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DestroyIcon(info.hIcon);
                }
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetStockIconInfo(StockIconIdentifier identifier, StockIconOptions flags, ref SHSTOCKICONINFO info);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysIconIndex;
            public int iIcon;
            /// <summary>
            /// The fixed buffer length must match the native struct, or the marshalled size and the
            /// field layout would not line up.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }
    }
}
