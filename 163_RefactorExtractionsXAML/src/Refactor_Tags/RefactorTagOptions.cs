/*
 * Holds the tag refactoring options and moves them to and from CodeRush options storage for the
 * "Editor\Refactoring" category and "Tags" page. Every value is kept under the "General" section,
 * with one key per property. The two XAML lists are string sequences in memory and
 * semicolon-separated strings in storage. The constructor applies the defaults, Load replaces them
 * with stored values and falls back to defaults for missing or empty entries, and Save writes the
 * current values back. Nothing reaches storage until Save is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;

namespace Refactor_Tags
{
    public class RefactorTagOptions
    {
        #region Constants
        /// <summary>
        /// Section and key names used in storage; changing any of them makes previously saved
        /// values unreadable under the new key, so Load would return defaults.
        /// </summary>
        private const string STR_General = "General";
        private const string STR_ShowPreview = "ShowPreview";
        private const string STR_ShowSubmenuItems = "ShowSubmenuItems";
        private const string STR_MoveAttachedProperties = "MoveAttachedProperties";
        private const string STR_XAMLContainers = "XAMLContainers";
        private const string STR_XAMLAttachedPropertiesToMove = "XAMLAttachedPropertiesToMove";
        private const string STR_DefaultTagName = "DefaultTagName";


        /// <summary>
        /// Default lists in the same semicolon-separated form that Save writes, so they are parsed
        /// by the same split used in Load.
        /// </summary>
        private const string DEF_XAMLAttachedPropertiesToMove = "grid.row;grid.column;canvas.left;canvas.top;grid.columnspan;grid.rowspan;dockpanel.dock";
        private const string DEF_XAMLContainers = "Grid;StackPanel;Border;DockPanel;WrapPanel;UniformGrid;Canvas";
        private const bool DEF_ShowPreview = true;
        private const bool DEF_ShowSubmenuItems = true;
        private const bool DEF_MoveAttachedProperties = true;
        private const string DEF_DefaultTagName = "tag";
        #endregion


        #region Properties
        public bool ShowPreview { get; set; }
        public bool ShowSubmenuItems { get; set; }
        public bool MoveAttachedProperties { get; set; }
        public string DefaultTagName { get; set; }

        /// <summary>
        /// Either list may be set to null by callers; Save writes an empty string for null, and
        /// Load turns that back into the defaults.
        /// </summary>
        public IEnumerable<string> XAMLContainers {  get; set; }
        public IEnumerable<string> XAMLAttachedPropertiesToMove {  get; set; }
        
        public static string Category
        {
            get { return "Editor\\Refactoring"; }
        }
        
        public static string PageName
        {
            get { return "Tags"; }
        }
        #endregion

        public RefactorTagOptions()
        {
            ResetToDefaults();
        }

        /// <summary>
        /// Resets the in-memory values only; the stored options stay as they are until Save runs.
        /// </summary>
        public void ResetToDefaults()
        {
            ShowPreview = DEF_ShowPreview;
            ShowSubmenuItems = DEF_ShowSubmenuItems;
            MoveAttachedProperties = DEF_MoveAttachedProperties;
            DefaultTagName = DEF_DefaultTagName;
            SetDefaultXAMLContainers();
            SetDefaultXAMLAttachedPropertiesToMove();
        }

        private void SetDefaultXAMLAttachedPropertiesToMove()
        {
            // Empty entries are dropped, so a string such as "a;;b;" yields the two items "a" and
            // "b".
            XAMLAttachedPropertiesToMove = 
                DEF_XAMLAttachedPropertiesToMove.Split(
                    new char[] { ';' }, 
                    StringSplitOptions.RemoveEmptyEntries);
        }

        private void SetDefaultXAMLContainers()
        {
            XAMLContainers = 
                DEF_XAMLContainers.Split(
                    new char[] { ';' }, 
                    StringSplitOptions.RemoveEmptyEntries);
        }
        
        /// <summary>
        /// Load and Save each obtain the storage through this method and dispose it at the end of
        /// their using block.
        /// </summary>
        public static DecoupledStorage GetStorage()
        {
            return CodeRush.Options.GetStorage(Category, PageName);
        }

        public void Load()
        {
            using (DecoupledStorage Storage = GetStorage())
            {
                // The third argument is the value returned when the key is absent, so a first run
                // with no saved options reads the defaults.
                ShowPreview = Storage.ReadBoolean(STR_General, STR_ShowPreview, DEF_ShowPreview);
                ShowSubmenuItems = Storage.ReadBoolean(STR_General, STR_ShowSubmenuItems, DEF_ShowSubmenuItems);
                MoveAttachedProperties = Storage.ReadBoolean(STR_General, STR_MoveAttachedProperties, DEF_MoveAttachedProperties);
                DefaultTagName = Storage.ReadString(STR_General, STR_DefaultTagName, DEF_DefaultTagName);


                string xamlContainerString = Storage.ReadString(STR_General, STR_XAMLContainers, DEF_XAMLContainers);
                // An empty stored string, which Save writes for an empty or null list, restores
                // the default containers rather than leaving an empty list. A value such as ";" is
                // not empty, but it splits to zero entries and so does give an empty list.
                if (string.IsNullOrEmpty(xamlContainerString))
                {
                    SetDefaultXAMLContainers();
                }
                else
                {
                    XAMLContainers =
                        xamlContainerString.Split(
                        new char[] { ';' },
                        StringSplitOptions.RemoveEmptyEntries);
                }


                // The attached-property list follows the same rules as the container list above.
                string attachedPropertiesToMoveString = Storage.ReadString(STR_General, STR_XAMLAttachedPropertiesToMove, DEF_XAMLAttachedPropertiesToMove);
                if (string.IsNullOrEmpty(attachedPropertiesToMoveString))
                {
                    SetDefaultXAMLAttachedPropertiesToMove();
                }
                else
                {
                    XAMLAttachedPropertiesToMove =
                        attachedPropertiesToMoveString.Split(
                        new char[] { ';' },
                        StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        public void Save()
        {
            using (DecoupledStorage Storage = GetStorage())
            {
                Storage.WriteBoolean(STR_General, STR_ShowPreview, ShowPreview);
                Storage.WriteBoolean(STR_General, STR_ShowSubmenuItems, ShowSubmenuItems);
                Storage.WriteBoolean(STR_General, STR_MoveAttachedProperties, MoveAttachedProperties);
                Storage.WriteString(STR_General, STR_DefaultTagName, DefaultTagName);


                // For example, {"Grid", "Canvas"} is stored as "Grid;Canvas". An item that itself
                // contains ';' would come back from Load as several items.
                String containerString = "";
                if( XAMLContainers != null && XAMLContainers.Any() )
                    containerString = String.Join(";", XAMLContainers.ToArray());
                Storage.WriteString(STR_General, STR_XAMLContainers, containerString);

                String attachedPropertyString = "";
                if (XAMLAttachedPropertiesToMove != null && XAMLAttachedPropertiesToMove.Any())
                    attachedPropertyString = String.Join(";", XAMLAttachedPropertiesToMove.ToArray());
                Storage.WriteString(STR_General, STR_XAMLAttachedPropertiesToMove, attachedPropertyString);
            }
        }
    }
}
