using Xunit;

namespace LicenseManager.Tests
{
    public class InfoViewModelTests
    {
        [Fact]
        public void ShowsTheExecutablesProductVersionCopyrightAndTheLibraryDetailsGiven()
        {
            var info = new InfoViewModel("Library Version: 9.8", "Machine Type: TestBox");

            Assert.Equal("License Manager Version: 1.0.0", info.ProductNameAndVersion);
            Assert.Equal("©2025 Example Devices Corporation and/or its affiliates. All rights reserved.", info.ProductCopyRight);
            Assert.Equal("Library Version: 9.8", info.NalpDllVersion);
            Assert.Equal("Machine Type: TestBox", info.MachineType);
        }
    }
}
