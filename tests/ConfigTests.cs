/*
 * Tests for Config persistence: a Save/Load round trip, the defaults Load returns when no save
 * file exists, and the exception Load raises on a short save file. xUnit makes a new instance per
 * test, so the constructor and Dispose bracket every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ToTarGzConverter.Tests
{
    /// <summary>
    /// Config reads and writes "save" in the working directory, so each test runs in a new temp
    /// folder and restores the working directory after.
    /// </summary>
    public class ConfigTests : IDisposable
    {
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random file name under the temp path gives each test instance its own folder, so tests
        /// never read another test's save file.
        /// </summary>
        private readonly string workDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ConfigTests()
        {
            Directory.CreateDirectory(workDirectory);
            Directory.SetCurrentDirectory(workDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            // The working directory is moved back out of the folder before the recursive delete
            // removes it and any save file a test wrote.
            Directory.Delete(workDirectory, true);
        }

        [Fact]
        public void SaveThenLoadGivesBackTheSettings()
        {
            Config config = new Config();
            config.InputPath = "/data/src";
            config.OutputPath = "/data/out";
            config.OutputName = "/data/out\\backup.tar.gz";
            config.setDirsFromList(new List<string> { "/data/src\\usr", "/data/src\\var", "/data/src\\home" });

            Config.Save(config);
            Config loaded = Config.Load();

            Assert.Equal("/data/src", loaded.InputPath);
            Assert.Equal("/data/out", loaded.OutputPath);
            Assert.Equal("/data/out\\backup.tar.gz", loaded.OutputName);
            Assert.Equal(new[] { "/data/src\\usr", "/data/src\\var", "/data/src\\home" }, loaded.InputDirectories);
        }

        [Fact]
        public void LoadWithoutSaveFileGivesTheDefaults()
        {
            // This is captured because the defaults Load builds come from the working directory,
            // which here is the temp folder.
            string cwd = Directory.GetCurrentDirectory();

            Config loaded = Config.Load();

            Assert.Equal(cwd, loaded.InputPath);
            Assert.Equal(cwd, loaded.OutputPath);
            // The default paths are joined with a backslash on every platform.
            Assert.Equal(cwd + "\\Update.tar.gz", loaded.OutputName);
            Assert.Equal(new[] { cwd + "\\opt", cwd + "\\etc" }, loaded.InputDirectories);
        }

        [Fact]
        public void LoadThrowsOnSaveFileOfFewerThanThreeLines()
        {
            // The save file has only two lines, so Load is expected to index past the end of the
            // lines it reads.
            File.WriteAllText("save", "/data/src\n/data/out\n");

            Assert.Throws<IndexOutOfRangeException>(() => Config.Load());
        }
    }
}
