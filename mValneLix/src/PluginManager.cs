using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace mValneLix
{
	public static class PluginManager
	{
		/// <summary>
		/// Создаёт по одному экземпляру каждого открытого класса из сборок папки, который реализует T.
		/// </summary>
		/// <param name="folder">Папка с плагинами.</param>
		/// <param name="pattern">Маска файлов сборок.</param>
		/// <returns>Плагины по полному имени их класса.</returns>
		public static Dictionary<string, T> LoadPlugins<T>(string folder, string pattern)
		{
			Dictionary<string, T> plugins = new Dictionary<string, T>();
			foreach (string file in Directory.GetFiles(folder, pattern)) {
				foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes()) {
					if (type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
						plugins[type.FullName] = (T)Activator.CreateInstance(type);
				}
			}
			return plugins;
		}
	}
}
