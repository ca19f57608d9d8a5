/*
 * Checks the two outcomes of DeactivateViewModel. An empty code is turned down with one message
 * before the library is touched. With an initialised RalvevexZbi, a refused deactivation is
 * reported with the code and the server's reason, the page is enabled again, progress reaches 100
 * and the library is no longer in use.
 */
using System.Threading.Tasks;
using Xunit;

namespace LicenseManager.Tests
{
    public class DeactivateViewModelTests
    {
        [Fact]
        public void AnEmptyCodeIsReportedBeforeAnyLibraryCall()
        {
            var messages = new RecordingMessageQueue();
            // No library at all: any call to it would throw.
            var deactivate = new DeactivateViewModel(messages, null, LicenseHelper.MODE[0]) { LicenseCode = "" };

            deactivate.LicenseDeactivationCommand.Execute(null);

            Assert.Equal(new[] { "License code missing" }, messages.Messages);
            Assert.True(deactivate.IsEnabled);
        }

        [Fact]
        public async Task TheServersRefusalIsReportedAndThePageIsEnabledAgain()
        {
            var library = new RalvevexZbi();
            bool badImage = false;
            Assert.Equal(0, library.init(3467, 120, 7, 777, 400, ref badImage));
            var messages = new RecordingMessageQueue();
            var deactivate = new DeactivateViewModel(messages, library, LicenseHelper.MODE[0]) { LicenseCode = "0123abcd-4567-89ab-cdef-0123456789ab" };

            deactivate.LicenseDeactivationCommand.Execute(null);
            // The deactivation finishes off the test thread, so the loop polls IsEnabled every 50
            // ms for at most 100 rounds, about five seconds, before the asserts run.
            for (int i = 0; i < 100 && !deactivate.IsEnabled; i++)
            {
                await Task.Delay(50);
            }

            Assert.True(deactivate.IsEnabled);
            Assert.Equal(100, deactivate.ProgressBar);
            Assert.Contains("License code '0123abcd-4567-89ab-cdef-0123456789ab' deactivation failed - 'The licence server refused the request'", messages.Messages);
            Assert.False(library.InUse);
        }
    }
}
