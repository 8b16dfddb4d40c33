// Replacement for the parts of Syncfusion.XlsIO that the component calls, which is not served here.
// Workbooks are kept in memory and written through NPOI: Excel 97-2003 (.xls) or .xlsx, as the workbook's Version names.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Windows.Storage;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion { Excel97to2003, Excel2016 }

    public enum ExcelSaveType { SaveAsXLS }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }
        Workbooks Workbooks { get; }
    }

    public interface IWorkbook
    {
        ExcelVersion Version { get; set; }
        Worksheets Worksheets { get; }
        Task<bool> SaveAsAsync(StorageFile file, ExcelSaveType saveType = ExcelSaveType.SaveAsXLS);
    }

    public interface IWorksheet
    {
        Range Range { get; }
        void AutofitColumn(int column);
        void InsertRow(int rowIndex, int rowCount);
        void InsertColumn(int columnIndex, int columnCount);
    }

    public sealed class ExcelEngine
    {
        public IApplication Excel { get; } = new Application();

        private sealed class Application : IApplication
        {
            public Application()
            {
                Workbooks = new Workbooks(this);
            }

            public ExcelVersion DefaultVersion { get; set; }
            public Workbooks Workbooks { get; }
        }
    }

    public sealed class Workbooks
    {
        private readonly IApplication application;

        internal Workbooks(IApplication application)
        {
            this.application = application;
        }

        public IWorkbook Create() => new Workbook { Version = application.DefaultVersion };
    }

    public sealed class Worksheets
    {
        internal readonly List<Worksheet> Sheets = new List<Worksheet> { new Worksheet() };

        public IWorksheet this[int index] => Sheets[index];

        public IWorksheet Create()
        {
            Sheets.Add(new Worksheet());
            return Sheets[Sheets.Count - 1];
        }
    }

    internal sealed class Workbook : IWorkbook
    {
        public ExcelVersion Version { get; set; }
        public Worksheets Worksheets { get; } = new Worksheets();

        public Task<bool> SaveAsAsync(StorageFile file, ExcelSaveType saveType)
        {
            return Task.Run(() =>
            {
                NPOI.SS.UserModel.IWorkbook book = Version == ExcelVersion.Excel97to2003 ? new HSSFWorkbook() : new XSSFWorkbook();
                foreach (Worksheet worksheet in Worksheets.Sheets)
                {
                    worksheet.WriteTo(book.CreateSheet("Sheet" + (book.NumberOfSheets + 1)));
                }

                using (var stream = new FileStream(file.Path, FileMode.Create))
                {
                    book.Write(stream);
                }
                return true;
            });
        }
    }

    // Cells and autofitted columns, keyed 0-based as NPOI counts them.
    internal sealed class Worksheet : IWorksheet
    {
        internal Dictionary<(int Row, int Column), object> Cells = new Dictionary<(int Row, int Column), object>();
        private HashSet<int> autofitColumns = new HashSet<int>();

        public Range Range => new Range(this, null);

        public void AutofitColumn(int column) => autofitColumns.Add(column - 1);

        public void InsertRow(int rowIndex, int rowCount)
        {
            Cells = Cells.ToDictionary(cell => cell.Key.Row >= rowIndex - 1 ? (cell.Key.Row + rowCount, cell.Key.Column) : cell.Key, cell => cell.Value);
        }

        public void InsertColumn(int columnIndex, int columnCount)
        {
            Cells = Cells.ToDictionary(cell => cell.Key.Column >= columnIndex - 1 ? (cell.Key.Row, cell.Key.Column + columnCount) : cell.Key, cell => cell.Value);
            autofitColumns = autofitColumns.Select(column => column >= columnIndex - 1 ? column + columnCount : column).ToHashSet();
        }

        internal void WriteTo(NPOI.SS.UserModel.ISheet sheet)
        {
            foreach (var cell in Cells)
            {
                var row = sheet.GetRow(cell.Key.Row) ?? sheet.CreateRow(cell.Key.Row);
                var target = row.CreateCell(cell.Key.Column);
                if (cell.Value is double number)
                {
                    target.SetCellValue(number);
                }
                else
                {
                    target.SetCellValue((string)cell.Value);
                }
            }
            foreach (int column in autofitColumns)
            {
                sheet.AutoSizeColumn(column);
            }
        }
    }

    // A worksheet's cells; an address such as "A1" picks one of them.
    public sealed class Range
    {
        private readonly Worksheet worksheet;
        private readonly CellReference cell;

        internal Range(Worksheet worksheet, CellReference cell)
        {
            this.worksheet = worksheet;
            this.cell = cell;
        }

        public Range this[string name] => new Range(worksheet, new CellReference(name));

        /// <summary>
        /// In this stub, Text and Number can only be set, unlike XlsIO, where both can also be read
        /// back.
        /// </summary>
        public string Text
        {
            set => worksheet.Cells[(cell.Row, cell.Col)] = value;
        }

        public double Number
        {
            set => worksheet.Cells[(cell.Row, cell.Col)] = value;
        }
    }
}
