namespace Brimerel.Chromeleon.Sdk.Common
{
  /// <summary>
  /// Typed weak reference: lets the garbage collector take adapters that nobody holds.
  /// </summary>
  internal class WeakReference<T> where T : class
  {
    #region Fields

    private readonly System.WeakReference m_Reference;

    #endregion

    #region Constructors

    public WeakReference(T target)
    {
      m_Reference = new System.WeakReference(target);
    }

    #endregion

    #region Properties

    public bool IsAlive
    {
      get { return m_Reference.IsAlive; }
    }

    /// <summary>
    /// Null once the target has been collected.
    /// </summary>
    public T Target
    {
      get { return m_Reference.Target as T; }
    }

    #endregion
  }
}
