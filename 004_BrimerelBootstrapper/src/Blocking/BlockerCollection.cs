/*
 * Collects blockers into one list per severity, logs each one as it is added, and answers
 * questions about which kinds are present. Whether Critical and Error blockers count as errors
 * depends on Burn state read through AreBlockersIgnorable, so HasErrors and
 * HasUserResolvableBlockers can change with no add or removal. Enumeration walks the severities in
 * enum order and flattens their lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Bootstrapper.Interfaces;
using static ChromeleonBa;


namespace Brimerel.Bootstrapper.Blocking
{
    internal class BlockerCollection : IBlockerCollection
    {
        /// <summary>
        /// One list per severity, so indexing by any of these five never throws.
        /// </summary>
        private readonly Dictionary<BlockerSeverity, List<IBlocker>> m_Blockers = new Dictionary<BlockerSeverity, List<IBlocker>>
        {
            {BlockerSeverity.Critical, new List<IBlocker>()},
            {BlockerSeverity.Error, new List<IBlocker>()},
            {BlockerSeverity.Fatal, new List<IBlocker>()},
            {BlockerSeverity.Information, new List<IBlocker>()},
            {BlockerSeverity.Warning, new List<IBlocker>()}
        };

        /// <summary>
        /// Blockers are ignored when the extra command line asks for it, when running as a related
        /// bundle, or when the planned action is Uninstall.
        /// </summary>
        public bool AreBlockersIgnorable { get { return ( Burn.AdditionalCommandLine.IgnoreBlockers || Burn.IsRunAsRelatedBundle || ( Burn.PlanAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall ) ); } }
        private Dictionary<BlockerSeverity, List<IBlocker>> Blockers { get { return this.m_Blockers; } }
        public bool HasBlockers { get { return ( HasFatalErrors || HasErrors || HasInformation || HasWarnings ); } }
        /// <summary>
        /// Fatal blockers always count as errors; Critical and Error blockers count only when
        /// blockers are not being ignored.
        /// </summary>
        public bool HasErrors { get { return ( HasFatalErrors || ( !AreBlockersIgnorable && ( HasBlockersOf( BlockerSeverity.Critical ) || HasBlockersOf( BlockerSeverity.Error ) ) ) ); } }
        public bool HasFatalErrors { get { return HasBlockersOf( BlockerSeverity.Fatal ); } }
        public bool HasInformation { get { return HasBlockersOf( BlockerSeverity.Information ); } }
        public bool HasWarnings { get { return HasBlockersOf( BlockerSeverity.Warning ); } }
        /// <summary>
        /// With no errors, true if any blocker in any severity list is user resolvable; blockers
        /// built by Create keep that flag only at Warning severity.
        /// </summary>
        public bool HasUserResolvableBlockers { get { return ( !HasErrors ? this.Any( item => item.IsUserResolvable ) : false ); } }


        public void Add( IBlocker blocker )
        {
            // Null blockers are skipped without logging.
            if ( null != blocker )
            {
                // A severity outside the five seeded keys would make this indexer throw
                // KeyNotFoundException.
                Blockers[ blocker.Severity ].Add( blocker );

                Logger.Log( Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, blocker.ToString() );
            }
        }


        public void RemoveIgnorableBlockers()
        {
            foreach ( var blockerList in Blockers )
            {
                // A list is cleared whole once any entry is ignorable, so its other entries go
                // too; Blocker marks every non-Fatal severity ignorable.
                if ( blockerList.Value.Any( item => ( null != item && item.IsIgnorable ) ) )
                {
                    // Need to clear the list in order to remove the blockers
                    blockerList.Value.Clear();
                }
            }
        }


        public IBlocker Create( BlockerSeverity severity, string displayText, bool isUserResolvable = false )
        {
            return ( new Blocker( severity, displayText, isUserResolvable ) );
        }


        public IEnumerator<IBlocker> GetEnumerator()
        {
            // Ordering by key follows the enum's underlying values, not the dictionary's insertion
            // order.
            return ( Blockers.OrderBy( item => item.Key ).SelectMany( item => item.Value ).GetEnumerator() );
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return ( GetEnumerator() );
        }


        private bool HasBlockersOf( BlockerSeverity severity )
        {
            // The ContainsKey guard makes an unseeded severity report false instead of throwing.
            return ( Blockers.ContainsKey( severity ) && Blockers[ severity ].Any() );
        }
    }
}
