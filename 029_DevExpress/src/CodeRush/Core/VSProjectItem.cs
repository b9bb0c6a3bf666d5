/*
 * Wraps an EnvDTE ProjectItem and answers questions about it: its name, full path, whether it is a
 * folder or a file, its child items and the matching parsed source file. These answers come from
 * EnvDTEUtils, VSProjectUtils and the source services. Each accessor checks the wrapped item first
 * and returns an empty value once Dispose has cleared it.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using EnvDTE;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core
{
    public class VSProjectItem : DisposableObject
    {
        #region Instance Data (private)

        /// <summary>
        /// Null after Dispose(true); accessors then treat the item as having no name, path, kind or
        /// children.
        /// </summary>
        private ProjectItem _InternalObject;

        #endregion

        #region Ctor...

        internal VSProjectItem(ProjectItem dteProject)
            : base()
        {
            _InternalObject = dteProject;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Only drops the reference to the DTE item; nothing is released on the item itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _InternalObject = null;
        }

        #endregion

        #region Properties and methods

        /// <summary>
        /// The always-true filter makes this overload return every child, or every descendant when
        /// recursive is true.
        /// </summary>
        public IEnumerable<VSProjectItem> EnumerateProjectItems(bool recursive)
        {
            Predicate<VSProjectItem> returnTrue = item => true;
            return EnumerateProjectItems(recursive, returnTrue);
        }

        /// <summary>
        /// Returns a new list on each call, empty after disposal.
        /// VSProjectUtils.CollectProjectItems fills it from the item's children according to
        /// recursive and filter.
        /// </summary>
        public IEnumerable<VSProjectItem> EnumerateProjectItems(bool recursive, Predicate<VSProjectItem> filter)
        {
            List<VSProjectItem> projectItems = new List<VSProjectItem>();

            if (_InternalObject == null)
                return projectItems;

            EnvDTE.ProjectItems childItems = _InternalObject.ProjectItems;

            VSProjectUtils.CollectProjectItems(projectItems, childItems, recursive, filter);

            return projectItems;
        }

        /// <summary>
        /// Null for a disposed item, an item that is not a physical file, or an empty path.
        /// Otherwise it returns the active solution's parsed file found by FullPath.
        /// </summary>
        public DevExpress.CodeRush.StructuralParser.SourceFile ToSourceFile()
        {
            if (_InternalObject == null)
                return null;

            if (!IsPhysicalFile)
                return null;

            if (String.IsNullOrEmpty(FullPath))
                return null;

            return CodeRush.Source.ActiveSolution.FindSourceFile(FullPath);
        }

        /// <summary>
        /// Makes the same checks as ToSourceFile but searches the given project element's disk
        /// files instead of the active solution.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceFile ToSourceFile(DevExpress.CodeRush.StructuralParser.ProjectElement projectElement)
        {
            if (_InternalObject == null)
                return null;

            if (!IsPhysicalFile)
                return null;

            if (String.IsNullOrEmpty(FullPath))
                return null;

            return projectElement.FindDiskFile(FullPath);
        }

        #endregion

        #region Public properties

        public string Name
        {
            get
            {
                if (_InternalObject == null)
                    return String.Empty;

                return _InternalObject.Name;
            }
        }

        public bool IsPhysicalFolder
        {
            get
            {
                if (_InternalObject == null)
                    return false;

                return DevExpress.CodeRush.StructuralParser.EnvDTEUtils.IsPhysicalFolder(_InternalObject);
            }
        }

        public bool IsVirtualFolder
        {
            get
            {
                if (_InternalObject == null)
                    return false;

                return DevExpress.CodeRush.StructuralParser.EnvDTEUtils.IsVirtualFolder(_InternalObject);
            }
        }

        public bool IsFolder
        {
            get
            {
                if (_InternalObject == null)
                    return false;

                return (IsPhysicalFolder || IsVirtualFolder);
            }
        }

        public bool IsPhysicalFile
        {
            get
            {
                if (_InternalObject == null)
                    return false;

                return DevExpress.CodeRush.StructuralParser.EnvDTEUtils.IsPhysicalFile(_InternalObject);
            }
        }

        public string FullPath
        {
            get
            {
                // An item without a Properties collection yields an empty path, which ToSourceFile
                // treats as no file.
                if (_InternalObject == null || _InternalObject.Properties == null)
                    return String.Empty;

                return DevExpress.CodeRush.StructuralParser.EnvDTEUtils.GetFullPathProperty(_InternalObject.Properties);
            }
        }

        #endregion
    }
}
