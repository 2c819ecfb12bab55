using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    /// <summary>
    /// A class representing the entire client instrument link symbol tree.
    /// </summary>
    internal class ClientSymbols
    {
        #region Member variables

        /// <summary>
        /// The symbol cache to speed up internal operations.
        /// </summary>
        private ItemCache<CmSymbols.ISymbol, ISymbol> m_SymbolCache;

        /// <summary>
        /// Store the CM SymbolTable object.
        /// </summary>
        private CmSymbols.ISymbolTable m_CmSymbolTable;

        /// <summary>
        /// Store the flag whether service level symbols are included.
        /// </summary>
        private bool m_ShowServiceLevelSymbols;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSymbols"/> class.
        /// </summary>
        /// <param name="cmSymbolTable">The low-level CM SDK symbol table.</param>
        public ClientSymbols(CmSymbols.ISymbolTable cmSymbolTable)
        {
            // The table is assigned first because the setter creates the symbol cache that
            // GetSymbolAdapter depends on.
            CmSymbolTable = cmSymbolTable;
            m_ShowServiceLevelSymbols = true;
            // The filter has to exist before any lookup runs, since GetSymbolAdapter calls it
            // without checking for null.
            UpdateSymbolFilter();
        }

        #endregion Constructor

        #region Public properties.

        /// <summary>
        /// Gets or sets the CM symbol table.
        /// </summary>
        /// <value>The CM symbol table.</value>
        public CmSymbols.ISymbolTable CmSymbolTable
        {
            get
            {
                return m_CmSymbolTable;
            }

            set
            {
                // Assigning the same table keeps the cache. A different table starts a fresh cache
                // so that adapters for the old tree are not handed out again.
                if (m_CmSymbolTable != value)
                {
                    m_SymbolCache = new ItemCache<CmSymbols.ISymbol, ISymbol>();
                    m_CmSymbolTable = value;
                }
            }
        }

        /// <summary>
        /// Gets the root symbol.
        /// </summary>
        /// <value>The root symbol.</value>
        public ISymbol RootSymbol
        {
            get
            {
                return GetSymbolAdapter(m_CmSymbolTable);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show service level symbols.
        /// </summary>
        /// <value><see langword="true" /> to show service level symbol, <see langword="false" /> otherwise.</value>
        public bool ShowServiceLevelSymbols
        {
            get
            {
                return m_ShowServiceLevelSymbols;
            }

            set
            {
                if (m_ShowServiceLevelSymbols != value)
                {
                    m_ShowServiceLevelSymbols = value;
                    // Only the filter changes, and the cache is kept. Cached adapters still pass
                    // through the new filter first, because the filter runs before the cache
                    // lookup.
                    UpdateSymbolFilter();
                }
            }
        }

        #endregion Public properties.

        #region Private properties

        /// <summary>
        /// Updates the symbol filter function.
        /// </summary>
        private void UpdateSymbolFilter()
        {
            if (m_ShowServiceLevelSymbols)
            {
                // With service-level symbols shown, only audit levels at or below -128 are hidden.
                // For example, a symbol at -100 is visible.
                SymbolFilter = symbol => (int)symbol.AuditLevel > -128;
                return;
            }

            // Hide service level symbols
            SymbolFilter = symbol => (int)symbol.AuditLevel > -64;
        }

        /// <summary>
        /// Gets or sets the symbol filter.
        /// </summary>
        /// <value>The symbol filter.</value>
        private Func<CmSymbols.ISymbol, bool> SymbolFilter { get; set; }

        #endregion Private properties

        #region Public methods.

        /// <summary>
        /// Gets the symbol adapter.
        /// </summary>
        /// <param name="cmSymbol">The CM adaptee to use.</param>
        /// <returns>The symbol adapter.</returns>
        public ISymbol GetSymbolAdapter(CmSymbols.ISymbol cmSymbol)
        {
            if (cmSymbol == null)
            {
                return null;
            }

            // A filtered symbol is treated like a missing one, and callers receive null.
            if (!SymbolFilter(cmSymbol))
            {
                return null;
            }

            // Use the item cache since the symbol could have been mounted more then once
            return m_SymbolCache.GetOrCreateItem(cmSymbol, () => SymbolFactory.CreateSymbol(this, cmSymbol));
        }

        /// <summary>
        /// Get CM symbol typed adapter.
        /// </summary>
        /// <typeparam name="T">The type to cast to.</typeparam>
        /// <param name="cmSymbol">The CM adaptee to use.</param>
        /// <returns>The symbol adapter of the specified type.</returns>
        public T GetSymbolAdapter<T>(CmSymbols.ISymbol cmSymbol) where T : class, ISymbol
        {
            var symbol = GetSymbolAdapter(cmSymbol);
            // A symbol whose adapter is not a T gives null rather than an exception.
            return symbol as T;
        }

        /// <summary>
        /// Gets the CM symbol adaptee.
        /// </summary>
        /// <param name="cmSymbol">The adapter.</param>
        /// <returns>The CM adaptee.</returns>
        public CmSymbols.ISymbol GetSymbolAdaptee(ISymbol cmSymbol)
        {
            if (cmSymbol == null)
            {
                return null;
            }

            // Only adapters deriving from Symbol carry an adaptee.
            var symbol = cmSymbol as Symbol;
            return symbol.Adaptee;
        }

        /// <summary>
        /// Gets the CM symbol adaptee.
        /// </summary>
        /// <typeparam name="T">The type to cast to.</typeparam>
        /// <param name="cmSymbol">The adapter.</param>
        /// <returns>The CM adaptee.</returns>
        public T GetSymbolAdaptee<T>(ISymbol cmSymbol) where T : class, CmSymbols.ISymbol
        {
            return GetSymbolAdaptee(cmSymbol) as T;
        }

        #endregion Public methods.
    }
}
