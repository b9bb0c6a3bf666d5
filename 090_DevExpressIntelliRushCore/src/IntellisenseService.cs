/*
 * Wraps the completion session for selecting and committing completions, and remembers which
 * method was chosen for a name. CommitSubCompletion stores the chosen method in a static table
 * keyed by the engine's current type and the method name. CommitCompletion consults that table
 * first, so a later commit of the same name in the same type expands straight to that method.
 * Otherwise a single-member completion goes to the expansion service when argument-list insertion
 * is on, and anything else goes to the session's own Commit. Initialize must run before the
 * members that use Session.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text.Tagging;

namespace DevExpress.IntelliRush.Core
{
    public class IntellisenseService
    {
        private IIntelliRushSessionContext _Context;

        /// <summary>
        /// Shared by every instance, so remembered methods outlive each session for the life of the
        /// process; Hashtable returns null for a missing key.
        /// </summary>
        static Hashtable RecentOverrides = new Hashtable();
        
        /// <summary>
        /// A null or empty key, which GetCompletionKey produces when there is no engine or type,
        /// never reads or writes the table.
        /// </summary>
        static IMethod GetRecentOverride(string key)
        {
            if(string.IsNullOrEmpty(key))
            {
                return null;
            }
            return RecentOverrides[key] as IMethod;          
        }

        static void PutRecentOverride(string key, IMethod value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            RecentOverrides[key] = value;
        }

        public IntellisenseService(IIntelliRushSessionContext  context)
        {
            _Context = context;
        }

        public void Initialize(ICompletionSession session)
        {
            this.Session = session;
        }

        public ICompletionSession Session { get; private set; }

        public CompletionSet SelectedCompletionSet 
        {
            get
            {
                if(this.Session != null)
                {
                    return this.Session.SelectedCompletionSet;
                }

                return null;
            }
        }

        public bool Active
        {
            get
            {
                return this.Session != null && !this.Session.IsDismissed;
            }
        }

        private string GetCompletionKey(string text)
        {
            if(_Context.Engine == null)
            {
                return null;
            }

            IType type = _Context.Engine.FindType();
            if(type == null)
            {
                return null;
            }

            // The key is the type's full name, a hash sign, then the text; for example, type A.B
            // and text Foo give A.B#Foo.
            return string.Format("{0}#{1}", type.FullName, text);
        }

        public void SelectCompletion(Completion completion)
        {
            if(completion == null)
            {
                return;
            }

            // The completion must belong to the current set's list; otherwise the existing
            // selection is left as it was.
            if(this.SelectedCompletionSet.Completions == null)
            {
                return;
            }

            if(!this.SelectedCompletionSet.Completions.Contains(completion))
            {
                return;
            }

            // The completion is marked both selected and unique.
            this.SelectedCompletionSet.SelectionStatus = new CompletionSelectionStatus(completion, true, true);
        }

        public bool CommitCompletion(CompletionModel model, string typedString = null)
        {
            if(model == null)
            {
                return false;
            }

            // A remembered method is used before the session is even checked, so this path expands
            // without the CanCommit test.
            IMethod recentOverride = GetRecentOverride(this.GetCompletionKey(model.DisplayText));
            if(recentOverride != null)
            {
                var args = new CommitExpansionArgs
                {
                    Method = recentOverride,
                    TypedString = typedString,
                    InsertCharacter = _Context.InsertCharacter
                };
                _Context.Expansion.CommitExpansion(args);
                return true;
            }
            if (!this.Session.CanCommit())
            {
                return false;
            }
            var method = model.Members.FirstOrDefault();
            // The expansion path is taken only when the model has exactly one member and
            // argument-list insertion is enabled.
            if(method != null && model.Members.Count() == 1 && _Context.InsertArgumentList)
            {
                var args = new CommitExpansionArgs
                {
                    Method = method,
                    TypedString = typedString,
                    InsertCharacter = _Context.InsertCharacter
                };
                _Context.Expansion.CommitExpansion(args);
                return true;
            }

            // The committed Completion is stored in the text view's property bag under
            // LastCommittedCompletion, replacing any earlier value, before Session.Commit runs.
            if (this.Session.TextView != null && this.Session.TextView.Properties != null)
            {
                string lastCommittedCompletionMarker = "LastCommittedCompletion";
                PropertyCollection properties = this.Session.TextView.Properties;
                if (properties.ContainsProperty(lastCommittedCompletionMarker))
                {
                    properties[lastCommittedCompletionMarker] = model.OriginalCompletion;
                }
                else
                {
                    properties.AddProperty(lastCommittedCompletionMarker, model.OriginalCompletion);
                }
            }

            this.Session.Commit();

            // After a session commit, true is returned when no character was typed, or when the
            // typed string is a colon and the display text already ends with one; any other typed
            // string gives false.
            if (typedString == ":" && model.DisplayText.EndsWith(":"))
            {
                return true;
            }
            if (typedString == null)
            {
                return true;
            }

            return false;
        }

        public void CommitSubCompletion(CommitExpansionArgs args)
        {
            if(args == null || args.Method == null)
            {
                return;
            }

            // The choice is stored under the same key form that CommitCompletion builds from the
            // display text, so a later lookup hits only when that display text equals this method
            // name.
            PutRecentOverride(this.GetCompletionKey(args.Method.Name), args.Method);

            // The context's InsertCharacter replaces whatever value the caller put in args.
            args.InsertCharacter = _Context.InsertCharacter;
            _Context.Expansion.CommitExpansion(args);
        }

    }

} 
