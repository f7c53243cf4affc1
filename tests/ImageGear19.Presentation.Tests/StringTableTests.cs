/*
 * Checks string-table entries by their effect rather than their IDs: one set must spell the
 * page-display property names that bindings use, and two format entries must join a length and a
 * unit text the same way.
 */
using System.Reflection;
using CalloutHitTesting;
using ImageGear.Display;
using Xunit;

namespace ImageGear19.Presentation.Tests
{
    public class StringTableTests
    {
        [Fact]
        public void EveryBindingPathNamesAPropertyOfTheCorePageDisplay()
        {
            string[] paths =
            {
                PrimaryStringTable.GetPrimaryString(1292982930), SecondaryStringTable.GetSecondaryString(1292982928),
                TertiaryStringTable.GetTertiaryString(1292982931), PrimaryStringTable.GetPrimaryString(1292982931),
                SecondaryStringTable.GetSecondaryString(1292982929), PrimaryStringTable.GetPrimaryString(1292982928),
                TertiaryStringTable.GetTertiaryString(1292982928), SecondaryStringTable.GetSecondaryString(1292982934),
                PrimaryStringTable.GetPrimaryString(1292982929),
            };
            // The order matches the lookups above. The reflection check then fails if any of these
            // properties is renamed or is no longer a public instance property of
            // ImGearPageDisplay.
            Assert.Equal(new[] { "Page", "ARTPage", "LUT", "DICOMDisplaySettings", "Channels", "Orientation", "Contrast", "Brightness", "Gamma" }, paths);
            foreach (string path in paths)
                Assert.NotNull(typeof(ImGearPageDisplay).GetProperty(path, BindingFlags.Public | BindingFlags.Instance));
        }

        [Fact]
        public void RulerLabelFormatsJoinTheLengthAndTheLabelText()
        {
            // Two entries from different tables must give the same label for the same arguments,
            // so a change to either one shows up here.
            Assert.Equal("12.5 mm", string.Format(TertiaryStringTable.GetTertiaryString(1292982937), "12.5", "mm"));
            Assert.Equal("12.5 mm", string.Format(PrimaryStringTable.GetPrimaryString(1292982938), "12.5", "mm"));
        }
    }
}
