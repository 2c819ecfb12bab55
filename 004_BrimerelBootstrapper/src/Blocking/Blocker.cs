using System.Linq;
using System.Windows;

using static ChromeleonBa;

using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Bootstrapper.Blocking
{
    /// <summary>
    /// A blocker represents an issue which should stop the bootstrapper from continuing
    /// </summary>
    internal class Blocker : IBlocker
    {
        /// <summary>
        /// C'tor for a <see cref="Blocker"/> object
        /// </summary>
        /// <param name="displayText">The text to display</param>
        internal Blocker( BlockerSeverity severity, string displayText, bool userResolvable = false )
        {
            Severity = severity;
            // Only warnings can be user resolvable; the flag is dropped for any other severity.
            IsUserResolvable = BlockerSeverity.Warning != severity ? false : userResolvable;
            // A null display text is stored as empty, so it never reads as null.
            DisplayText = string.IsNullOrEmpty( displayText ) ? string.Empty : displayText;
        }

        public override string ToString()
        {
            return "[Blocker] Severity: " + Severity + ( Severity == BlockerSeverity.Warning ? ", IsUserResolvable: " + IsUserResolvable : string.Empty ) + ", DisplayText: " + DisplayText;
        }

        public string DisplayText { get; private set; }
        /// <summary>
        /// Every severity except Fatal can be ignored.
        /// </summary>
        public bool IsIgnorable { get { return ( Severity != BlockerSeverity.Fatal ); } }
        public bool IsUserResolvable { get; private set; }
        public BlockerSeverity Severity { get; private set; }
    }
}
