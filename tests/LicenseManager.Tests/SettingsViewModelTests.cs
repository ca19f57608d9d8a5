/*
 * Checks the apply command of SettingsViewModel against the proxy settings in three places: the
 * registry read by LicenseHelper.ReadProxySettings, Properties.Settings.Default, and the
 * SettingsEvent. When the library is free, applying writes the new server, port and in-use flag to
 * both stores, raises one REFRESH_RALVEVEX_EVENT and queues one message. When the library's InUse
 * is set, nothing is written, no event is raised and the user is asked to try again.
 */
using System.Collections.Generic;
using Xunit;

namespace LicenseManager.Tests
{
    public class SettingsViewModelTests
    {
        [Fact]
        public void AppliedProxyReachesTheRegistryTheLibrarysSettingsAndMainWindow()
        {
            // The registry and Properties.Settings.Default outlive each test, so each test writes
            // known values before building the model, which shows them as soon as it is built.
            LicenseHelper.WriteProxySettings("proxy.example", "8080", false);
            var messages = new RecordingMessageQueue();
            var settings = new SettingsViewModel(messages, new RalvevexZbi());
            var events = new List<int>();
            settings.SettingsEvent += (sender, e) => events.Add(e.EventID);

            Assert.Equal("proxy.example", settings.ProxyServer);
            Assert.Equal("8080", settings.ProxyPort);
            Assert.False(settings.ProxyCheckBox);

            settings.ProxyServer = "other.example";
            settings.ProxyPort = "3128";
            settings.ProxyCheckBox = true;
            settings.ApplySettingsCommand.Execute(null);

            string server = null, port = null;
            bool inUse = false;
            LicenseHelper.ReadProxySettings(ref server, ref port, ref inUse);
            Assert.Equal(("other.example", "3128", true), (server, port, inUse));
            var stored = Properties.Settings.Default;
            Assert.Equal(("other.example", "3128", true), (stored.ProxyServer, stored.ProxyPort, stored.ProxyInUse));
            Assert.Equal(new[] { LicenseHelper.REFRESH_RALVEVEX_EVENT }, events);
            Assert.Equal(new[] { "Settings applied" }, messages.Messages);
        }

        [Fact]
        public void NothingIsAppliedWhileTheLibraryIsInUse()
        {
            LicenseHelper.WriteProxySettings("proxy.example", "8080", false);
            var stored = Properties.Settings.Default;
            stored.ProxyServer = "saved.example";
            var messages = new RecordingMessageQueue();
            var settings = new SettingsViewModel(messages, new RalvevexZbi() { InUse = true });
            bool raised = false;
            settings.SettingsEvent += (sender, e) => raised = true;

            settings.ProxyServer = "other.example";
            settings.ApplySettingsCommand.Execute(null);

            string server = null, port = null;
            bool inUse = false;
            LicenseHelper.ReadProxySettings(ref server, ref port, ref inUse);
            Assert.Equal("proxy.example", server);
            // saved.example was put straight into the settings object, so its surviving shows that
            // the apply step never saved there.
            Assert.Equal("saved.example", stored.ProxyServer);
            Assert.False(raised);
            Assert.Equal(new[] { "Activation/Deactivation in progress, please try again later" }, messages.Messages);
        }
    }
}
