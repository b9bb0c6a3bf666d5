/*
 * Inserts an XML documentation comment above the member at the caret, copied from the member it
 * overrides or implements when one exists, otherwise built as a stub. CheckAvailability, Apply and
 * PreparePreview all start from GetActiveMember. Apply and the preview share
 * GenerateXmlDocComment, which reads a source base member's comment directly, reads a referenced
 * assembly's XML documentation file through _DocReaders, and falls back to GetDefaultXmlDocComment
 * when either yields nothing. File text arrives as flat inner XML, which GetFormattedFlatXmlString
 * splits into prefixed lines.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using Log = DevExpress.CodeRush.Diagnostics.Messages.Log;
using XmlNode = System.Xml.XmlNode;

namespace Code_Creation
{
    public partial class AddXmlCommentsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Readers keyed by assembly file path; this exists only between InitializePlugIn and
        /// FinalizePlugIn, which sets it to null.
        /// </summary>
        private XmlDocReaderCollection _DocReaders;

        public AddXmlCommentsPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            _DocReaders = new XmlDocReaderCollection();
        }

        public override void FinalizePlugIn()
        {
            _DocReaders = null;
            base.FinalizePlugIn();
        }

        /// <summary>
        /// A member counts as documented when a DocComment is attached or its first child node is
        /// an XmlDocComment; a member with neither counts as undocumented.
        /// </summary>
        private bool XmlDocCommentExist(Member activeMember)
        {
            if (activeMember == null)
                return false;
            else if (activeMember.DocComment != null)
                return true;
            else if (activeMember.NodeCount > 0)
                return (activeMember.Nodes[0] is XmlDocComment);
            return false;
        }

        /// <summary>
        /// A selection must equal the member's name range exactly. Without one, the caret must lie
        /// between the start of the member's range and the end of its name, so a caret inside the
        /// body does not qualify.
        /// </summary>
        private bool IsValidSelection(Member activeMember, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (activeMember == null)
                return false;
            var range = activeMember.NameRange;
            if (selectionExists)
                return range == selectionRange;
            var start = activeMember.Range.Start;
            var contextRange = new SourceRange(start, range.End);
            return contextRange.Contains(caret);
        }

        /// <summary>
        /// Rejects, in order: no member, an existing doc comment, a caret or selection outside the
        /// header, a member nested in a method, property or event, ASP code embeddings, and
        /// languages whose extension gives no doc comment prefix.
        /// </summary>
        private bool IsAvailable(DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            Member activeMember = GetActiveMember(ea.Element);
            if (activeMember == null)
                return false;
            if (XmlDocCommentExist(activeMember))
                return false;
            if (!IsValidSelection(activeMember, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;
            if (activeMember.InsideMethod || activeMember.InsideProperty || activeMember.InsideEvent)
                return false;
            if (activeMember.GetParent(LanguageElementType.HTMLElement) is AspCodeEmbedding)
                return false;
            if (string.IsNullOrEmpty(GetXmlDocCommentBegin()))
                return false;

            return true;
        }

        /// <summary>
        /// In JavaScript, param and returns tags get an empty type attribute; other languages get
        /// none.
        /// </summary>
        private void AddTypeAttributeIfJavaScript(XmlElement element)
        {
            if (CodeRush.Language.IsJavaScript)
            {
                XmlAttribute paramType = new XmlAttribute("type");
                paramType.Value = string.Empty;
                element.AddDetailNode(paramType);
            }
        }

        /// <summary>
        /// Every occurrence of the opening tag is followed by a line break and the prefix plus a
        /// space; with prefix ///, "&lt;summary&gt;Gets x." becomes "&lt;summary&gt;" then "///
        /// Gets x.".
        /// </summary>
        private void FormatXmlBeginTag(ref string result, string xmlDocCommentBegin, string tagName)
        {
            // Add a space after begin comments tag.
            result = result.Replace(tagName, tagName + "\r\n" + xmlDocCommentBegin + " ");
        }

        /// <summary>
        /// Puts every occurrence of the closing tag on its own line and opens a prefixed line after
        /// it: "x.&lt;/summary&gt;&lt;param" becomes "x.", "&lt;/summary&gt;", "/// &lt;param". The
        /// tag's own line gets its prefix later, in the per-line loop of GetFormattedFlatXmlString.
        /// </summary>
        private static void FormatXmlEndTag(ref string result, string xmlDocCommentBegin, string tagName)
        {
            // Add a new line after end tag.
            result = result.Replace(tagName, "\r\n" + tagName + "\r\n" + xmlDocCommentBegin + " ");
        }

        /// <summary>
        /// No base member gives the stub. A base member in source gives a clone of its doc comment,
        /// or the stub when it has none or is not a Member. One in a referenced assembly gives text
        /// from its documentation file. An empty result from any branch also ends in the stub.
        /// </summary>
        private string GenerateXmlDocComment(Member activeMember)
        {
            string result = string.Empty;
            IMemberElement baseMember = GetBaseMember(activeMember);
            if (baseMember == null)
                result = GetDefaultXmlDocComment(activeMember);
            else if (baseMember.InReferencedAssembly == false)
            {
                Member member = baseMember.ToLanguageElement() as Member;
                if (member == null)
                    result = GetDefaultXmlDocComment(activeMember);
                else
                {
                    XmlDocComment docComment = member.DocComment;
                    if (docComment == null)
                        result = GetDefaultXmlDocComment(activeMember);
                    else
                    {
                        XmlDocComment clonedDocComment = docComment.Clone() as XmlDocComment;
                        result = CodeRush.Language.GenerateElement(clonedDocComment);
                    }
                }
            }
            else
                result = LoadXmlDocCommentFromFile(baseMember);

            if (string.IsNullOrEmpty(result))
                return GetDefaultXmlDocComment(activeMember);
            return result;
        }

        /// <summary>
        /// A Param gives null instead of its method, so parameters never offer the provider; any
        /// other non-member element resolves to its enclosing method, property or event.
        /// </summary>
        private Member GetActiveMember(LanguageElement element)
        {
            if (element == null)
                return null;
            Member activeMember = element as Member;
            if (activeMember is Param)
                return null;
            if (activeMember == null)
                activeMember = element.GetParentMethodOrPropertyOrEvent() as Member;
            return activeMember;
        }

        private string GetAssemblyFileName(ITypeElement parentType)
        {
            string fileName = null;
            IAssemblyModel assemblyModel = parentType.AssemblyModel;
            if (assemblyModel != null)
            {
                AssemblyReference assemblyRef = assemblyModel.Assembly as AssemblyReference;
                if (assemblyRef != null)
                    fileName = assemblyRef.FilePath;
                if (fileName != null)
                {
                    const string filePath = "file:///";
                    if (fileName.StartsWith(filePath))
                        fileName = fileName.Remove(0, filePath.Length);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Overrides resolve to the member they override; anything else resolves to an implemented
        /// interface member, if there is one. A null here leads GenerateXmlDocComment to the stub.
        /// </summary>
        private IMemberElement GetBaseMember(Member activeMember)
        {
            if (activeMember == null)
                return null;
            if (activeMember.IsOverride)
                return ParserServices.SourceTreeResolver.GetBaseMember(activeMember);
            return SourceModelUtils.GetInterfaceImplementedMember(activeMember);
        }

        /// <summary>
        /// The summary body is the Caret text command between two line breaks. Methods add one
        /// param tag per parameter, in order, and a returns tag only when MethodType is Function;
        /// properties and events get the summary alone.
        /// </summary>
        private string GetDefaultXmlDocComment(Member activeMember)
        {
            if (activeMember == null)
                return string.Empty;

            XmlDocComment result = new XmlDocComment();

            //Build Summary Tag
            XmlElement element = new XmlElement("summary");
            element.AddNode(new XmlText("\r\n" + DevExpress.ZenmeRix.Constants.TextCommands.Caret + "\r\n"));
            result.AddNode(element);

            //Build Method Tags
            Method activeMethod = activeMember as Method;
            if (activeMethod != null)
            {
                foreach (LanguageElement parameter in activeMethod.Parameters)
                {
                    XmlElement paramElement = new XmlElement("param");
                    XmlAttribute paramName = new XmlAttribute("name");
                    paramName.Value = parameter.Name;
                    paramElement.AddDetailNode(paramName);
                    AddTypeAttributeIfJavaScript(paramElement);
                    result.AddNode(paramElement);
                }

                //Build Return Tag
                if (activeMethod.MethodType == MethodTypeEnum.Function)
                {
                    XmlElement returnElement = new XmlElement("returns");
                    AddTypeAttributeIfJavaScript(returnElement);
                    result.AddNode(returnElement);
                }
            }

            return CodeRush.Language.GenerateElement(result).Replace(", ", " ");
        }

        /// <summary>
        /// With prefix ///, "&lt;summary&gt;Gets x.&lt;/summary&gt;&lt;param
        /// name="a"&gt;A.&lt;/param&gt;" comes out as the lines /// &lt;summary&gt;, /// Gets x.,
        /// /// &lt;/summary&gt;, /// &lt;param name="a"&gt;, /// A., /// &lt;/param&gt;, ending in
        /// a line break.
        /// </summary>
        private string GetFormattedFlatXmlString(string result)
        {
            string xmlDocCommentBegin = GetXmlDocCommentBegin();
            result = xmlDocCommentBegin + " " + result; // First comment string should be separated properly the same way as other lines.
            // Format lines.
            FormatXmlBeginTag(ref result, xmlDocCommentBegin, "<summary>");
            FormatXmlEndTag(ref result, xmlDocCommentBegin, "</summary>");
            FormatXmlBeginTag(ref result, xmlDocCommentBegin, "<returns>");
            FormatXmlEndTag(ref result, xmlDocCommentBegin, "</returns>");
            FormatXmlEndTag(ref result, xmlDocCommentBegin, "</param>");
            FormatXmlBeginTag(ref result, xmlDocCommentBegin, "<exception>");
            FormatXmlEndTag(ref result, xmlDocCommentBegin, "</exception>");
            // Add a new line after a filter tag, if it exist.
            string tagText = "</filterpriority>";
            result = result.Replace(tagText, tagText + "\r\n" + xmlDocCommentBegin + " ");
            // Trimming the space after the last added prefix leaves a bare prefix at the end,
            // which the final EndsWith check can then drop.
            result = result.TrimEnd(' ', '\t');

            // Split comments for lines to insert them in C#/VB.NET with prefix in avery line.
            string[] lines = CodeRush.StrUtil.SplitLines(result);
            if ((lines != null) && (lines.Length > 0))
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];

                    // Lines that FormatXmlEndTag started with a closing tag get their prefix here.
                    if (line.StartsWith(xmlDocCommentBegin) == false)
                        line = xmlDocCommentBegin + " " + line;

                    // Opening param and exception tags carry attributes, so the exact-match
                    // replaces above miss them; these calls split the line after the tag's closing
                    // bracket instead.
                    line = HandleSpecificOpenAndCloseTags(xmlDocCommentBegin, line, "<param");
                    line = HandleSpecificOpenAndCloseTags(xmlDocCommentBegin, line, "<exception");

                    lines[i] = line;
                }
                result = CodeRush.StrUtil.JoinLines(lines);
            }

            // Final formatting.
            if (result.EndsWith(xmlDocCommentBegin))
                result = result.Remove(result.Length - xmlDocCommentBegin.Length);
            if (result.EndsWith("\r\n") == false)
                result += "\r\n";
            return result;
        }

        /// <summary>
        /// Returns the matching node's inner XML, or null when there is no reader for the path or
        /// no node for the member.
        /// </summary>
        private string GetXmlDocStringForMember(string memberName, string assemblyFileName)
        {
            XmlDocReader reader = _DocReaders[assemblyFileName];
            if (reader != null)
            {
                XmlNode node = reader.GetXmlNode(memberName);
                if (node != null)
                    return node.InnerXml;
            }
            return null;
        }

        /// <summary>
        /// JavaScript uses the language's code block start for the member. Elsewhere the comment
        /// goes before the first attribute section, which keeps the attributes between comment and
        /// member, or at the member's start when there are none. A null member gives
        /// SourcePoint.Empty.
        /// </summary>
        private static SourcePoint GetInsertionPoint(Member activeMember)
        {
            SourcePoint insertionPoint = SourcePoint.Empty;
            if (activeMember == null)
                return insertionPoint;
            if (CodeRush.Language.IsJavaScript)
            {
                CodeRush.Language.GetCodeBlockStart(activeMember, ref insertionPoint);
                return insertionPoint;
            }
            if (activeMember.AttributeSectionsCount > 0)
                return (activeMember.AttributeSections[0] as LanguageElement).Range.Start;
            return activeMember.Range.Start;
        }

        /// <summary>
        /// Builds IDs such as M:N.T.Foo for method Foo of type N.T, with no parameter list. Other
        /// member kinds get no prefix, and a missing type, member or type name gives an empty
        /// string.
        /// </summary>
        private string GetMemberName(ITypeElement parentType, IMemberElement baseMember)
        {
            if ((parentType == null) || (baseMember == null))
                return string.Empty;
            string typeFullName = parentType.FullName;
            if (string.IsNullOrEmpty(typeFullName))
                return string.Empty;
            string memberName = typeFullName + "." + baseMember.Name;
            if (baseMember is IMethodElement)
                memberName = "M:" + memberName;
            else if (baseMember is IPropertyElement)
                memberName = "P:" + memberName;
            else if (baseMember is IFieldElement)
                memberName = "F:" + memberName;
            else if (baseMember is IEventElement)
                memberName = "E:" + memberName;
            return memberName;
        }

        private string GetXmlDocCommentBegin()
        {
            string commentBegin = string.Empty;
            LanguageExtensionBase extension = CodeRush.Language.ActiveExtension;
            if (extension != null)
                commentBegin = extension.XMLDocCommentBegin;
            return commentBegin;
        }

        /// <summary>
        /// When the line starts with the prefix, a space and the tag, splits after the first "&gt;"
        /// past the tag name: "/// &lt;param name="a"&gt;A." becomes "/// &lt;param name="a"&gt;"
        /// and "/// A.".
        /// </summary>
        private static string HandleSpecificOpenAndCloseTags(string xmlDocCommentBegin, string line, string tagName)
        {
            var tag = xmlDocCommentBegin + " " + tagName;
            if (line.StartsWith(tag))
            {
                int index = line.IndexOf(">", tag.Length);
                if (index > 0)
                    line = line.Substring(0, index + 1) + "\r\n" + xmlDocCommentBegin + " " + line.Substring(index + 1);
            }
            return line;
        }

        /// <summary>
        /// Each missing step gives an empty string, which GenerateXmlDocComment turns into the
        /// stub. Entries are looked up by SignatureBuilder's XML documentation signature.
        /// </summary>
        private string LoadXmlDocCommentFromFile(IMemberElement baseMember)
        {
            string xmlDocComment = string.Empty;
            if (baseMember == null)
                return xmlDocComment;

            ITypeElement parentType = baseMember.ParentType;
            if (parentType == null)
                return xmlDocComment;

            string assemblyFileName = GetAssemblyFileName(parentType);
            if (string.IsNullOrEmpty(assemblyFileName))
                return xmlDocComment;

            string memberName = SignatureBuilder.GetSignatureForXmlDocumentation(baseMember);
            xmlDocComment = GetXmlDocStringForMember(memberName, assemblyFileName);
            if (string.IsNullOrEmpty(xmlDocComment))
                return string.Empty;

            return GetFormattedFlatXmlString(xmlDocComment);
        }

        private void AddXmlComments(TextDocument document, Member activeMember)
        {
            if ((document == null) || (activeMember == null))
                return;
            string comment = GenerateXmlDocComment(activeMember);
            if (string.IsNullOrEmpty(comment))
                return;
            // A trailing line break keeps the member's own first line on a separate line after the
            // insertion.
            if (CodeRush.StrUtil.EndsWithLineTerminator(comment) == false)
                comment += "\r\n";
            // Add Xml document comment.
            SourcePoint insertionPoint = GetInsertionPoint(activeMember);
            CodeRush.TextExpansions.Insert(document, insertionPoint, comment, false, true);
        }

        private void Apply(TextDocument document, Member activeMember)
        {
            if (document == null)
            {
                LogBase<Log>.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (activeMember == null)
            {
                LogBase<Log>.SendErrorWithStackTrace("Active Member is null.");
                return;
            }
            AddXmlComments(document, activeMember);
        }

        private void cpAddXmlComments_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        private void cpAddXmlComments_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            Member activeMember = GetActiveMember(ea.Element);
            Apply(ea.TextDocument, activeMember);
        }

        /// <summary>
        /// Uses the same comment and insertion point as Apply, with text command tags stripped for
        /// display and the last line terminator dropped.
        /// </summary>
        private void cpAddXmlComments_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            Member activeMember = GetActiveMember(ea.Element);
            if (activeMember == null)
                return;
            SourcePoint insertionPoint = GetInsertionPoint(activeMember);
            string comment = GenerateXmlDocComment(activeMember);
            CodeRush.StrUtil.RemoveTagsForPreview(ref comment);
            comment = CodeRush.StrUtil.RemoveLastLineTerminator(comment);
            ea.AddCodePreview(insertionPoint, comment, true);
        }

        /// <summary>
        /// True for any non-JavaScript language ID; the JavaScript branches elsewhere test the
        /// active language through CodeRush.Language.IsJavaScript instead.
        /// </summary>
        private void cpAddXmlComments_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID) == false;
        }
    }
}
