using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Reads one sheet of an Excel workbook (xls or xlsx) into a DataTable through NPOI, so no
    /// Office or ODBC driver is needed. A file that is no workbook throws.
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// The sheet to read, matched without regard to case. When empty or not found, the sheet at
        /// the index given to ImportExcel is read, and its name is written back here.
        /// </summary>
        public string tableName = "";

        /// <summary>
        /// The names of all sheets of the last workbook read, in workbook order.
        /// </summary>
        public List<string> SheetTableList = new List<string>();

        /// <summary>
        /// The number of data rows in the sheet read (the header row not counted).
        /// </summary>
        public int totalRows = 0;

        /// <summary>
        /// Returns up to maxRows data rows from data row startRow (0-based) on. Every value is the
        /// cell's displayed text, as Excel shows it. With isFirstRowColumn the first row names the
        /// columns; otherwise the columns take default names and the first row is data.
        /// </summary>
        public DataTable ImportExcel(string filePath, int sheetIndex, int startRow, int maxRows, bool isFirstRowColumn)
        {
            IWorkbook workbook;
            // ReadWrite sharing lets a workbook that Excel has open still be read.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                workbook = WorkbookFactory.Create(fs);
            }
            SheetTableList.Clear();
            ISheet sheet = null;
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                string name = workbook.GetSheetName(i);
                SheetTableList.Add(name);
                if (sheet == null && string.Equals(name, tableName, StringComparison.OrdinalIgnoreCase))
                    sheet = workbook.GetSheetAt(i);
            }
            if (sheet == null)
                sheet = workbook.GetSheetAt(sheetIndex);
            tableName = sheet.SheetName;

            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            DataTable dt = new DataTable(tableName);
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            int columns = header == null ? 0 : header.LastCellNum;
            for (int c = 0; c < columns; c++)
                dt.Columns.Add(isFirstRowColumn ? formatter.FormatCellValue(header.GetCell(c), evaluator) : null);

            int firstDataRow = sheet.FirstRowNum + (isFirstRowColumn ? 1 : 0);
            totalRows = header == null ? 0 : Math.Max(0, sheet.LastRowNum - firstDataRow + 1);
            for (int r = firstDataRow + startRow; r <= sheet.LastRowNum && r < firstDataRow + startRow + maxRows; r++)
            {
                IRow row = sheet.GetRow(r);
                DataRow newRow = dt.NewRow();
                for (int c = 0; c < columns; c++)
                    newRow[c] = row == null ? "" : formatter.FormatCellValue(row.GetCell(c), evaluator);
                dt.Rows.Add(newRow);
            }
            return dt;
        }
    }
}
