// Stand-in for the maker's project converter (ewconvert.EWConverter.Converter): writes a copy of the project file with its Version set.
using System.IO;
using System.Xml;

namespace ewconvert.EWConverter
{
    public class Converter
    {
        // Copy beside the original, named <name>-<version>.pmp, with the root's Version attribute set to productFullVersion
        public string ConvertProject(string projectFile, string productCode, string productFullVersion)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(projectFile);
            xd.DocumentElement.SetAttribute("Version", productFullVersion);
            string file = Path.Combine(Path.GetDirectoryName(projectFile), Path.GetFileNameWithoutExtension(projectFile) + "-" + productFullVersion + ".pmp");
            xd.Save(file);
            return file;
        }
    }
}
