/*
 * A selection group read from the manifest, with a case-insensitively parsed mode and a yes flag
 * for hiding it.
 */
using System;
using System.Xml.Serialization;

using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  public sealed class ManifestSelectionGroup {
    [XmlAttribute]
    public string Id { get; set; }

    [XmlAttribute]
    public string DisplayName { get; set; }

    [XmlAttribute]
    public string Description { get; set; }

    [XmlAttribute("Mode")]
    public string RawMode { get; set; }

    [XmlAttribute("Hidden")]
    public string RawHidden { get; set; }

    [XmlIgnore]
    internal SelectionGroupMode Mode
    {
      get
      {
        try
        {
          // A missing or unrecognised Mode is logged and gives SelectionGroupMode.None. The log
          // line starts with the raw mode rather than the group Id.
          return (SelectionGroupMode)Enum.Parse(typeof(SelectionGroupMode), RawMode, true);
        }
        catch (Exception exception)
        {
          ChromeleonBa.Logger.LogError(string.Format("{0}: Invalid selection group mode in manifest", RawMode), exception);
          return SelectionGroupMode.None;
        }
      }
    }

    [XmlIgnore]
    internal bool IsHidden
    {
      get { return RawHidden.IsYes(); }
    }
  }
}
