namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    /// <summary>
    /// Defines the modes of the object picker.
    /// </summary>
    public enum ObjectPickerMode
    {
        /// <summary>Open an object.</summary>
        Open = 0,

        /// <summary>Open a parent object.</summary>
        OpenParent = 1,

        /// <summary>Save an object.</summary>
        Save = 2,

        /// <summary>Save into a parent object.</summary>
        SaveParent = 3,
    }
}
