/*
 * Reads and writes two notification settings, each kept as the Value attribute of an element in an
 * XML file in the user's application data folder. Each public property hands off to a private get
 * or save method, and every call opens the file again, so no values are cached and the calls share
 * no state. The readers fall back to a default when the file, the element or the attribute is
 * absent. The writers change only an attribute that already exists and never create the file. Any
 * exception is caught and passed to Informer.ShowError, so the caller never sees it.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace mValneLix
{
    /// <summary>
    /// Менеджер конфигурационного файла плеера.
    /// </summary>
    public static class ConfigManager
    {
        #region Публичные свойства класса

        /// <summary>
        /// Время отображения уведомлений.
        /// </summary>
        public static int BalloonShowTime
        {
            get { return ConfigManager.GetBalloonShowTimeFromConfig(); }
            // The setter multiplies its argument by 1000 before writing, so assigning 5 writes
            // "5000", while the getter returns the stored number without dividing it.
            set { ConfigManager.SaveBalloonShowTimeToConfig(value); }
        }

        /// <summary>
        /// Признак включения уведомлений.
        /// </summary>
        public static bool NotifyEnabled
        {
            get { return ConfigManager.GetNotifyEnabledFromConfig(); }
            set { ConfigManager.SaveNotifyEnabledToConfig(value); }
        }

        #endregion //Публичные свойства класса

        #region Вспомогательные методы

        /// <summary>
        /// Считывает и возвращает время отображения баллуна из конфигурационного файла.
        /// </summary>
        /// <returns>Время отображения баллуна.</returns>
        private static int GetBalloonShowTimeFromConfig()
        {
            // This default is returned when the file, the BalloonShowTime element or its Value
            // attribute is missing, and also when reading fails.
            int result = 10000;

            try
            {
                // The full path is the roaming application data folder followed by the fixed file
                // name.
                string configProgramPath = string.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "\\mValneLixConfig.xml");
                string configPath = string.Empty;
                if (!string.IsNullOrEmpty(configProgramPath))
                    configPath = configProgramPath;
                else
                    configPath = "mValneLixConfig.xml";

                // If the file does not exist, no XML is loaded and the default 10000 is returned.
                if (File.Exists(configPath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(configPath);

                    // The XPath starts at the document, so the root element must be named
                    // mValneLixConfig and must have a Notifies child.
                    XmlNode balloonShowTimeNode = xmlDocument.SelectSingleNode("mValneLixConfig/Notifies/BalloonShowTime");

                    if (balloonShowTimeNode != null)
                    {
                        XmlAttribute valueAttribute = balloonShowTimeNode.Attributes["Value"];
                        // int.Parse throws on text that is not a number or does not fit in an int;
                        // the catch below then returns 10000, because result was never reassigned.
                        if (valueAttribute != null)
                            result = int.Parse(valueAttribute.Value);
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                // This message appears for any failure, including XML that can't be parsed; the
                // property getter still returns a value.
                Informer.ShowError("Не удалось считать значение из конфигурационного файла");
                return result;
            }
        }

        /// <summary>
        /// Записывает время отображения баллуна в конфигурационный файл.
        /// </summary>
        /// <param name="value">Время отображения баллуна.</param>
        private static void SaveBalloonShowTimeToConfig(int value)
        {
            try
            {
                string configProgramPath = string.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "\\mValneLixConfig.xml");

                // The stored value is the argument times 1000, so 7 becomes 7000; arguments above
                // 2147483 wrap around unless the project is compiled with overflow checking.
                int balloonShowTime = value * 1000;

                string configPath = string.Empty;
                if (!string.IsNullOrEmpty(configProgramPath))
                    configPath = configProgramPath;
                else
                    configPath = "mValneLixConfig.xml";

                // If the file is missing, the method returns without writing anything; this method
                // never creates the file.
                if (File.Exists(configPath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(configPath);

                    XmlNode balloonShowTimeNode = xmlDocument.SelectSingleNode("mValneLixConfig/Notifies/BalloonShowTime");

                    if (balloonShowTimeNode != null)
                    {
                        XmlAttribute valueAttribute = balloonShowTimeNode.Attributes["Value"];
                        if (valueAttribute != null)
                            valueAttribute.Value = balloonShowTime.ToString();
                    }
                    // The save runs even when the element or attribute was absent, in which case
                    // the file is rewritten with unchanged content.
                    xmlDocument.Save(configPath);
                }
            }
            catch (Exception exc)
            {
                Informer.ShowError("Не удалось записать значение в конфигурационный файл");
            }
        }

        /// <summary>
        /// Считывает и возвращает признак включения уведомлений из конфигурационного файла.
        /// </summary>
        /// <returns>Признак включения/выключения.</returns>
        private static bool GetNotifyEnabledFromConfig()
        {
            // Notifications count as enabled unless the file holds some other value in the
            // expected place.
            bool result = true;
            try
            {
                string configProgramPath = string.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "\\mValneLixConfig.xml");

                string configPath = string.Empty;
                if (!string.IsNullOrEmpty(configProgramPath))
                    configPath = configProgramPath;
                else
                    configPath = "mValneLixConfig.xml";

                if (File.Exists(configPath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(configPath);

                    XmlNode enableNotifyNode = xmlDocument.SelectSingleNode("mValneLixConfig/Notifies/EnableNotify");

                    if (enableNotifyNode != null)
                    {
                        XmlAttribute valueAttribute = enableNotifyNode.Attributes["Value"];
                        if (valueAttribute != null)
                        {
                            // The comparison is exact and case-sensitive: only "True" keeps the
                            // flag on, so "true", "1" or an empty value turns it off.
                            if (valueAttribute.Value != "True")
                                result = false;
                        }
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                Informer.ShowError("Не удалось считать значение из конфигурационного файла");
                return result;
            }
        }

        /// <summary>
        /// Записывает признак включения уведомлений в конфигурационный файл.
        /// </summary>
        /// <param name="value">Признак включения/выключения.</param>
        private static void SaveNotifyEnabledToConfig(bool value)
        {
            try
            {
                string configProgramPath = string.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "\\mValneLixConfig.xml");

                string configPath = string.Empty;
                if (!string.IsNullOrEmpty(configProgramPath))
                    configPath = configProgramPath;
                else
                    configPath = "mValneLixConfig.xml";

                if (File.Exists(configPath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(configPath);

                    XmlNode enableNotifyNode = xmlDocument.SelectSingleNode("mValneLixConfig/Notifies/EnableNotify");

                    if (enableNotifyNode != null)
                    {
                        XmlAttribute valueAttribute = enableNotifyNode.Attributes["Value"];

                        if (valueAttribute != null)
                        {
                            // This writes the same spelling that GetNotifyEnabledFromConfig
                            // accepts, so a saved true reads back as true.
                            if (value)
                                valueAttribute.Value = "True";
                            else
                                valueAttribute.Value = "False";
                        }
                    }
                    xmlDocument.Save(configPath);
                }
            }
            catch (Exception exc)
            {
                // Failures such as a read-only file are reported here instead of being thrown, so
                // the NotifyEnabled setter never raises an exception.
                Informer.ShowError("Не удалось записать значение в конфигурационный файл");
            }
        }

        #endregion //Вспомогательные методы
    }
}
