/*
 * Opens a text notification for each of the tray's messages and checks its layout: the text,
 * wrapped to the label's width, must fit inside the label, and the label must stay inside the
 * window and left of the close button.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace mValneLix.Tests
{
    public class TrayClickTests
    {
        [Fact]
        public void TextNotificationShowsTheWholeTextLeftOfTheCloseButton()
        {
            // The two texts that _mTrayIcon_MouseUp shows.
            foreach (string text in new[] { "В данной композиции отсутствует текст.", "Сейчас ничего не играет!" })
            {
                using (NotifyLyricsForm form = new NotifyLyricsForm())
                {
                    form.ShowNotify(text);
                    Label label = (Label)form.Controls["_mArtist"];
                    Control closeButton = form.Controls["_mCloseButton"];
                    // The width is fixed to the label's and the height left unbounded, so the
                    // height measured is what the wrapped text takes at that width.
                    Size needed = TextRenderer.MeasureText(text, label.Font, new Size(label.Width, int.MaxValue), TextFormatFlags.WordBreak);

                    Assert.True(needed.Width <= label.Width && needed.Height <= label.Height, text + ": needs " + needed + ", label holds " + label.Size);
                    // Bottom is compared with ClientSize rather than Size, so the title bar and
                    // borders don't count as room.
                    Assert.True(label.Right <= closeButton.Left && label.Bottom <= form.ClientSize.Height, text + ": label " + label.Bounds + " leaves the window or covers the close button");
                }
            }
        }
    }
}
