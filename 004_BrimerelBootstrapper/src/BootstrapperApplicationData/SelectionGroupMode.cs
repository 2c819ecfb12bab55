namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  /// <summary>
  /// How the items of a selection group are chosen: any number of them, or exactly one.
  /// </summary>
  public enum SelectionGroupMode
  {
    None,

    CheckBox,

    RadioButton
  }
}
