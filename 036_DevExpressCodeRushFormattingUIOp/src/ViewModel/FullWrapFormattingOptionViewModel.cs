/*
 * Edits a wrap option in two parts: one of three wrap modes and, for modes that wrap, whether to
 * wrap before or after. Both selectors write into wrapOption and pass the result to the callback
 * supplied by the owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class FullWrapFormattingOptionViewModel : ViewModelBase {
        Action<WrapOption> changedCallback;
        /// <summary>
        /// Holds the current edited value; SelectedKind rewrites it with WithKind, so
        /// SelectedOption has to set it first.
        /// </summary>
        WrapOption wrapOption;
        public FullWrapFormattingOptionViewModel(WrapOption wrap, string descriptor, Action<WrapOption> changedCallback) {
            this.changedCallback = changedCallback;
            Descriptor = descriptor;
            WrapOptions = new ObservableCollection<WrapOption>();
            WrapOptions.Add(WrapOption.NoWrap);
            WrapOptions.Add(WrapOption.NewWrapIfLong(WrapKind.WrapBefore));
            WrapOptions.Add(WrapOption.NewWrap(WrapKind.WrapBefore));
            WrapKinds = new ObservableCollection<WrapKind>();
            WrapKinds.Add(WrapKind.WrapBefore);
            WrapKinds.Add(WrapKind.WrapAfter);
            // The list entries are new instances built with WrapBefore, so they are matched by
            // display name and the incoming kind is applied afterwards by EnsureKind. A match
            // already fires changedCallback once during construction.
            SelectedOption = WrapOptions.FirstOrDefault(opt => opt.DisplayName == wrap.DisplayName);
            EnsureKind(wrap);
        }
        void EnsureKind(WrapOption wrap) {
            SelectedKind = WrapKinds.FirstOrDefault(kind => wrap.IsKind(kind));
            // No-wrap has no side to wrap on, so the kind selector is disabled for it.
            KindEnabled = !wrap.IsNoWrap;
        }
        public WrapOption SelectedOption {
            get { return GetProperty(() => SelectedOption); }
            set {
                SetProperty(() => SelectedOption, value, () => {
                    wrapOption = value;
                    // Re-syncs the kind selector to the newly picked mode; if that changes
                    // SelectedKind, its own callback fires as well.
                    EnsureKind(wrapOption);
                    changedCallback(wrapOption);
                });
            }
        }
        public WrapKind SelectedKind {
            get { return GetProperty(() => SelectedKind); }
            set {
                SetProperty(() => SelectedKind, value, () => {
                    wrapOption = wrapOption.WithKind(value);
                    changedCallback(wrapOption);
                });
            }
        }
        public ObservableCollection<WrapOption> WrapOptions {
            get { return GetProperty(() => WrapOptions); }
            set { SetProperty(() => WrapOptions, value); }
        }
        public ObservableCollection<WrapKind> WrapKinds {
            get { return GetProperty(() => WrapKinds); }
            set { SetProperty(() => WrapKinds, value); }
        }
        public bool KindEnabled {
            get { return GetProperty(() => KindEnabled); }
            set { SetProperty(() => KindEnabled, value); }
        }
        public string Descriptor { get; }
    }
}
