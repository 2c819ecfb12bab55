namespace Brimerel.Bootstrapper.WpfHelper.StockIcons
{
    /// <summary>
    /// Identifies a Windows stock icon.
    /// </summary>
    public enum StockIconIdentifier : uint
    {
        /// <summary>
        /// Document (blank page), no associated program.
        /// </summary>
        DocumentNotAssociated = 0,

        /// <summary>
        /// Document (blank page), associated program.
        /// </summary>
        DocumentAssociated = 1,

        /// <summary>
        /// Generic application with no custom icon.
        /// </summary>
        Application = 2,

        /// <summary>
        /// Folder (closed).
        /// </summary>
        Folder = 3,

        /// <summary>
        /// Folder (open).
        /// </summary>
        FolderOpen = 4,

        /// <summary>
        /// 5.25" floppy disk drive.
        /// </summary>
        Drive525 = 5,

        /// <summary>
        /// 3.5" floppy disk drive.
        /// </summary>
        Drive35 = 6,

        /// <summary>
        /// Removable drive.
        /// </summary>
        DriveRemove = 7,

        /// <summary>
        /// Fixed drive (hard disk).
        /// </summary>
        DriveFixed = 8,

        /// <summary>
        /// Network drive.
        /// </summary>
        DriveNetwork = 9,

        /// <summary>
        /// Disconnected network drive.
        /// </summary>
        DriveNetworkDisabled = 10,

        /// <summary>
        /// CD drive.
        /// </summary>
        DriveCD = 11,

        /// <summary>
        /// RAM disk drive.
        /// </summary>
        DriveRAM = 12,

        /// <summary>
        /// World (Internet).
        /// </summary>
        World = 13,

        /// <summary>
        /// Network server.
        /// </summary>
        Server = 15,

        /// <summary>
        /// Printer.
        /// </summary>
        Printer = 16,

        /// <summary>
        /// My Network Places.
        /// </summary>
        MyNetwork = 17,

        /// <summary>
        /// Find.
        /// </summary>
        Find = 22,

        /// <summary>
        /// Help.
        /// </summary>
        Help = 23,

        /// <summary>
        /// Overlay for shared items.
        /// </summary>
        Share = 28,

        /// <summary>
        /// Overlay for shortcuts to items.
        /// </summary>
        Link = 29,

        /// <summary>
        /// Overlay for slow items.
        /// </summary>
        SlowFile = 30,

        /// <summary>
        /// Empty recycle bin.
        /// </summary>
        Recycler = 31,

        /// <summary>
        /// Full recycle bin.
        /// </summary>
        RecyclerFull = 32,

        /// <summary>
        /// Audio CD media.
        /// </summary>
        MediaCDAudio = 40,

        /// <summary>
        /// Security lock.
        /// </summary>
        Lock = 47,

        /// <summary>
        /// A grouping of icons. Not used.
        /// </summary>
        AutoList = 49,

        /// <summary>
        /// Network printer.
        /// </summary>
        PrinterNet = 50,

        /// <summary>
        /// Server share.
        /// </summary>
        ServerShare = 51,

        /// <summary>
        /// Fax printer.
        /// </summary>
        PrinterFax = 52,

        /// <summary>
        /// Networked fax printer.
        /// </summary>
        PrinterFaxNet = 53,

        /// <summary>
        /// Print to file.
        /// </summary>
        PrinterFile = 54,

        /// <summary>
        /// Stack of entire pages.
        /// </summary>
        Stack = 55,

        /// <summary>
        /// Super Video CD (SVCD) media.
        /// </summary>
        MediaSVCD = 56,

        /// <summary>
        /// A folder that contains only subfolders as child items.
        /// </summary>
        StuffedFolder = 57,

        /// <summary>
        /// Unknown drive type.
        /// </summary>
        DriveUnknown = 58,

        /// <summary>
        /// DVD drive.
        /// </summary>
        DriveDVD = 59,

        /// <summary>
        /// DVD media.
        /// </summary>
        MediaDVD = 60,

        /// <summary>
        /// DVD-RAM media.
        /// </summary>
        MediaDVDRAM = 61,

        /// <summary>
        /// DVD-RW media.
        /// </summary>
        MediaDVDRW = 62,

        /// <summary>
        /// DVD-R media.
        /// </summary>
        MediaDVDR = 63,

        /// <summary>
        /// DVD-ROM media.
        /// </summary>
        MediaDVDROM = 64,

        /// <summary>
        /// CD+ (enhanced audio CD) media.
        /// </summary>
        MediaCDAudioPlus = 65,

        /// <summary>
        /// CD-RW media.
        /// </summary>
        MediaCDRW = 66,

        /// <summary>
        /// CD-R media.
        /// </summary>
        MediaCDR = 67,

        /// <summary>
        /// A writable CD in the process of being burned.
        /// </summary>
        MediaCDBurn = 68,

        /// <summary>
        /// Empty Blank CD media.
        /// </summary>
        MediaBlankCD = 69,

        /// <summary>
        /// CD-ROM media.
        /// </summary>
        MediaCDROM = 70,

        /// <summary>
        /// A folder that contains only audio files.
        /// </summary>
        AudioFiles = 71,

        /// <summary>
        /// A folder that contains only image files.
        /// </summary>
        ImageFiles = 72,

        /// <summary>
        /// A folder that contains only video files.
        /// </summary>
        VideoFiles = 73,

        /// <summary>
        /// A folder that contains mixed file types.
        /// </summary>
        MixedFiles = 74,

        /// <summary>
        /// Web folder with.
        /// </summary>
        FolderBack = 75,

        /// <summary>
        /// Web folder with front page.
        /// </summary>
        FolderFront = 76,

        /// <summary>
        /// Security shield. Use for UAC prompts only.
        /// </summary>
        Shield = 77,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning = 78,

        /// <summary>
        /// Information.
        /// </summary>
        Info = 79,

        /// <summary>
        /// Error.
        /// </summary>
        Error = 80,

        /// <summary>
        /// Key / Secure.
        /// </summary>
        Key = 81,

        /// <summary>
        /// Software.
        /// </summary>
        Software = 82,

        /// <summary>
        /// Rename.
        /// </summary>
        Rename = 83,

        /// <summary>
        /// Delete.
        /// </summary>
        Delete = 84,

        /// <summary>
        /// Audio DVD media.
        /// </summary>
        MediaAudioDVD = 85,

        /// <summary>
        /// Movie DVD media.
        /// </summary>
        MediaMovieDVD = 86,

        /// <summary>
        /// Enhanced CD media.
        /// </summary>
        MediaEnhancedCD = 87,

        /// <summary>
        /// Enhanced DVD media.
        /// </summary>
        MediaEnhancedDVD = 88,

        /// <summary>
        /// HD-DVD Media.
        /// </summary>
        MediaHDDVD = 89,

        /// <summary>
        /// BluRay media.
        /// </summary>
        MediaBluRay = 90,

        /// <summary>
        /// Video CD media.
        /// </summary>
        MediaVCD = 91,

        /// <summary>
        /// DVD+R media.
        /// </summary>
        MediaDVDPlusR = 92,

        /// <summary>
        /// DVD+RW media.
        /// </summary>
        MediaDVDPlusRW = 93,

        /// <summary>
        /// A desktop computer.
        /// </summary>
        DesktopPC = 94,

        /// <summary>
        /// A mobile computer (laptop).
        /// </summary>
        MobilePC = 95,

        /// <summary>
        /// Users.
        /// </summary>
        Users = 96,

        /// <summary>
        /// Smart Media.
        /// </summary>
        MediaSmartMedia = 97,

        /// <summary>
        /// CompactFlash.
        /// </summary>
        MediaCompactFlash = 98,

        /// <summary>
        /// A cell phone.
        /// </summary>
        DeviceCellPhone = 99,

        /// <summary>
        /// A camera.
        /// </summary>
        DeviceCamera = 100,

        /// <summary>
        /// A video camera.
        /// </summary>
        DeviceVideoCamera = 101,

        /// <summary>
        /// An audio player.
        /// </summary>
        DeviceAudioPlayer = 102,

        /// <summary>
        /// Connect to network.
        /// </summary>
        NetworkConnect = 103,

        /// <summary>
        /// Internet.
        /// </summary>
        Internet = 104,

        /// <summary>
        /// ZIP file.
        /// </summary>
        ZipFile = 105,

        /// <summary>
        /// Settings.
        /// </summary>
        Settings = 106
    }
}
