namespace Brimerel.Chromeleon.Sdk.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Brimerel.Chromeleon.Sdk.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CurrentScopeMissing
        {
            get { return ResourceManager.GetString("CurrentScopeMissing", resourceCulture); }
        }

        internal static string InternalError
        {
            get { return ResourceManager.GetString("InternalError", resourceCulture); }
        }

        internal static string InvalidChromeleonRegistry
        {
            get { return ResourceManager.GetString("InvalidChromeleonRegistry", resourceCulture); }
        }

        internal static string LoggingInitializationFailed
        {
            get { return ResourceManager.GetString("LoggingInitializationFailed", resourceCulture); }
        }

        internal static string MultipleScopes
        {
            get { return ResourceManager.GetString("MultipleScopes", resourceCulture); }
        }

        internal static string WrongArchitecture
        {
            get { return ResourceManager.GetString("WrongArchitecture", resourceCulture); }
        }
    }
}
