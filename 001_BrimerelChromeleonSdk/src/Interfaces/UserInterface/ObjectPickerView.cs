namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    /// <summary>
    /// Defines the views of the object picker.
    /// </summary>
    public enum ObjectPickerView
    {
        /// <summary>List view.</summary>
        List = 0,

        /// <summary>Details view.</summary>
        Details = 1,

        /// <summary>Thumbnails view.</summary>
        Thumbnails = 2,
    }
}
