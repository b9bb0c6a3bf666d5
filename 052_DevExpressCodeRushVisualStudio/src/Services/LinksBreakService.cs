/*
 * Hooks into editor and code-cleanup events so that linked-identifier sessions can be ended or
 * kept consistent. Start subscribes to template, organize-members and command-executing events,
 * and Stop removes the same handlers. An organize-members Applying event is passed on to listeners
 * as LinksBreakExecuted. An Edit.BreakLine command typed while a link is active is intercepted:
 * the completion state decides whether Edit.InsertTab runs instead or all completion is dismissed.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CodeCleanUp.OrganizeMembers;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.LinkedIdentifiers;
using DevExpress.CodeRush.Foundation.Templates;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Utils;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(ILinkedIdentifierBreaker))]
    [Export(typeof(DevExpress.CodeRush.Platform.IStartable))]
    public class LinksBreakService : ILinkedIdentifierBreaker, DevExpress.CodeRush.Platform.IStartable {
        /// <summary>
        /// Host command names compared with CommandExecutingEventArgs.CommandName and passed to
        /// ICommandRegistration.Execute.
        /// </summary>
        private const string CMD_EditBreakLine = "Edit.BreakLine";
        private const string CMD_EditInsertTab = "Edit.InsertTab";

        [Import]
        internal ITemplateServices Templates { get; set; }
        [Import(AllowDefault = true)]
        internal IOrganizeMembersEngine OrganizeMembers { get; set; }
        [Import]
        internal ICompletionServices Completion { get; set; }
        [Import]
        internal ILinkedIdentifierServices Links { get; set; }
        [Import]
        internal ICommandRegistration Commands { get; set; }
        [Import]
        internal IVSEvents VSEvents { get; set; }

        public event EventHandler LinksBreakExecuted;
        private void ehBeforeTemplateExpanded(object sender, EventArgs e) {
        }
        /// <summary>
        /// Listeners are told about the break before the organize-members change is applied.
        /// </summary>
        private void ehOrganizeMembersApplying(object sender, EventArgs e) {
            OnBreakLinks();
        }

        /// <summary>
        /// The command is intercepted only when it is Edit.BreakLine, a link is active and the
        /// completion service exists. If a completion list is showing with an item selected,
        /// Edit.InsertTab runs in place of the line break. Otherwise every completion session is
        /// dismissed. In both cases the default line break is cancelled. When Commands is missing
        /// in the first case, the method returns before cancelling, so the line break runs
        /// normally.
        /// </summary>
        private void ehCommandExecuting(object sender, CommandExecutingEventArgs ea) {
            if (ea.CommandName != CMD_EditBreakLine)
                return;
            if (Links == null || Links.ActiveLink == null)
                return;
            if (Completion == null)
                return;
            if (Completion.IsCompletionActive(true) && Completion.HasSelectedCompletion(false)) {
                if (Commands == null)
                    return;
                Commands.Execute(CMD_EditInsertTab, null);
            } else
                Completion.DismissAll();
            ea.CancelDefault = true;
        }

        protected void OnBreakLinks() {
            LinksBreakExecuted?.Invoke(this, EventArgs.Empty);
        }



        /// <summary>
        /// Each subscription is skipped when its service is not imported. Start should be paired
        /// with exactly one Stop, because each += adds the handler again.
        /// </summary>
        public void Start() {
            if (Templates != null)
                Templates.BeforeExpanded += ehBeforeTemplateExpanded;
            if (OrganizeMembers != null)
                OrganizeMembers.Applying += ehOrganizeMembersApplying;
            if (VSEvents != null)
                VSEvents.CommandExecuting += ehCommandExecuting;
        }

        public void Stop() {
            if (Templates != null)
                Templates.BeforeExpanded -= ehBeforeTemplateExpanded;
            if (OrganizeMembers != null)
                OrganizeMembers.Applying -= ehOrganizeMembersApplying;
            if (VSEvents != null)
                VSEvents.CommandExecuting -= ehCommandExecuting;
        }

        public int Order => 220;
    }
}
