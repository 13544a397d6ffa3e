using System;
using System.IO;
using System.Windows.Forms;

namespace mValneLix
{
	static class Program
	{
		/// <summary>
		/// Точка входа: кладёт настройки по умолчанию в папку данных приложения, если их там нет, и запускает mValneLix в трее.
		/// </summary>
		[STAThread]
		static void Main()
		{
			string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string configPath = appDataPath + "\\mValneLixConfig.xml";
			if (!File.Exists(configPath)) {
				Directory.CreateDirectory(appDataPath);
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mValneLixConfig.xml"), configPath);
			}

			Application.EnableVisualStyles();
			Application.Run(new mValneLixForm());
		}
	}
}
