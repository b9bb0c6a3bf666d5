/*
 * Describes a CodeRush action as a demand-loaded item. It captures the action's menu, glyph,
 * registration and toolbar settings, writes them to profile XML and reads them back, and turns
 * them into an ActionProxy registered with CodeRush. One constructor copies the settings from a
 * live Action, while the other two set no fields themselves and leave them for LoadData to fill.
 * StoreData and LoadData walk the same elements in the same order, because ReadElementString reads
 * strictly in sequence. RegisterProxy builds the proxy from whatever field values are current when
 * it is called.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Drawing;
using DevExpress.CodeRush.Menus;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Xml;

namespace DevExpress.ZenmeRix.Loader {
    using Action = DevExpress.CodeRush.Core.Action;
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    /// <summary>
    /// The first constructor copies each field from the matching Action property, and
    /// ConstructProxy copies it back to the matching ActionProxy property.
    /// </summary>
    public class DemandableAction : DemandableItem {
        bool _VisibleToUsers;
        string _ButtonText, _Description, _ParentMenu;
        VsCommonBar _CommonMenu;
        Bitmap _Glyph;
        Color _GlyphBackColor;
        int _Position;
        bool _RegisterInCR, _RegisterInVS, _RegisterMenuButton;
        ToolbarAction _ToolbarItem;
        /// <summary>
        /// Set to -1 when the stored "imageindex" text is empty or is not an integer.
        /// </summary>
        int _ImageIndex;

        /// <summary>
        /// The action's name goes to the base as Name, and ConstructProxy later hands Name back as
        /// ActionName.
        /// </summary>
        internal DemandableAction(PlugInAssembly assembly, Action action)
            : base(assembly, DemandType.Action, action.ActionName) {
            _ButtonText = action.ButtonText;
            _CommonMenu = action.CommonMenu;
            _Description = action.Description;
            _Glyph = action.Image;
            _ImageIndex = action.ImageIndex;
            _GlyphBackColor = action.ImageBackColor;
            _ParentMenu = action.ParentMenu;
            _Position = action.Position;
            _RegisterInCR = action.RegisterInCR;
            _RegisterInVS = action.RegisterInVS;
            _RegisterMenuButton = action.RegisterMenuButton;
            _VisibleToUsers = action.VisibleToUsers;
            _ToolbarItem = action.ToolbarItem;
        }

        /// <summary>
        /// Sets no fields itself, so they keep their defaults unless LoadData fills them.
        /// </summary>
        protected internal DemandableAction(PlugInAssembly assembly, XmlReader reader, string version)
            : base(assembly, reader, version) {
        }

        protected internal DemandableAction(PlugInAssembly assembly, DemandType type, string name)
            : base(assembly, type, name) {
        }

        /// <summary>
        /// Writes eight elements in exactly the order LoadToolbarData reads them, and _ToolbarItem
        /// must be non-null when it is called. A null image is still written, as an empty element,
        /// so the sequence always has the same length.
        /// </summary>
        void StoreToolbarData(XmlWriter writer) {
            writer.WriteElementString(Constants.XML_ActToolbarPlace, Convert.ToString(_ToolbarItem.PlaceIntoToolbar));
            writer.WriteElementString(Constants.XML_ActToolbarCaption, _ToolbarItem.Caption);
            writer.WriteElementString(Constants.XML_ActToolbarBeginGroup, Convert.ToString(_ToolbarItem.BeginGroup));
            writer.WriteElementString(Constants.XML_ActToolbarIndex, Convert.ToString(_ToolbarItem.Index));
            writer.WriteElementString(Constants.XML_ActionToolbarIsPressed, Convert.ToString(_ToolbarItem.ButtonIsPressed));
            if (_ToolbarItem.Image != null)
                writer.WriteElementString(Constants.XML_ActionToolbarImage, GraphicUtilities.ImageToBase64String(_ToolbarItem.Image));
            else
                writer.WriteElementString(Constants.XML_ActionToolbarImage, string.Empty);

            // This "imageindex" belongs to the toolbar item. StoreData writes a second element
            // with the same name for the action right after this method returns, and on reading
            // only their position tells the two apart.
            writer.WriteElementString("imageindex", _ToolbarItem.ImageIndex.ToString());
            writer.WriteElementString("target", _ToolbarItem.Target.ToString());
        }

        /// <summary>
        /// Always replaces _ToolbarItem with a new instance, so any toolbar values held before
        /// loading are dropped.
        /// </summary>
        void LoadToolbarData(XmlReader reader) {
            _ToolbarItem = new ToolbarAction();
            _ToolbarItem.PlaceIntoToolbar = Convert.ToBoolean(reader.ReadElementString(Constants.XML_ActToolbarPlace));
            _ToolbarItem.Caption = reader.ReadElementString(Constants.XML_ActToolbarCaption);
            _ToolbarItem.BeginGroup = Convert.ToBoolean(reader.ReadElementString(Constants.XML_ActToolbarBeginGroup));
            _ToolbarItem.Index = Convert.ToInt32(reader.ReadElementString(Constants.XML_ActToolbarIndex));
            _ToolbarItem.ButtonIsPressed = Convert.ToBoolean(reader.ReadElementString(Constants.XML_ActionToolbarIsPressed));
            string image = reader.ReadElementString(Constants.XML_ActionToolbarImage);
            // An empty image element leaves Image unset, which matches the empty element
            // StoreToolbarData writes for a null image.
            if (!string.IsNullOrEmpty(image))
                _ToolbarItem.Image = GraphicUtilities.ImageFromBase64String(image);
            int index;
            // Example: "7" gives 7, while "" or "x" gives -1 instead of throwing.
            _ToolbarItem.ImageIndex = int.TryParse(reader.ReadElementString("imageindex"), out index) ? index : -1;
            // Target starts as None so that an empty element keeps it. Non-empty text must match a
            // member name exactly, because this Enum.Parse overload is case-sensitive and throws
            // on anything else.
            _ToolbarItem.Target = ToolbalTarget.None;
            string target = reader.ReadElementString("target");
            if (!string.IsNullOrEmpty(target))
                _ToolbarItem.Target = (ToolbalTarget)Enum.Parse(typeof(ToolbalTarget), target);
        }

        /// <summary>
        /// Reads in StoreData's order. Convert.ToBoolean accepts "True" or "False" in any case and
        /// throws FormatException on other text, including an empty element.
        /// </summary>
        protected override void LoadData(XmlReader reader, string version) {
            _ButtonText = reader.ReadElementString("buttontext");
            // The text must equal a VsCommonBar name exactly as StoreData wrote it with ToString,
            // since ignoreCase is false.
            _CommonMenu = (VsCommonBar)Enum.Parse(typeof(VsCommonBar), reader.ReadElementString("commonmenu"), false);
            _Description = reader.ReadElementString("description");
            string s = reader.ReadElementString("glyph");
            if ((s != null) && (s != string.Empty))
                _Glyph = new Bitmap(new MemoryStream(Convert.FromBase64String(s)));
            _GlyphBackColor = GraphicUtilities.StringToColor(reader.ReadElementString("glyphbackcolor"));
            _ParentMenu = reader.ReadElementString("parentmenu");
            _Position = Convert.ToInt32(reader.ReadElementString("position"));
            _RegisterInCR = Convert.ToBoolean(reader.ReadElementString(Constants.XML_Register_in_CR));
            _RegisterInVS = Convert.ToBoolean(reader.ReadElementString(Constants.XML_Register_in_VS));
            _RegisterMenuButton = Convert.ToBoolean(reader.ReadElementString(Constants.XML_RegisterMenuButton));
            _VisibleToUsers = Convert.ToBoolean(reader.ReadElementString(Constants.XML_Visible_To_Users));
            LoadToolbarData(reader);
            // Reads the action's own "imageindex", which follows the toolbar block. TryParse
            // writes 0 into the field on failure, and the conditional then replaces that with -1.
            _ImageIndex = int.TryParse(reader.ReadElementString("imageindex"), out _ImageIndex) ? _ImageIndex : -1;
        }

        /// <summary>
        /// Writes every element unconditionally, including an empty glyph, so that LoadData can
        /// read each one by position.
        /// </summary>
        protected override void StoreData(XmlWriter writer, string version) {
            writer.WriteElementString("buttontext", _ButtonText);
            writer.WriteElementString("commonmenu", _CommonMenu.ToString());
            writer.WriteElementString("description", _Description);
            if (_Glyph != null)
                writer.WriteElementString("glyph", GraphicUtilities.ImageToBase64String(_Glyph));
            else
                writer.WriteElementString("glyph", string.Empty);
            writer.WriteElementString("glyphbackcolor", GraphicUtilities.ColorToString(_GlyphBackColor));
            writer.WriteElementString("parentmenu", _ParentMenu);
            writer.WriteElementString("position", Convert.ToString(_Position));
            writer.WriteElementString(Constants.XML_Register_in_CR, Convert.ToString(_RegisterInCR));
            writer.WriteElementString(Constants.XML_Register_in_VS, Convert.ToString(_RegisterInVS));
            writer.WriteElementString(Constants.XML_RegisterMenuButton, Convert.ToString(_RegisterMenuButton));
            writer.WriteElementString(Constants.XML_Visible_To_Users, Convert.ToString(_VisibleToUsers));
            StoreToolbarData(writer);
            writer.WriteElementString("imageindex", _ImageIndex.ToString());
        }

        /// <summary>
        /// Copies the current field values onto a new ActionProxy; ToolbarItem is assigned as it is
        /// rather than rebuilt.
        /// </summary>
        protected ActionProxy ConstructProxy() {
            ActionProxy A = new ActionProxy();
            A.ActionName = Name;
            A.ButtonText = _ButtonText;
            A.CommonMenu = _CommonMenu;
            A.Image = _Glyph;
            A.ImageIndex = _ImageIndex;
            A.ImageBackColor = _GlyphBackColor;
            A.ParentMenu = _ParentMenu;
            A.Position = _Position;
            A.RegisterInCR = _RegisterInCR;
            A.RegisterInVS = _RegisterInVS;
            A.RegisterMenuButton = _RegisterMenuButton;
            A.Description = _Description;
            A.VisibleToUsers = _VisibleToUsers;
            A.ToolbarItem = _ToolbarItem;
            return A;
        }

        /// <summary>
        /// Builds a fresh proxy from the fields on every call and registers it with the command
        /// service.
        /// </summary>
        public override void RegisterProxy() {
            ActionProxy A = ConstructProxy();
            CodeRush.Command.RegisterActionProxy(A);
        }
    }
}
