// Stand-in for the platform's configuration service (NovelMedicalPlatformConfig): reads an XML
// settings file on each call. The file is the one named by the environment variable
// NOVEL_PLATFORM_CONFIG, else NovelMedicalPlatformConfig.xml beside the assembly. A path such as
// SystemConfig\ScanConfig\CenterHeight names nested elements from the root down.
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace NovelMedicalPlatformConfigNS
{
    public class NovelMedicalPlatformConfig
    {
        private static readonly NovelMedicalPlatformConfig instance = new NovelMedicalPlatformConfig();

        public static NovelMedicalPlatformConfig Instance()
        {
            return instance;
        }

        /// <summary>Text of the element at the path, or null when the file or element is missing.</summary>
        public string GetConfigValue(string path)
        {
            return FindElement(path)?.Value;
        }

        /// <summary>The element's text as a number, or 0 when it is missing or not a number.</summary>
        public double GetConfigValueDouble(string path)
        {
            double value;
            return double.TryParse(GetConfigValue(path), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>The attribute of the element at the path, or null when any of them is missing.</summary>
        public string GetAttributeValue(string path, string attribute)
        {
            return FindElement(path)?.Attribute(attribute)?.Value;
        }

        private static XElement FindElement(string path)
        {
            string file = Environment.GetEnvironmentVariable("NOVEL_PLATFORM_CONFIG");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(AppContext.BaseDirectory, "NovelMedicalPlatformConfig.xml");
            }
            if (!File.Exists(file))
            {
                return null;
            }
            XContainer node = XDocument.Load(file);
            foreach (string name in path.Split('\\'))
            {
                node = node?.Element(name);
            }
            return node as XElement;
        }
    }
}
