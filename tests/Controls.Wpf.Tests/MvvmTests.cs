using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Xunit;

namespace Controls.Wpf.Tests {
    // The MVVM classes that the parts' view models are built on, run without a window.
    public class MvvmTests {
        public class ItemsViewModel : ViewModelBase {
            string filterText;
            public int FilterChanges;
            public string FilterText { get => filterText; set => SetProperty(ref filterText, value, () => FilterText, () => FilterChanges++); }
            public bool Active { get => GetProperty(() => Active); set => SetProperty(() => Active, value); }
            public List<string> Removed = new List<string>();
            public ICommand RemoveCommand => new DelegateCommand<string>(Removed.Add, name => Active && !string.IsNullOrEmpty(name));
        }
        public class WizardPage {
            public virtual bool CanFinish { get; set; }
        }

        [Fact]
        public void ViewModelRaisesChangesAndRunsCommands() {
            var vm = new ItemsViewModel();
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.FilterText = "abc";
            vm.FilterText = "abc";
            vm.Active = true;
            vm.Active = true;
            Assert.Equal(new[] { "FilterText", "Active" }, changed);
            Assert.Equal(1, vm.FilterChanges);
            Assert.True(vm.Active);

            ICommand remove = vm.RemoveCommand;
            Assert.False(remove.CanExecute(""));
            remove.Execute("item");
            vm.Active = false;
            Assert.False(remove.CanExecute("other"));
            remove.Execute("other");
            Assert.Equal(new[] { "item" }, vm.Removed);
        }

        [Fact]
        public void PocoViewModelRaisesChangesOfVirtualProperties() {
            var page = ViewModelSource.Create<WizardPage>();
            var changed = new List<string>();
            ((INotifyPropertyChanged)page).PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            page.CanFinish = true;
            page.CanFinish = true;
            page.SetParentViewModel("wizard");
            Assert.Equal(new[] { "CanFinish" }, changed);
            Assert.Equal("wizard", page.GetParentViewModel<string>());
        }
    }
}
