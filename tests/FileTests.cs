/*
 * Checks the file manager's asynchronous reads and writes of bytes and JSON, its failure and
 * cancel callbacks, the path types, and the forwarding wrappers for files, directories and the
 * keychain. Asynchronous work runs off the main thread, so each test uses StepUntil to step the
 * host until a callback has set its flag. Callbacks arrive while the host steps.
 */
using System;
using System.Text;
using System.Threading;
using Game;
using Lanvivia;
using Lanvivia.Io;
using Lanvivia.Io.Path;
using UnityEngine;
using Xunit;
using File = Lanvivia.Io.File;
using Directory = Lanvivia.Io.Directory;

namespace Tests
{
    /// <summary>
    /// Plain fields that the JSON tests write and read back.
    /// </summary>
    public class SaveData
    {
        public int level;
        public string name;
    }

    public class FileTests : HostTest
    {
        private readonly FileManager files;
        /// <summary>
        /// Taken in the constructor, which runs on the same thread as the test and its host steps.
        /// </summary>
        private readonly int mainThread = Thread.CurrentThread.ManagedThreadId;

        public FileTests()
        {
            files = StartScene<GameInitialiser>().FileManager;
        }

        /// <summary>
        /// Every save goes in a saves subfolder of the persistent data path.
        /// </summary>
        private static SystemPath SavePath(string name)
        {
            return SystemPath.PersistentDataPath.AppendRelativePath("saves/" + name);
        }

        [Fact]
        public void BytesAreWrittenWholeAndReadBackOnTheMainThread()
        {
            SystemPath path = SavePath("bytes.dat");
            var written = new DefaultAsynchronousOperation();
            int writtenOn = 0;
            written.completionAction += () => writtenOn = Thread.CurrentThread.ManagedThreadId;

            // A write on its own is not finished at the call: its completion runs during a later
            // host step.
            files.WriteFile(path, new byte[] { 1, 2, 3, 4, 5, 6 }, written);
            StepUntil(() => writtenOn != 0);
            bool rewritten = false;
            // The second, shorter write replaces the file whole, so the read gives [7] and not [7,
            // 2, 3, 4, 5, 6].
            files.WriteFile(path, new byte[] { 7 }, new DefaultAsynchronousOperation { completionAction = () => rewritten = true });
            StepUntil(() => rewritten);
            byte[] read = null;
            files.ReadFile(path, new DefaultAsynchronousOperation<byte[]>(bytes => read = bytes));
            StepUntil(() => read != null);

            // The completion ran on the stepping thread, not on a pool thread.
            Assert.Equal(mainThread, writtenOn);
            Assert.Equal(new byte[] { 7 }, read);
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(path));
        }

        [Fact]
        public void JsonIsWrittenAndReadBack()
        {
            SystemPath path = SavePath("save.json");
            bool written = false;
            var write = new DefaultAsynchronousOperation();
            write.completionAction += () => written = true;

            files.WriteJsonFile(path, new SaveData { level = 3, name = "Ada" }, write);
            StepUntil(() => written);
            SaveData read = null;
            files.ReadJsonFile(path, new DefaultAsynchronousOperation<SaveData>(data => read = data));
            StepUntil(() => read != null);

            Assert.Equal(3, read.level);
            Assert.Equal("Ada", read.name);
        }

        [Fact]
        public void FailuresReachTheExceptionPath()
        {
            Exception readFailure = null, writeFailure = null;
            // The completion would throw, but a missing file never reaches it, so only the
            // exception callback sees the failure.
            var read = new DefaultAsynchronousOperation<byte[]>(bytes => throw new InvalidOperationException("read"));
            read.exceptionAction += exception => readFailure = exception;
            var write = new DefaultAsynchronousOperation();
            write.exceptionAction += exception => writeFailure = exception;

            files.ReadFile(SystemPath.PersistentDataPath.AppendRelativePath("missing.dat"), read);
            // Self returns the object itself, so Json.NET meets a reference loop and the write
            // fails with its serialization exception.
            files.WriteJsonFile(SavePath("loop.json"), new SelfReferencing(), write);
            StepUntil(() => readFailure != null && writeFailure != null);

            Assert.IsType<System.IO.FileNotFoundException>(readFailure);
            Assert.IsType<Newtonsoft.Json.JsonSerializationException>(writeFailure);
        }

        [Fact]
        public void CancelledOperationCallsBackWithCancelOnly()
        {
            SystemPath path = SystemPath.PersistentDataPath.AppendRelativePath("cancelled.dat");
            var events = new System.Collections.Generic.List<string>();
            var operation = new DefaultAsynchronousOperation<byte[]>(bytes => events.Add("complete"));
            operation.cancelAction += () => events.Add("cancel");
            File.WriteAllBytes(path, new byte[] { 1 });

            IHandle handle = files.ReadFile(path, operation);
            // The first Cancel succeeds, and a second on the same handle returns false.
            Assert.True(handle.Cancel());
            Assert.False(handle.Cancel());
            // A read queued after the cancelled one calls back once the pool has taken both.
            bool readAgain = false;
            files.ReadFile(path, new DefaultAsynchronousOperation<byte[]>(bytes => readAgain = true));
            StepUntil(() => readAgain);

            // The cancelled read calls only its cancel callback, never its completion.
            Assert.Equal(new[] { "cancel" }, events);
        }

        [Fact]
        public void OperationsWithoutACallbackRunAndCancel()
        {
            SystemPath path = SavePath("quiet.json");

            Assert.True(files.ReadFile(path).Cancel());
            // The count taken after the cancel is the baseline, and waiting for the count to
            // return to it waits for the operations started after it.
            int cancelled = files.ManagedCount;
            files.WriteJsonFile(path, new SaveData { level = 2 });
            StepUntil(() => files.ManagedCount == cancelled);
            // Reads and writes made without an operation object still run and finish.
            files.ReadJsonFile<SaveData>(path);
            files.ReadFile(path);
            StepUntil(() => files.ManagedCount == cancelled);
        }

        [Fact]
        public void PathsBuildSplitAndCompare()
        {
            var relative = new RelativePath("a", "b", "c.txt");
            var unity = new UnityPath("Assets\\Resources\\ui\\icon.png");
            var resources = new ResourcesPath("Assets/Resources/ui/icon.png");

            Assert.Equal("a/b/c.txt", BasePath.Manipulator.GetAsString(relative));
            Assert.Equal(new[] { "a", "b", "c.txt" }, relative.Split());
            Assert.Equal("c", relative.GetFilenameMinusExtension());
            Assert.Equal("txt", relative.GetExtension());
            Assert.Equal("a/b", BasePath.Manipulator.GetAsString(relative.GetDirectory()));
            // Backslashes in a Unity path come out as forward slashes.
            Assert.Equal("Assets/Resources/ui/icon.png", BasePath.Manipulator.GetAsString(unity));
            // A Resources path drops the Assets/Resources prefix and the extension.
            Assert.Equal("ui/icon", ResourcesPath.Manipulator.GetAsString(resources));
            // Relative paths compare equal regardless of letter case.
            Assert.True(new RelativePath("A/B").Equals(new RelativePath("a/b")));
            // Comparing different kinds of path throws instead of returning false.
            Assert.Throws<ArgumentException>(() => unity.Equals(resources));
            Assert.True(new RelativePath("a").CompareTo(new RelativePath("b")) < 0);
            Assert.Equal("a/b/c", BasePath.Manipulator.GetAsString(new RelativePath("a").Append(new RelativePath("b/c"))));
            // An empty system path is refused.
            Assert.Throws<ArgumentException>(() => new SystemPath(""));
            Assert.StartsWith(Application.persistentDataPath, BasePath.Manipulator.GetAsString(SystemPath.PersistentDataPath));
        }

        [Fact]
        public void FileAndDirectoryWrappersForward()
        {
            SystemPath folder = SystemPath.TemporaryCachePath.AppendRelativePath("wrapped");
            SystemPath file = folder.AppendRelativePath("note.txt");

            Directory.EnsureExists(folder);
            File.WriteAllText(file, "one");
            File.AppendAllText(file, " two");
            File.Copy(file, folder.AppendRelativePath("copy.txt"));

            Assert.Equal("one two", File.ReadAllText(file));
            // The folder then holds note.txt and copy.txt.
            Assert.Equal(2, Directory.GetFiles(folder).Length);
            Assert.Single(Directory.GetFiles(folder, "copy*"));
            Assert.True(new DirectoryInfo(folder).Exists);
            // A missing file throws the library's own FileNotFoundException, not the System.IO
            // one.
            Assert.Throws<Lanvivia.Io.FileNotFoundException>(() => File.GetAttributes(folder.AppendRelativePath("none.txt")));

            Directory.Delete(folder, true);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void KeychainIsUnavailableHere()
        {
            // On this host, every keychain call throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => KeychainAccess.GetKeychainPassword("service", "account"));
            Assert.Throws<InvalidOperationException>(() => KeychainAccess.SetKeychainPassword("secret", "service", "account"));
            Assert.Throws<InvalidOperationException>(() => KeychainAccess.DeleteKeychainPassword("service", "account"));
        }
    }

    /// <summary>
    /// An object whose Self property returns itself, so JSON serialization runs into a reference
    /// loop.
    /// </summary>
    public class SelfReferencing
    {
        public SelfReferencing Self
        {
            get { return this; }
        }
    }
}
