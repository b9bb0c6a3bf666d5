using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.UI {
    /// <summary>
    /// An entry of the completion list or of an entry's overloads submenu: its description parts are collected once,
    /// in the background, from GetDescriptionItems and published into DescriptionItems.
    /// </summary>
    public abstract class BaseCompletionModel : ViewModelBase {
        bool descriptionCanBeOpened;
        bool descriptionCollectingStarted;
        IEnumerable<ITextPart> descriptionItems;
        protected abstract Task<IEnumerable<ITextPart>> GetDescriptionItems(CancellationToken cancellationToken = default(CancellationToken));
        protected virtual void OnDescriptionCanBeOpenedChanged() {
        }
        /// <summary>
        /// Starts collecting the description parts unless that has started already.
        /// </summary>
        public void CollectDescriptionItemsIfNeeded() {
            if (descriptionCollectingStarted)
                return;
            descriptionCollectingStarted = true;
            Task<IEnumerable<ITextPart>> task;
            try {
                task = GetDescriptionItems();
            }
            catch (Exception e) {
                Log.SendException(e);
                return;
            }
            if (task == null)
                return;
            task.ContinueWith(t => {
                if (t.Status == TaskStatus.RanToCompletion)
                    DescriptionItems = t.Result;
                else if (t.Exception != null)
                    Log.SendException(t.Exception);
            });
        }
        public IEnumerable<ITextPart> DescriptionItems {
            get {
                CollectDescriptionItemsIfNeeded();
                return descriptionItems;
            }
            private set {
                descriptionItems = value;
                RaisePropertiesChanged(nameof(DescriptionItems), nameof(HasDescription));
            }
        }
        /// <summary>
        /// Whether the description tooltip may open (the entry has been selected long enough).
        /// </summary>
        public bool DescriptionCanBeOpened {
            get { return descriptionCanBeOpened; }
            set {
                if (SetProperty(ref descriptionCanBeOpened, value, nameof(DescriptionCanBeOpened)))
                    OnDescriptionCanBeOpenedChanged();
            }
        }
        public abstract bool HasDescription { get; }
    }
}
