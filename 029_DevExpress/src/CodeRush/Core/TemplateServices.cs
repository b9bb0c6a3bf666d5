using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Templates;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Exposes <see cref="Template"/> and <see cref="LiteTemplateList"/> objects installed with CodeRush, CodeRush for C#, and CodeRush for Visual Basic. Use, for example,
    /// to insert selected text surrounding a hot zone or snippet.
    /// </summary>
    public sealed class TemplateServices : Service, ITemplateEngine
    {
        /// <summary>
        /// This is created lazily on the first registration. Until then every lookup returns null
        /// without allocating.
        /// </summary>
        Dictionary<string, ITemplatePreprocessor> _Preprocessors;
        IElement _ForEachElement = null;
        /// <summary>
        /// This is set around calls into the engine. CheckingAvailability exposes it so that
        /// line-level parsing hooks stay quiet during expansion or availability checks.
        /// </summary>
        bool _CheckingAvailability = false;
        bool _SuppressFormatting = false;

        /// <summary>
        /// This static field is shared by every TemplateServices instance and is assigned from
        /// outside through the Engine setter.
        /// </summary>
        private static ITemplateEngine _Engine;

        /// <summary>
        /// Members read through Engine trigger a demand-load of the "Templates" service when the
        /// engine is not yet set. Members that read _Engine directly never trigger a load and just
        /// see null.
        /// </summary>
        internal static ITemplateEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    // The demand is expected to assign _Engine through the setter as a side
                    // effect. If it does not, this returns null, and callers fall back to their
                    // empty results.
                    DemandResult result = CodeRush.LoaderEngine.DemandService("Templates");
                    // A failed demand is only logged. The getter still returns whatever _Engine
                    // holds, possibly null, and never throws.
                    if ((result & DemandResult.Failure) == DemandResult.Failure)
                        Log.SendErrorWithStackTrace("Attempt to demand TemplateServices has failed.");
                }
                return _Engine;
            }
            set
            {
                // The engine can be set once, or cleared by assigning null. Replacing one non-null
                // engine with another throws, so an engine must be cleared before a new one is
                // installed.
                if ((_Engine != null) && (value != null))
                    throw new InvalidOperationException("TemplateServices.Engine is already set.");
                _Engine = value;
            }
        }

        internal TemplateServices()
            : base()
        {
        }

        protected internal override void InitializeService(InitializeCause cause)
        {
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
        }

        /// <summary>
        /// This name must match the string passed to DemandService in the Engine getter, or
        /// on-demand loading will not find this service.
        /// </summary>
        protected internal override string Name
        {
            get
            {
                return "Templates";
            }
        }

        /// <summary>
        /// Compares this CommandComparer against another, by name.
        /// </summary>
        /// <param name="x">The first command to compare against.</param>
        /// <param name="y">The second command to compare against.</param>
        /// <returns>An integer that indicates the relationship between the two commands: Equal (<b>0</b>), Greater Than (<b>1</b>), or Less than (<b>-1</b>).</returns>
        public class CommandComparer : IComparer
        {
            /// <summary>
            /// The comparison ignores case and uses ToString. Sorting arrays that contain null
            /// items would throw NullReferenceException here.
            /// </summary>
            public int Compare(object x, object y)
            {
                string a = x.ToString();
                string b = y.ToString();
                return string.Compare(a, b, true);
            }
        }

        /// <summary>
        /// This is true when the node is a method, a property or an event, or lies inside one. A
        /// null node counts as not a member.
        /// </summary>
        bool IsMember(DevExpress.CodeRush.StructuralParser.LanguageElement node)
        {
            return node != null && (node is DevExpress.CodeRush.StructuralParser.Method ||
                                    node is DevExpress.CodeRush.StructuralParser.Property ||
                                    node is DevExpress.CodeRush.StructuralParser.Event ||
                                    node.GetParentMethodOrPropertyOrEvent() != null);
        }

        #region ITemplateEngine Members
        /// <summary>
        /// Returns all string providers of a given language (using "NEUTRAL" for language-independent providers).
        /// </summary>
        /// <param name="languageID">The language for which string providers are being requested.</param>
        /// <returns>An array of StringProviderBase objects of a given language, sorted alphabetically, ignoring case.</returns>
        public StringProviderBase[] GetStringProviders(string languageID)
        {
            // The provider array is sorted in place, so any caller sharing that array sees the new
            // order.
            StringProviderBase[] commands = CodeRush.Strings.ProvidersByLanguage(languageID);
            Array.Sort(commands, new CommandComparer());
            return commands;
        }

        /// <summary>
        /// Returns a TextCommand array with all text commands for the current language including language neutral ones, ie. &lt;!DATE!&gt;.
        /// </summary>
        /// <returns>An array of TextCommand objects of the current language, sorted alphabetically, ignoring case.</returns>
        public TextCommand[] GetTextCommands()
        {
            TextCommand[] commands = CodeRush.TextCommands.GetAll();
            Array.Sort(commands, new CommandComparer());
            return commands;
        }

        /// <summary>
        /// Returns a formatted and intelligently indented version of the specified template's body parsed within a given active context.
        /// The context passed can be null, if context is not need to parse the templateData.
        /// </summary>
        /// <param name="templateData">A Template that describes what to insert.</param>
        /// <param name="templateName">The name of the TemplateData item in the collection to expand as if it were a template itself.</param>
        /// <returns>The specified template's body parsed within a given active context.</returns>
        public string GetExpansion(TemplateData templateData, string templateName)
        {
            return GetExpansion(templateData, templateName, false);
        }

        /// <summary>
        /// Returns a formatted and intelligently indented version of the specified template's body parsed within a given active context.
        /// The context passed can be null, if context is not need to parse the templateData.
        /// </summary>
        /// <param name="templateData">A Template that describes what to insert, usually <see cref="CodeRush.Template.Active"/>.</param>
        /// <param name="templateName">The name of the TemplateData item in the collection to expand as if it were a template itself.
        /// If this parameter is empty, the primary template body is returned.</param>
        /// <returns>The resulting parsed template body.</returns>
        /// <remarks>If sucessful, this returns a new string representing the formatted and intelligenty indented text of the zoned region. Else, an empty string.</remarks>
        /// <exception cref="ArgumentNullException">The <b>templateData</b> argument cannot be <b>null</b>.</exception>
        /// <exception cref="ArgumentException">The <b>templateName</b> cannot be <b>null</b> or an empty string.</exception>
        /// <param name="isSecondaryTrigger"><b>True</b> if appropriate for invoking expansions by secondary triggers so that secondary primitives still expand.</param>
        public string GetExpansion(TemplateData templateData, string templateName, bool isSecondaryTrigger)
        {
            // Reading Engine here may demand-load the service. The call after it uses _Engine,
            // which is then known to be non-null.
            if (Engine != null)
            {
                // The flag is raised around the expansion so that parsing hooks ignore edits made
                // while the body is computed. The finally block resets it even when the engine
                // throws.
                _CheckingAvailability = true;
                try
                {
                    return _Engine.GetExpansion(templateData, templateName, isSecondaryTrigger);
                }
                finally
                {
                    _CheckingAvailability = false;
                }
            }
            // With no engine available, this returns an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Adds a new template to the default language.
        /// </summary>
        /// <param name="name">The name of the template to add.</param>
        /// <param name="category">The name of the category for which to add the template.</param>
        /// <returns>The template just created or <b>null</b>, if the operation fails (i.e., template exists already).</returns>
        public Template AddTemplate(string name, string category)
        {
            if (Engine != null)
                return _Engine.AddTemplate(name, category);
            return null;
        }

        /// <summary>
        /// Add a new template to the specified language.
        /// </summary>
        /// <param name="name">The name of the template to add.</param>
        /// <param name="category">The name of the category for which to add the template.</param>
        /// <param name="language">The language of the category and template.</param>
        /// <returns>The template just created or <b>null</b>, if the operation fails (i.e., template exists already).</returns>
        public Template AddTemplate(string name, string category, string language)
        {
            if (Engine != null)
                return _Engine.AddTemplate(name, category, language);
            return null;
        }

        /// <summary>
        /// Removes a template from the specified language.
        /// </summary>
        /// <param name="name">The name of the template to remove.</param>
        /// <param name="category">The category containing the template.</param>
        public void RemoveTemplate(string name, string category)
        {
            if (Engine != null)
                _Engine.RemoveTemplate(name, category);
        }

        /// <summary>
        /// Removes a template in the specified language.
        /// </summary>
        /// <param name="name">The name of the template to remove.</param>
        /// <param name="category">The category containing the template.</param>
        /// <param name="language">The language identifier of the category and template.</param>
        public void RemoveTemplate(string name, string category, string language)
        {
            if (Engine != null)
                _Engine.RemoveTemplate(name, category, language);
        }

        /// <summary>
        /// Renames a template in the default language.
        /// </summary>
        /// <param name="name">The current name of the template to rename.</param>
        /// <param name="newName">The new name for the template.</param>
        /// <param name="category">The name of the category containing the template.</param>
        public void RenameTemplate(string name, string newName, string category)
        {
            if (Engine != null)
                _Engine.RenameTemplate(name, newName, category);
        }

        /// <summary>
        /// Renames a template in the specified language.
        /// </summary>
        /// <param name="name">The current name of the template to rename.</param>
        /// <param name="newName">The new name for the template.</param>
        /// <param name="category">The category containing the template.</param>
        /// <param name="language">The language identifier of the template.</param>
        public void RenameTemplate(string name, string newName, string category, string language)
        {
            if (Engine != null)
                _Engine.RenameTemplate(name, newName, category, language);
        }

        /// <summary>
        /// Finds a template in the default language.
        /// </summary>
        /// <param name="name">The name of the template.</param>
        /// <param name="category">The category containing the template.</param>
        /// <returns>The specified template or <b>null</b>, if no template is found.</returns>
        public Template FindTemplate(string name, string category)
        {
            if (Engine != null)
                return _Engine.FindTemplate(name, category);
            return null;
        }

        /// <summary>
        /// Finds a template in the specified language.
        /// </summary>
        /// <param name="name">The name of the template.</param>
        /// <param name="category">The category containing the template.</param>
        /// <param name="language">The language identifier of the template.</param>
        /// <returns>The specified template or <b>null</b>, if no template is found.</returns>
        public Template FindTemplate(string name, string category, string language)
        {
            if (Engine != null)
                return _Engine.FindTemplate(name, category, language);
            return null;
        }

        /// <summary>
        /// Adds a new category in the default language.
        /// </summary>
        /// <param name="name">The name of the category.</param>
        /// <param name="parent">The category to which this category will belong.</param>
        /// <returns>The category just created or <b>null</b>, if the addition fails (i.e. category already exists.)</returns>
        public TemplateCategory AddCategory(string name, string parent)
        {
            if (Engine != null)
                return _Engine.AddCategory(name, parent);
            return null;
        }

        /// <summary>
        /// Adds a new category in the specified language.
        /// </summary>
        /// <param name="name">The name of the category.</param>
        /// <param name="parent">The category to which this category will belong.</param>
        /// <param name="language">The language identifier of the category.</param>
        /// <returns>The category just created or <b>null</b>, if the addition fails (i.e. category already exists.)</returns>
        public TemplateCategory AddCategory(string name, string parent, string language)
        {
            if (Engine != null)
                return _Engine.AddCategory(name, parent, language);
            return null;
        }

        /// <summary>
        /// Removes a category in the default language.
        /// </summary>
        /// <param name="name">The name of the category to remove.</param>
        /// <param name="parent">The category that contains the category to remove.</param>
        public void RemoveCategory(string name, string parent)
        {
            if (Engine != null)
                _Engine.RemoveCategory(name, parent);
        }

        /// <summary>
        /// Removes a category in the specified language.
        /// </summary>
        /// <param name="name">The name of the category to remove.</param>
        /// <param name="parent">The category that contains the category to remove.</param>
        /// <param name="language">The language identifier of the category.</param>
        public void RemoveCategory(string name, string parent, string language)
        {
            if (Engine != null)
                _Engine.RemoveCategory(name, parent, language);
        }

        /// <summary>
        /// Renames a category in the default language.
        /// </summary>
        /// <param name="name">The current name of the category.</param>
        /// <param name="newName">The new name of the category.</param>
        /// <param name="parent">The category that contains the category being renamed.</param>
        public void RenameCategory(string name, string newName, string parent)
        {
            if (Engine != null)
                _Engine.RenameCategory(name, newName, parent);
        }

        /// <summary>
        /// Renames a category in the specified language.
        /// </summary>
        /// <param name="name">The current name of the category.</param>
        /// <param name="newName">The new name of the category.</param>
        /// <param name="parent">The category that contains the category being renamed.</param>
        /// <param name="language">The language identifier of the category.</param>
        public void RenameCategory(string name, string newName, string parent, string language)
        {
            if (Engine != null)
                _Engine.RenameCategory(name, newName, parent, language);
        }

        /// <summary>
        /// Gets a <see cref="TemplateCategoryCollection">TemplateCategoryCollection</see> collection in the default language and java script collection.
        /// </summary>
        /// <returns>A collection of template categories.</returns>
        public TemplateCategoryCollection GetCategories()
        {
            if (Engine != null)
                return _Engine.GetCategories();
            return null;
        }

        /// <summary>
        /// Gets a <see cref="TemplateCategoryCollection">TemplateCategoryCollection</see> collection in the specified language (in addition to the language-independent categories).
        /// </summary>
        /// <param name="language">The language identifier of the languages for which to return categories.</param>
        /// <returns>A collection of template categories for the specified language.</returns>
        public TemplateCategoryCollection GetCategories(string language)
        {
            if (Engine != null)
                return _Engine.GetCategories(language);
            return null;
        }

        /// <summary>
        /// Finds a category in the default language.
        /// </summary>
        /// <param name="name">The name of the category to find.</param>
        /// <returns>The specified category or <b>null</b>, if no category is found.</returns>
        public TemplateCategory FindCategory(string name)
        {
            if (Engine != null)
                return _Engine.FindCategory(name);
            return null;
        }

        /// <summary>
        /// Finds a category in the specified language.
        /// </summary>
        /// <param name="name">The name of the category to find.</param>
        /// <param name="language">The language identifier of the category.</param>
        /// <returns>The specified category or <b>null</b>, if no template is found.</returns>
        public TemplateCategory FindCategory(string name, string language)
        {
            if (Engine != null)
                return _Engine.FindCategory(name, language);
            return null;
        }

        /// <summary>
        /// Saves template changes to the assigned storage.
        /// </summary>
        public void Save()
        {
            if (Engine != null)
                _Engine.Save();
        }

        /// <summary>
        /// Matches the text before the caret to the name of a template to invoke its expansion.
        /// </summary>
        /// <returns><b>True</b> if a template is sucessfully found and expanded, else, <b>false</b>.</returns>
        public bool ExpandAtCursor(bool isSecondaryTrigger)
        {
            // The source is never locked when there is no engine. Below, every BeginUpdate is
            // paired with EndUpdate through the finally block.
            if (Engine == null) return false;
            // This is assigned before the try, so EndUpdate receives false when the engine throws
            // before returning.
            bool changedSource = false;
            CodeRush.Source.BeginUpdate();
            try
            {
                changedSource = _Engine.ExpandAtCursor(isSecondaryTrigger);
                 return changedSource;
           }
            catch (Exception exc)
            {
                Log.SendException("Exception thrown in call to ExpandAtCursor.", exc);
                return false;
            }
            finally
            {
                // EndUpdate takes whether the source actually changed, so a failed or no-op
                // expansion passes false.
                CodeRush.Source.EndUpdate(changedSource);
            }

        }

        public void ExpandTemplate(string name)
        {
            ExpandTemplate(name, false);
        }

        public void ExpandTemplate(string name, bool isSeconaryTrigger)
        {
            if (Engine == null)
                return;
            try
            {
                // Unlike ExpandAtCursor, this call does not open a BeginUpdate/EndUpdate bracket,
                // and any failure is only logged.
                _Engine.ExpandTemplate(name, isSeconaryTrigger);
            }
            catch (Exception exc)
            {
                Log.SendException("Exception thrown in call to ExpandTemplate.", exc);
            }
        }

        /// <summary>
        /// Sets the languages of templates, whose expansions in the ProviderBaseTable are parsedwith a set of templates associated with a specific language.
        /// </summary>
        /// <param name="language">The language identifier.</param>
        public void FilterTemplates(string language)
        {
            if (Engine != null)
                _Engine.FilterTemplates(language);
        }

        /// <summary>
        /// Returns a collection of <see cref="Template"/> objects whose trigger matches a given name.
        /// </summary>
        /// <param name="name">The name of a template trigger to expand.</param>
        /// <param name="isSecondaryTrigger">Whether the name is a secondary trigger.</param>
        /// <returns>If no matches are found, returns <b>null</b>.</returns>
        public TemplateList Find(string name, bool isSecondaryTrigger)
        {
            if (Engine != null)
                return _Engine.Find(name, isSecondaryTrigger);
            return null;
        }

        /// <summary>
        /// Returns a collection of strings that represent the possible templates before the caret. The first string has all word text back from the caret with no spaces,
        /// the second with one word, the third with two words, etc.
        /// </summary>
        /// <param name="text">The text from which to derive the possible template names.</param>
        /// <returns>The collection of possible template names for a given text.</returns>
        public StringCollection GetPossibleTemplateNames(string text)
        {
            // Callers always get a collection, never null. Without an engine it is empty, so a
            // loop over the result simply does nothing.
            if (Engine != null)
                return _Engine.GetPossibleTemplateNames(text);
            else
            {
                return new StringCollection();
            }
        }

        /// <summary>
        /// Returns the <b>Template</b> matching the text before the caret.
        /// </summary>
        /// <param name="isSecondaryTrigger">Whether the name is a secondary trigger.</param>
        /// <param name="template">The found template at cursor, if any.</param>
        /// <param name="item">The found template body at cursor, if any.</param>
        public void GetTemplateAtCursor(bool isSecondaryTrigger, out Template template, out TemplateData item)
        {
            if (Engine != null)
            {
                _CheckingAvailability = true;
                try
                {
                    // The out parameters are assigned by the engine call. The flag is reset in the
                    // finally block even if that call throws.
                    _Engine.GetTemplateAtCursor(isSecondaryTrigger, out template, out item);
                }
                finally
                {
                    _CheckingAvailability = false;
                }
            }
            else
            {
                item = null;
                template = null;
            }
        }

        /// <summary>
        /// Reloads Templates from the TemplateStoragePath location.
        /// </summary>
        public void Reload()
        {
            if (Engine != null)
                _Engine.Reload();
        }

        /// <summary>
        /// Registers your custom preprocessor.
        /// </summary>
        /// <param name="name">The custom preprocessor key.</param>
        /// <param name="preprocessor">The custom preprocessor implementation.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RegisterTemplatePreprocessor(string name, ITemplatePreprocessor preprocessor)
        {
            // A null or empty key, or a null preprocessor, is ignored without notice.
            if (string.IsNullOrEmpty(name) || preprocessor == null)
                return;
            if (_Preprocessors == null)
                _Preprocessors = new Dictionary<string, ITemplatePreprocessor>();
            // The indexer overwrites an existing registration with the same key instead of
            // throwing, as Add would.
            _Preprocessors[name] = preprocessor;
        }

        /// <summary>
        /// Gets the registered template preprocessor.
        /// </summary>
        /// <param name="name"> The custom preprocessor key.</param>
        /// <returns>The selected template preprocessor</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ITemplatePreprocessor GetTemplatePreprocessor(string name)
        {
            // A null name with no registrations returns null here. Once the dictionary exists,
            // TryGetValue throws ArgumentNullException for a null name.
            if (_Preprocessors == null)
                return null;
            ITemplatePreprocessor result;
            // Keys use the default string comparer, so lookups are case-sensitive.
            if (_Preprocessors.TryGetValue(name, out result))
                return result;
            return null;
        }

        /// <summary>
        /// Removes currently registered preprocessors.
        /// </summary>
        /// <param name="name"> The custom preprocessor key.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveTemplatePreprocessor(string name)
        {
            if (_Preprocessors == null)
                return;
            // Dictionary.Remove already returns false for a missing key, so this check only adds a
            // second lookup. A null name throws once the dictionary exists.
            if (_Preprocessors.ContainsKey(name))
                _Preprocessors.Remove(name);
        }
        #endregion

        public bool ExpandingOnEmptyLine
        {
            get
            { // CR11840 - for WCFA, the Engine has the wrong isolated service, CaretInterface, so cannot get selection there.
                // This reads _Engine directly so that it never demand-loads the service. When
                // there is no engine, the caret service answers instead.
                if (_Engine != null)
                {
                    return _Engine.ExpandingOnEmptyLine;
                }
                return CodeRush.Caret.OnEmptyLine;
            }
        }

        /// <summary>
        /// Returns <b>true</b> if there is a template at the cursor.
        /// </summary>
        public bool PossibleTemplateAtCursor
        {
            get
            {
                // The Engine read may load the service. The && makes sure _Engine is only
                // dereferenced after Engine proved it non-null.
                return Engine != null && _Engine.PossibleTemplateAtCursor;
            }
        }

        /// <summary>
        /// Returns the text before the caret position of up to the same column as the closest template indentation.
        /// </summary>
        public string LeftText
        {
            get
            {
                // LeftText and RightText read _Engine without demand-loading, so they return empty
                // strings until some other member has caused the engine to load.
                if (_Engine != null)
                    return _Engine.LeftText;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the Primary template collection.
        /// </summary>
        public TemplateList Primary
        {
            get
            {
                if (Engine != null)
                    return _Engine.Primary;
                return null;
            }
        }

        /// <summary>
        /// Returns the text up to and including a possible template expansion so each line has a length of at least that of <see cref="LeftText"/>.
        /// </summary>
        public string RightText
        {
            get
            {
                if (_Engine != null)
                    return _Engine.RightText;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the Secondary template collection
        /// </summary>
        public TemplateList Secondary
        {
            get
            {
                if (Engine != null)
                    return _Engine.Secondary;
                return null;
            }
        }

        /// <summary>
        /// True if currently checking an expansion or the availability of a template. Keeps line-level parsing hooks from being triggered when
        /// expanding or checking availability.
        /// </summary>
        public bool CheckingAvailability
        {
            get
            {
                // Callers can also set this directly. Note that GetExpansion and
                // GetTemplateAtCursor always reset it to false when they finish, whatever its
                // value was before.
                return _CheckingAvailability;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            set
            {
                _CheckingAvailability = value;
            }
        }

        /// <summary>
        /// Gets the template storage path.
        /// </summary>
        public string TemplateStoragePath
        {
            get
            {
                if (Engine != null)
                    return _Engine.TemplateStoragePath;
                return string.Empty;
            }
        }

        private void RegExCollectionToArray(AliasCollection aCollection, ArrayList aList)
        {
            for (int i = 0; i < aCollection.Count; i++)
                aList.Add(aCollection[i]);
        }

        /// <summary>
        /// Gets list of aliases.
        /// </summary>
        /// <param name="aLanguageID">The language identifier.</param>
        /// <returns>The collection of aliases and system aliases of a given language and for all neutral languages, sorted alphabetically, ignoring case.</returns>
        public ArrayList GetRegExAliasArray(string aLanguageID)
        {
            ArrayList aliases = new ArrayList();
            // The neutral aliases (queried with an empty language ID) come first, then the
            // language aliases. Sorting afterwards by case-insensitive name mixes all four
            // sources, and duplicate names are kept.
            RegExCollectionToArray(CodeRush.RegEx.GetAliases(""), aliases);
            RegExCollectionToArray(CodeRush.RegEx.GetSystemAliases(""), aliases);
            RegExCollectionToArray(CodeRush.RegEx.GetAliases(aLanguageID), aliases);
            RegExCollectionToArray(CodeRush.RegEx.GetSystemAliases(aLanguageID), aliases);
            // Because the sort is not stable, the relative order of aliases with equal names
            // (ignoring case) is not defined.
            aliases.Sort(new CommandComparer());
            return aliases;
        }

        /// <summary>
        /// Displays a dialog that lets the user select a text command for the current language including language neutral ones, ie. &lt;!DATE!&gt;.
        /// </summary>
        /// <returns>If the user selects a template, it returns a text command that represents the string enclosed in the handler. If the user clicks cancel or no dialog is available, returns <b>null</b>.</returns>
        public TextCommand SelectTextCommand()
        {
            return CodeRush.Dialogs.SelectFromList(GetTextCommands(), "Select a TextCommand to insert:", "Select TextCommand") as TextCommand;
        }

        /// <summary>
        /// Displays a dialog that lets the user select a string provider for the current language.
        /// </summary>
        /// <returns>If the user selects a template, it returns a string provider that represents the string enclosed in the handler. If the user clicks cancel or no dialog is available, returns <b>null</b>.</returns>
        public StringProviderBase SelectStringProvider(string aLanguageID)
        {
            return CodeRush.Dialogs.SelectFromList(GetStringProviders(aLanguageID), "Select a string provider to insert:", "Select String Provider") as StringProviderBase;
        }

        /// <summary>
        /// Displays a dialog that lets the user select an alias to insert into the document.
        /// </summary>
        /// <returns>If the user selects an alias, it returns an alias that represents the string enclosed by the alias delimeters. If the user clicks cancel or no dialog is available, it returns <b>null</b>.</returns>
        public Alias SelectRegExAlias(string aLanguageID)
        {
            return CodeRush.Dialogs.SelectFromList(GetRegExAliasArray(aLanguageID), "Select a RegEx Alias to insert:", "Select Alias") as Alias;
        }

        /// <summary>
        /// Exchanges two menus maintaining the index and other placement information.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ExchangeMenus(Menu.MenuItemCollection aMenu, ref MenuItem aDesignedMenu, MenuItem aNewMenu)
        {
            // The position is captured before Remove, because the item's Index no longer refers to
            // this menu once it has been removed.
            int index = aDesignedMenu.Index;
            aMenu.Remove(aDesignedMenu);
            // The caller's reference is replaced through the ref parameter, so the caller's field
            // ends up pointing at the new item.
            aDesignedMenu = aNewMenu;
            // Add appends the new item at the end. Setting Index afterwards moves it back into the
            // old slot.
            aMenu.Add(aDesignedMenu);
            aDesignedMenu.Index = index;
        }

        /// <summary>
        /// Fills a menu item with a list of past objects.
        /// </summary>
        /// <param name="aHistory">The history.</param>
        /// <param name="aHistoryEvent">The history event.</param>
        /// <param name="aSelectEvent">The selection event.</param>
        /// <param name="aHistoryText">The history text.</param>
        /// <param name="aSelectText">The selection text.</param>
        /// <returns>A filled menu item.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MenuItem HistoryMenu(HistoryList aHistory, EventHandler aHistoryEvent, EventHandler aSelectEvent, string aHistoryText, string aSelectText)
        {
            MenuItem designedMenu;
            // With an empty history this returns a single clickable item that opens the selector
            // directly, and no submenu is built.
            if (aHistory.Count == 0)
                designedMenu = new MenuItem(aSelectText, aSelectEvent);
            else
            {
                designedMenu = new MenuItem(aHistoryText);
                for (int i = 0; i < aHistory.Count; i++)
                {
                    // Each history item shows its Value's ToString. Every history item shares one
                    // handler, which must use the clicked item's text to tell which entry it was.
                    MenuItem item = new MenuItem(aHistory[i].Value.ToString(), aHistoryEvent);
                    designedMenu.MenuItems.Add(item);
                }
                // A caption of "-" produces a Windows Forms separator between the history items
                // and the "More choices..." entry.
                designedMenu.MenuItems.Add(new MenuItem("-"));
                designedMenu.MenuItems.Add(new MenuItem("More choices...", aSelectEvent));
            }
            return designedMenu;
        }

        /// <summary>
        /// Returns a menu item that lists all past text command.
        /// </summary>
        /// <param name="aHistoryEvent">The history event.</param>
        /// <param name="aSelectEvent">The selected event.</param>
        /// <returns>A filled menu item.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MenuItem CommandMenu(EventHandler aHistoryEvent, EventHandler aSelectEvent)
        {
            return HistoryMenu(CodeRush.History.TextCommands, aHistoryEvent, aSelectEvent, "Insert TextCommand", "Insert TextCommand...");
        }

        /// <summary>
        /// Returns a menu item that lists all past string providers.
        /// </summary>
        /// <param name="aHistoryEvent">The history event.</param>
        /// <param name="aSelectEvent">The selected event.</param>
        /// <returns>A filled menu item.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MenuItem StringProviderMenu(EventHandler aHistoryEvent, EventHandler aSelectEvent)
        {
            return HistoryMenu(CodeRush.History.StringProviders, aHistoryEvent, aSelectEvent, "Insert StringProvider", "Insert StringProvider...");
        }

        /// <summary>
        /// Returns a menu item that lists all past RegEx aliases.
        /// </summary>
        /// <param name="aHistoryEvent">The history event.</param>
        /// <param name="aSelectEvent">The selected event.</param>
        /// <returns>A filled menu item.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MenuItem RegExAliasMenu(EventHandler aHistoryEvent, EventHandler aSelectEvent)
        {
            return HistoryMenu(CodeRush.History.RegExAliases, aHistoryEvent, aSelectEvent, "Insert RegEx Alias", "Insert RegEx Alias...");
        }

        /// <summary>
        /// Gets and sets the element on which any foreach must iterate.
        /// </summary>
        public IElement ForEachElement
        {
            get
            {
                return _ForEachElement;
            }

            set
            {
                _ForEachElement = value;
            }
        }

        /// <summary>
        /// Fills a menu by adding event handler to their <see cref="MenuItem.Click">EventHandler</see> and storing the link to the text
        /// command for which the handler was created for use later when clicking on the item.
        /// </summary>
        /// <param name="aMenu">The menu to fill with menu items to which eventhandlers are added.</param>
        /// <param name="aEvent">The event to add to the event handler of the menu item that is selected by the user.</param>
        /// <param name="aItems">The hashtable used to store the item/text command pairs.</param>
        public void FillCommandMenu(MenuItem aMenu, EventHandler aEvent, Hashtable aItems)
        {
            TextCommand[] commands = GetTextCommands();
            // Both the menu and the caller's table are cleared before filling, so stale
            // item-to-command pairs never outlive their menu items.
            aMenu.MenuItems.Clear();
            aItems.Clear();
            for (int i = 0; i < commands.Length; i++)
            {
                object commandData = commands[i];
                MenuItem item = new MenuItem(commandData.ToString(), aEvent);
                aMenu.MenuItems.Add(item);
                // Each MenuItem is a new key, so Add cannot hit a duplicate even when two commands
                // have the same text.
                aItems.Add(item, commandData);
            }
        }

        /// <summary>
        /// Fills a menu by adding event handler to their <see cref="MenuItem.Click">EventHandler</see> and storing the link to the string provider
        /// for which the handler was created for use later when clicking on the item.
        /// </summary>
        /// <param name="aMenu">The menu to fill with menu items to which eventhandlers are added.</param>
        /// <param name="aEvent">The event to add to the event handler of the menu item that is selected by the user.</param>
        /// <param name="aItems">The hashtable used to store the item/string provider pairs.</param>
        /// <param name="aLanguageID">The language identifier for the desired string providers to appear in the menu.</param>
        public void FillStringProviderMenu(MenuItem aMenu, EventHandler aEvent, Hashtable aItems, string aLanguageID)
        {
            StringProviderBase[] commands = GetStringProviders(aLanguageID);
            aMenu.MenuItems.Clear();
            aItems.Clear();
            for (int i = 0; i < commands.Length; i++)
            {
                object commandData = commands[i];
                MenuItem item = new MenuItem(commandData.ToString(), aEvent);
                aMenu.MenuItems.Add(item);
                aItems.Add(item, commandData);
            }
        }

        /// <summary>
        /// Adds syntax extensions for text commands.
        /// </summary>
        /// <param name="aSyntax">The syntax extension to work on.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddSyntaxExtensionsForCommands(LanguageSyntaxExtension aSyntax)
        {
            // The more specific openers, begin+":" and begin+"?", are registered before the bare
            // begin marker. That order presumably lets the prefixed forms get their own colours
            // rather than being matched by the plain text-command block.
            aSyntax.AddBlock(CodeRush.Constants.TextCommandBegin.ToString() + ":", CodeRush.Constants.TextCommandEnd, CodeRush.Color.SyntaxHighlighting.Alias);
            aSyntax.AddBlock(CodeRush.Constants.TextCommandBegin.ToString() + "?", CodeRush.Constants.TextCommandEnd, CodeRush.Color.SyntaxHighlighting.StringProvider);
            aSyntax.AddBlock(CodeRush.Constants.TextCommandBegin, CodeRush.Constants.TextCommandEnd, CodeRush.Color.SyntaxHighlighting.TextCommand);
        }

        /// <summary>
        /// Adds syntax extensions for aliases.
        /// </summary>
        /// <param name="aSyntax">The syntax extension to work on.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddSyntaxExtensionsForRegex(LanguageSyntaxExtension aSyntax)
        {
            aSyntax.AddBlock("%", "%", CodeRush.Color.SyntaxHighlighting.Alias);
        }

        private bool IsTemplateAtCursor()
        {
            string left, right;
            CodeRush.Caret.GetSurroundingText(out left, out right);
            // Candidates are tried in the order GetPossibleTemplateNames returns them. The first
            // one that has either a primary or a secondary match ends the search.
            StringCollection possibleTemplateNames = GetPossibleTemplateNames(left);
            if (possibleTemplateNames == null || possibleTemplateNames.Count == 0)
                return false;
            foreach (string possibleTemplateName in possibleTemplateNames)
            {
                TemplateList list = this.Find(possibleTemplateName, false);
                if (list != null && list.Count > 0)
                    return true;
                list = this.Find(possibleTemplateName, true);
                if (list != null && list.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This is a re-entrancy guard for SuppressParsingForTemplateExpansion. Checking for a
        /// template at the cursor can lead back into that getter, and the nested call returns true
        /// instead of searching again.
        /// </summary>
        bool _AlreadySearched = false;

        /// <summary>
        /// Gets a value indicating whether to suppress parsing for template expansion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SuppressParsingForTemplateExpansion
        {
            get
            {
                // This checks the field directly, so it never demand-loads the engine from inside
                // a parsing hook.
                if (TemplateServices._Engine == null)
                    return false;
                // This is a nested call made while a search is already running. Returning true
                // suppresses parsing until the outer search finishes.
                if (_AlreadySearched)
                    return true;
                TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
                if (textDoc == null)
                    return false;
                DevExpress.CodeRush.StructuralParser.LanguageElement node = textDoc.SourceModelCache.CurrentNode;
                try
                {
                    // The flag is set before IsMember and the template search, and cleared in the
                    // finally block, so the guard is removed even if the search throws.
                    _AlreadySearched = true;
                    // The short-circuit skips the template search whenever the caret is inside a
                    // method, property or event, or on one.
                    return !IsMember(node) && IsTemplateAtCursor();
                }
                finally
                {
                    _AlreadySearched = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to suppress formatting for template expansion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SuppressFormattingForTemplateExpansion
        {
            get
            {
                return _SuppressFormatting;
            }
            set
            {
                _SuppressFormatting = value;
            }
        }

        /// <summary>
        /// Currently only support in the engine, not exposed yet. Allows you to enumerate all templates in the current level at the caret without getting contents.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LiteTemplateList GetTemplatesContentAtCursor()
        {
            if (_Engine == null)
                return null;
            return _Engine.GetTemplatesContentAtCursor();
        }

        /// <summary>
        /// Currently only support in the engine, not exposed yet.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TemplatesByRootCategoryList GetTemplatesRootCategories()
        {
            if (_Engine == null)
                return null;
            return _Engine.GetTemplatesRootCategories();
        }

        /// <summary>
        /// Resets partial templates Shown field in such way that all templates became visible to IntelliPrompt.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPartialTemplates()
        {
            if (_Engine == null)
                return;
            _Engine.ResetPartialTemplates();
        }
        #region Obsolete

        /// <summary>
        /// Returns a string of a given template command so it will appear in the editor when the Template Manager calls it.
        /// </summary>
        /// <param name="command">The <b>TextCommand or StringProvider</b> to return.</param>
        /// <returns>A string that represents a template command formatted for expansion.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use CodeRush.TextComands.Format or CodeRush.StringProvider.Format depending on the type of the object to be passed to this method.")]
        public string GetCommandEditorText(object command)
        {
            // This handles a TextCommand or a StringProviderBase only. Anything else, including
            // null, yields an empty string.
            if (command is TextCommand)
                return CodeRush.TextCommands.Format((TextCommand)command);
            else if (command is StringProviderBase)
                return CodeRush.Strings.Format((StringProviderBase)command);

            return string.Empty;
        }

        /// <summary>
        /// Returns a formatted text string that a template can expand.
        /// </summary>
        /// <param name="text">The insertion text to return.</param>
        /// <param name="prefix">The prefix to add to a multi-word template.</param>
        /// <returns>A string that represents a template command formatted for expansion.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Don't use. This is a special format style used exclusively by templates.")]
        public string GetCommandEditorText(string text, string prefix)
        {
            // With an empty prefix this gives begin+text+end, which is what the single-argument
            // overload produces.
            return CodeRush.Constants.TextCommandBegin.ToString() + prefix + text + CodeRush.Constants.TextCommandEnd.ToString();
        }

        /// <summary>
        /// Returns a formatted text string that a template can expand.
        /// </summary>
        /// <param name="text">The alias text to return</param>
        /// <returns>A string that represents a template command formatted for expansion.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Don't use. This is a special format style used exclusively by templates.")]
        public string GetCommandEditorText(string text)
        {
            return GetCommandEditorText(text, string.Empty);
        }

        /// <summary>
        /// Returns a unique name for a given preferred name by appending a number to it until the name is unique.
        /// </summary>
        /// <param name="baseName">The preferred name to work on.</param>
        /// <param name="list">The collection that will be interrogated for existing names.</param>
        /// <returns>A unique name based on preferred valid name.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use CodeRush.StrUtil.GetUniqueName")]
        public string GetUniqueName(string baseName, IList list)
        {
            return CodeRush.StrUtil.GetUniqueName(baseName, list);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use")]
        public void InsertSyntaxBoxText(DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.SyntaxBoxControl aCtl, string aText)
        {
            // The selection is deleted first, so the insert goes at the caret position that
            // remains after the deletion.
            aCtl.Selection.Delete();
            int startColumn = aCtl.Caret.Position.Column;
            aCtl.Document.InsertText(aText, startColumn, aCtl.Caret.Position.Line, true);
            // The caret column is offset from the starting column by the length of the inserted
            // text, so it lands after the text.
            aCtl.Caret.Position = new DevExpress.ZenmeRix.Controls.Rallador.SourceCode.TextPoint(aCtl.Caret.Position.Line, startColumn + aText.Length);
        }

        /// <summary>
        /// Inserts expansion text formatted and intelligently indented into the active text document.
        /// </summary>
        /// <param name="expansion">The expansion to insert.</param>
        /// <returns>A SourceRange that identifies the range of the expansion.</returns>
        [Obsolete("Use CodeRush.TextExpansions.Insert")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SourceRange InsertExpansion(string expansion)
        {
            return CodeRush.TextExpansions.Insert(expansion);
        }

        /// <summary>
        /// Inserts expansion text, either formatted and intelligently indented or not depending on the value of the <b>format</b> argument
        /// into the active text document.
        /// </summary>
        /// <param name="expansion">The expansion to insert.</param>
        /// <param name="format">Set to <b>true</b> to reformat the expansion upon insertion.</param>
        /// <returns>A SourceRange that identifies the range of the expansion.</returns>
        [Obsolete("Use CodeRush.TextExpansions.Insert")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SourceRange InsertExpansion(string expansion, bool format)
        {
            return CodeRush.TextExpansions.Insert(expansion, format);
        }

        /// <summary>
        /// Inserts expansion text (formatted and intelligently indented) into a given text document at a given position using the active language.
        /// </summary>
        /// <param name="textDoc">The text document into which to insert the expansion.</param>
        /// <param name="insertionPos">The position to start the insertion.</param>
        /// <param name="expansion">The text to insert.</param>
        /// <returns>A SourceRange that identifies the range of the expansion.</returns>
        [Obsolete("Use CodeRush.TextExpansions.Insert")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SourceRange InsertExpansion(TextDocument textDoc, SourcePoint insertionPos, string expansion)
        {
            return CodeRush.TextExpansions.Insert(textDoc, insertionPos, expansion);
        }

        /// <summary>
        /// Reserved for internal use only.
        /// </summary>
        [Obsolete("Use CodeRush.TextExpansions.IsExpanding")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Expanding
        {
            get
            {
                return CodeRush.TextExpansions.IsExpanding;
            }
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether an expansion of the active template is in progress.
        /// </summary>
        [Obsolete("Use CodeRush.TextExpansions.IsExpanding")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsExpanding
        {
            get
            {
                return CodeRush.TextExpansions.IsExpanding;
            }
        }
    }
}
