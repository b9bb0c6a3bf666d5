/*
 * Builds HTML documentation for the regular expression aliases of one language: a page for a
 * single alias, and tables listing all user or all system aliases. The constructor reads the last
 * language used from OptRegExAliases storage, falling back to the active CodeRush language, and
 * then fetches both alias collections from the IRegExEngine. Setting Language saves the new value
 * and fetches the collections again. Alias text is escaped and then passed through SetUpLinks,
 * which turns %name%, «:…», «?…» and «…» spans into links to other documentation pages or into
 * entity-quoted text.
 */
using System;
using System.Diagnostics;
using DevExpress.CodeRush.Core;

namespace DX_RegExAliasOptions
{
    public class RegExDoc
    {
        const string STR_RegExAliasImg = "HdrImg_RegExAlias.jpg";
        const string STR_RegExDocHtm = "RegExDoc.htm";
        const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";

        const string STR_SmartPasteDocHtml = "SmartPasteDoc.htm";
        const string STR_ContextProviderDoc = "ContextProviderDoc.htm";
        const string STR_TemplateCategoryDoc = "TemplateCategoryDoc.htm";
        const string STR_TemplateDoc = "TemplateDoc.htm";
        const string STR_TextCommandDoc = "TextCommandDoc.htm";
        const string STR_StringProviderDoc = "StringProviderDoc.htm";
        const string STR_RegExDoc = "RegExDoc.htm";

        /// <summary>
        /// Delimiters that mark template, string provider and text command spans in alias text.
        /// </summary>
        const string STR_LeftAngle = "«";
        const string STR_RightAngle = "»";

        /// <summary>
        /// Entity forms written to the output in place of the raw delimiters.
        /// </summary>
        const string STR_LeftAngleHtml = "&laquo;";
        const string STR_RightAngleHtml = "&raquo;";

        /// <summary>
        /// Language whose aliases are documented, persisted under section "Doc", key
        /// "LastLanguage".
        /// </summary>
        string _Language;
        AliasCollection _Aliases;
        AliasCollection _SystemAliases;
        IRegExEngine _Engine;

        /// <summary>
        /// The language must be loaded before InitializeAliases, because both collections are
        /// fetched for _Language.
        /// </summary>
        public RegExDoc(IRegExEngine engine)
        {
            _Engine = engine;
            LoadLastLanguage();
            InitializeAliases();
        }
        void LoadLastLanguage()
        {
            Debug.Assert(OptRegExAliases.Storage != null);
            string currentLanguage = CodeRush.Language.Active;
            _Language = OptRegExAliases.Storage.ReadString("Doc", "LastLanguage", currentLanguage);
        }
        /// <summary>
        /// The storage object is disposed by the using block once the value is written.
        /// </summary>
        void SaveLastLanguage()
        {
            using (DecoupledStorage store = OptRegExAliases.Storage)
            {
                Debug.Assert(store != null);
                store.WriteString("Doc", "LastLanguage", _Language);
            }
        }
        /// <summary>
        /// Both collections are replaced together, so the user and system tables always describe
        /// the same language.
        /// </summary>
        void InitializeAliases()
        {
            _Aliases = _Engine.GetAliases(_Language);
            _SystemAliases = _Engine.GetSystemAliases(_Language);
        }
        public string Language
        {
            get { return _Language; }
            set
            {
                // Assigning the current value returns early, with no storage write and no refetch.
                if (_Language == value)
                    return;
                _Language = value;
                SaveLastLanguage();
                InitializeAliases();
            }
        }
        /// <summary>
        /// Returns the text before the first '(', or the whole string if there is none; for
        /// example, "Foo(1,2)" gives "Foo".
        /// </summary>
        string ExtractCommandName(string contents)
        {
            string result = contents;
            int startParenIndex = contents.IndexOf("(");
            if (startParenIndex > -1)
            {
                result = contents.Substring(0, startParenIndex);
            }
            return result;
        }
        /// <summary>
        /// A trailing digit is dropped only from the link target, while the shown text keeps it;
        /// for example, "ident2" links to "ident" but still reads "ident2". The surrounding percent
        /// signs are written as &amp;#37; entities.
        /// </summary>
        string ReplaceRegExAlias(string contents)
        {
            string name = contents;
            if (char.IsDigit(CodeRush.StrUtil.LastChar(name)))
                name = name.Substring(0, contents.Length - 1);

            return "&#37;" + GetRegExLink(name, contents) + "&#37;";
        }
        /// <summary>
        /// Produces no link; it rebuilds the span as entity guillemets around ':' and the contents.
        /// </summary>
        string ReplaceTemplateAlias(string contents)
        {
            return STR_LeftAngleHtml +
                   ":" +
                   contents +
                   STR_RightAngleHtml;
        }
        /// <summary>
        /// The link targets only the provider name before '(' but shows the full contents; for
        /// example, "Foo(x)" links to Foo in StringProviderDoc.htm and reads "Foo(x)".
        /// </summary>
        string ReplaceStringProvider(string contents)
        {
            string commandName = ExtractCommandName(contents);
            commandName = GetStringProviderLink(commandName, contents);
            commandName = STR_LeftAngleHtml + "?" + commandName + STR_RightAngleHtml;
            return commandName;
        }
        string ReplaceTextCommand(string contents)
        {
            string commandName = ExtractCommandName(contents);
            commandName = GetTextCommandLink(commandName, contents);
            commandName = STR_LeftAngleHtml + commandName + STR_RightAngleHtml;
            return commandName;
        }
        /// <summary>
        /// Escaping runs first so that the tags produced by the link passes are not escaped
        /// afterwards. The «: and «? passes must run before the plain «…» pass, which would
        /// otherwise match those spans too. The earlier passes write &amp;laquo;/&amp;raquo; rather
        /// than the raw guillemets, so the final pass sees only the spans that remain.
        /// </summary>
        string SetUpLinks(string expansion)
        {
            string result = FormatDocString(expansion);
            result = CodeRush.StrUtil.ReplaceInnerText(result, "%", "%", new ReplaceTextDelegate(ReplaceRegExAlias));
            result = CodeRush.StrUtil.ReplaceInnerText(result, STR_LeftAngle + ":", STR_RightAngle, new ReplaceTextDelegate(ReplaceTemplateAlias));
            result = CodeRush.StrUtil.ReplaceInnerText(result, STR_LeftAngle + "?", STR_RightAngle, new ReplaceTextDelegate(ReplaceStringProvider));
            result = CodeRush.StrUtil.ReplaceInnerText(result, STR_LeftAngle, STR_RightAngle, new ReplaceTextDelegate(ReplaceTextCommand));
            return result;
        }
        /// <summary>
        /// Escapes only '&lt;' and '&gt;'; other characters, including '&amp;', pass through
        /// unchanged.
        /// </summary>
        private string FormatDocString(string s)
        {
            string result = s;
            result = result.Replace("<", "&lt;");
            result = result.Replace(">", "&gt;");
            return result;
        }
        /// <summary>
        /// Converts the guillemets to entities, each tab to two non-breaking spaces and each CRLF
        /// to a break tag, then wraps the result in code formatting.
        /// </summary>
        string FormatExpansion(string expansion)
        {
            string result = "";
            result = expansion.Replace(STR_LeftAngle, STR_LeftAngleHtml);
            result = result.Replace(STR_RightAngle, STR_RightAngleHtml);
            result = result.Replace("\t", Html.nbsp() + Html.nbsp());
            result = result.Replace("\r\n", "</br>");
            result = Html.Code(result);
            return result;
        }
        string GetStringProviderLink(string target, string contents)
        {
            return Html.CommandLink(target, STR_StringProviderDoc, contents);
        }
        string GetTextCommandLink(string target, string contents)
        {
            return Html.CommandLink(target, STR_TextCommandDoc, contents);
        }
        /// <summary>
        /// In the category name, '\' becomes "$s$" and '/' becomes "$bs$" for the path and the
        /// shown text, while the param keeps the raw name. For example, path "Root" with name "A\B"
        /// gives the path "Root\A$s$B". A category with no templates is shown in bold without a
        /// link.
        /// </summary>
        string GetCategoryLink(string path, TemplateCategory category)
        {
            string result = category.Name;
            result = result.Replace("\\", "$s$");
            result = result.Replace("/", "$bs$");
            string newPath = path + "\\" + result;
            string param = String.Format(@"(Language={0},Category={1},Path={2})", _Language, category.Name, newPath);
            if (category.Templates.Count > 0)
                result = Html.CommandLink(result, param, STR_TemplateCategoryDoc, category.Name);
            else
                result = Html.Bold(result);
            return result;
        }
        /// <summary>
        /// Double quotes are escaped to &amp;quot; in the target and the param, while the link text
        /// keeps the raw template. Category is always passed empty.
        /// </summary>
        string GetTemplateLink(string template)
        {
            string name = template.Replace("\"", "&quot;");
            string param = String.Format(@"(Template={0}, Category={1})", name, "");
            name = Html.CommandLink(name, param, STR_TemplateDoc, template);
            return name;
        }
        /// <summary>
        /// Escapes quotes the same way as GetTemplateLink, passing the escaped name as the
        /// SmartPaste parameter.
        /// </summary>
        string SmartPasteLink(string name)
        {
            string target = name.Replace("\"", "&quot;");
            string param = String.Format(@"(SmartPaste={0})", target);
            target = Html.CommandLink(target, param, STR_SmartPasteDocHtml, name);
            return target;
        }
        /// <summary>
        /// When name contains '(', both name and path are cut at their own first '(', so path must
        /// then contain '(' too. For example, name "InClass(x)" with path "Editor\InClass(x)" gives
        /// title "InClass" and link text "Editor\InClass".
        /// </summary>
        string GetContextLink(string name, string path)
        {
            int parenIndex = name.IndexOf("(");
            if (parenIndex != -1)
            {
                name = name.Substring(0, parenIndex);
                parenIndex = path.IndexOf("(");
                path = path.Substring(0, parenIndex);
            }
            string param = "(DocTitle=" + name + ")";
            string result = Html.CommandLink(path, param, STR_ContextProviderDoc, name);
            return result;
        }
        /// <summary>
        /// Links to RegExDoc.htm with regex as the target and name as the shown text.
        /// </summary>
        string GetRegExLink(string regex, string name)
        {
            return Html.CommandLink(regex, STR_RegExDocHtm, name);
        }
        /// <summary>
        /// The description is added only when it is non-empty, and the DisplayText section only
        /// when DisplayText differs from Name. The Value section is always present and is followed
        /// by a gradient separator line.
        /// </summary>
        string GetAliasDoc(Alias alias)
        {
            string result;
            result = Html.GetTitleTable(STR_RegExAliasImg, alias.Name);
            if (alias.Description != null && alias.Description.Length > 0)
                result += Html.GetDescription(alias.Description) + Html.br();
            if (alias.DisplayText != alias.Name)
            {
                result += Html.h4("DisplayText:");
                result += Html.BlueText(Html.Code(SetUpLinks(alias.DisplayText)));
            }
            result += Html.h4("Value:");
            result += Html.BlueText(Html.Code(SetUpLinks(alias.Value))) + Html.br();
            result += Html.br();
            result += Html.img(STR_GradientLineImg) + Html.br();
            return result;
        }
        /// <summary>
        /// The Matches column shows the description when there is one, and otherwise the alias
        /// value with its links set up. rowIndex is passed by ref so Html.Row can update it from
        /// row to row.
        /// </summary>
        string GetAliasesDocTable(AliasCollection c)
        {
            string result = Html.TableStart();
            result += Html.HeaderRow(new string[] { "Name", "Matches" });
            int rowIndex = 0;
            for (int index = 0; index < c.Count; index++)
            {
                string name = Html.CommandLink(c[index].Name, STR_RegExDocHtm, c[index].Name);
                string matches = c[index].Description;
                if ((matches != null) && (matches.Length > 0))
                    matches = Html.GetDescription(matches);
                else
                    matches = Html.BlueText(Html.Code(SetUpLinks(c[index].Value)));
                result += Html.Row(ref rowIndex, new object[] { name, matches });
            }
            result += Html.TableEnd();
            return result;
        }
        /// <summary>
        /// User aliases are searched first, so a user alias hides a system alias of the same name.
        /// An unknown name yields a red "not found" message instead of a document.
        /// </summary>
        public string GetRegExDoc(string name)
        {
            string result = "";
            Alias alias = _Aliases[name];
            if (alias == null)
                alias = _SystemAliases[name];
            if (alias != null)
                result += GetAliasDoc(alias);
            else
                result = Html.RedText(String.Format("Alias {0} is not found.", name));
            return result;
        }
        /// <summary>
        /// Intro paragraph naming the current language, followed by the table of user aliases.
        /// </summary>
        public string GetAllUserRegExDoc()
        {
            string result = "";
            string text = String.Format("The table below lists all user regular expression aliases for {0} language:", _Language);
            result += Html.p(text);
            result += GetAliasesDocTable(_Aliases);
            return result;
        }
        /// <summary>
        /// Same layout as the user listing, built from the system alias collection.
        /// </summary>
        public string GetAllSystemRegExDoc()
        {
            string result = "";
            string text = String.Format("The table below lists all system regular expression aliases for {0} language:", _Language);
            result += Html.p(text);
            result += GetAliasesDocTable(_SystemAliases);
            return result;
        }
    }
}
