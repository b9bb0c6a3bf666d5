/*
 * Implements a CodeRush plug-in that moves the caret to the fields, methods, properties or
 * constructors section of the class, struct or module being edited, and gives templates
 * per-language section header and footer text. That text is read from the OptSectionHeaderFooter
 * options storage into two dictionaries keyed by language and section. The dictionaries are
 * reloaded at start-up, on a document language change, and when that options page changes. The
 * GoTo command turns its Location argument into a Section and moves the caret to the first
 * matching member, past a leading section header; if there is no such member, it inserts the
 * header at the top of the type body instead. Four context providers report whether the active
 * type has members of each kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;

namespace CR_TemplateGoto {
    public class TemplateGoto : StandardPlugIn {
        #region Data
        /// <summary>
        /// Outer key is a language ID and inner key a section; the value is the header text read by
        /// LoadValues for that language.
        /// </summary>
        Dictionary<string, Dictionary<Section, string>> _Headers = new Dictionary<string, Dictionary<Section, string>>();
        /// <summary>
        /// Same layout as _Headers, holding footer text instead.
        /// </summary>
        Dictionary<string, Dictionary<Section, string>> _Footers = new Dictionary<string, Dictionary<Section, string>>();
        #endregion
        #region Components
        /// <summary>
        /// Owns every provider and the command created in InitializeComponent, so disposing it in
        /// Dispose releases them all.
        /// </summary>
        IContainer components;
        TextCommand txtGoTo;
        ContextProvider ctxHasFields;
        StringProvider spMemberHeader;
        ContextProvider ctxHasMethods;
        ContextProvider ctxHasProperties;
        ContextProvider ctxHasConstructors;
        StringProvider spMemberFooter;
        #endregion
        #region Construction and Initialization
        public TemplateGoto() {
            // Required by Windows.Forms Class Designer support
            InitializeComponent();
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            // Values must be loaded here, before any provider or command handler indexes _Headers
            // or _Footers for the active language.
            LoadValues();
        }

        public override void FinalizePlugIn() {
            // Unload options here, if needed.
            base.FinalizePlugIn();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Each component is wrapped in BeginInit and EndInit so its properties are set as a batch.
        /// Every parameter is marked required, and every provider is registered under its
        /// ProviderName.
        /// </summary>
        void InitializeComponent() {
            components = new Container();
            Parameter locationParameter = new Parameter(new StringParameterType());
            Parameter headerSectionParameter = new Parameter(new StringParameterType());
            Parameter footerSectionParameter = new Parameter(new StringParameterType());
            txtGoTo = new TextCommand(components);
            ctxHasFields = new ContextProvider(components);
            spMemberHeader = new StringProvider(components);
            ctxHasMethods = new ContextProvider(components);
            ctxHasProperties = new ContextProvider(components);
            ctxHasConstructors = new ContextProvider(components);
            spMemberFooter = new StringProvider(components);
            ((ISupportInitialize)txtGoTo).BeginInit();
            ((ISupportInitialize)ctxHasFields).BeginInit();
            ((ISupportInitialize)spMemberHeader).BeginInit();
            ((ISupportInitialize)ctxHasMethods).BeginInit();
            ((ISupportInitialize)ctxHasProperties).BeginInit();
            ((ISupportInitialize)ctxHasConstructors).BeginInit();
            ((ISupportInitialize)spMemberFooter).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            //
            // txtGoTo
            //
            txtGoTo.CommandName = "GoTo";
            txtGoTo.Description = "Moves the insertion point to the specified location.";
            locationParameter.DefaultValue = "";
            locationParameter.Description = "The target to move the InsertionPoint to (can be one of Fields, Methods, Properties, or Constructors)";
            locationParameter.Name = "Location";
            locationParameter.Optional = false;
            txtGoTo.Parameters.Add(locationParameter);
            txtGoTo.Execute += new ExecuteEventHandler(txtGoTo_Execute);
            //
            // ctxHasFields
            //
            ctxHasFields.Description = "Satisfied if the active class has fields.";
            ctxHasFields.ProviderName = "Editor\\Code\\HasFields";
            ctxHasFields.Register = true;
            ctxHasFields.ContextSatisfied += new ContextSatisfiedEventHandler(ctxHasFields_ContextSatisfied);
            //
            // spMemberHeader
            //
            spMemberHeader.Description = "The region header for the specified declaration section.";
            headerSectionParameter.DefaultValue = "";
            headerSectionParameter.Description = "The section name of the desired member header. Can be one of Fields, Methods, Properties, or Constructors";
            headerSectionParameter.Name = "Section";
            headerSectionParameter.Optional = false;
            spMemberHeader.Parameters.Add(headerSectionParameter);
            spMemberHeader.ProviderName = "MemberHeader";
            spMemberHeader.Register = true;
            spMemberHeader.GetString += new GetStringEventHandler(spMemberHeader_GetString);
            //
            // ctxHasMethods
            //
            ctxHasMethods.Description = "Satisfied if the active class has methods";
            ctxHasMethods.ProviderName = "Editor\\Code\\HasMethods";
            ctxHasMethods.Register = true;
            ctxHasMethods.ContextSatisfied += new ContextSatisfiedEventHandler(ctxHasMethods_ContextSatisfied);
            //
            // ctxHasProperties
            //
            ctxHasProperties.Description = "Satisfied if the active class has properties";
            ctxHasProperties.ProviderName = "Editor\\Code\\HasProperties";
            ctxHasProperties.Register = true;
            ctxHasProperties.ContextSatisfied += new ContextSatisfiedEventHandler(ctxHasProperties_ContextSatisfied);
            //
            // ctxHasConstructors
            //
            ctxHasConstructors.Description = "Satisfied if the active class has one or more constructors";
            ctxHasConstructors.ProviderName = "Editor\\Code\\HasConstructors";
            ctxHasConstructors.Register = true;
            ctxHasConstructors.ContextSatisfied += new ContextSatisfiedEventHandler(ctxHasConstructors_ContextSatisfied);
            //
            // spMemberFooter
            //
            spMemberFooter.Description = "The region footer for the specified declaration section.";
            footerSectionParameter.DefaultValue = "";
            footerSectionParameter.Description = "The section name of the desired member footer. Can be one of Fields, Methods, Properties, or Constructors";
            footerSectionParameter.Name = "Section";
            footerSectionParameter.Optional = false;
            spMemberFooter.Parameters.Add(footerSectionParameter);
            spMemberFooter.ProviderName = "MemberFooter";
            spMemberFooter.Register = true;
            spMemberFooter.GetString += new GetStringEventHandler(spMemberFooter_GetString);
            //
            // TemplateGoto
            //
            this.OptionsChanged += new OptionsChangedEventHandler(TemplateGoto_OptionsChanged);
            this.DocumentLanguageChanged += new DocumentLanguageChangedHandler(TemplateGoto_DocumentLanguageChanged);
            ((ISupportInitialize)txtGoTo).EndInit();
            ((ISupportInitialize)ctxHasFields).EndInit();
            ((ISupportInitialize)spMemberHeader).EndInit();
            ((ISupportInitialize)ctxHasMethods).EndInit();
            ((ISupportInitialize)ctxHasProperties).EndInit();
            ((ISupportInitialize)ctxHasConstructors).EndInit();
            ((ISupportInitialize)spMemberFooter).EndInit();
            ((ISupportInitialize)this).EndInit();
        }
        #endregion
        #region Support Routines
        /// <summary>
        /// Moves fullRange start point past the given expansion, if possible.
        /// Does not modify the fullRange if any conditions are not met.
        ///
        /// Current conditions to prevent moving: (1) The document is unavailable, (2)
        /// The fullRange is empty, (3) The documents text does not begin with expansion.
        /// </summary>
        /// <param name="sectionHeaderExpansion">When the given range begins with this section header,
        /// the range is corrected so that the actual member range remains.</param>
        static SourceRange CorrectRange(TextDocument document, SourceRange fullRange, string sectionHeaderExpansion) {
            // A missing document or empty range comes back unchanged, so callers can still test
            // IsEmpty on the result.
            if (document == null || fullRange.IsEmpty) return fullRange;
            string sText = document.GetText(fullRange);
            if (!string.IsNullOrEmpty(sectionHeaderExpansion) && !string.IsNullOrEmpty(sText) && sText.StartsWith(sectionHeaderExpansion)) {
                int iStreamPos = document.GetStreamCoordinate(fullRange.Start);
                iStreamPos += sectionHeaderExpansion.Length;
                SourcePoint spNewStart = document.GetLineCoordinate(iStreamPos);
                // If the header ends its line, the member begins on the next line. With 8 leading
                // spaces there, the offset becomes 9, which turns the 0-based count into a 1-based
                // column.
                if (document.AtEndOfLine(spNewStart)) {
                    //Move to text on line below
                    spNewStart.Line++;
                    string sLine = document.GetText(spNewStart.Line);
                    if (!string.IsNullOrEmpty(sLine))
                        spNewStart.Offset = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(sLine) + 1; //Either zero-based index + 1 or 0 len + 1
                    else// line-empty
                        spNewStart.Offset = fullRange.Start.Offset; //No whitespace on new line, so match original line whitespace
                }
                fullRange = new SourceRange(spNewStart, fullRange.End);
            }
            return fullRange;
        }
        string GetSectionHeaderExpansion(ExecuteTextCommandEventArgs ea) {
            if (ea == null) return null;
            string sLangId = ea.TextDocument.Language;
            Section eSection = GetSection(ea);
            if (string.IsNullOrEmpty(sLangId) || eSection == Section.None) return null;
            // Returns the header stored for the document's language and the command's section;
            // this is the text CorrectRange skips and GotoSection inserts.
            return _Headers[sLangId][eSection];
        }
        static void GoTo(ExecuteTextCommandEventArgs ea, SourceRange range) {
            ea.InsertionPoint.Move(range.Start);
            // After the caret moves to the start, linked identifiers anywhere in the member's
            // range are broken, so later edits there stay independent.
            CodeRush.LinkedIdentifiers.BreakAllLinksInRange(ea.TextDocument, range);
        }
        void GotoSpecificMembers(ExecuteTextCommandEventArgs ea, System.Collections.IEnumerable members, string sectionHeaderExpansion) {
            GotoSection(ea, members, null, sectionHeaderExpansion);
        }

        /// <summary>
        /// The first non-null member that passes the filter and still has a non-empty range after
        /// header correction wins. Null members, or no match at all, give false.
        /// </summary>
        static bool GotoSectionSucceeded(ExecuteTextCommandEventArgs ea, System.Collections.IEnumerable members, Predicate<LanguageElement> filter, string sectionHeaderExpansion) {
            if (members == null) return false;
            foreach (LanguageElement member in members) {
                if (member == null) continue;
                if (filter == null || filter(member)) {
                    SourceRange fullRange = member.GetFullBlockRange();
                    fullRange = CorrectRange(ea.TextDocument, fullRange, sectionHeaderExpansion);
                    if (!fullRange.IsEmpty) {
                        GoTo(ea, fullRange);
                        return true;
                    }
                }
            }
            return false;
        }
        void GotoSection(ExecuteTextCommandEventArgs ea, System.Collections.IEnumerable members, Predicate<LanguageElement> filter, string sectionHeaderExpansion) {
            bool bSucceeded = GotoSectionSucceeded(ea, members, filter, sectionHeaderExpansion);
            // Reaching the code below means no member of the section exists.
            if (bSucceeded) return;

            //The section doesn't already exist, so create the region here.
            TypeDeclaration activeType = GetActiveClassOrStructOrModule();
            if (activeType != null) {
                SourcePoint spRegion = activeType.BlockCodeRange.Start;
                EditPoint ep = ea.InsertionPoint;
                string sIndent = CodeRush.StrUtil.GetLeadingWhiteSpace(ea.TextDocument.GetLine(spRegion.Line));
                // Inserts the header, a blank line, and the original line's indent at the start of
                // the type body, so the text that was there keeps its alignment. A null header
                // concatenates as empty, leaving just the two line breaks.
                ea.TextDocument.InsertText(spRegion, sectionHeaderExpansion + System.Environment.NewLine + System.Environment.NewLine + sIndent);
                // Moves the caret one line down from the insertion point, onto the line just below
                // the inserted header.
                ep.Move(spRegion.OffsetPoint(1, 0));
            }
        }

        void GotoFields(ExecuteTextCommandEventArgs ea, TypeDeclaration activeType) {
            if (activeType == null) return;
            // Fields need no filter, so every field is a candidate.
            GotoSpecificMembers(ea, activeType.AllFields, GetSectionHeaderExpansion(ea));
        }
        void GotoMethods(ExecuteTextCommandEventArgs ea, TypeDeclaration activeType) {
            if (activeType == null) return;
            // AllMethods also holds constructors, so this filter keeps only ordinary methods;
            // GotoConstructors uses the opposite test.
            Predicate<LanguageElement> filter = delegate(LanguageElement member) {
                Method method = member as Method;
                return method != null && !method.IsConstructor;
            };
            GotoSection(ea, activeType.AllMethods, filter, GetSectionHeaderExpansion(ea));
        }
        void GotoProperties(ExecuteTextCommandEventArgs ea, TypeDeclaration activeType) {
            if (activeType == null) return;
            GotoSpecificMembers(ea, activeType.AllProperties, GetSectionHeaderExpansion(ea));
        }
        void GotoConstructors(ExecuteTextCommandEventArgs ea, TypeDeclaration activeType) {
            if (activeType == null) return;
            Predicate<LanguageElement> filter = delegate(LanguageElement member) {
                Method method = member as Method;
                return method != null && method.IsConstructor;
            };
            GotoSection(ea, activeType.AllMethods, filter, GetSectionHeaderExpansion(ea));
        }
        Section GetSection(ExecuteTextCommandEventArgs ea) {
            if (ea == null) return Section.None;
            string[] args = ea.Parameters;
            if (args == null || args.Length == 0) return Section.None;
            // Only the first command argument names the section; an absent or empty argument list
            // gives None.
            return GetSection(args[0]);
        }
        static Section GetSection(string sectionName) {
            try {
                // Enum.Parse is case-sensitive here, so "fields" does not match Fields. Any parse
                // failure, including a null name, falls back to None.
                return (Section)Enum.Parse(typeof(Section), sectionName);
            } catch {
                return Section.None;
            }
        }
        static Section GetSection(ParameterCollection parameters, string parameterName) {
            return GetSection(parameters[parameterName].ValueAsStr);
        }
        #endregion
        void txtGoTo_Execute(ExecuteTextCommandEventArgs ea) {
            TypeDeclaration activeType = GetActiveClassOrStructOrModule();
            // Outside a class, struct or module, the command does nothing.
            if (activeType == null) return;
            Section section = GetSection(txtGoTo.Parameters, "Location");//Required parameter
            // None, or any other section, matches no case and leaves the caret where it is.
            switch (section) {
                case Section.Fields:
                    GotoFields(ea, activeType);
                    break;
                case Section.Methods:
                    GotoMethods(ea, activeType);
                    break;
                case Section.Properties:
                    GotoProperties(ea, activeType);
                    break;
                case Section.Constructors:
                    GotoConstructors(ea, activeType);
                    break;
            }
        }
        void ctxHasFields_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            TypeDeclaration activeType = GetActiveClassOrStructOrModule();
            if (activeType == null) return;
            // The loop only checks whether the collection yields anything; the first field sets
            // Satisfied and exits. An empty collection leaves Satisfied as it was.
            foreach (IElement field in activeType.AllFields) {
                ea.Satisfied = true;
                return;
            }
        }
        /// <summary>
        /// Language key used by LoadValues and by the header and footer providers.
        /// </summary>
        public string LanguageId { get { return CodeRush.Language.Active; } }
        /// <summary>
        /// The class, struct or module that holds the caret (the active element itself when it is
        /// one); null elsewhere and in an interface, which has no sections.
        /// </summary>
        static TypeDeclaration GetActiveClassOrStructOrModule() {
            LanguageElement active = CodeRush.Source.Active;
            TypeDeclaration type = active as TypeDeclaration ?? (active == null ? null : active.GetParentClassInterfaceStructOrModule());
            return type is Class || type is Struct || type is Module ? type : null;
        }
        string GetSectionHeader(Section section) {
            // Missing sections return an empty string rather than throwing.
            if (!_Headers[LanguageId].ContainsKey(section)) return string.Empty;
            return _Headers[LanguageId][section];
        }
        string GetSectionFooter(Section section) {
            if (!_Footers[LanguageId].ContainsKey(section)) return string.Empty;
            return _Footers[LanguageId][section];
        }

        /// <summary>
        /// Pre-fills every listed section, None included, with an empty string, so indexer reads
        /// succeed before or without a stored value.
        /// </summary>
        static Dictionary<Section, string> GetNewDictionary() {
            return new Dictionary<Section, string>() 
                {
                { Section.Fields, string.Empty},
                {Section.Methods, string.Empty},
                {Section.Properties, string.Empty}, {Section.Constructors, string.Empty}, {Section.None, string.Empty}
            };
        }

        #region Event Handlers
        void LoadValues() {
            DecoupledStorage Storage = OptSectionHeaderFooter.Storage;
            // Points the storage at the active language before reading, so the reads below fill
            // that language's entries.
            Storage.LanguageID = LanguageId;
            // The inner dictionaries are created only once per language; later calls just
            // overwrite their values.
            if (!_Footers.ContainsKey(LanguageId)) _Footers.Add(LanguageId, GetNewDictionary());
            if (!_Headers.ContainsKey(LanguageId)) _Headers.Add(LanguageId, GetNewDictionary());

            _Headers[LanguageId][Section.Fields] = Storage.ReadString("Fields", "Header");
            _Footers[LanguageId][Section.Fields] = Storage.ReadString("Fields", "Footer");
            _Headers[LanguageId][Section.Methods] = Storage.ReadString("Methods", "Header");
            _Footers[LanguageId][Section.Methods] = Storage.ReadString("Methods", "Footer");
            _Headers[LanguageId][Section.Properties] = Storage.ReadString("Properties", "Header");
            _Footers[LanguageId][Section.Properties] = Storage.ReadString("Properties", "Footer");
            _Headers[LanguageId][Section.Constructors] = Storage.ReadString("Constructors", "Header");
            _Footers[LanguageId][Section.Constructors] = Storage.ReadString("Constructors", "Footer");
        }
        void spMemberHeader_GetString(GetStringEventArgs ea) {
            ea.Value = GetSectionHeader(GetSection(ea.Parameters, "Section"));
        }
        void spMemberFooter_GetString(GetStringEventArgs ea) {
            Section eSection = GetSection(ea.Parameters, "Section");
            string sFooter = GetSectionFooter(eSection);
            // With no footer, Value is left untouched.
            if (string.IsNullOrEmpty(sFooter)) return;
            // A line break goes before the footer so it starts on its own line after the inserted
            // members.
            ea.Value = System.Environment.NewLine + sFooter;
        }
        void ctxHasMethods_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            TypeDeclaration activeType = GetActiveClassOrStructOrModule();
            if (activeType == null) return;
            // Satisfied becomes true at the first method that is not a constructor; otherwise it
            // is left unchanged.
            foreach (IMethodElement argMethod in activeType.AllMethods)
                if (!argMethod.IsConstructor) {
                    ea.Satisfied = true;
                    return;
                }
        }
        void ctxHasProperties_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            TypeDeclaration activeType = GetActiveClassOrStructOrModule();
            if (activeType == null) return;
            foreach (IElement property in activeType.AllProperties) {
                ea.Satisfied = true;
                return;
            }
        }
        void ctxHasConstructors_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            TypeDeclaration activeType = GetActiveClassOrStructOrModule();
            if (activeType == null) return;
            // Satisfied becomes true at the first constructor found among AllMethods.
            foreach (IMethodElement constructor in activeType.AllMethods)
                if (constructor.IsConstructor) {
                    ea.Satisfied = true;
                    return;
                }
        }
        void TemplateGoto_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) {
            // Ensures dictionary entries exist for the new language before the providers read
            // them.
            LoadValues();
        }
        void TemplateGoto_OptionsChanged(OptionsChangedEventArgs ea) {
            // Reloads only when the section header and footer options page is among the changed
            // pages.
            if (ea.OptionsPages.Contains(typeof(OptSectionHeaderFooter)))
                LoadValues();
        }
        #endregion
    }
}
