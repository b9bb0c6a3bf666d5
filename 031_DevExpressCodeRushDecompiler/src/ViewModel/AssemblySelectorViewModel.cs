/*
 * Drives the prompt for choosing a file that stands in for the assembly described by Info. Setting
 * Candidates preselects the first one, and OpenFile replaces the selection with an assembly built
 * by the resolver from a file the user picks. Approve hides the prompt and remembers the chosen
 * file's folder in SavedFolders. Cancel records Info's display name in IgnoredAssemblies when
 * nothing was found or selected, and IsIgnored later checks that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public class AssemblySelectorViewModel : ViewModelBase, IAssemblySelectorViewModel {
        bool visible;
        bool selectFirstAlways;

        IAssemblyInfo info;
        IAssemblyInfo selectedInfo;
        string selectedPath;
        IList<IAssemblyInfo> candidates;

        IList<string> savedFolders;
        IList<string> ignoredAssemblies;

        ICommand openFile;
        ICommand show;
        ICommand hide;
        ICommand approve;
        ICommand cancel;

        /// <summary>
        /// The dialog filter is built from Info.Name, e.g. "Foo" gives "Foo.*"; only the first
        /// chosen file is used, and the resolver must also implement IMetadataOptionProvider.
        /// </summary>
        void DoOpenFile(object param) {
            IEnumerable<string> files;
            if(!DevExpress.CodeRush.Decompiler.Extensions.OpenAssemblyDialog(out files, null, String.Format("{0}.*", Info.Name), false)) return;
            var fileName = files.First();
            SelectedInfo = Resolver.CreateAssemblyInfo(new PEStream(fileName, MetadataExt.OpenStream, (IMetadataOptionProvider)Resolver, 1000));
        }

        bool CanOpenFile(object param) {
            return Visible;
        }

        void DoShow(object param) {
            Visible = true;
        }

        /// <summary>
        /// Returns false while already visible, and also when SelectFirstAlways is on and a
        /// selection already exists.
        /// </summary>
        bool CanShow(object param) {
            if(Visible) return false;
            return !SelectFirstAlways || SelectedInfo == null;
        }

        /// <summary>
        /// Hiding clears SelectFirstAlways, so the next Show is no longer suppressed by an existing
        /// selection.
        /// </summary>
        void DoHide(object param) {
            Visible = false;
            SelectFirstAlways = false;
        }

        bool CanHide(object param) {
            return Visible;
        }

        /// <summary>
        /// Stores the selected file's directory, e.g. "libs\Foo.dll" gives "libs", adding each
        /// folder only once.
        /// </summary>
        void DoApprove(object param) {
            Visible = false;
            if(SelectedInfo != null && !string.IsNullOrEmpty(SelectedInfo.Path)) {
                var folder = Path.GetDirectoryName(SelectedPath);
                if(!SavedFolders.Contains(folder))
                    SavedFolders.Add(folder);
            }
        }

        bool CanApprove(object param) {
            return Visible && SelectedInfo != null;
        }

        void DoCancel(object param) {
            // Ignoring applies only when there is neither a selection nor a candidate list, and
            // the display name is never added twice.
            if(SelectedInfo == null && Candidates == null && !IgnoredAssemblies.Contains(Info.DisplayName))
                IgnoredAssemblies.Add(Info.DisplayName);
            // Hides through the Hide command rather than DoHide.
            Hide.TryExecute(param);
        }

        bool CanCancel(object param) {
            return true;
        }

        public AssemblySelectorViewModel(IAssemblyResolver resolver) {
            Resolver = resolver;
        }

        /// <summary>
        /// Created on first access, so callers never see null.
        /// </summary>
        public IList<string> SavedFolders {
            get { return savedFolders ?? (savedFolders = new List<string>()); }
        }

        public IList<string> IgnoredAssemblies {
            get { return ignoredAssemblies ?? (ignoredAssemblies = new List<string>()); }
        }

        public IAssemblyResolver Resolver { get; private set; }

        /// <summary>
        /// Assigning the same instance does nothing; otherwise the full display name and
        /// SelectedPath are refreshed from the new value, and null clears both.
        /// </summary>
        public IAssemblyInfo SelectedInfo {
            get { return selectedInfo; }
            set {
                if(selectedInfo == value) return;
                selectedInfo = value;
                SelectedDisplayName = selectedInfo?.Assembly.NameBuilder.Build(selectedInfo.Assembly.Definition, DisplayTextOptions.FullName);
                RaisePropertyChanged("SelectedInfo");
                RaisePropertyChanged("SelectedDisplayName");
                SelectedPath = selectedInfo?.Path;
            }
        }

        public string SelectedPath {
            get { return selectedPath; }
            set {
                if(selectedPath == value) return;
                selectedPath = value;
                RaisePropertyChanged("SelectedPath");
            }
        }

        public string SelectedDisplayName { get; private set; }

        public IList<IAssemblyInfo> Candidates {
            get { return candidates; }
            set {
                if(candidates == value)
                    return;
                candidates = value;
                RaisePropertyChanged("Candidates");
                // Null or empty lists select nothing; otherwise the first candidate becomes the
                // selection.
                SelectedInfo = candidates != null ? candidates.FirstOrDefault() : null;
            }
        }

        public IAssemblyInfo Info {
            get { return info; }
            set {
                if(info == value) return;
                info = value;
                RaisePropertyChanged("Info");
            }
        }

        public bool Visible {
            get { return visible; }
            private set {
                if(visible == value) return;
                visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        public bool SelectFirstAlways {
            get { return selectFirstAlways; }
            set {
                if(selectFirstAlways == value) return;
                selectFirstAlways = value;
                RaisePropertyChanged("SelectFirstAlways");
            }
        }

        public ICommand Show { get { return show ?? (show = RelayCommandExt.Command(DoShow, CanShow, false)); } }
        public ICommand Hide { get { return hide ?? (hide = RelayCommandExt.Command(DoHide, CanHide, false)); } }
        public ICommand Approve { get { return approve ?? (approve = RelayCommandExt.Command(DoApprove, CanApprove, false)); } }
        public ICommand Cancel { get { return cancel ?? (cancel = RelayCommandExt.Command(DoCancel, CanCancel, false)); } }
        public ICommand OpenFile { get { return openFile ?? (openFile = RelayCommandExt.Command(DoOpenFile, CanOpenFile, false)); } }

        /// <summary>
        /// Ignored assemblies are matched by DisplayName; the parameterless overload checks the
        /// current Info.
        /// </summary>
        public bool IsIgnored(IAssemblyInfo info) { return IgnoredAssemblies.Contains(info.DisplayName); }
        public bool IsIgnored() { return IsIgnored(Info); }
    }
}
