/*
 * Builds small spreadsheet files in the user's Documents library and reports the outcome.
 * ButtonPress only relays the result of SaveSpreadsheet. SaveSpreadsheet uses XlsIO to build a
 * workbook with one text cell, saves it as a binary Excel 97-2003 file named New.xls, and returns
 * the save result as a string. CreateManualSpreadsheet takes a different path: it writes XML
 * Spreadsheet markup by hand through a DataWriter into Manual.xls. Both replace any existing file
 * of the same name.
 */
using System;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Windows.Storage;
using System.Runtime.InteropServices.WindowsRuntime;


namespace WindowsRuntimeComponent1
{
    /// <summary>
    /// Windows Runtime components require their public classes to be sealed, and their public
    /// methods must expose WinRT types such as IAsyncOperation instead of Task.
    /// </summary>
    public sealed class SpreadsheetComponent
    {
        /// <summary>
        /// Runs on the thread pool and awaits the operation returned by SaveSpreadsheet, so callers
        /// get the same "True" or "False" string.
        /// </summary>
        public static Windows.Foundation.IAsyncOperation<string> ButtonPress()
        {
            return Task.Run(async () =>
            {
                return await SaveSpreadsheet();
            }).AsAsyncOperation<string>();
        }


        /// <summary>
        /// Task.Run keeps workbook building and file I/O off the caller's thread, and
        /// AsAsyncOperation converts the Task&lt;string&gt; into a WinRT-visible operation.
        /// </summary>
        public static Windows.Foundation.IAsyncOperation<string> SaveSpreadsheet()
        {
            return Task.Run(async () =>
            {
                ExcelEngine excelEngine = new ExcelEngine();
                IApplication application = excelEngine.Excel;

                    // Create Workbook
                    IWorkbook workbook = application.Workbooks.Create();
                    // The version is set before saving so the workbook matches the
                    // ExcelSaveType.SaveAsXLS format used at the save step.
                    workbook.Version = ExcelVersion.Excel97to2003;
                    IWorksheet sheet = workbook.Worksheets.Create();
                    // One row and one column are inserted at index 1 before writing; the text is
                    // then written by address, so it still lands in cell A1.
                    sheet.InsertRow(1, 1);
                    sheet.InsertColumn(1, 1);
                    sheet.Range["A1"].Text = "I'm some content!";

                    StorageFolder folder = KnownFolders.DocumentsLibrary;
                    // ReplaceExisting makes each call overwrite the previous New.xls instead of
                    // failing when it already exists.
                    StorageFile file = await folder.CreateFileAsync("New.xls", CreationCollisionOption.ReplaceExisting);

                    bool success = await workbook.SaveAsAsync(file, ExcelSaveType.SaveAsXLS);

                // bool.ToString yields "True" or "False", which is the only result this operation
                // reports.
                return success.ToString();
            }).AsAsyncOperation<string>();
        }


        /// <summary>
        /// Writes the workbook as XML Spreadsheet markup through a DataWriter instead of using
        /// XlsIO, and returns the result of flushing the output stream.
        /// </summary>
        async Task<bool> CreateManualSpreadsheet()
        {
            StorageFolder folder = KnownFolders.DocumentsLibrary;
            StorageFile file = await folder.CreateFileAsync("Manual.xls",
                    Windows.Storage.CreationCollisionOption.ReplaceExisting);
            using (var stream = await file.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite))
            {
                // Writing starts at offset 0, and the file was just created with ReplaceExisting,
                // so no bytes from an earlier file remain after the markup.
                using (var outputStream = stream.GetOutputStreamAt(0))
                {
                    // The DataWriter only buffers strings; nothing reaches outputStream until
                    // StoreAsync runs.
                    using (var dataWriter = new Windows.Storage.Streams.DataWriter(outputStream))
                    {
                        // The default namespace is the spreadsheet schema, and the ss prefix maps
                        // to the same URI, so attributes such as ss:Name and ss:ID belong to it.
                        dataWriter.WriteString(@"<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""");
                        dataWriter.WriteString(@" xmlns:o=""urn:schemas-microsoft-com:office:office""");
                        dataWriter.WriteString(@" xmlns:x=""urn:schemas-microsoft-com:office:excel""");
                        dataWriter.WriteString(@" xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet""");
                        dataWriter.WriteString(@" xmlns:html=""http://www.w3.org/TR/REC-html40/"">");
                        dataWriter.WriteString(@" <DocumentProperties xmlns=""urn:schemas-microsoft-com:office:office"">");
                        dataWriter.WriteString(@"  <Author>Automated Report Generator Example</Author>");
                        // The timestamp is built from two separate reads of DateTime.Now,
                        // formatted as yyyy-MM-dd, then a literal T, then HH:mm:ss, then a literal
                        // Z.
                        dataWriter.WriteString(string.Format(@"  <Created>{0}T{1}Z</Created>", DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("HH:mm:ss")));
                        dataWriter.WriteString(@"  <Company>sample-reports.example</Company>");
                        dataWriter.WriteString(@"  <Version>11.6408</Version>");
                        dataWriter.WriteString(@" </DocumentProperties>");
                        dataWriter.WriteString(@" <ExcelWorkbook xmlns=""urn:schemas-microsoft-com:office:excel"">");
                        dataWriter.WriteString(@"  <WindowHeight>8955</WindowHeight>");
                        dataWriter.WriteString(@"  <WindowWidth>11355</WindowWidth>");
                        dataWriter.WriteString(@"  <WindowTopX>480</WindowTopX>");
                        dataWriter.WriteString(@"  <WindowTopY>15</WindowTopY>");
                        dataWriter.WriteString(@"  <ProtectStructure>False</ProtectStructure>");
                        dataWriter.WriteString(@"  <ProtectWindows>False</ProtectWindows>");
                        dataWriter.WriteString(@" </ExcelWorkbook>");
                        dataWriter.WriteString(@" <Styles>");
                        dataWriter.WriteString(@"  <Style ss:ID=""Default"" ss:Name=""Normal"">");
                        dataWriter.WriteString(@"   <Alignment ss:Vertical=""Bottom""/>");
                        dataWriter.WriteString(@"   <Borders/>");
                        dataWriter.WriteString(@"   <Font/>");
                        dataWriter.WriteString(@"   <Interior/>");
                        dataWriter.WriteString(@"   <Protection/>");
                        dataWriter.WriteString(@"  </Style>");
                        // Style s21 repeats the Default bottom alignment and adds wrapped text.
                        dataWriter.WriteString(@"  <Style ss:ID=""s21"">");
                        dataWriter.WriteString(@"   <Alignment ss:Vertical=""Bottom"" ss:WrapText=""1""/>");
                        dataWriter.WriteString(@"  </Style>");
                        dataWriter.WriteString(@" </Styles>");
                        // Three worksheets are declared. Only Sheet1 carries Selected and pane
                        // settings, and none of the sheets contains a Table of cells.
                        dataWriter.WriteString(@" <Worksheet ss:Name=""Sheet1"">");
                        dataWriter.WriteString(@"   x:FullRows=""1"">");
                        dataWriter.WriteString(@"  <WorksheetOptions xmlns=""urn:schemas-microsoft-com:office:excel"">");
                        dataWriter.WriteString(@"   <Selected/>");
                        dataWriter.WriteString(@"   <Panes>");
                        dataWriter.WriteString(@"    <Pane>");
                        dataWriter.WriteString(@"     <Number>3</Number>");
                        dataWriter.WriteString(@"     <ActiveRow>1</ActiveRow>");
                        dataWriter.WriteString(@"    </Pane>");
                        dataWriter.WriteString(@"   </Panes>");
                        dataWriter.WriteString(@"   <ProtectObjects>False</ProtectObjects>");
                        dataWriter.WriteString(@"   <ProtectScenarios>False</ProtectScenarios>");
                        dataWriter.WriteString(@"  </WorksheetOptions>");
                        dataWriter.WriteString(@" </Worksheet>");
                        dataWriter.WriteString(@" <Worksheet ss:Name=""Sheet2"">");
                        dataWriter.WriteString(@"  <WorksheetOptions xmlns=""urn:schemas-microsoft-com:office:excel"">");
                        dataWriter.WriteString(@"   <ProtectObjects>False</ProtectObjects>");
                        dataWriter.WriteString(@"   <ProtectScenarios>False</ProtectScenarios>");
                        dataWriter.WriteString(@"  </WorksheetOptions>");
                        dataWriter.WriteString(@" </Worksheet>");
                        dataWriter.WriteString(@" <Worksheet ss:Name=""Sheet3"">");
                        dataWriter.WriteString(@"  <WorksheetOptions xmlns=""urn:schemas-microsoft-com:office:excel"">");
                        dataWriter.WriteString(@"   <ProtectObjects>False</ProtectObjects>");
                        dataWriter.WriteString(@"   <ProtectScenarios>False</ProtectScenarios>");
                        dataWriter.WriteString(@"  </WorksheetOptions>");
                        dataWriter.WriteString(@" </Worksheet>");
                        dataWriter.WriteString(@"</Workbook>");
                        // StoreAsync commits the buffered strings to outputStream; without it the
                        // file would stay empty.
                        await dataWriter.StoreAsync();
                        // Detaching keeps the DataWriter's disposal from closing outputStream,
                        // which is still needed for the FlushAsync call after this block.
                        dataWriter.DetachStream();
                    }

                    // FlushAsync reports whether the written data was flushed, and that flag
                    // becomes the method's result.
                    bool success = await outputStream.FlushAsync();
                    return success;
                }
            }
        }
    }
}
