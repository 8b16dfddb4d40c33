// Plays the part of the UWP host: calls one of the component's public calls and prints the string it gives.
using Windows.Foundation;
using WindowsRuntimeComponent1;

var calls = new Dictionary<string, Func<IAsyncOperation<string>>>
{
    ["TestSpreadsheet.ButtonPress"] = TestSpreadsheet.ButtonPress,
    ["TestSpreadsheet.SaveSpreadsheet"] = TestSpreadsheet.SaveSpreadsheet,
    ["SpreadsheetComponent.ButtonPress"] = SpreadsheetComponent.ButtonPress,
    ["SpreadsheetComponent.SaveSpreadsheet"] = SpreadsheetComponent.SaveSpreadsheet,
};

// Anything other than exactly one argument that names a known call prints the choices to standard
// error and exits with 1.
if (args.Length != 1 || !calls.TryGetValue(args[0], out var call))
{
    Console.Error.WriteLine("usage: Host <call>, where <call> is one of: " + string.Join(", ", calls.Keys));
    return 1;
}

Console.WriteLine(await call());
return 0;
