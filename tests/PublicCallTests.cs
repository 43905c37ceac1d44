/*
 * Runs HardwareCheck's machine-reading calls against a temporary folder of DMI files that describe
 * a fixed Torritix machine. xUnit builds a new instance for each test, so the constructor writes
 * the files and Dispose removes them around every test.
 */
using System;
using System.IO;
using Xunit;

namespace HardwareCheck.Tests
{
    // DMI_ID_DIR is process-wide, so every test that sets it stays in this one class.
    public class PublicCallTests : IDisposable
    {
        /// <summary>
        /// The GUID name gives each instance its own folder, which exists before the constructor
        /// body runs.
        /// </summary>
        private readonly string _Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public PublicCallTests()
        {
            Environment.SetEnvironmentVariable(@"DMI_ID_DIR", _Folder);
            // The trailing newline matches how sysfs files end, and the searcher trims it off.
            File.WriteAllText(Path.Combine(_Folder, @"sys_vendor"), "Torritix Inc.\n");
            File.WriteAllText(Path.Combine(_Folder, @"product_name"), "Torritix Pro 14 P1R1234\n");
            File.WriteAllText(Path.Combine(_Folder, @"product_sku"), "0B12\n");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(@"DMI_ID_DIR", null);
            Directory.Delete(_Folder, true);
        }

        [Fact]
        public void IsSupportTorritixOptimizer_ReadsMachineAndEmbeddedList()
        {
            Assert.True(HardwareCheck.IsSupportTorritixOptimizer());
        }

        [Fact]
        public void Model_ReadsMachine()
        {
            Assert.Equal(SystemModel.TorritixProLaptops, HardwareCheck.Model);
        }

        [Fact]
        public void IsSupportTorritixOptimizer_MissingField_IsFalse()
        {
            // With the file gone the SKU property reads as null, and the check is expected to
            // fail.
            File.Delete(Path.Combine(_Folder, @"product_sku"));
            Assert.False(HardwareCheck.IsSupportTorritixOptimizer());
        }
    }
}
