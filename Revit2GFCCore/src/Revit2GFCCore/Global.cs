using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Revit2GFCCore
{
    /// <summary>
    /// The add-in's folders and settings. Init takes the add-in folder (WorkPath, where the data
    /// files lie; images in its Image folder, ImgPath) and reads Settings.xml from it: the
    /// product, the version, the project name, the user folder name (UserPath, under the user's
    /// application data, where a user's copy of Keywords.xml is kept), the check kinds offered
    /// and which cost-model categories and types carry a concrete grade. Before Init the add-in
    /// folder is the parent of the folder holding this assembly.
    /// </summary>
    public class Global
    {
        private static Global current = null;

        public static Global Current()
        {
            if (current == null)
            {
                current = new Global();
                current.Init(Path.GetDirectoryName(Path.GetDirectoryName(typeof(Global).Assembly.Location)));
            }
            return current;
        }

        /// <summary>
        /// The add-in folder, without a trailing separator.
        /// </summary>
        public string WorkPath { get; private set; } = "";

        /// <summary>
        /// The user's folder of the add-in, without a trailing separator.
        /// </summary>
        public string UserPath { get; private set; } = "";

        /// <summary>
        /// The image folder, with a trailing separator.
        /// </summary>
        public string ImgPath { get; private set; } = "";

        public string ProjectName { get; private set; } = "";

        internal string ProductName { get; private set; } = "";

        internal string Version { get; private set; } = "";

        internal List<int> CheckContents { get; } = new List<int>();

        internal HashSet<string> MaterialCategories { get; } = new HashSet<string>();

        internal HashSet<string> NoMaterialTypes { get; } = new HashSet<string>();

        public void Init(string path)
        {
            WorkPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            ImgPath = Path.Combine(WorkPath, "Image") + Path.DirectorySeparatorChar;

            string settingFile = Path.Combine(WorkPath, "Settings.xml");
            XElement settings = File.Exists(settingFile) ? XDocument.Load(settingFile).Root : new XElement("Settings");
            ProductName = (string)settings.Element("ProductName") ?? "";
            Version = (string)settings.Element("Version") ?? "";
            ProjectName = (string)settings.Element("ProjectName") ?? "";
            string userFolder = (string)settings.Element("UserFolder") ?? "";
            UserPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), userFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            CheckContents.Clear();
            CheckContents.AddRange(List(settings, "CheckContents").Select(kind => int.Parse(kind, CultureInfo.InvariantCulture)));
            MaterialCategories.Clear();
            MaterialCategories.UnionWith(List(settings, "MaterialCategories"));
            NoMaterialTypes.Clear();
            NoMaterialTypes.UnionWith(List(settings, "NoMaterialTypes"));
        }

        private static IEnumerable<string> List(XElement settings, string name)
        {
            return ((string)settings.Element(name) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => item.Trim());
        }
    }
}
