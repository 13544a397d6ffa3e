/*
 * Covers start-up pieces: the Plugins folder must yield exactly three player plug-ins, and
 * SettingsForm must write settings that ConfigManager then reads back from a fresh copy of the
 * shipped configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using mValneLix.Core;
using Xunit;

namespace mValneLix.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadsEveryPlayerPluginFromPlugins()
        {
            var plugins = PluginManager.LoadPlugins<IPlayerSupportPlugin>(TestPaths.Plugins, "*.dll");

            // Ordinal order puts capitals before lower case, so iTunes sorts after Winamp.
            Assert.Equal(new[] { "VLC", "Winamp", "iTunes" }, plugins.Values.Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void SettingsFormSavesWhatConfigManagerReadsBack()
        {
            // Under Mono the application-data folder is $XDG_CONFIG_HOME; the shipped defaults go there as the start puts them.
            string appData = TestPaths.NewFolder();
            // The variable stays set for the whole test process, not just this test.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mValneLixConfig.xml"), Path.Combine(appData, "mValneLixConfig.xml"));

            using (SettingsForm form = new SettingsForm())
            {
                // Show raises Load, which fills the controls from the copied configuration.
                form.Show();
                CheckBox notifyEnabled = (CheckBox)form.Controls["_mNotifyEnabled"];
                NumericUpDown showTime = (NumericUpDown)form.Controls["_mShowTime"];
                Assert.True(notifyEnabled.Checked);
                Assert.Equal(10, showTime.Value);

                notifyEnabled.Checked = false;
                showTime.Value = 5;
                ((Button)form.Controls["_mSaveButton"]).PerformClick();
                // Save closes the form, and closing a form opened with Show disposes it.
                Assert.True(form.IsDisposed);
            }

            Assert.False(ConfigManager.NotifyEnabled);
            // The five seconds entered in the form are read back as 5000 milliseconds.
            Assert.Equal(5000, ConfigManager.BalloonShowTime);
        }
    }
}
