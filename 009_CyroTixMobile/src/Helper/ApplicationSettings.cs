/*
 * Reads named settings from an XML document embedded in the assembly, parsing it on first use and
 * serving later reads from the cached copy. Each getter looks for a child element named by the key
 * under the root "config" element and returns a fallback when that element is missing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace CyroTix.Mobile.Helper
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// Volatile so a document stored by one thread is seen complete by others; with no lock,
        /// simultaneous first reads may each parse and the last store is kept.
        /// </summary>
        private static volatile XDocument _configCache;

        static XDocument Config
        {
            get
            {
                var config = _configCache;
                if (config != null) return config;

                Stream stream = typeof(ApplicationSettings).GetTypeInfo().Assembly
                    .GetManifestResourceStream("CyroTix.Mobile.ConfigurationSettings.xml");
                if (stream == null)
                {
                    throw new NullReferenceException($"unable to load configuration settings");
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    config = XDocument.Parse(reader.ReadToEnd());
                }

                _configCache = config;
                return config;
            }
        }

        public static int GetIntValueByKey(string key, int defaultValue = 100)
        {
            XElement element = Config.Element("config")?.Element(key);
            if (element != null)
            {
                // int.Parse throws when the element's text is not an integer; only a missing
                // element yields the default, which is 100 unless the caller passes one.
                return int.Parse(element.Value);
            }
            return defaultValue;
        }

        public static string GetStringValueByKey(string key, string defaultValue = null)
        {
            XElement element = Config.Element("config")?.Element(key);
            if (element != null)
            {
                return element.Value;
            }
            return defaultValue;
        }

        public static object GetValueAsObjectByKey(string key)
        {
            var element = Config.Element("config")?.Element(key);
            if (element != null)
            {
                return element.Value;
            }
            return null;
        }
    }
}
