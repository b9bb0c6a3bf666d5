/*
 * Saves duplicate code search results as XML and reads them back. Save writes a Clusters root with
 * one Cluster element per cluster, which carries a DuplicatesCount attribute and one Duplicate
 * element per item holding FilePath, an optional ProjectPath and Range. Load parses the same
 * layout back into a new result. Ranges are written as "line,offset;line,offset", so a range from
 * (3,5) to (10,1) becomes "3,5;10,1", and the Try parsers reverse that format.
 */
using System.IO;
using System.Xml;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    using System.Collections.Generic;

    public class DuplicateCodeXmlReport {
        const string StrClusters = "Clusters";
        const string StrCluster = "Cluster";
        const string StrDuplicatesCount = "DuplicatesCount";
        const string StrDuplicate = "Duplicate";
        const string StrFilePath = "FilePath";
        const string StrProjectPath = "ProjectPath";
        const string StrRange = "Range";
        const string StrSemiColon = ";";
        const string StrComma = ",";

        #region Static
        /// <summary>
        /// A null value adds no attribute at all; any other value is stored through its ToString.
        /// </summary>
        private static void AppendAttribute(XmlDocument xmlDocument, System.Xml.XmlElement element, string name, object value) {
            if (value == null)
                return;

            System.Xml.XmlAttribute attribute = xmlDocument.CreateAttribute(name);
            attribute.Value = value.ToString();
            element.Attributes.Append(attribute);
        }
        
        private static void SaveClusters(XmlDocument xmlDocument, IEnumerable<DuplicateCodeCluster> clusters) {
            System.Xml.XmlElement xmlReportRoot = xmlDocument.CreateElement(StrClusters);

            foreach (DuplicateCodeCluster cluster in clusters) {
                System.Xml.XmlElement xmlClusterNode = xmlDocument.CreateElement(StrCluster);

                xmlReportRoot.AppendChild(xmlClusterNode);

                AppendAttribute(xmlDocument, xmlClusterNode, StrDuplicatesCount, cluster.DuplicatesCount);
                AddClusterDuplicates(xmlDocument, xmlClusterNode, cluster.Duplicates);
            }

            // The root is added last, as the only child of the document, which is the node
            // LoadClusters reads back as ChildNodes[0].
            xmlDocument.AppendChild(xmlReportRoot);
        }

        private static void AddClusterDuplicates(XmlDocument xmlDocument, System.Xml.XmlElement clusterNode, IEnumerable<DuplicateCodeItem> duplicates) {
            foreach (DuplicateCodeItem item in duplicates) {
                string filePath = item.FilePath;
                SourceRange range = item.Range;

                System.Xml.XmlElement xmlDuplicate = xmlDocument.CreateElement(StrDuplicate);
                AppendAttribute(xmlDocument, xmlDuplicate, StrFilePath, filePath);
                // ProjectPath is written only when it is non-empty, so an empty path and a missing
                // path both load back with ProjectPath unset.
                if (!string.IsNullOrEmpty(item.ProjectPath))
                    AppendAttribute(xmlDocument, xmlDuplicate, StrProjectPath, item.ProjectPath);
                AppendAttribute(xmlDocument, xmlDuplicate, StrRange, SourceRangeToString(range));

                clusterNode.AppendChild(xmlDuplicate);
            }
        }

        private static void LoadClusters(DuplicateCodeSearchTaskResult result, XmlDocument xmlDocument) {
            System.Xml.XmlNode xmlReportRoot = xmlDocument.ChildNodes[0];
            foreach (System.Xml.XmlElement clusterNode in xmlReportRoot.ChildNodes) {
                System.Xml.XmlAttribute xmlDuplicatesCountAttribute = clusterNode.Attributes[StrDuplicatesCount];

                int duplicatesCount;
                // A cluster whose count fails to parse stops the whole load; clusters read before
                // it stay in the result.
                if (!int.TryParse(xmlDuplicatesCountAttribute.Value, out duplicatesCount))
                    return;

                DuplicateCodeCluster cluster = new DuplicateCodeCluster();
                LoadClusterDuplicates(cluster, clusterNode);

                result.AddCluster(cluster);
            }
        }

        private static bool TryParseSourcePoint(string s, out SourcePoint point) {
            point = SourcePoint.Empty;

            if (string.IsNullOrEmpty(s))
                return false;

            string[] components = s.Split(new string [] { StrComma }, System.StringSplitOptions.RemoveEmptyEntries);
            if (components.Length < 2)
                return false;

            string lineStr = components[0];
            int line;
            if (!int.TryParse(lineStr, out line))
                return false;

            string offsetStr = components[1];
            int offset;
            if (!int.TryParse(offsetStr, out offset))
                return false;

            point = new SourcePoint(line, offset);

            return true;
        }

        private static bool TryParseSourceRange(string s, out SourceRange range) {
            range = SourceRange.Empty;

            if (string.IsNullOrEmpty(s))
                return false;

            // The range text is split at the semicolon into start and end point text, each parsed
            // by TryParseSourcePoint.
            string[] components = s.Split(new string [] { StrSemiColon }, System.StringSplitOptions.RemoveEmptyEntries);
            if (components.Length < 2)
                return false;

            SourcePoint start;
            if (!TryParseSourcePoint(components[0], out start))
                return false;

            SourcePoint end;
            if (!TryParseSourcePoint(components[1], out end))
                return false;

            range = new SourceRange(start, end);

            return true;
        }

        private static string SourceRangeToString(SourceRange range) {
            return SourcePointToString(range.Start) + StrSemiColon + SourcePointToString(range.End);
        }

        private static string SourcePointToString(SourcePoint point) {
            return point.Line.ToString() + StrComma + point.Offset.ToString();
        }

        private static void LoadClusterDuplicates(DuplicateCodeCluster cluster, System.Xml.XmlElement clusterNode) {
            foreach (System.Xml.XmlElement duplicateNode in clusterNode.ChildNodes) {
                DuplicateCodeItem duplicate = new DuplicateCodeItem();

                System.Xml.XmlAttribute filePathAttribute = duplicateNode.Attributes[StrFilePath];
                if (filePathAttribute != null)
                    duplicate.FilePath = filePathAttribute.Value;

                System.Xml.XmlAttribute projectPathAttribute = duplicateNode.Attributes[StrProjectPath];
                if (projectPathAttribute != null)
                    duplicate.ProjectPath = projectPathAttribute.Value;

                System.Xml.XmlAttribute rangeAttribute = duplicateNode.Attributes[StrRange];

                SourceRange range;
                // A range that fails to parse leaves the item's Range unset, but the duplicate is
                // still added to the cluster.
                if (TryParseSourceRange(rangeAttribute.Value, out range))
                    duplicate.Range = range;

                cluster.AddDuplicate(duplicate);
            }

        }

        #endregion

        public static void Save(DuplicateCodeSearchTaskResult result, string path) {
            XmlDocument xmlDocument = new XmlDocument();

            SaveClusters(xmlDocument, result.Clusters);

            // Any existing file at the path is deleted before the new document is written.
            if (File.Exists(path))
                File.Delete(path);

            xmlDocument.Save(path);
        }

        public static DuplicateCodeSearchTaskResult Load(string path) {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs or entities
            // referenced by the file.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(path);

            DuplicateCodeSearchTaskResult result = new DuplicateCodeSearchTaskResult();

            LoadClusters(result, xmlDocument);

            return result;
        }

    }
}
