using System.IO;
using EtherCast.Core;
using EtherCastLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EtherCast.Tests
{
    public class StorageTests
    {
        private readonly EtherCastHost host = new EtherCastHost("127.255.255.255", 0);

        public StorageTests()
        {
            FileDbStorage.Open(Path.GetTempFileName());
            host.AddModule(new Storage());
        }

        [Fact]
        public void StoredValueComesBackOnlyForItsModuleType()
        {
            TestModule module = new TestModule();
            host.AddModule(module);

            Assert.True(host.StoreValue(module, "name", "Ann"));

            Assert.Equal("Ann", host.LoadValue<string>(module, "name"));
            Assert.Null(host.LoadValue<string>(new TestModule("B"), "name"));
        }

        [Fact]
        public void KeysDifferingInNonAsciiCharactersKeepTheirOwnValues()
        {
            TestModule module = new TestModule();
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
            host.AddModule(new Storage());

            Assert.Same(update, running.UpdatedTo);
            Assert.Equal("before", host.LoadValue<string>(update, "key"));
            host.StoreValue(update, "key", "after");
            Assert.Equal("after", host.LoadValue<string>(running, "key"));
        }
    }
}
