/*
 * Builds the panel rows for a shortcut bound both to a ZenmeRix command and to one or more Visual
 * Studio commands, using the table and line helpers inherited from ActionControls. AddDXShortcut
 * adds the whole ZenmeRix side in one call: a header, an icon row with an options link, a
 * description and an action link. The Visual Studio side is added piece by piece: AddVSHeader
 * once, AddVSShortcut for each command, and AddVSAlwaysDoThisLink last. Header and link texts come
 * from comparing the ConflictShortcutsMode with the side being described. Only the most recently
 * created links stay reachable through LastOptionsLink and LastAlwayDoThisLink, so a caller must
 * read them right after the matching Add call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;

namespace ObmeLin {
    /// <summary>
    /// Panel for a shortcut bound both to a ZenmeRix command and to one or more Visual Studio
    /// commands; the mode decides which side reads as executed.
    /// </summary>
    internal class ShortcutActionControls : ActionControls {
        const string STR_ChangeThisShortcutBinding = "Change this shortcut binding";
        const string STR_AlwaysDoThis = "Always do this";
        const string STR_AlwaysUseThisBinding = "Always use this binding";
        const string STR_ExecuteThisVS = "Execute this VS command instead";
        const string STR_ExecureThisZenmeRix = "Execute this ZenmeRix command instead";

        private ActionLink _LastAlwayDoThisLink;
        private ActionLink _LastOptionsLink;

        private Control GetHeader(string leftSide, string middleSide, string rightSide) {
            MultiFontLabel label = new MultiFontLabel();
            label.AddText(leftSide, DefaultFont);
            label.AddText(middleSide, DefaultBoldFont);
            label.AddText(rightSide, DefaultFont);
            return label;
        }
        private Control GetDXHeader(ConflictShortcutsMode mode) {
            string s = "This ZenmeRix command ";
            // mark is true only when the mode is DXShortcuts. Then the text reads "This ZenmeRix
            // command executed"; otherwise it reads "This ZenmeRix command was suppressed".
            bool mark = mode == ConflictShortcutsMode.DXShortcuts;
            if (!mark)
                s += "was ";
            return CreateStdMultiFontLabel(s, mark ?  "executed" : "suppressed");
        }
        private Control GetVSHeader(ConflictShortcutsMode mode, int conflictsCount) {
            // The plural depends on the count: 2 or more gives "commands", while 1 and also 0 give
            // "command".
            string s = String.Format("This Visual Studio {0} ", conflictsCount > 1 ? "commands" : "command");
            bool mark = mode == ConflictShortcutsMode.VSShortcuts;
            if (!mark)
                s += "was ";
            return CreateStdMultiFontLabel(s, mark ? "executed" : "suppressed");
        }
        /// <summary>
        /// Appends the header, the icon/name/options-link row, the description and the action link,
        /// in that order. Both link fields are overwritten, so they refer to this shortcut's links.
        /// </summary>
        private void AddShortcut(Control header, Image image, string actionName,
                   string shortcutName, string description, string linkText) {
            AddControlToTable(header, 0, 3);
            _LastOptionsLink = CreateActionLink(shortcutName, STR_ChangeThisShortcutBinding, true);
            AddControlsToLine(new Control[] { CreatePictureBox(image),
                          CreateLabel(actionName, true),
                          LastOptionsLink});
            AddControlToTable(CreateMultilineLabel(description), 1, 2);
            _LastAlwayDoThisLink = CreateActionLink(linkText, STR_AlwaysUseThisBinding, false);
            AddControlToTable(LastAlwayDoThisLink, 1, 2);
        }
        private Image VSImage {
            get {
                // Creates a new bitmap from the resource on every read and makes its
                // TransparentColor transparent, so repeated reads return distinct images.
                TransparentBitmap bmp = new TransparentBitmap(
                     new Bitmap(CodeRush.Resources.VisualStudioIcon));
                bmp.Bitmap.MakeTransparent(bmp.TransparentColor);
                return bmp.Bitmap;
            }
        }
        public void AddDXShortcut(ConflictShortcutsMode mode,
                                   string actionName, string shortcutName, string description) {
            // When the ZenmeRix command ran, the link offers to keep that; otherwise it offers to
            // run the ZenmeRix command instead.
            string s = mode == ConflictShortcutsMode.DXShortcuts ?
                                STR_AlwaysDoThis : STR_ExecureThisZenmeRix;
            AddShortcut(GetDXHeader(mode), this.ZenmeRixImage,
                                actionName, shortcutName, description, s);
        }
        public void AddVSHeader(ConflictShortcutsMode mode, int conflictsCount) {
            AddControlToTable(GetVSHeader(mode, conflictsCount), 0, 3);
        }
        public void AddVSShortcut(string actionName, string shortcutName) {
            _LastOptionsLink = CreateActionLink(shortcutName, STR_ChangeThisShortcutBinding, true);
            AddControlsToLine(new Control[] { CreatePictureBox(VSImage),
                                  CreateLabel(actionName, true),
                                  LastOptionsLink });
        }
        /// <summary>
        /// With exactly one conflict, the text follows the mode: "Always do this" or "Execute this
        /// VS command instead". With any other count it names the shortcut; for example, "Ctrl+K"
        /// gives "Always send Ctrl+K to Visual Studio".
        /// </summary>
        public void AddVSAlwaysDoThisLink(ConflictShortcutsMode mode, string shortcutName, int conflictsCount) {
            string s = mode == ConflictShortcutsMode.VSShortcuts ? STR_AlwaysDoThis : STR_ExecuteThisVS;
            s = conflictsCount == 1 ? s : String.Format("Always send {0} to Visual Studio", shortcutName);
            _LastAlwayDoThisLink = CreateActionLink(s, STR_AlwaysUseThisBinding, false);
            AddControlToTable(LastAlwayDoThisLink, 1, 2);
        }
        public ActionLink LastAlwayDoThisLink {
            get { return _LastAlwayDoThisLink; }
        }
        public ActionLink LastOptionsLink {
            get { return _LastOptionsLink; }
        }
    }
}
