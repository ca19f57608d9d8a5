/*
 * Checks where LicenseHelper keeps licence codes. GetLicenseCode with a mode reads only that
 * mode's file, ZBI_LIC_FILE for MODE[0] and KIT_LIC_FILE for MODE[1], and a missing file reads as
 * an empty string. The overloads without a mode round-trip a code through the registry.
 */
using System;
using System.IO;
using Xunit;

namespace LicenseManager.Tests
{
    public class LicenseHelperTests
    {
        [Fact]
        public void GetLicenseCodeOfAModeReadsTheFileOfThatModeOnly()
        {
            // Mono can't compile SaveLicenseCode(code, mode), whose MessageBox is WPF's, so the
            // test writes the files where it writes them: the folder below, which it does not create.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Zebra Technologies\\Firmware Downloader and ZBI Key Manager\\Nalpeiron\\";
            Directory.CreateDirectory(folder);
            // Deleting both files first means no earlier run decides the first assert; File.Delete
            // does nothing when a file is absent.
            File.Delete(folder + LicenseHelper.ZBI_LIC_FILE);
            File.Delete(folder + LicenseHelper.KIT_LIC_FILE);

            Assert.Equal(string.Empty, LicenseHelper.GetLicenseCode(LicenseHelper.MODE[0]));

            File.WriteAllText(folder + LicenseHelper.ZBI_LIC_FILE, "zbi-code");
            Assert.Equal("zbi-code", LicenseHelper.GetLicenseCode(LicenseHelper.MODE[0]));
            Assert.Equal(string.Empty, LicenseHelper.GetLicenseCode(LicenseHelper.MODE[1]));

            File.WriteAllText(folder + LicenseHelper.KIT_LIC_FILE, "kit-code");
            Assert.Equal("kit-code", LicenseHelper.GetLicenseCode(LicenseHelper.MODE[1]));
            // Writing the kit file must not change what MODE[0] reads.
            Assert.Equal("zbi-code", LicenseHelper.GetLicenseCode(LicenseHelper.MODE[0]));
        }

        [Fact]
        public void GetLicenseCodeReadsWhatSaveLicenseCodeStoredInTheRegistry()
        {
            Assert.True(LicenseHelper.SaveLicenseCode("registry-code"));

            Assert.Equal("registry-code", LicenseHelper.GetLicenseCode());
        }
    }
}
