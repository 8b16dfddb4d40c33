// Stand-in for the Windows Runtime APIs that the component calls, which exist only inside a UWP app.
// Files and folders live on this machine's disk; the save picker asks on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult>
    {
        TaskAwaiter<TResult> GetAwaiter();
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public sealed class TaskAsyncOperation<TResult> : global::Windows.Foundation.IAsyncOperation<TResult>
    {
        private readonly Task<TResult> task;

        public TaskAsyncOperation(Task<TResult> task)
        {
            this.task = task;
        }

        public TaskAwaiter<TResult> GetAwaiter() => task.GetAwaiter();
    }

    public static class AsyncInfo
    {
        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            // Cancellation never reaches the task in this stub, because it starts the task with
            // CancellationToken.None and its IAsyncOperation has no Cancel; the real AsyncInfo.Run
            // passes a token that the operation's Cancel sets.
            return new TaskAsyncOperation<TResult>(taskProvider(CancellationToken.None));
        }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static global::Windows.Foundation.IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskAsyncOperation<TResult>(source);
        }
    }
}

namespace Windows.Storage
{
    public enum CreationCollisionOption { ReplaceExisting }

    public enum FileAccessMode { ReadWrite }

    public static class KnownFolders
    {
        public static StorageFolder DocumentsLibrary =>
            new StorageFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
    }

    public sealed class StorageFolder
    {
        private readonly string folderPath;

        internal StorageFolder(string folderPath)
        {
            this.folderPath = folderPath;
        }

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            return Task.Run(() =>
            {
                Directory.CreateDirectory(folderPath);
                string path = Path.Combine(folderPath, desiredName);
                File.Create(path).Dispose();
                return new StorageFile(path);
            }).AsAsyncOperation();
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public IAsyncOperation<FileRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            return Task.Run(() => new FileRandomAccessStream(new FileStream(Path, FileMode.Open, FileAccess.ReadWrite))).AsAsyncOperation();
        }
    }
}

namespace Windows.Storage.Streams
{
    public sealed class FileRandomAccessStream : IDisposable
    {
        private readonly FileStream stream;

        internal FileRandomAccessStream(FileStream stream)
        {
            this.stream = stream;
        }

        public FileOutputStream GetOutputStreamAt(ulong position)
        {
            stream.Position = (long)position;
            return new FileOutputStream(stream);
        }

        public void Dispose() => stream.Dispose();
    }

    public sealed class FileOutputStream : IDisposable
    {
        internal readonly Stream Stream;

        internal FileOutputStream(Stream stream)
        {
            Stream = stream;
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            return Task.Run(async () =>
            {
                await Stream.FlushAsync();
                return true;
            }).AsAsyncOperation();
        }

        public void Dispose() => Stream.Flush();
    }

    public sealed class DataWriter : IDisposable
    {
        private readonly StringBuilder buffer = new StringBuilder();
        private FileOutputStream outputStream;

        public DataWriter(FileOutputStream outputStream)
        {
            this.outputStream = outputStream;
        }

        public void WriteString(string value) => buffer.Append(value);

        public IAsyncOperation<uint> StoreAsync()
        {
            return Task.Run(async () =>
            {
                byte[] bytes = Encoding.UTF8.GetBytes(buffer.ToString());
                buffer.Clear();
                await outputStream.Stream.WriteAsync(bytes);
                return (uint)bytes.Length;
            }).AsAsyncOperation();
        }

        public void DetachStream() => outputStream = null;

        public void Dispose() => outputStream?.Dispose();
    }
}

namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { DocumentsLibrary }

    // The host's save dialog: reads a file name from standard input; an empty line or the end of input cancels.
    // Like the real one, it cannot be shown from a worker (thread-pool) thread.
    public sealed class FileSavePicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }

        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();

        public IAsyncOperation<StorageFile> PickSaveFileAsync()
        {
            if (Thread.CurrentThread.IsThreadPoolThread)
            {
                throw new InvalidOperationException("The save picker must be shown from the UI thread.");
            }

            return Task.Run(async () =>
            {
                Console.Write("Save as: ");
                string name = Console.ReadLine();
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                List<string> extensions = FileTypeChoices.Values.SelectMany(choice => choice).ToList();
                if (!extensions.Any(extension => name.EndsWith(extension, StringComparison.OrdinalIgnoreCase)))
                {
                    name += extensions.First();
                }

                // Only PickerLocationId.DocumentsLibrary is offered, so a bare name goes there.
                StorageFolder folder = Path.GetDirectoryName(name) == ""
                    ? KnownFolders.DocumentsLibrary
                    : new StorageFolder(Path.GetDirectoryName(Path.GetFullPath(name)));
                return await folder.CreateFileAsync(Path.GetFileName(name), CreationCollisionOption.ReplaceExisting);
            }).AsAsyncOperation();
        }
    }
}
