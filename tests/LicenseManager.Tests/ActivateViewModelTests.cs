/*
 * Drives ActivateViewModel with a RecordingMessageQueue and a RalvevexZbi library in MODE[0].
 * Configuring stays disabled until the code reaches MaxLength. A refused activation is reported
 * with the code and leaves the previously stored code in place. The clear command empties both the
 * stored code and the bound text.
 */
using Xunit;

namespace LicenseManager.Tests
{
    public class ActivateViewModelTests
    {
        private const string NewCode = "0123abcd-4567-89ab-cdef-0123456789ab";

        [Fact]
        public void ActivationOfANewCodeQueuesTheServersRefusalAndKeepsTheStoredCode()
        {
            // The stored code is shared state, so it is set first to tell a kept code from a
            // replaced one.
            LicenseHelper.SaveLicenseCode("stored-code");
            var messages = new RecordingMessageQueue();
            var activate = new ActivateViewModel(messages, new RalvevexZbi(), LicenseHelper.MODE[0]);

            activate.LicenseCode = NewCode.Substring(0, activate.MaxLength - 1);
            Assert.False(activate.IsConfigureEnabled);

            activate.LicenseCode = NewCode;
            Assert.True(activate.IsConfigureEnabled);
            activate.LicenseActivationCommand.Execute(null);

            Assert.Contains(messages.Messages, m => m.Contains("refused") && m.Contains(NewCode));
            Assert.Equal("stored-code", LicenseHelper.GetLicenseCode());
            Assert.True(activate.IsConfigureEnabled);
        }

        [Fact]
        public void ClearEmptiesTheStoredCode()
        {
            LicenseHelper.SaveLicenseCode(NewCode);
            var activate = new ActivateViewModel(new RecordingMessageQueue(), new RalvevexZbi(), LicenseHelper.MODE[0]);

            activate.LicenseClearCommand.Execute(null);

            Assert.Equal(string.Empty, LicenseHelper.GetLicenseCode());
            Assert.Equal(string.Empty, activate.LicenseCode);
        }
    }
}
