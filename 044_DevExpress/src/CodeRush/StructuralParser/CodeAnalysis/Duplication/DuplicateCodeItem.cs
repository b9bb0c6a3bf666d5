/*
 * Holds one occurrence within a duplicate-code cluster: the elements it spans, its first element,
 * its source range, its file and project paths, and a free-form Tag. CachedNearestNode resolves
 * lazily to the source-model element at the start of the range, falling back to the range's middle
 * line, and tries each file of the first element until one gives a hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeItem
    {
        private List<IElement> _Nodes;
        private IElement _FirstNode;
        private SourceRange _Range;
        private string _FilePath;
        private string _ProjectPath;
        private IElement _CachedNearestNode;

        private object _Tag;

        public DuplicateCodeItem()
        {
            _Nodes = new List<IElement>();
        }

        private IElement GetNearestElement(SourceFile sourceFile, SourceRange range)
        {
            var startPoint = range.Start;
            var node = GetNearestElement(sourceFile, startPoint);
            if (node == null)
            {
                var middlePoint = new SourcePoint(startPoint.Line + ((int)range.LineCount / 2), 1);
                node = GetNearestElement(sourceFile, middlePoint);
            }

            return node;
        }
        /// <summary>
        /// Returns null when the file's project is not a ProjectElement; otherwise the project's
        /// source model does the lookup.
        /// </summary>
        private IElement GetNearestElement(SourceFile fileNode, SourcePoint sourcePoint)
        {
            var project = fileNode.Project as ProjectElement;
            if (project == null)
                return null;

            var sourceModel = project.SourceModel;
            return sourceModel.GetElementAtPoint(fileNode, sourcePoint);
        }

        /// <summary>
        /// Returns the first non-null element found across the first node's files, and null when
        /// there is no first node, it has no files, or no file yields an element.
        /// </summary>
        private IElement GetNearestElement()
        {
            if (_FirstNode == null || _FirstNode.Files == null)
                return null;

            foreach (SourceFile file in _FirstNode.Files)
            {
                var node = GetNearestElement(file, _Range);
                if (node != null)
                    return node;
            }

            return null;
        }

        public void AddNodes(IEnumerable<IElement> nodes)
        {
            _Nodes.AddRange(nodes);
        }

        public IElement FirstNode
        {
            get { return _FirstNode; }
            set { _FirstNode = value; }
        }
        public IEnumerable<IElement> Nodes
        {
            get { return _Nodes; }
        }

        public SourceRange Range
        {
            get { return _Range; }
            set { _Range = value; }
        }
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }
        public string ProjectPath
        {
            get { return _ProjectPath; }
            set { _ProjectPath = value; }
        }

        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        /// <summary>
        /// Only a non-null result is cached, so a failed lookup is retried on every read. Once a
        /// value is cached, later changes to FirstNode or Range do not refresh it.
        /// </summary>
        public IElement CachedNearestNode
        {
            get
            {
                if (_CachedNearestNode == null)
                    _CachedNearestNode = GetNearestElement();

                return _CachedNearestNode; 
            }
        }
    }
}
