// Stand-in for Microsoft Excel's COM server ("Excel.Application"), which does not exist on this
// machine. ExcelWrapper creates Excel through Microsoft.VisualBasic's CreateObject: on Windows that
// starts real Excel, here it makes ExcelApplication, whose ProgId fits. The workbook is read and
// written for real, on the .xlsx file itself, through ClosedXML. Only the members that the program
// calls are here; the vtable gap methods are empty.
using System.Collections;
using System.Runtime.InteropServices;
using ClosedXML.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    [ComVisible(true)]
    [ProgId("Excel.Application")]
    public class ExcelApplication : Excel.Application
    {
        private readonly ExcelWorkbooks workbooks = new ExcelWorkbooks();

        public void _VtblGap1_45() { }
        public void _VtblGap2_24() { }
        public void _VtblGap3_151() { }
        public void _VtblGap4_51() { }

        public Excel.Workbooks Workbooks => workbooks;

        public string Caption { get; set; } = "Excel";

        public bool Visible { get; set; }

        public void Quit() => workbooks.CloseAll();
    }

    public class ExcelWorkbooks : Excel.Workbooks
    {
        private readonly List<ExcelWorkbook> open = new List<ExcelWorkbook>();

        public void _VtblGap1_12() { }

        public Excel.Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            var workbook = new ExcelWorkbook(Filename, closed => open.Remove(closed));
            open.Add(workbook);
            return workbook;
        }

        public IEnumerator GetEnumerator() => open.ToList().GetEnumerator();

        internal void CloseAll()
        {
            foreach (var workbook in open.ToList())
            {
                workbook.Close(false, Type.Missing, Type.Missing);
            }
        }
    }

    public class ExcelWorkbook : Excel.Workbook
    {
        private readonly string path;
        private readonly Action<ExcelWorkbook> onClose;
        private XLWorkbook? workbook;

        public ExcelWorkbook(string path, Action<ExcelWorkbook> onClose)
        {
            this.path = Path.GetFullPath(path);
            this.onClose = onClose;
            // The file is read into memory and let go. ClosedXML reads that copy again when saving,
            // so it stays open with the workbook.
            var copy = new MemoryStream();
            using (var stream = new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.CopyTo(copy);
            }
            workbook = new XLWorkbook(copy);
            ReadOnly = !CanWrite(this.path);
        }

        private static bool CanWrite(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)) { }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void _VtblGap1_20() { }
        public void _VtblGap2_63() { }
        public void _VtblGap3_10() { }
        public void _VtblGap4_9() { }

        public bool ReadOnly { get; }

        public void Save() => workbook!.SaveAs(path);

        public Excel.Sheets Sheets => new ExcelSheets(workbook!.Worksheets.Select(sheet => new ExcelWorksheet(sheet)).ToList());

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is true) Save();
            workbook?.Dispose();
            workbook = null;
            onClose(this);
        }
    }

    public class ExcelSheets : Excel.Sheets
    {
        private readonly List<ExcelWorksheet> sheets;

        public ExcelSheets(List<ExcelWorksheet> sheets)
        {
            this.sheets = sheets;
        }

        public void _VtblGap1_10() { }

        public IEnumerator GetEnumerator() => sheets.GetEnumerator();
    }

    public class ExcelWorksheet : Excel.Worksheet
    {
        private readonly IXLWorksheet sheet;

        public ExcelWorksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public void _VtblGap1_11() { }
        public void _VtblGap2_32() { }

        public string Name
        {
            get => sheet.Name;
            set => sheet.Name = value;
        }

        public Excel.Range Cells => new ExcelRange(sheet, 1, 1);
    }

    /// <summary>
    /// A range given by its top-left cell. As in Excel, [row, column] counts from that cell, and Text
    /// and Value are those of that cell.
    /// </summary>
    public class ExcelRange : Excel.Range
    {
        private readonly IXLWorksheet sheet;
        private readonly int row;
        private readonly int column;

        public ExcelRange(IXLWorksheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get => new ExcelRange(sheet, row + Convert.ToInt32(RowIndex) - 1, column + Convert.ToInt32(ColumnIndex) - 1);
            set => ((ExcelRange)this[RowIndex, ColumnIndex]).Value = value;
        }

        private IXLCell Cell => sheet.Cell(row, column);

        /// <summary>The cell's text as it is displayed, with its number format applied.</summary>
        public object Text => Cell.GetFormattedString();

        public object? Value
        {
            get
            {
                XLCellValue value = Cell.Value;
                switch (value.Type)
                {
                    case XLDataType.Blank: return null;
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.Number: return value.GetNumber();
                    case XLDataType.DateTime: return value.GetDateTime();
                    default: return value.ToString();
                }
            }
            set => Cell.Value = XLCellValue.FromObject(value, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
