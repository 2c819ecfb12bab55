namespace Brimerel.Bootstrapper.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The saved selection of one selectable item.
    /// </summary>
    [DataContract]
    internal sealed class SelectableItemState
    {
        [DataMember]
        internal string Id { get; set; }

        [DataMember]
        internal bool IsSelected { get; set; }
    }
}
