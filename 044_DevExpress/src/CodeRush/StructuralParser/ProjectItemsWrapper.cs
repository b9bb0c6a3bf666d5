/*
 * Wraps an EnvDTE.ProjectItems collection so that each ProjectItem read from it comes back wrapped
 * by ProjectItemWrapper.Wrap. Most members forward to the wrapped collection unchanged. Item and
 * the nested enumerator are the two places where wrapping happens. The Add methods return the
 * native items from the underlying collection without wrapping them.
 */
using EnvDTE;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    class ProjectItemsWrapper : EnvDTE.ProjectItems, IEnumerable
    {
        /// <summary>
        /// The wrapped collection, set once in the constructor; every member forwards to it.
        /// </summary>
        private EnvDTE.ProjectItems _ProjectItems;
        public ProjectItemsWrapper(EnvDTE.ProjectItems projectItems)
        {
            this._ProjectItems = projectItems;
        }

        /// <summary>
        /// The default Kind string is passed through to the underlying AddFolder unchanged.
        /// </summary>
        public EnvDTE.ProjectItem AddFolder(string Name, string Kind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
        {
            return _ProjectItems.AddFolder(Name, Kind);
        }

        public EnvDTE.ProjectItem AddFromDirectory(string Directory)
        {
            return _ProjectItems.AddFromDirectory(Directory);
        }

        public EnvDTE.ProjectItem AddFromFile(string FileName)
        {
            return _ProjectItems.AddFromFile(FileName);
        }

        public EnvDTE.ProjectItem AddFromFileCopy(string FilePath)
        {
            return _ProjectItems.AddFromFileCopy(FilePath);
        }

        public EnvDTE.ProjectItem AddFromTemplate(string FileName, string Name)
        {
            return _ProjectItems.AddFromTemplate(FileName, Name);
        }

        /// <summary>
        /// Returns null when the underlying collection yields no enumerator; otherwise each element
        /// is wrapped lazily as it is read through Current.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            IEnumerator original = _ProjectItems.GetEnumerator();
            if (original == null)
                return null;
            return new ProjectItemsWrapperEnumerator(original);
        }

        /// <summary>
        /// The index is passed through unchanged, and the result is wrapped before it is returned.
        /// </summary>
        public EnvDTE.ProjectItem Item(object index)
        {
            var original = _ProjectItems.Item(index);
            return ProjectItemWrapper.Wrap(original);
        }

        public EnvDTE.Project ContainingProject
        {
            get { return _ProjectItems.ContainingProject; }
        }

        public int Count
        {
            get { return _ProjectItems.Count; }
        }

        public EnvDTE.DTE DTE
        {
            get { return _ProjectItems.DTE; }
        }

        public string Kind
        {
            get { return _ProjectItems.Kind; }
        }

        public object Parent
        {
            get { return _ProjectItems.Parent; }
        }

        /// <summary>
        /// Forwards MoveNext and Reset to the native enumerator and only changes what Current
        /// returns.
        /// </summary>
        class ProjectItemsWrapperEnumerator : IEnumerator
        {
            private IEnumerator _Enumerator;
            public ProjectItemsWrapperEnumerator(IEnumerator enumerator)
                : base()
            {
                this._Enumerator = enumerator;
            }

            /// <summary>
            /// Elements that are EnvDTE.ProjectItem are wrapped on every read, and any other
            /// element is returned as is. Two reads of the same position therefore call Wrap twice.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    var item = _Enumerator.Current;
                    var nativeProjItem = item as EnvDTE.ProjectItem;
                    if (nativeProjItem != null)
                    {
                        return ProjectItemWrapper.Wrap(nativeProjItem);
                    }
                    return item;
                }
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return _Enumerator.MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                _Enumerator.Reset();
            }
        }

    }
}
