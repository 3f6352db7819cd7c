// Stand-in for the Excel automation library (Microsoft.Office.Interop.Excel), handed on to ClosedXML;
// not the product's code.
using System;
using System.Globalization;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A block of cells of a worksheet. Rows and columns count from 1. Values come back as
    /// Excel gives them: null for an empty cell, double for a number, string, bool, and an int error
    /// code for an error; a block gives a 1-based <c>object[,]</c>.</summary>
    public class Range
    {
        private readonly Worksheet m_sheet;
        private readonly int m_firstRow;
        private readonly int m_firstColumn;
        private readonly int m_lastRow;
        private readonly int m_lastColumn;

        internal Range(Worksheet sheet, int row1, int column1, int row2, int column2)
        {
            m_sheet = sheet;
            m_firstRow = Math.Min(row1, row2);
            m_lastRow = Math.Max(row1, row2);
            m_firstColumn = Math.Min(column1, column2);
            m_lastColumn = Math.Max(column1, column2);
        }

        /// <summary>The cell at a row and column counted from 1 from this block's top left cell.</summary>
        public Range this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = m_firstRow + Convert.ToInt32(RowIndex, CultureInfo.InvariantCulture) - 1;
                int column = m_firstColumn + Convert.ToInt32(ColumnIndex, CultureInfo.InvariantCulture) - 1;
                if (row < 1 || row > XLHelper.MaxRowNumber || column < 1 || column > XLHelper.MaxColumnNumber)
                {
                    throw Application.Error("Cell (" + row + ", " + column + ") is outside the sheet.");
                }
                return new Range(m_sheet, row, column, row, column);
            }
        }

        /// <summary>The value of a cell, or a 1-based <c>object[,]</c> for a block; dates come back as
        /// double (their serial number). Setting takes one value for every cell, or a 2-D array laid
        /// from the top left cell (cells past its end get #N/A); "" and null empty a cell.</summary>
        public object Value2
        {
            get { return Read(true); }
            set { Write(value); }
        }

        /// <summary>As <see cref="Value2"/>, but dates come back as DateTime.</summary>
        public object Value
        {
            get { return Read(false); }
            set { Write(value); }
        }

        /// <summary>The values of the block as a 1-based <c>object[,]</c> (1 x 1 for one cell);
        /// RangeValueDataType is ignored.</summary>
        public object[,] get_Value(object RangeValueDataType)
        {
            return ReadBlock(false);
        }

        /// <summary>The fill of the cells.</summary>
        public Interior Interior
        {
            get { return new Interior(this); }
        }

        /// <summary>The font of the cells.</summary>
        public Font Font
        {
            get { return new Font(this); }
        }

        /// <summary>Sets the horizontal alignment of the cells (the stand-in knows xlHAlignLeft).</summary>
        public XlHAlign HorizontalAlignment
        {
            set
            {
                if (value != XlHAlign.xlHAlignLeft)
                {
                    throw Application.Error("Unknown horizontal alignment " + (int)value + ".");
                }
                SetStyle(style => style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left);
            }
        }

        /// <summary>Sets the vertical alignment of the cells (the stand-in knows xlVAlignCenter).</summary>
        public XlVAlign VerticalAlignment
        {
            set
            {
                if (value != XlVAlign.xlVAlignCenter)
                {
                    throw Application.Error("Unknown vertical alignment " + (int)value + ".");
                }
                SetStyle(style => style.Alignment.Vertical = XLAlignmentVerticalValues.Center);
            }
        }

        /// <summary>The whole columns that this block spans.</summary>
        public Range EntireColumn
        {
            get { return new Range(m_sheet, 1, m_firstColumn, XLHelper.MaxRowNumber, m_lastColumn); }
        }

        /// <summary>Sets the number format code of the cells ("@" is text).</summary>
        public string NumberFormat
        {
            set { SetStyle(style => style.NumberFormat.Format = value); }
        }

        /// <summary>Fits the width of whole columns to their content (<c>EntireColumn.AutoFit()</c>).</summary>
        public void AutoFit()
        {
            if (!IsEntireColumns)
            {
                throw Application.Error("AutoFit method of Range class failed");
            }
            m_sheet.Sheet.Columns(m_firstColumn, m_lastColumn).AdjustToContents();
            m_sheet.Changed();
        }

        private bool IsEntireColumns
        {
            get { return m_firstRow == 1 && m_lastRow == XLHelper.MaxRowNumber; }
        }

        internal void SetStyle(Action<IXLStyle> change)
        {
            if (IsEntireColumns)
            {
                change(m_sheet.Sheet.Columns(m_firstColumn, m_lastColumn).Style);
            }
            else
            {
                change(m_sheet.Sheet.Range(m_firstRow, m_firstColumn, m_lastRow, m_lastColumn).Style);
            }
            m_sheet.Changed();
        }

        private object Read(bool value2)
        {
            if (m_firstRow == m_lastRow && m_firstColumn == m_lastColumn)
            {
                return ToExcel(m_sheet.Sheet.Cell(m_firstRow, m_firstColumn).Value, value2);
            }
            return ReadBlock(value2);
        }

        private object[,] ReadBlock(bool value2)
        {
            int rows = m_lastRow - m_firstRow + 1;
            int columns = m_lastColumn - m_firstColumn + 1;
            object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { rows, columns }, new[] { 1, 1 });
            for (int row = 1; row <= rows; row++)
            {
                for (int column = 1; column <= columns; column++)
                {
                    XLCellValue value = m_sheet.Sheet.Cell(m_firstRow + row - 1, m_firstColumn + column - 1).Value;
                    values[row, column] = ToExcel(value, value2);
                }
            }
            return values;
        }

        private void Write(object value)
        {
            Array block = value as Array;
            if (block != null && block.Rank != 2)
            {
                throw Application.Error("Only a two-dimensional array can be put into a range.");
            }

            for (int row = m_firstRow; row <= m_lastRow; row++)
            {
                for (int column = m_firstColumn; column <= m_lastColumn; column++)
                {
                    XLCellValue cellValue;
                    if (block == null)
                    {
                        cellValue = ToCell(value);
                    }
                    else
                    {
                        int i = block.GetLowerBound(0) + row - m_firstRow;
                        int j = block.GetLowerBound(1) + column - m_firstColumn;
                        cellValue = (i <= block.GetUpperBound(0) && j <= block.GetUpperBound(1))
                            ? ToCell(block.GetValue(i, j))
                            : XLError.NoValueAvailable;
                    }
                    m_sheet.Sheet.Cell(row, column).Value = cellValue;
                }
            }
            m_sheet.Changed();
        }

        private static XLCellValue ToCell(object value)
        {
            if (value == null || value is DBNull || value is System.Reflection.Missing)
            {
                return Blank.Value;
            }
            if (value is string)
            {
                string text = (string)value;
                return text.Length == 0 ? (XLCellValue)Blank.Value : text;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            if (value is TimeSpan)
            {
                return (TimeSpan)value;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static object ToExcel(XLCellValue value, bool value2)
        {
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                    return value.GetNumber();
                case XLDataType.Text:
                    return value.GetText();
                case XLDataType.DateTime:
                    return value2 ? (object)value.GetDateTime().ToOADate() : value.GetDateTime();
                case XLDataType.TimeSpan:
                    return value.GetTimeSpan().TotalDays;
                default:
                    return ErrorCode(value.GetError());
            }
        }

        // Excel hands a cell error to automation as the int 0x800A0000 + its xlErr number.
        private static int ErrorCode(XLError error)
        {
            int number;
            switch (error)
            {
                case XLError.NullValue: number = 2000; break;
                case XLError.DivisionByZero: number = 2007; break;
                case XLError.IncompatibleValue: number = 2015; break;
                case XLError.CellReference: number = 2023; break;
                case XLError.NameNotRecognized: number = 2029; break;
                case XLError.NumberInvalid: number = 2036; break;
                default: number = 2042; break;
            }
            return unchecked((int)0x800A0000) + number;
        }
    }

    /// <summary>The fill of a range's cells.</summary>
    public class Interior
    {
        private readonly Range m_range;

        internal Interior(Range range)
        {
            m_range = range;
        }

        /// <summary>Sets the fill colour: a number in Excel's order 0xBBGGRR (int, double, ...), or a
        /// System.Drawing.Color, which COM hands to Excel as that number (OLE_COLOR).</summary>
        public object Color
        {
            set
            {
                XLColor color;
                if (value is System.Drawing.Color)
                {
                    System.Drawing.Color drawing = (System.Drawing.Color)value;
                    color = XLColor.FromArgb(drawing.R, drawing.G, drawing.B);
                }
                else
                {
                    int bgr = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    color = XLColor.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
                }
                m_range.SetStyle(style => style.Fill.BackgroundColor = color);
            }
        }
    }

    /// <summary>The font of a range's cells.</summary>
    public class Font
    {
        private readonly Range m_range;

        internal Font(Range range)
        {
            m_range = range;
        }

        /// <summary>Sets bold on or off.</summary>
        public object Bold
        {
            set
            {
                bool bold = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                m_range.SetStyle(style => style.Font.Bold = bold);
            }
        }
    }
}
