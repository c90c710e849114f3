// STAND-IN: Excel is a host program that is not available here. This assembly replaces the
// Microsoft.Office.Interop.Excel members that the report program calls, and reads the real
// workbook file (.xls or .xlsx) through the ExcelDataReader package.
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string path) => new Workbook(path);
    }

    public class Workbook
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        public Workbook(string path)
        {
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets.Add(new Worksheet(rows));
                } while (reader.NextResult());
            }
        }

        /// <summary>1-based, as in Excel.</summary>
        public Sheets Worksheets => new Sheets(sheets);

        public void Close() { }
    }

    public class Sheets
    {
        private readonly List<Worksheet> sheets;

        internal Sheets(List<Worksheet> list) { sheets = list; }

        public Worksheet this[int index] => sheets[index - 1];
    }

    public class Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        private readonly List<object[]> rows;

        internal Worksheet(List<object[]> data) { rows = data; }

        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns, true);
        public Range Rows => Cells;
        public Range Columns => new Range(this, 1, 1, MaxRows, MaxColumns, false);
        public Range Range => Cells;

        public Range get_Range(Range cell1, Range cell2) => Cells[cell1, cell2];

        /// <summary>A cell's value: a number as double, text as string, blank as null.</summary>
        internal object ValueAt(int row, int column)
        {
            if (row < 1 || row > rows.Count || column < 1 || column > rows[row - 1].Length)
                return null;
            object v = rows[row - 1][column - 1];
            if (v == null || v is DBNull || (v is string s && s.Length == 0))
                return null;
            if (v is int || v is long || v is float || v is decimal)
                return Convert.ToDouble(v);
            return v;
        }

        /// <summary>Rows of the block that starts at A1: up to the first row with no value.</summary>
        internal int RegionRows()
        {
            int n = 0;
            while (n < rows.Count && Array.Exists(rows[n], v => v != null && !(v is DBNull) && v.ToString().Length > 0))
                n++;
            return n;
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row1, column1, row2, column2;
        private readonly bool countRows;

        internal Range(Worksheet ws, int r1, int c1, int r2, int c2, bool byRows)
        {
            sheet = ws; row1 = r1; column1 = c1; row2 = r2; column2 = c2; countRows = byRows;
        }

        /// <summary>The cell at a 1-based row and column inside this range.</summary>
        public Range this[int row, int column]
        {
            get
            {
                int r = row1 + row - 1, c = column1 + column - 1;
                return new Range(sheet, r, c, r, c, true);
            }
        }

        /// <summary>The block from the first cell to the second.</summary>
        public Range this[Range cell1, Range cell2] =>
            new Range(sheet, Math.Min(cell1.row1, cell2.row1), Math.Min(cell1.column1, cell2.column1),
                Math.Max(cell1.row2, cell2.row2), Math.Max(cell1.column2, cell2.column2), true);

        public Range CurrentRegion => new Range(sheet, 1, 1, sheet.RegionRows(), column2, countRows);

        public Range EntireRow => new Range(sheet, row1, 1, row2, Worksheet.MaxColumns, true);

        /// <summary>Rows of a row range, columns of a column range.</summary>
        public int Count => countRows ? row2 - row1 + 1 : column2 - column1 + 1;

        /// <summary>One cell's value, or a 1-based two-dimensional array for a block.</summary>
        public dynamic Value
        {
            get
            {
                if (row1 == row2 && column1 == column2)
                    return sheet.ValueAt(row1, column1);
                object[,] block = (object[,])Array.CreateInstance(typeof(object),
                    new[] { row2 - row1 + 1, column2 - column1 + 1 }, new[] { 1, 1 });
                for (int r = row1; r <= row2; r++)
                    for (int c = column1; c <= column2; c++)
                        block[r - row1 + 1, c - column1 + 1] = sheet.ValueAt(r, c);
                return block;
            }
        }
    }
}
