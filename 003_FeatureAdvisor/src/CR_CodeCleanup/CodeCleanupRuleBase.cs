using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    /// <summary>
    /// Base of every code cleanup rule: a tree rewrite rule with a name, the language it serves,
    /// and the on/off state the options page shows and saves.
    /// </summary>
    public abstract class CodeCleanupRuleBase : ISourceTreeModificationRule
    {
        public abstract string Name { get; }
        public abstract bool Supports(LanguageElement element);
        public abstract LanguageElement Execute(LanguageElement element);
        public abstract SourceTreeEnumerationMode EnumerationMode { get; }

        /// <summary>The language the rule is listed under; None lists it under every language.</summary>
        public virtual ParserLanguageID SupportedLanguage
        {
            get { return ParserLanguageID.None; }
        }

        /// <summary>Whether the cleanup runs the rule.</summary>
        public bool Enabled { get; set; }

        /// <summary>The options page's check box value of the rule (its Enabled state).</summary>
        public object Value
        {
            get { return Enabled; }
            set { Enabled = value is bool && (bool)value; }
        }

        /// <summary>The check box value the options page restores: rules are off until the user turns them on.</summary>
        public object DefaultValue
        {
            get { return false; }
        }

        /// <summary>The rule's place in the order the cleanup runs the rules.</summary>
        public int Index { get; set; }

        /// <summary>Reads the options of the rule's advanced page from the cleanup storage; a rule without such options reads none.</summary>
        public virtual void LoadAdvancedOptions(DecoupledStorage storage)
        {
        }

        /// <summary>Writes the options of the rule's advanced page to the cleanup storage; a rule without such options writes none.</summary>
        public virtual void SaveAdvancedOptions(DecoupledStorage storage)
        {
        }

        /// <summary>The code issue provider of that name, whose issues the rule removes.</summary>
        protected CodeIssueProvider GetIssueProvider(string name)
        {
            return CodeIssueProviderList.Get(name);
        }

        /// <summary>
        /// Runs the rule over a source file as its enumeration mode says, and returns the element that
        /// stands for the file afterwards.
        /// </summary>
        public LanguageElement Apply(LanguageElement file)
        {
            if (file == null)
                return null;
            switch (EnumerationMode)
            {
                case SourceTreeEnumerationMode.None:
                    return Supports(file) ? Execute(file) : file;
                case SourceTreeEnumerationMode.Postorder:
                    return ApplyPostorder(file);
            }
            // The other walks change the elements in place: the list is taken first, as a rule may
            // move or remove elements.
            List<LanguageElement> elements = new List<LanguageElement>();
            Collect(file, elements);
            foreach (LanguageElement element in elements)
                switch (EnumerationMode)
                {
                    case SourceTreeEnumerationMode.AllElements:
                        Execute(element);
                        break;
                    case SourceTreeEnumerationMode.Statement:
                        if (element is Statement && Supports(element))
                            Execute(element);
                        break;
                    default:
                        if (Supports(element))
                            Execute(element);
                        break;
                }
            return file;
        }

        static void Collect(LanguageElement element, List<LanguageElement> elements)
        {
            elements.Add(element);
            foreach (LanguageElement child in Children(element))
                Collect(child, elements);
        }

        static List<LanguageElement> Children(LanguageElement element)
        {
            List<LanguageElement> children = new List<LanguageElement>();
            foreach (object node in element.DetailNodes)
                if (node is LanguageElement)
                    children.Add((LanguageElement)node);
            foreach (object node in element.Nodes)
                if (node is LanguageElement)
                    children.Add((LanguageElement)node);
            return children;
        }

        LanguageElement ApplyPostorder(LanguageElement element)
        {
            foreach (LanguageElement child in Children(element))
                ApplyPostorder(child);
            if (!Supports(element))
                return element;
            LanguageElement result = Execute(element);
            LanguageElement.ReplaceChildElement(element, result);
            return result;
        }
    }
}
