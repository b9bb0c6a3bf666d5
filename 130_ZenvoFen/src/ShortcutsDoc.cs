/*
 * Builds HTML fragments that document shortcut bindings and their folders, by putting together
 * helpers from the Html class. The public GetShortcut* methods each start a document, build their
 * table rows or sections through the private Write* helpers, and return the text. Folder tables
 * recurse depth first, so each folder's row is followed by its subfolders' rows, one indent level
 * deeper. The shortcut-list overload that takes a string resolves the sort order against persisted
 * options and stores it in _SortOrder. GetFolderLink later reads that field, so folder links carry
 * whatever sort order was last chosen.
 */
using System;
using System.Collections;
using System.Text;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace ZenvoFen
{
    //--------------------------------------------------------------------------------
    public class ShortcutsDoc
    {
        private const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";
        private const string STR_KeyboardShortcutImg = "HdrImg_KeyboardShortcut.gif";
        private const string STR_MouseShortcutImg = "HdrImg_MouseShortcut.gif";

        private const string STR_Section = "Doc";
        private const string STR_SortOrder = "SortOrder";
        /// <summary>
        /// Literal placeholder text. When a caller passes this unchanged instead of a real sort
        /// name, the stored sort order is used.
        /// </summary>
        private const string STR_SortOrderParam = "%SortOrder%";

        private const string STR_ActionDocHtm = "CommandDoc.htm";
        private const string STR_ContextProviderDoc = "ContextProviderDoc.htm";
        private const string STR_ShortcutsFolderDoc = "ShortcutsFolderDoc.htm";

        /// <summary>
        /// Set only by the string overload of GetShortcutsDoc and read by GetFolderLink. Before
        /// that overload runs, it holds the enum default ByName.
        /// </summary>
        private SortOrder _SortOrder;

        //--------------------------------------------------------------------------------
        public ShortcutsDoc()
        { 
        }

        //--------------------------------------------------------------------------------
        private string GetIndent(int indent)
        {
            System.Text.StringBuilder lResult = new System.Text.StringBuilder("");

            // Each indent level adds three non-breaking spaces, so an indent of 2 yields six and
            // an indent of 0 yields an empty string.
            for (int i = 0; (i < indent); i++)
            {
                lResult.Append(Html.nbsp());
                lResult.Append(Html.nbsp());
                lResult.Append(Html.nbsp());
            }

            return lResult.ToString();
        }

        //--------------------------------------------------------------------------------
        private string GetFolderLink(CommandKeyFolder folder)
        {
            string name = folder.Name;
            string folderpath = folder.GetTreePath(true);
            // The link's parameters carry the folder's tree path and the current _SortOrder, so
            // the folder page opens with the last chosen sort.
            string commandLine = string.Format("(Folder={0}, SortOrder={1})", folderpath, ToSortString(_SortOrder));

            // Only folders that hold bindings link to a folder page. Folders that only group
            // subfolders are shown as bold text.
            if (folder.CommandBindings.Count > 0)
            {
                name = Html.CommandLink(name, commandLine, STR_ShortcutsFolderDoc, folder.Name);
            }
            else
            {
                name = Html.Bold(name);
            }

            return name;
        }

        //--------------------------------------------------------------------------------
        private void WriteFolderInfo(System.Text.StringBuilder writer, ref int rowIndex, int indent,
            CommandKeyFolder folder)
        {
            if ((writer == null) || (folder == null))
            { return; }

            //Table Row 1
            string nameColumn = GetIndent(indent);
            nameColumn += GetFolderLink(folder);

            string descriptionColumn = Html.GetDescription(folder.Description);
            // rowIndex is passed by reference so that row numbering continues across the recursive
            // calls that write one table.
            writer.Append(Html.Row(ref rowIndex, new object[] { nameColumn, descriptionColumn }));
        }

        //--------------------------------------------------------------------------------
        private void WriteFolderDoc(System.Text.StringBuilder writer, ref int rowIndex, int indent,
            CommandKeyFolder folder)
        {
            if ((writer == null) || (folder == null))
            { return; }

            WriteFolderInfo(writer, ref rowIndex, indent, folder);

            // Subfolders go one level deeper than their parent. Because indent is a value
            // parameter, the caller's sibling rows keep their own level.
            indent++;

            //Now write out the folders
            WriteFoldersDoc(writer, ref rowIndex, indent, folder.Folders);
        }

        //--------------------------------------------------------------------------------
        private void WriteFoldersDoc(System.Text.StringBuilder writer, ref int rowIndex, int indent,
            System.Collections.ArrayList folders)
        {
            if ((writer == null) || (folders == null))
            { return; }

            for (int i = 0; (i < folders.Count); i++)
            {
                // Entries that are not CommandKeyFolder instances are skipped silently.
                if (!(folders[i] is CommandKeyFolder))
                { continue; }
                
                CommandKeyFolder folder = (CommandKeyFolder)folders[i];

                // A folder that is not completely enabled is left out together with its whole
                // subtree, because recursion only continues through WriteFolderDoc.
                if (folder.IsCompletelyEnabled)
                {
                    WriteFolderDoc(writer, ref rowIndex, indent, folder);
                }
            }
        }

        //--------------------------------------------------------------------------------
        private SortOrder ToSortOrder(string order)
        {
            SortOrder sort = SortOrder.ByName;

            try
            {
                // Parsing ignores case, so "bycommand" gives ByCommand. A null, empty or unknown
                // name throws, and the catch then returns ByName.
                sort = (SortOrder)System.Enum.Parse(typeof(SortOrder), order, true);
                return sort;
            }
            catch (Exception)
            {
                return sort;
            }
        }

        //--------------------------------------------------------------------------------
        private SortOrder GetSortOrder(string sortString)
        {
            SortOrder storedValue = LoadSortOrder();

            if (sortString == STR_SortOrderParam)
            {
                return storedValue;
            }
            else
            {
                SortOrder newValue = ToSortOrder(sortString);

                // The parsed value is written back only when it differs from the stored one. That
                // stored value then applies to later calls that pass the placeholder.
                if (storedValue != newValue)
                {
                    SaveSortOrder(newValue);
                }

                return newValue;
            }
        }

        //--------------------------------------------------------------------------------
        private SortOrder LoadSortOrder()
        {
            // ByName is passed as the default-value argument of ReadInt32, and the int it returns
            // is cast back to SortOrder.
            return (SortOrder)OptShortcuts.Storage.ReadInt32(STR_Section, STR_SortOrder, (int)SortOrder.ByName);
        }

        //--------------------------------------------------------------------------------
        private void SaveSortOrder(SortOrder order)
        {
            OptShortcuts.Storage.WriteInt32(STR_Section, STR_SortOrder, (int)order);
        }

        //--------------------------------------------------------------------------------
        private string ToSortString(SortOrder order)
        {
            return order.ToString();
        }

        //--------------------------------------------------------------------------------
        private string HeaderLink(string folder, SortOrder mainOrder, SortOrder order)
        {
            string header = GetHeader(order);
            string callParams = string.Format("(Folder={0},SortOrder={1})", folder, 
                                                ToSortString(order));

            string result = Html.CommandLink("", callParams, STR_ShortcutsFolderDoc, header);

            // The column the table is already sorted by is shown as plain header text. The other
            // columns become links that reload the same folder page with their own sort order.
            if (mainOrder == order)
            {
                return header;
            }
            else
            {
                return result;
            }
        }

        //--------------------------------------------------------------------------------
        private string GetHeader(SortOrder order)
        {
            switch (order)
            {
                case SortOrder.ByCommand:
                    { return "Command"; }
                case SortOrder.ByContext:
                    { return "Context"; }
                // ByName, and any value not listed, share the "Shortcut" header.
                case SortOrder.ByName:
                default:
                    { return "Shortcut"; }
            }
        }

        //--------------------------------------------------------------------------------
        private string GetActionLink(string target, string contents)
        {
            return Html.CommandLink(target, STR_ActionDocHtm, contents);
        }

        //--------------------------------------------------------------------------------
        private string GetContextLink(string name, string path)
        {
            //Strip the base part off
            int posParen = name.IndexOf("(");

            if (posParen != -1)
            {
                name = name.Substring(0, posParen);

                posParen = path.IndexOf("(");
                path = path.Substring(0, posParen);
            }

            // The shortened name becomes both the document title parameter and the link text for
            // the context provider page.
            string callParams = "(DocTitle=" + name + ")";
            string result = Html.CommandLink(path, callParams, STR_ContextProviderDoc, name);

            return result;
        }

        //--------------------------------------------------------------------------------
        private void WriteShortcutTitle(System.Text.StringBuilder writer, string name, CommandKeyBinding shortcut)
        {
            // An empty or null name writes no title at all, but the caller still writes the other
            // sections.
            if ((writer == null) || (name == null) || (name == string.Empty))
            { return; }

            // Keyboard bindings get the keyboard header image. Every other binding type gets the
            // mouse image.
            if (shortcut.Binding == BindingType.Keyboard)
            {
                writer.Append(Html.GetTitleTable(STR_KeyboardShortcutImg, name));
                return;
            }

            writer.Append(Html.GetTitleTable(STR_MouseShortcutImg, name));
        }

        //--------------------------------------------------------------------------------
        private void WriteShortcutComments(System.Text.StringBuilder writer, CommandKeyBinding shortcut)
        {
            // Comments are written only when present, so a shortcut without comments adds no empty
            // paragraph.
            if ((shortcut.Comments != null) && (shortcut.Comments != string.Empty)) 
            { 
                writer.Append(Html.p(shortcut.Comments)); 
            }
        }

        //--------------------------------------------------------------------------------
        private void WriteShortcutActionLink(System.Text.StringBuilder writer, CommandKeyBinding shortcut)
        {
            string command = shortcut.Command; 
            writer.Append(Html.p(GetActionLink(command, shortcut.DisplayCommand)));
            
            // The disabled notice is appended right after the command link paragraph, followed by
            // a line break.
            if (shortcut.Enabled == false)
            {
                writer.Append("This shortcut is disabled." + Html.br());
            }
        }

        //--------------------------------------------------------------------------------
        private void WriteKeyboardBinding(System.Text.StringBuilder writer, CommandKeyBinding shortcut)
        {
            string result = string.Empty;
            string second = string.Empty;

            // The separator is set only once Key1 is assigned. With Key1 "Ctrl+K" and Key2
            // "Ctrl+D" the result is "Ctrl+K, Ctrl+D", and with only Key2 it is "Ctrl+D" with no
            // comma.
            if (shortcut.Key1.Assigned)
            {
                result += shortcut.Key1.DisplayName;
                second = ", ";
            }

            if (shortcut.Key2.Assigned)
            {
                result += second + shortcut.Key2.DisplayName;
            }

            // When neither key is assigned, the keyboard line is omitted.
            if (result != string.Empty)
            {
                writer.AppendFormat("{0} {1}{2}", Html.Bold("Keyboard Binding:"), Html.Bold(result), Html.br());
            }
        }

        //--------------------------------------------------------------------------------
        private void WriteMouseBinding(System.Text.StringBuilder writer, CommandKeyBinding shortcut)
        {
            string result = string.Empty;

            // Each pressed modifier adds its name with a space on both sides. Ctrl and Shift with
            // LeftClick give " Ctrl  Shift LeftClick".
            if (shortcut.CtrlKeyDown) 
                { result += " Ctrl "; }

            if (shortcut.AltKeyDown) 
                { result += " Alt "; }

            if (shortcut.ShiftKeyDown) 
                { result += " Shift "; }

            // The mouse action's enum name is appended after the modifiers, so the result is not
            // empty at this point.
            result += shortcut.MouseAction.ToString();

            if (result != string.Empty)
            {
                writer.AppendFormat("{0} {1}{2}", Html.Bold("Mouse Binding:"), Html.Bold(result), Html.br());
            }
        }

        //--------------------------------------------------------------------------------
        private void WriteContext(System.Text.StringBuilder writer, CommandKeyBinding shortcut)
        {
            writer.Append(Html.h4("Context"));

            if ((shortcut.ReadableContext != null) && (shortcut.ReadableContext != ""))
            {
                // GetContextLink is passed in as the decorator, so each context name inside the
                // readable context is rendered as a link to its provider page.
                writer.Append(Html.p(shortcut.GetReadableContext(new ContextNameDecorator(this.GetContextLink))));
            }
            else
            {
                writer.Append(Html.p("A binding context has not been specified for this item."));
            }
        }

        //--------------------------------------------------------------------------------
        public string GetShortcutDoc(string lName, CommandKeyBinding lShortcut)
        {
            // A missing binding yields a short red message instead of a document.
            if (lShortcut == null)
                { return Html.RedText("Could not be found."); }

            System.Text.StringBuilder result = new System.Text.StringBuilder("");
            string lFolder = "";

            if (lShortcut.ParentFolder != null)
            {
                lFolder = lShortcut.ParentFolder.GetTreePath(false);
            }

            // Sections appear in this order: title, comments, command link and disabled notice,
            // binding line, context, and a closing divider image.
            WriteShortcutTitle(result, lName, lShortcut);
            WriteShortcutComments(result, lShortcut);
            WriteShortcutActionLink(result, lShortcut);

            // Only Keyboard and Mouse bindings get a binding line. Any other value skips straight
            // to the context section.
            if (lShortcut.Binding == BindingType.Keyboard)
            {
                WriteKeyboardBinding(result, lShortcut);
            }
            else if (lShortcut.Binding == BindingType.Mouse)
            {
                WriteMouseBinding(result, lShortcut);
            }

            WriteContext(result, lShortcut);

            result.Append(Html.img(STR_GradientLineImg) + Html.br());

            return result.ToString();
        }

        //--------------------------------------------------------------------------------
        public string GetShortcutsDoc(string folder, CommandKeyBindingCollection shortcuts, 
            string sortString)
        {
            // Resolving the order here also updates _SortOrder and may persist it, and folder
            // links use both afterwards.
            _SortOrder = GetSortOrder(sortString);
            return GetShortcutsDoc(folder, shortcuts, _SortOrder);
        }

        //--------------------------------------------------------------------------------
        public string GetShortcutsDoc(string folder, CommandKeyBindingCollection shortcuts, 
            SortOrder sortOrder)
        {
            string lResult = "";
            SortOrder sort = sortOrder;

            // The intro sentence names the active sort column by the same header text that
            // GetHeader gives the table.
            lResult += string.Format("Table is sorted by {0} -- click a column header to sort by a different column.", GetHeader(sort));

            lResult += Html.TableStart();
            // The three header cells always appear in Shortcut, Command, Context order, whatever
            // the active sort.
            lResult += Html.HeaderRow(new string[] { 
                                            HeaderLink(folder, sort, SortOrder.ByName), 
                                            HeaderLink(folder, sort, SortOrder.ByCommand), 
                                            HeaderLink(folder, sort, SortOrder.ByContext) } );

            int index = 0;
            string lNameColumn = "";
            string lRunCommand = "";
            string lContext = "";

            // The passed collection is sorted with the comparer for the chosen order before any
            // rows are built, so the row order follows the sort.
            shortcuts.Sort(CommandKeyBindingCollection.GetComparer(sort));

            foreach (CommandKeyBinding shortcut in shortcuts)
            {
                // Bindings that are not completely enabled get no row. The shared index then
                // numbers only the rows actually written.
                if (shortcut.IsCompletelyEnabled)
                {
                    string callparams = "(Shortcut=" + shortcut.DisplayShortcut + ")";
                    // The name cell links to the single-shortcut page and passes the display text
                    // of the shortcut as its parameter.
                    lNameColumn = Html.CommandLink(shortcut.DisplayShortcut, callparams, "ShortcutDoc.htm", shortcut.DisplayShortcut);
                    lRunCommand = Html.CommandLink(shortcut.Command, STR_ActionDocHtm, shortcut.DisplayCommand);
                    // The context column shows the readable context as plain text, without the
                    // per-name links that WriteContext builds.
                    lContext = shortcut.ReadableContext;

                    lResult += Html.Row(ref index, new Object[] { lNameColumn, lRunCommand, lContext });
                }
            }

            lResult += Html.TableEnd();

            return lResult;
        }

        //--------------------------------------------------------------------------------
        public string GetShortcutFoldersDoc(System.Collections.ArrayList folders)
        {
            // A null list returns an empty string, not an empty table.
            if (folders == null)
                { return ""; }

            System.Text.StringBuilder result = new System.Text.StringBuilder("");
            int lRowIndex = 0;

            result.Append("The table below lists all currently registered shortcut folders:");

            result.Append(Html.TableStart());
            result.Append(Html.HeaderRow(new string[] { "Folder", "Description" }));

            // Top-level folders start at indent 0, and their subfolders are indented by the
            // recursion.
            WriteFoldersDoc(result, ref lRowIndex, 0, folders);

            result.Append(Html.TableEnd());

            return result.ToString();
        }

        //--------------------------------------------------------------------------------
        public string GetShortcutRootFolderDoc(CommandKeyFolder folder)
        {
            // A null root gives an empty string.
            if (folder == null)
                { return ""; }

            System.Text.StringBuilder result = new System.Text.StringBuilder("");
            int lRowIndex = 0;

            result.Append("The table below lists all currently registered shortcut folders:");

            result.Append(Html.TableStart());
            result.Append(Html.HeaderRow(new string[] { "Folder", "Description" }));

            //Display Root Folder
            WriteFolderInfo(result, ref lRowIndex, 0, folder);

            //Now write out the other folders
            WriteFoldersDoc(result, ref lRowIndex, 1, folder.Folders);

            result.Append(Html.TableEnd());

            return result.ToString();
        }
    }
}
