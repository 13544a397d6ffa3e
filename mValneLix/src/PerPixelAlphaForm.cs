using System.Drawing;
using System.Windows.Forms;

namespace mValneLix
{
	/// <summary>
	/// Окно, лицом которого служит картинка на всю его площадь. Обычная форма Windows Forms: слоёных окон user32 под Mono нет.
	/// </summary>
	public class PerPixelAlphaForm : Form
	{
		public void SetBitmap(Bitmap bitmap)
		{
			BackgroundImage = bitmap;
			BackgroundImageLayout = ImageLayout.Stretch;
		}
	}
}
