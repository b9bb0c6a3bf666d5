/*
 * Defines the smart-tag menu items for suppressing a code issue. They all derive from
 * SuppressionItem, which stores the issue and calls OnIssueChange whenever a different issue is
 * assigned. Each subclass fills in its name, caption and hint either in its constructor or in that
 * callback. ScopeSuppressionItem is the one that acts: executing it toggles the issue provider's
 * suppression for its stored scope through the plug-in's shared engine. Its caption says whether
 * choosing it will suppress or enable the issue in that scope.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    public class FolderSuppressionItem : SuppressionItem
    {
        const string StrName = "In Folder";
        const string StrHintCaption = "Suppression";
        const string StrHintText = "Suppress issue in folder.";

        /// <summary>
        /// The folder item has fixed texts only; its execute and issue-change overrides just call
        /// the base members.
        /// </summary>
        public FolderSuppressionItem()
        {
            Name = StrName;
            Caption = StrName;
            HintCaption = StrHintCaption;
            HintText = StrHintText;
        }

        protected override void OnExecute()
        {
            base.OnExecute();
        }

        protected override void OnIssueChange(CodeIssue issue)
        {
            base.OnIssueChange(issue);
        }
    }

    public class IssueSuppressionItem : SuppressionItem
    {
        const string StrSuppression = "Suppression";

        public IssueSuppressionItem()
        {
        }

        /// <summary>
        /// The name, caption and hint come from the issue's provider; when the provider is null,
        /// the item keeps whatever texts it already had.
        /// </summary>
        protected override void OnIssueChange(CodeIssue issue)
        {
            CodeIssueProvider provider = issue.Provider;
            if (provider == null)
                return;

            Name = provider.ProviderName;
            Caption = provider.DisplayName;
            HintCaption = StrSuppression;
            HintText = provider.Description;
        }
    }

    public class ProjectSuppressionItem : SuppressionItem
    {
        const string StrName = "In Project";
        const string StrHintCaption = "Suppression";
        const string StrHintText = "Suppress issue in project.";

        /// <summary>
        /// The project item mirrors the folder item and uses fixed project texts only.
        /// </summary>
        public ProjectSuppressionItem()
        {
            Name = StrName;
            Caption = StrName;
            HintCaption = StrHintCaption;
            HintText = StrHintText;
        }

        protected override void OnExecute()
        {
            base.OnExecute();
        }

        protected override void OnIssueChange(CodeIssue issue)
        {
            base.OnIssueChange(issue);
        }
    }

    public class ScopeSuppressionItem : SuppressionItem
    {
        const string StrName = "In File";
        const string StrHintCaption = "Suppression";
        const string StrHintText = "Suppress issue in file.";
        const string StrSuppress = "Suppress";
        const string StrEnable = "Enable";
        const string StrSpace = " ";
        /// <summary>
        /// Must be set before Issue, because the caption is built from this location when Issue
        /// changes.
        /// </summary>
        ScopeLocation _ScopeLocation;

        public ScopeSuppressionItem()
        {

            Name = StrName;
            Caption = StrName;
            HintCaption = StrHintCaption;
            HintText = StrHintText;
        }

        /// <summary>
        /// Any null among the scope, the issue or its provider makes this a no-op. Otherwise the
        /// shared engine flips the provider's suppression state for this scope.
        /// </summary>
        void ToggleSuppression(ScopeLocation scope)
        {
            if (scope == null)
                return;

            CodeIssue issue = Issue;
            if (issue == null)
                return;

            ProviderBase provider = issue.Provider;
            if (provider == null)
                return;

            IssueSuppressionPlugIn.Suppression.ToggleSuppression(provider, scope);
        }

        /// <summary>
        /// Returns false for a null scope, issue or provider, so the caption then offers
        /// "Suppress".
        /// </summary>
        bool IsSuppressed(ScopeLocation scope)
        {
            if (scope == null)
                return false;

            CodeIssue issue = Issue;
            if (issue == null)
                return false;

            ProviderBase provider = issue.Provider;
            if (provider == null)
                return false;

            return IssueSuppressionPlugIn.Suppression.IsSuppressed(provider, scope);
        }

        /// <summary>
        /// Builds the caption from the innermost scope node. For example, if that node's scope type
        /// name is "Method", its Name is "Run", and the provider is already suppressed there, the
        /// result is "Enable Method Run". The caption is empty when the location or its last node
        /// is null.
        /// </summary>
        string GetItemCaption(ScopeLocation location)
        {
            if (location == null)
                return string.Empty;

            string caption = string.Empty;
            ScopeNode node = location.LastNode;
            if (node != null)
            {
                string action = IsSuppressed(location) ? StrEnable : StrSuppress;
                caption = action + StrSpace + node.GetScopeTypeName() + StrSpace + node.Name;
            }
            return caption;
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            ScopeLocation location = ScopeLocation;
            // The toggle uses whatever location is stored at execute time; a null location does
            // nothing.
            ToggleSuppression(location);
        }

        protected override void OnIssueChange(CodeIssue issue)
        {
            base.OnIssueChange(issue);
            ScopeLocation location = ScopeLocation;
            // The caption is computed only here. It shows the suppression state at the moment
            // Issue was assigned and is not refreshed by a later toggle.
            Caption = GetItemCaption(location);
        }

        /// <summary>
        /// Lets code outside the menu run the same toggle as choosing the item.
        /// </summary>
        public void Apply()
        {
            OnExecute();
        }

        public ScopeLocation ScopeLocation
        {
            get { return _ScopeLocation; }
            set { _ScopeLocation = value; }
        }
    }

    public abstract class SuppressionItem : SmartTagItem
    {
        CodeIssue _Issue;

        public SuppressionItem()
        {
        }

        protected virtual void OnIssueChange(CodeIssue issue)
        {
        }

        public CodeIssue Issue
        {
            get { return _Issue; }
            set
            {
                // Reassigning the same issue is ignored, so OnIssueChange and the caption rebuild
                // run only on a real change.
                if (_Issue == value)
                    return;

                _Issue = value;
                OnIssueChange(value);
            }
        }
    }
}
