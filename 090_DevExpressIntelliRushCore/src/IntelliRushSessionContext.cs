/*
 * Builds the shared state of one completion session: flags derived from the session, the editor,
 * intellisense and filter services, and the WPF visual of the text view. The constructor creates
 * all three services with this context before initialising the editor with the text view and the
 * intellisense service with the session. The engine and expansion services are not created here;
 * they arrive later through the Register methods and stay null until then.
 */
using System;
using System.Linq;
using Microsoft;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.IntelliRush.Core
{
    public class IntelliRushSessionContext : IIntelliRushSessionContext
    {
        public bool IsNativeIntellisense { get; private set; }
        public bool IsInsideEditor { get; private set; }

        public string Language { get; set; }

        public EditorService Editor { get; private set; }
        public FilterService Filter { get; private set; }
        public IntellisenseService Intellisense { get; private set; }
        public IEngineService Engine { get; private set; }
        public IExpansionService Expansion { get; private set; }

        public System.Windows.Media.Visual VisualElement { get; private set; }

        public bool InsertCharacter { get; set; }
        public bool InsertArgumentList { get; set; }

        public int TapDelay { get; set; }
        public bool HighlightText { get; set; }
        public bool HandleHomeEnd { get; set; }

        /// <summary>
        /// The session must not be null: the flag helpers tolerate null, but session.TextView is
        /// read directly further down.
        /// </summary>
        public IntelliRushSessionContext(ICompletionSession session)
        {
            this.IsNativeIntellisense = this.GetIsNativeIntellisense(session);
            this.IsInsideEditor = this.GetIsInsideEditor(session);

            this.Editor = new EditorService(this);
            this.Intellisense = new IntellisenseService(this);
            this.Filter = new FilterService(this);

            this.Editor.Initialize(session.TextView);
            this.Intellisense.Initialize(session);

            // VisualElement stays null for text views that are not WPF text views.
            if (session.TextView != null && session.TextView as IWpfTextView != null)
            {
                this.VisualElement = ((IWpfTextView)session.TextView).VisualElement;
            }
        }

        public void RegisterEngineService(IEngineService engine)
        {
            if(engine == null)
            {
                throw new Exception("engine == null");
            }

            this.Engine = engine;
            // Registration is two-way: the engine also receives a reference back to this context.
            engine.Context = this;
        }

        public void RegisterExpansionService(IExpansionService expansion)
        {
            if (expansion == null)
            {
                throw new Exception("expansion == null");
            }

            this.Expansion = expansion;
        }

        /// <summary>
        /// Returns true unless the selected completion set's runtime type has one of the two listed
        /// full names; a null session or a missing selected set gives false.
        /// </summary>
        private bool GetIsNativeIntellisense(ICompletionSession session)
        {
            if (session == null)
            {
                return false;
            }

            if (session.SelectedCompletionSet == null)
            {
                return false;
            }


            string fullName = session.SelectedCompletionSet.GetType().FullName;
            var rc = new[]
            {
                    "Microsoft.CodeAnalysis.Editor.Implementation.IntelliSense.Completion.Presentation.CompletionSet2",
                    "Microsoft.CodeAnalysis.Editor.Implementation.IntelliSense.Completion.Presentation.RoslynCompletionSet"};

            return !rc.Any(name => string.Compare(fullName, name) == 0);
        }

        private bool GetIsInsideEditor(ICompletionSession session)
        {
            if (session == null)
            {
                return false;
            }
            if (session.TextView == null || session.TextView.Roles == null)
            {
                return false;
            }
            // Only text views whose roles include DOCUMENT count as inside the editor.
            return session.TextView.Roles.Contains("DOCUMENT");
        }
    }
}
