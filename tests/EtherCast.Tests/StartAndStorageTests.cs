/*
 * Tests of module loading and of value storage through the host. Each test gets a new host with
 * Storage added and a new temporary database file opened in FileDbStorage.
 */
using System;
using System.IO;
using Community.CsharpSqlite.SQLiteClient;
using EtherCast.Core;
using EtherCastLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EtherCast.Tests
{
    public class StartAndStorageTests
    {
        /// <summary>
        /// Port 0 lets each instance bind to a free port; these tests send no messages.
        /// </summary>
        private readonly EtherCastHost host = new EtherCastHost("127.255.255.255", 0);

        private readonly string dbFile = Path.GetTempFileName();

        public StartAndStorageTests()
        {
            FileDbStorage.Open(dbFile);
            host.AddModule(new Storage());
        }

        [Fact]
        public void LoadModulesStartsEveryModuleInTheFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The copied test assembly contains TestModule, so LoadModules creates one and calls
            // Resume, which raises Started by one.
            File.Copy(typeof(TestModule).Assembly.Location, Path.Combine(folder, "EtherCast.Tests.dll"));
            int started = TestModule.Started;

            host.LoadModules(folder);
            // The Modules subfolder does not exist, so this call does nothing, as the count of one
            // confirms.
            host.LoadModules(Path.Combine(folder, "Modules"));

            Assert.Equal(started + 1, TestModule.Started);
        }

        [Fact]
        public void StoredValueComesBackOnlyForItsModuleType()
        {
            TestModule module = new TestModule();
            host.AddModule(module);

            Assert.True(host.StoreValue(module, "name", "Ann"));

            Assert.Equal("Ann", host.LoadValue<string>(module, "name"));
            // A module of type B gets null for the same key, so stored values are kept apart by
            // TypeId.
            Assert.Null(host.LoadValue<string>(new TestModule("B"), "name"));
        }

        [Fact]
        public void LoadedValueLeavesNoReadLockOnTheFile()
        {
            TestModule module = new TestModule();
            host.StoreValue(module, "name", "Ann");
            host.LoadValue<string>(module, "name");

            // Creating a table needs a write lock. If LoadValue had left a reader open on the
            // file, this second connection would give up after its one-second timeout and throw.
            SqliteConnection other = new SqliteConnection("Data Source=" + dbFile + ";Default Timeout=1");
            other.Open();
            new SqliteCommand("CREATE TABLE other (x int)", other).ExecuteNonQuery();
        }

        [Fact]
        public void KeysDifferingInNonAsciiCharactersKeepTheirOwnValues()
        {
            TestModule module = new TestModule();
            // The two keys differ only in their last Cyrillic letter and must still keep separate
            // values.
            host.StoreValue(module, "ключ", 1);
            host.StoreValue(module, "клюв", 2);

            Assert.Equal(1, host.LoadValue<int>(module, "ключ"));
            Assert.Equal(2, host.LoadValue<int>(module, "клюв"));
        }

        [Fact]
        public void UpdateHandsTheNewModuleToTheRunningOneAndANewStorageServes()
        {
            TestModule running = new TestModule();
            host.AddModule(running);
            host.StoreValue(running, "key", "before");

            TestModule update = new TestModule();
            host.AddModule(update);
            // update has the same TypeId as running, so it is handed to running. The new Storage
            // must read what the first stored and serve both instances, because they share type A.
            host.AddModule(new Storage());

            Assert.Same(update, running.UpdatedTo);
            Assert.Equal("before", host.LoadValue<string>(update, "key"));
            host.StoreValue(update, "key", "after");
            Assert.Equal("after", host.LoadValue<string>(running, "key"));
        }
    }
}
