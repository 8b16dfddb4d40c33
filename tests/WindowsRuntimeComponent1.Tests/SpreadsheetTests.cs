/*
 * Runs the component's public calls against the stubs and checks their answers and the workbooks
 * they leave on disk. The constructor points HOME at a new temporary folder, under which the
 * stub's Documents library is built, and Dispose restores HOME and deletes that folder. Each save
 * prompt is answered by swapping standard input before the call. Calls that show the save picker
 * go through FromHostThread, since the stub picker rejects thread-pool threads.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Windows.Foundation;
using WindowsRuntimeComponent1;
using Xunit;

// One class, so that the tests that set the home folder and standard input never run in parallel.
public sealed class SpreadsheetTests : IDisposable
{
    private readonly string home = Directory.CreateTempSubdirectory().FullName;
    private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

    public SpreadsheetTests()
    {
        // On Unix, Environment.SpecialFolder.UserProfile is read from HOME, so the Documents
        // folder the stubs use lands inside this temporary folder.
        Environment.SetEnvironmentVariable("HOME", home);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", oldHome);
        Directory.Delete(home, true);
    }

    private string Documents(string name) => Path.Combine(home, "Documents", name);

    // Calls from the host's own thread, as from a UWP app's UI thread.
    private static IAsyncOperation<string> FromHostThread(Func<IAsyncOperation<string>> call)
    {
        IAsyncOperation<string> operation = null;
        // A thread created here is not a pool thread, so PickSaveFileAsync's check passes. Join
        // returns once call has handed back its operation, and the caller then awaits it.
        var thread = new Thread(() => operation = call());
        thread.Start();
        thread.Join();
        return operation;
    }

    [Fact]
    public async Task TestSpreadsheetButtonPressAnswers()
    {
        Assert.Equal("Button Press", await TestSpreadsheet.ButtonPress());
    }

    [Fact]
    public async Task TestSpreadsheetSaveWritesThePickedXlsx()
    {
        // The name has no extension, so the picker appends the first one offered; the expected
        // path shows that this is .xlsx.
        Console.SetIn(new StringReader("people\n"));

        string path = Documents("people.xlsx");
        Assert.Equal("Excel file is created at " + path, await FromHostThread(TestSpreadsheet.SaveSpreadsheet));

        using var workbook = WorkbookFactory.Create(path);
        Assert.IsType<XSSFWorkbook>(workbook);
        ISheet sheet = workbook.GetSheetAt(0);
        Assert.Equal("Name", sheet.GetRow(0).GetCell(0).StringCellValue);
        Assert.Equal("Age", sheet.GetRow(1).GetCell(0).StringCellValue);
        Assert.Equal("Claire", sheet.GetRow(0).GetCell(1).StringCellValue);
        Assert.Equal(26, sheet.GetRow(1).GetCell(1).NumericCellValue);
        // Only column B is fitted to what it holds; A and C keep the default width.
        double defaultWidth = sheet.GetColumnWidth(2);
        Assert.Equal(defaultWidth, sheet.GetColumnWidth(0));
        Assert.NotEqual(defaultWidth, sheet.GetColumnWidth(1));
    }

    [Fact]
    public async Task TestSpreadsheetSaveCancelledWritesNothing()
    {
        Console.SetIn(new StringReader("\n"));

        Assert.Equal("Excel file was not saved", await FromHostThread(TestSpreadsheet.SaveSpreadsheet));
        // Cancelling returns before CreateFileAsync, which is the step that would create the
        // Documents folder.
        Assert.False(Directory.Exists(Path.Combine(home, "Documents")));
    }

    [Fact]
    public async Task SpreadsheetComponentButtonPressReplacesNewXls()
    {
        string path = Documents("New.xls");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The padding makes the old file larger than the new workbook, so its tail would remain if
        // the save wrote over the file without truncating it.
        File.WriteAllText(path, "an older file, longer than the one that replaces it" + new string('.', 10000));

        Assert.Equal("True", await SpreadsheetComponent.ButtonPress());

        using var workbook = WorkbookFactory.Create(path);
        Assert.IsType<HSSFWorkbook>(workbook);
        Assert.Equal(2, workbook.NumberOfSheets);
        Assert.Equal("Sheet2", workbook.GetSheetName(1));
        Assert.Equal("I'm some content!", workbook.GetSheetAt(1).GetRow(0).GetCell(0).StringCellValue);
    }
}
