/*
 * Edits a wrap option whose side is fixed to wrap-before. The user picks one of three modes,
 * NoWrap, NewWrapIfLong or NewWrap, each built with WrapBefore, and each pick goes straight to the
 * owner's callback.
 */
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class WrapBeforeFormattingOptionViewModel : ViewModelBase {
        Action<WrapOption> changedCallback;
        public WrapBeforeFormattingOptionViewModel(WrapOption wrap, string descriptor, Action<WrapOption> changedCallback) {
            this.changedCallback = changedCallback;
            Descriptor = descriptor;
            WrapOptions = new ObservableCollection<WrapOption>();
            WrapOptions.Add(WrapOption.NoWrap);
            WrapOptions.Add(WrapOption.NewWrapIfLong(WrapKind.WrapBefore));
            WrapOptions.Add(WrapOption.NewWrap(WrapKind.WrapBefore));
            // Entries are matched by display name; when a match is found, setting SelectedOption
            // here already invokes changedCallback once during construction.
            SelectedOption = WrapOptions.FirstOrDefault(opt => opt.DisplayName == wrap.DisplayName);
        }
        public WrapOption SelectedOption {
            get { return GetProperty(() => SelectedOption); }
            set { SetProperty(() => SelectedOption, value, () => changedCallback(value)); }
        }
        public ObservableCollection<WrapOption> WrapOptions {
            get { return GetProperty(() => WrapOptions); }
            set { SetProperty(() => WrapOptions, value); }
        }
        public string Descriptor { get; }
    }
}
