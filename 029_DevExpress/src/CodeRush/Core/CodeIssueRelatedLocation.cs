/*
 * Describes a location tied to a code issue: a project name, a file path and a source range, plus
 * an untyped tag. It implements ISerializable by hand, writing and reading the three location
 * fields under their own field names. The tag is not serialized and comes back null.
 */
using System;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    [Serializable]
    public class CodeIssueRelatedLocation : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Deserialization constructor. The keys must match those written in GetObjectData exactly,
        /// or SerializationInfo throws a SerializationException.
        /// </summary>
        protected CodeIssueRelatedLocation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            _ProjectFullName = info.GetString("_ProjectFullName");
            _FilePath = info.GetString("_FilePath");
            _Range = (DevExpress.CodeRush.StructuralParser.SourceRange)info.GetValue("_Range", typeof(DevExpress.CodeRush.StructuralParser.SourceRange));
        }


        public CodeIssueRelatedLocation(string projectFullName, string filePath, SourceRange range)
        {
            _ProjectFullName = projectFullName;
            _FilePath        = filePath;
            _Range           = range;
        }
        /// <summary>
        /// Demands serialization-formatter permission from callers before the field values are
        /// handed to the serializer.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_ProjectFullName", _ProjectFullName);
            info.AddValue("_FilePath", _FilePath);
            info.AddValue("_Range", _Range, typeof(DevExpress.CodeRush.StructuralParser.SourceRange));
        }
        private string _ProjectFullName;
        private string _FilePath;
        private SourceRange _Range;
        /// <summary>
        /// Not serialized, so it is lost on a serialization round trip.
        /// </summary>
        private object _Tag;
        public string ProjectFullName
        {
            get { return _ProjectFullName; }
            set { _ProjectFullName = value; }
        }
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }
        public SourceRange Range
        {
            get { return _Range; }
            set { _Range = value; }
        }
        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }
    }
}
