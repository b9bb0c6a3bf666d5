/*
 * Wraps one ContentProvider as a fix entry and forwards its display name and submenu flags,
 * tolerating a null provider instead of throwing.
 */
using System;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class CodeIssueFixItem
    {
        private ContentProvider _ContentProvider;

        public CodeIssueFixItem(ContentProvider contentProvider)
        {
            _ContentProvider = contentProvider;
        }

        public string DisplayName
        {
            get
            {
                // A null provider yields an empty name, so callers can display the item without
                // checking.
                if (_ContentProvider != null)
                    return _ContentProvider.DisplayName;

                return String.Empty;
            }
        }

        public ContentProvider ContentProvider
        {
            get
            {
                return _ContentProvider;
            }
        }

        /// <summary>
        /// This and HasSubMenuItems are both false whenever the provider is null, whatever the
        /// provider would otherwise report.
        /// </summary>
        public bool RequiresSubMenuChoice
        {
            get
            {
                return (_ContentProvider != null && _ContentProvider.RequiresSubMenuChoice);
            }
        }

        public bool HasSubMenuItems
        {
            get
            {
                return (_ContentProvider != null && _ContentProvider.HasSubMenuItems);
            }
        }
    }
}
