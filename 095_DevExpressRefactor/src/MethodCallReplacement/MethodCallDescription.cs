/*
 * Holds one found call element as a tree node whose children are calls nested inside it.
 * MethodCallCollection builds the tree and then converts it recursively into MethodCallRange
 * objects with the same nesting.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using Log = DevExpress.CodeRush.Diagnostics.General.Log;

namespace DevExpress.Refactor.MethodCallReplacement
{
    public class MethodCallDescription
    {
        MethodCallDescription _Parent;
        LanguageElement _Element = null;
        ArrayList _Items = null;

        bool _StartsInNewMethod = false;

        CallObjectType _CallObjectType;

        /// <summary>
        /// The element is classified as MethodCallExpression or ObjectCreationExpression by its
        /// runtime type, and anything else falls back to MethodCall.
        /// </summary>
        public MethodCallDescription(MethodCallDescription parent, LanguageElement element)
        {
            _Items = new ArrayList();
            _Parent = parent;

            _Element = element;

            _StartsInNewMethod = false;
            _CallObjectType = CallObjectType.MethodCall;

            if (element is MethodCallExpression)
                _CallObjectType = CallObjectType.MethodCallExpression;
            else if (element is ObjectCreationExpression)
                _CallObjectType = CallObjectType.ObjectCreationExpressions;
        }

        public MethodCallDescription AddDescription(LanguageElement element)
        {
            if (element == null)
                return null;

            MethodCallDescription methodCallDescription = new MethodCallDescription(this, element);
            _Items.Add(methodCallDescription);

            return methodCallDescription;
        }

        /// <summary>
        /// Checks this node first, then each child's subtree in order, and returns the first match.
        /// </summary>
        public MethodCallDescription Find(LanguageElement element)
        {
            if (element == _Element)
                return this;

            for (int i = 0; i < Count; i++)
            {
                MethodCallDescription child = this[i].Find(element);
                if (child != null)
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Children are converted with this node's range as their parent, and each child appends
        /// itself to that range's MethodCallRanges. An exception in a child nulls only that child,
        /// while one in this node's own construction returns null. Either is logged.
        /// </summary>
        public MethodCallRange ToMethodCallRange(MethodCallCollection parentCollection, MethodCallRange parentRange)
        {
            MethodCallRange result = null;

            try
            {
                result = new MethodCallRange(parentCollection, parentRange, _Element);
                result.StartsInNewMethod = _StartsInNewMethod;

                for (int i = 0; i < Count; i++)
                    this[i].ToMethodCallRange(parentCollection, result);

                if (parentRange != null && result != null)
                {
                    parentRange.MethodCallRanges.Add(result);
                }
            }
            catch (Exception e)
            {
                result = null;
                Log.SendError(String.Format("Exception occured during creation MethodCallRange {0}", e.Message));
            }

            return result;
        }

        /// <summary>
        /// A negative index returns null, while an index past the end throws from ArrayList.
        /// </summary>
        public MethodCallDescription this[int index]
        {
            get
            {
                if (index < 0)
                    return null;

                return (MethodCallDescription)_Items[index];
            }
            set { _Items[index] = value; }
        }

        public CallObjectType CallObjectType
        {
            get { return _CallObjectType; }
            set { _CallObjectType = value; }
        }

        public LanguageElement Element { get { return _Element; } }

        public MethodCallDescription Parent { get { return _Parent; } }

        public int Count { get { return _Items.Count; } }

        public bool StartsInNewMethod
        {
            get { return _StartsInNewMethod; }
            set { _StartsInNewMethod = value; }
        }
    }
}
