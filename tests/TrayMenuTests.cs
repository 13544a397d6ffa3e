/*
 * Checks the tray menu's items through the main form: choosing help must leave the form alive,
 * while choosing exit must dispose it, which is how the test tells that the program ended.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace mValneLix.Tests
{
    public class TrayMenuTests
    {
        [Fact]
        public void HelpItemLeavesTheProgramRunningAndExitItemEndsIt()
        {
            using (mValneLixForm form = new mValneLixForm())
            {
                // The menu is a private field, so reflection reads it; items are found by their
                // visible text, and Single fails the test if none or several match.
                ContextMenuStrip menu = (ContextMenuStrip)typeof(mValneLixForm).GetField("_mTrayIconMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                try { menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Открыть помощь").PerformClick(); }
                catch (Win32Exception) { } // no web browser here
                Assert.False(form.IsDisposed, "the help item ended the program");

                menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Выход").PerformClick();
                Assert.True(form.IsDisposed);
            }
        }
    }
}
