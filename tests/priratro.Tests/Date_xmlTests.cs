/*
 * Checks that Date_xml reads the shipped data.xml and reads back what it saves. Because data_path
 * is static, the constructor copies the shipped file to a unique temp file for each test. Writing
 * tests point data_path at that copy, and Dispose points it back to the shipped file and deletes
 * the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ralvoto.Utils;
using Xunit;

namespace priratro.Tests
{
    public class Date_xmlTests : IDisposable
    {
        readonly string _shipped = Path.Combine(AppContext.BaseDirectory, "data.xml");
        readonly string _copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public Date_xmlTests()
        {
            File.Copy(_shipped, _copy);
        }

        public void Dispose()
        {
            Date_xml.data_path = _shipped;
            File.Delete(_copy);
        }

        [Fact]
        public void ShippedDataLoadsAsTheProgramReadsIt()
        {
            Date_xml.data_path = _shipped;

            List<string> colors = Date_xml.GetAllColors();
            // These values describe the shipped file, so editing data.xml means updating them.
            Assert.Equal("#FFFF0000", colors[0]);
            Assert.Equal(6, colors.Count);
            Assert.Equal(0, Date_xml.GetDefaultColorIndex());
            Assert.Equal(50, Date_xml.GetDefaultOpacity());
        }

        [Fact]
        public void SavedSettingsReadBack()
        {
            Date_xml.data_path = _copy;
            List<string> colors = Date_xml.GetAllColors();
            // Reversing makes the saved order differ from the one that was read, so the round trip
            // shows that order is kept.
            colors.Reverse();

            Date_xml.SaveAllColors(colors);
            Date_xml.SaveDefaultColor("3");
            Date_xml.SaveDefaultOpacity("70");

            Assert.Equal(colors, Date_xml.GetAllColors());
            Assert.Equal(3, Date_xml.GetDefaultColorIndex());
            Assert.Equal(70, Date_xml.GetDefaultOpacity());
        }

        [Fact]
        public void SettingsThatAreNotWholeNumbersAreRefused()
        {
            Date_xml.data_path = _copy;

            // Both settings are saved as raw text, and a value that is not a whole number fails
            // only when it is read back.
            Date_xml.SaveDefaultColor("red");
            Assert.Throws<FormatException>(() => Date_xml.GetDefaultColorIndex());

            Date_xml.SaveDefaultOpacity("0.5");
            Assert.Throws<FormatException>(() => Date_xml.GetDefaultOpacity());
        }
    }
}
