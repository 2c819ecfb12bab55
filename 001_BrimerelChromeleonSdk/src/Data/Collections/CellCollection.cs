using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
    /// <summary>
    /// Chromeleon implementation of ICelCollection.
    /// </summary>
    internal class CellCollection : ICellCollection
    {
        #region Private members

        /// <summary>
        /// Every cell handed out shares this sheet.
        /// </summary>
        private Sheet m_Sheet;

        #endregion // Private members

        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sheet"></param>
        public CellCollection(Sheet sheet)
        {
            m_Sheet = sheet;
        }

        #endregion // Construction

        #region ICellCollection implementation
        
        /// <summary>
        /// Gets the cell at row at index rowIndex and column at index columnIndex
        /// </summary>
        /// <param name="rowIndex">The index of the row for the cell.</param>
        /// <param name="columnIndex">The index of the column for the cell.</param>
        /// <returns>A cell for the given indices.</returns>
        public ICell this[int rowIndex, int columnIndex]
        {
            get
            {
                // A new Cell is built on every read and nothing is cached, so two reads of the
                // same indices give distinct objects. The indices are not checked here.
                return new Cell(rowIndex, columnIndex, m_Sheet);
            }
        }
        #endregion // ICellCollection implementation
    }
}
