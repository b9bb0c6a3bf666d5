using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.UI {
    /// <summary>
    /// One overload in the submenu of a completion entry. Committing it expands the call with this overload's
    /// argument list through the service.
    /// </summary>
    public class SubCompletionModel : BaseCompletionModel {
        IIntelliRushService service;
        public SubCompletionModel(IIntelliRushService service, IMethod method) {
            this.service = service;
            Method = method;
            CommitCommand = new DelegateCommand(OnCommit);
        }
        void OnCommit() {
            try {
                service?.CommitSubCompletion(new CommitExpansionArgs { Model = this, Method = Method });
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }
        protected override Task<IEnumerable<ITextPart>> GetDescriptionItems(CancellationToken cancellationToken = default(CancellationToken)) {
            ITextPartsService textParts = service?.TextPartsService;
            if (textParts == null || Method == null)
                return null;
            return Task.Run(() => textParts.GetDescriptionItems(Method), cancellationToken);
        }
        internal void Clear() {
            service = null;
            Method = null;
            ServiceContainer.Clear();
        }
        public IMethod Method { get; private set; }
        /// <summary>
        /// The overload's place in the sorted submenu (the signature the call hint selects).
        /// </summary>
        public int Index { get; set; }
        public ICommand CommitCommand { get; private set; }
        /// <summary>
        /// The name with its parameters, as the method describes itself: "Feed(int portions)".
        /// </summary>
        public string DisplayText {
            get { return Method?.ToString() ?? string.Empty; }
        }
        public override bool HasDescription {
            get { return DescriptionItems != null && DescriptionItems.Any(); }
        }
        public override string ToString() {
            return DisplayText;
        }
    }
}
