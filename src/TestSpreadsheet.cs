using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.Foundation;
using Syncfusion.XlsIO;

namespace WindowsRuntimeComponent1
{
    public sealed class TestSpreadsheet
    {
        public TestSpreadsheet()
        {
        }

        public static IAsyncOperation<string> ButtonPress()
        {
            return Task.Run(async () =>
            {
                return "Button Press";
            }).AsAsyncOperation<string>();
        }

        public static IAsyncOperation<string> SaveSpreadsheet()
        {
            // AsyncInfo.Run wraps the task as IAsyncOperation<string>, the async type a public
            // Windows Runtime component method can return.
            return AsyncInfo.Run(async (token) =>
            {
                ExcelEngine excelEngine = new ExcelEngine();
                // This is set before Workbooks.Create so the new workbook takes the Excel 2016
                // format, matching the .xlsx choice.
                excelEngine.Excel.DefaultVersion = ExcelVersion.Excel2016;

                // Create new spreadsheet
                IWorkbook workbook = excelEngine.Excel.Workbooks.Create();
                IWorksheet worksheet = workbook.Worksheets[0];

                // Write some string values into the first column
                worksheet.Range["A1"].Text = "Name";
                worksheet.Range["A2"].Text = "Age";

                // Write some numerical values into the second column
                worksheet.Range["B1"].Text = "Claire";
                // Number stores a numeric cell value rather than text.
                worksheet.Range["B2"].Number = 26;

                // Use the AutofitColumn function to automatically fit the values in the second column
                worksheet.AutofitColumn(2);

                // Open the file picker
                var savePicker = new FileSavePicker();
                savePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;

                // Set an extension
                savePicker.FileTypeChoices.Add("Excel File", new[] { ".xlsx" });

                // Select file location
                StorageFile storageFile = await savePicker.PickSaveFileAsync();
                // PickSaveFileAsync returns null when the user cancels the picker, so no file is
                // written and the caller gets a message instead of a path.
                if (storageFile == null)
                {
                    return "Excel file was not saved";
                }

                await workbook.SaveAsAsync(storageFile);

                return "Excel file is created at " + storageFile.Path;
            });
        }
    }
}
