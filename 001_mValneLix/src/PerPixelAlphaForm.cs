using System.Drawing;
using System.Windows.Forms;

namespace mValneLix
{
	/// <summary>
	/// Окно без рамки, лицом которого служит картинка. Обычная форма Windows Forms: слоёных окон user32 под Mono нет.
	/// </summary>
	public class PerPixelAlphaForm : Form
	{
		public void SetBitmap(Bitmap bitmap)
		{
			BackgroundImage = bitmap;
			ClientSize = bitmap.Size;
		}
	}
}
