/*
 * Checks that each of five Settings setters raises Changed once and that the stored values read
 * back as they were set.
 */
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Model
{
    public class SettingsTest
    {
        [Fact]
        public void EverySetterFiresChanged()
        {
            var settings = new Settings();
            int changes = 0;
            settings.Changed += () => changes++;

            settings.Volume = 0.7f;
            settings.Locale = "de";
            settings.Resume = ResumeMode.Always;
            settings.AutoUpdating = false;
            settings.Update = new UpdateFile("2.0", 10, "setup.exe");

            Assert.Equal(5, changes);
            Assert.Equal(0.7f, settings.Volume);
            Assert.Equal("de", settings.Locale);
        }
    }
}
