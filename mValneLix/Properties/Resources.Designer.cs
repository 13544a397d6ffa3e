namespace mValneLix.Properties
{
	using System.Drawing;
	using System.Resources;

	/// <summary>
	/// Строго типизированный доступ к ресурсам Properties/Resources.resx.
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager _mResourceManager;

		internal static ResourceManager ResourceManager
		{
			get {
				if (_mResourceManager == null)
					_mResourceManager = new ResourceManager("mValneLix.Properties.Resources", typeof(Resources).Assembly);
				return _mResourceManager;
			}
		}

		internal static Bitmap background
		{
			get { return (Bitmap)ResourceManager.GetObject("background"); }
		}

		internal static Bitmap no_photo
		{
			get { return (Bitmap)ResourceManager.GetObject("no_photo"); }
		}

		internal static Bitmap close_button
		{
			get { return (Bitmap)ResourceManager.GetObject("close_button"); }
		}
	}
}
