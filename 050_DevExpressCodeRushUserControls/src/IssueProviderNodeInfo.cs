/*
 * Represents a grouping node for one issue provider: it holds the provider's display name, and the
 * message of the issue it was created from serves as its text. Equality and the cache key both use
 * the provider name, so issues from one provider share one parent node. GetTotalRefCount adds up
 * the per-type counts of its child nodes, and GetSummary counts its direct children. The icon
 * comes from a static image list built once for the type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace DevExpress.CodeRush.UserControls {
    public class IssueProviderNodeInfo : INodeInfo {
        const int INT_IconSize = 16;
        /// <summary>
        /// Built once in the static constructor and shared by all instances.
        /// </summary>
        static ImageList _IconsList;

        string _IssueProviderName;
        string _IssueMessage;
        Dictionary<string, int> _ChildRefCount;

        static IssueProviderNodeInfo() {
            _IconsList = CreateIconsList();
        }

        private IssueProviderNodeInfo() {
        }

        /// <summary>
        /// Returns null for a null issue or provider. An empty message falls back to the provider's
        /// display name.
        /// </summary>
        public static IssueProviderNodeInfo Create(CodeIssue issue) {
            if (issue == null)
                return null;
            IssueProviderNodeInfo info = Create(issue.Provider);
            if (info == null)
                return null;
            string message = issue.Message;
            if (string.IsNullOrEmpty(message))
                info._IssueMessage = issue.Provider.DisplayName;
            else
                info._IssueMessage = issue.Message;
            return info;
        }

        public static IssueProviderNodeInfo Create(CodeIssueProvider provider) {
            if (provider == null)
                return null;
            IssueProviderNodeInfo info = new IssueProviderNodeInfo();
            info._IssueProviderName = provider.DisplayName;
            return info;
        }

        private static ImageList CreateIconsList() {
            ImageList iconsList = new ImageList();
            iconsList.ColorDepth = ColorDepth.Depth24Bit;
            iconsList.ImageSize = new Size(INT_IconSize, INT_IconSize);
            // Pure green pixels in the provider image are drawn as transparent.
            iconsList.TransparentColor = Color.FromArgb(0, 255, 0);
            Image providerImage = HintingHelper.GetIssueProviderImage();
            if (providerImage != null) {
                iconsList.Images.Add("provider", providerImage);
            }
            return iconsList;
        }

        #region INodeInfo Members
        /// <summary>
        /// Merges child counts by key. For example, children {"Warning":1}, {"Warning":1} and
        /// {"Error":1} give {"Warning":2, "Error":1}. node must not be null. The first result is
        /// cached and returned on every later call, whatever node is passed.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> GetTotalRefCount(TreeListNode node) {
            if (_ChildRefCount != null)
                return _ChildRefCount;
            _ChildRefCount = new Dictionary<string, int>();
            foreach (TreeListNode childNode in node.Nodes) {
                if (childNode == null)
                    continue;
                INodeInfo info = childNode.Tag as INodeInfo;
                if (info == null)
                    continue;
                Dictionary<string, int> childRefCount = info.GetTotalRefCount(childNode);
                if (childRefCount == null)
                    continue;
                foreach (string key in childRefCount.Keys) {
                    int value = childRefCount[key];
                    int refValue;
                    if (_ChildRefCount.TryGetValue(key, out refValue)) {
                        _ChildRefCount[key] = refValue + value;
                    } else {
                        _ChildRefCount.Add(key, value);
                    }
                }
            }
            return _ChildRefCount;
        }

        /// <summary>
        /// Counts direct children only. One child gives "1 issue"; a null node gives "0 issues".
        /// </summary>
        public string GetSummary(TreeListNode node) {
            int count = node != null ? node.Nodes.Count : 0;
            
            if (count == 1)
                return "1 issue";
            return string.Format("{0} issues", count);
        }

        /// <summary>
        /// Both names must be non-null; they are compared ignoring case.
        /// </summary>
        public static bool ProviderEquals(IssueProviderNodeInfo firstInfo, IssueProviderNodeInfo secondInfo) {
            if (firstInfo == null || secondInfo == null)
                return false;
            string firstProviderName = firstInfo._IssueProviderName;
            string secondProviderName = secondInfo._IssueProviderName;
            return firstProviderName != null && secondProviderName != null && string.Compare(firstProviderName, secondProviderName, true) == 0;
        }

        public LanguageElement GetNearestElement() {
            return null;
        }

        #region INodeInfo Members

        public object GetNodeCacheKey() {
            return _IssueProviderName;
        }

        public bool HasSameInfo(INodeInfo checkInfo) {
            return ProviderEquals(this, checkInfo as IssueProviderNodeInfo);
        }

        #endregion

        #endregion

        #region INodeInfo Members
        public Image Icon { get { return _IconsList.Images["provider"]; } }
        public Color CenterTextColor { get { return Color.Magenta; } }
        /// <summary>
        /// Differs from the issue nodes' Reference, so a provider node never matches an issue node
        /// during focus restoring.
        /// </summary>
        public NodeType NodeType { get { return NodeType.ReferenceType; } }
        public string LanguageID { get { return "*Neutral*"; } }
        public SourceFile File { get { return null; } }
        public SourceRange Range { get { return SourceRange.Empty; } }
        /// <summary>
        /// Text is the stored issue message, while CenterText shows the provider name.
        /// </summary>
        public string Text { get { return _IssueMessage; } }
        public string QuickText { get { return "*Neutral*"; } }
        public string CenterText { get { return _IssueProviderName; } }
        public string LeftText { get { return ""; } }
        public string RightText { get { return ""; } }
        public string Description { get { return string.Empty; } }
        public bool IsNotSplit { get { return true; } }
        public TokenCollection Tokens { get { return null; } }

        public string DisplayName { get { return _IssueProviderName; } }
        #endregion
    }
}
