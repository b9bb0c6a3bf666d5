using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using IParameter = DevExpress.IntelliRush.Core.IParameter;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    /// <summary>
    /// Shared by the IntelliRush expansion services: a method picked in the list replaces the typed part of its name
    /// (the applicable span of the session's selected set) with its call. The service ends the session itself, since
    /// the session's own commit is not made.
    /// </summary>
    internal abstract class ExpansionServiceBase : IExpansionService
    {
        protected readonly ICompletionSession Session;

        protected ExpansionServiceBase(ICompletionSession session)
        {
            Session = session;
        }

        public abstract void CommitExpansion(CommitExpansionArgs args);

        /// <summary>The typed part of the name in the set's buffer as it is now; null with no selected set.</summary>
        protected SnapshotSpan? GetTypedSpan()
        {
            if (Session == null || Session.SelectedCompletionSet == null || Session.SelectedCompletionSet.ApplicableTo == null)
                return null;
            ITrackingSpan applicableTo = Session.SelectedCompletionSet.ApplicableTo;
            return applicableTo.GetSpan(applicableTo.TextBuffer.CurrentSnapshot);
        }

        protected void DismissSession()
        {
            if (Session != null && !Session.IsDismissed)
                Session.Dismiss();
        }

        /// <summary>
        /// The character typed to commit, written after the call when the option inserts it; a '(' is not, as the
        /// parentheses are written.
        /// </summary>
        protected static string GetTypedSuffix(CommitExpansionArgs args)
        {
            if (args.InsertCharacter && !string.IsNullOrEmpty(args.TypedString) && args.TypedString != "(")
                return args.TypedString;
            return string.Empty;
        }

        /// <summary>Each parameter's argument as the call needs it: its name, after out or ref when it is passed so.</summary>
        protected static List<string> GetArguments(IMethod method)
        {
            List<string> arguments = new List<string>();
            if (method.Parameters == null)
                return arguments;
            foreach (IParameter parameter in method.Parameters)
                arguments.Add((parameter.IsOut ? "out " : parameter.IsRef ? "ref " : string.Empty) + parameter.Name);
            return arguments;
        }

        /// <summary>Opens the IDE's parameter info over the call just written.</summary>
        protected static void ShowParameterInfo()
        {
            try
            {
                if (CodeRush.IsLoaded)
                    CodeRush.Command.Execute("Edit.ParameterInfo");
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
    }
}
