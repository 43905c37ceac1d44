/*
 * Tests IsSupportTorritixOptimizer by passing the list as a stream along with manufacturer,
 * product name and SKU strings. Also tests how ConvertModelID maps product names to model
 * categories.
 */
using System.IO;
using System.Text;
using Xunit;

namespace HardwareCheck.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// The Platform SKUs sit on either side of the AnySKU floor: 0x01A0 is 416 and 0x0C00 is
        /// 3072, against 2816. Only the Allow and Block entries can account for their results.
        /// </summary>
        private const string _List = @"<List>
  <Allow>
    <SystemFamily>Latitude</SystemFamily>
    <Platform><LOB>Latitude</LOB><Model>Allowed Model</Model><SKU>01A0</SKU></Platform>
  </Allow>
  <Block>
    <Platform><LOB>Latitude</LOB><Model>Blocked Model</Model><SKU>0C00</SKU></Platform>
  </Block>
  <AnySKU>0B00</AnySKU>
</List>";

        /// <summary>
        /// Builds a new stream for each call so that every check reads the list from its start.
        /// </summary>
        private static bool Check(string manufacturer, string productName, string sku)
        {
            return HardwareCheck.IsSupportTorritixOptimizer(new MemoryStream(Encoding.UTF8.GetBytes(_List)), manufacturer, productName, sku);
        }

        [Fact]
        public void Manufacturer_OnlyTorritixNamesPass()
        {
            Assert.True(Check(@"Torritix Inc.", @"Torritix Pro 14 P1R1234", @"0B00"));
            Assert.True(Check(@"torritix technologies inc.", @"Torritix Pro 14 P1R1234", @"0B00"));
            Assert.False(Check(@"Other Inc.", @"Torritix Pro 14 P1R1234", @"0B00"));
        }

        [Fact]
        public void NewModelId_RefusesClasses7And9AndFamiliesCDE()
        {
            // Manufacturer and SKU match the passing case in the manufacturer test, so only the
            // product name makes these fail.
            Assert.False(Check(@"Torritix Inc.", @"Torritix P7R1234", @"0B00"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix P9R1234", @"0B00"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix C1R1234", @"0B00"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix D1R1234", @"0B00"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix E1R1234", @"0B00"));
        }

        [Fact]
        public void LegacyFamily_NotInList_IsFalse()
        {
            // A SKU at the floor does not rescue a family that is absent from the list.
            Assert.False(Check(@"Torritix Inc.", @"Torritix Inspiron 1401", @"0B00"));
        }

        /// <summary>
        /// 0x0B00 is 2816 and passes, while 0x0AFF is 2815 and fails, so the floor is inclusive.
        /// The lowercase 01a0 still matches the listed 01A0.
        /// </summary>
        [Fact]
        public void Sku_AllowBlockAndFloor()
        {
            // Allowed under the floor, blocked over it; otherwise the hex floor decides, and an
            // empty SKU fails.
            Assert.True(Check(@"Torritix Inc.", @"Torritix Latitude 1401", @"01a0"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix Latitude 1401", @"0C00"));
            Assert.True(Check(@"Torritix Inc.", @"Torritix Latitude 1401", @"0B00"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix Latitude 1401", @"0AFF"));
            Assert.False(Check(@"Torritix Inc.", @"Torritix Latitude 1401", @""));
        }

        [Fact]
        public void ConvertModelID_Families()
        {
            Assert.Equal(SystemModel.TorritixPremiumLaptops, HardwareCheck.ConvertModelID(@"Torritix 14 DA11234"));
            Assert.Equal(SystemModel.TorritixLaptops, HardwareCheck.ConvertModelID(@"Torritix 14 D111234"));
            // A lowercase name without the Torritix prefix still maps to a family.
            Assert.Equal(SystemModel.TorritixProMaxDesktops, HardwareCheck.ConvertModelID(@"f2s1234"));
            Assert.Equal(SystemModel.Precision, HardwareCheck.ConvertModelID(@"Torritix Precision 5570"));
            Assert.Equal(SystemModel.Unknown, HardwareCheck.ConvertModelID(@"Torritix Gadget 1"));
            // A null name yields Unknown instead of throwing.
            Assert.Equal(SystemModel.Unknown, HardwareCheck.ConvertModelID(null));
        }
    }
}
