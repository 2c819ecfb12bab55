using System;
using System.Globalization;
using Dionex.Common.Controls.SpreadsheetControl;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;
using ValueType = Brimerel.Chromeleon.Sdk.Interfaces.Data.ValueType;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>
    /// One cell of a report template's sheet, read from and written to the sheet in the spreadsheet
    /// component. Rows and columns count from 1, as the sheet's LastRowIndex and LastColumnIndex do.
    /// </summary>
    internal class Cell : ICell
    {
        private readonly int m_RowIndex;
        private readonly int m_ColumnIndex;
        private readonly Sheet m_Sheet;

        public Cell(int rowIndex, int columnIndex, Sheet sheet)
        {
            m_RowIndex = rowIndex;
            m_ColumnIndex = columnIndex;
            m_Sheet = sheet;
        }

        private SpreadsheetCell SpreadsheetCell
        {
            get { return m_Sheet.Adaptee.Sheet.GetCell(m_RowIndex, m_ColumnIndex); }
        }

        public string Text
        {
            get { return SpreadsheetCell.Text; }
        }

        /// <summary>
        /// An error the cell's formula gave reads as null (its Text tells the error). Setting a value
        /// replaces the formula, keeps the number format and marks the sheet and the template changed.
        /// </summary>
        public object Value
        {
            get
            {
                var value = SpreadsheetCell.Value;
                return value is Exception ? null : value;
            }
            set
            {
                if (m_Sheet.IsProtected)
                {
                    throw new SdkException(string.Format(Resources.SheetIsProtected, m_Sheet.Name));
                }

                var cell = new SpreadsheetCell { NumberFormat = SpreadsheetCell.NumberFormat };
                // Numbers of any type are kept as double, as the spreadsheet keeps them.
                cell.Value = value == null || value is string || value is DateTime || value is bool
                    ? value
                    : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                m_Sheet.Adaptee.Sheet.SetCell(m_RowIndex, m_ColumnIndex, cell);
                m_Sheet.Adaptee.IsModified = true;
                m_Sheet.Adaptee.Parent.DataItem.ForceChanged();
            }
        }

        /// <summary>
        /// The kind of the cell's value, as the spreadsheet gives it.
        /// </summary>
        public ValueType ValueType
        {
            get { return (ValueType)SpreadsheetCell.ValueType; }
        }

        public string Formula
        {
            get
            {
                var cell = SpreadsheetCell;
                if (cell.Formula == null)
                {
                    return null;
                }

                return cell.IsReportFormula ? cell.Formula.TrimStart('=') : cell.Formula;
            }
        }

        public FormulaType FormulaType
        {
            get
            {
                var cell = SpreadsheetCell;
                if (cell.Formula == null)
                {
                    return FormulaType.None;
                }

                return cell.IsReportFormula ? FormulaType.ChromeleonFormula : FormulaType.ExcelFormula;
            }
        }

        /// <summary>
        /// The address in A1 notation: the column's letters, then the row.
        /// </summary>
        public string Address
        {
            get
            {
                string letters = string.Empty;
                for (int column = m_ColumnIndex; column > 0; column = (column - 1) / 26)
                {
                    letters = (char)('A' + (column - 1) % 26) + letters;
                }

                return letters + m_RowIndex.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
