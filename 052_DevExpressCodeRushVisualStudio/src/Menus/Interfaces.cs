/*
 * Interfaces for a command-bar menu model: a container that enumerates, adds, finds, inserts and
 * removes controls; a base control with placement and display properties; and specialized buttons,
 * combo boxes and popups. IMenuPopup is both a control and a container, which is how menus nest: a
 * popup sits in its parent's list and holds its own children. Buttons raise Click and combo boxes
 * raise Change through the delegates declared alongside.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public interface IMenuContainer : IEnumerable<IMenuControl>
    {
        IMenuControl Add(ControlType type);
        IMenuButton AddButton();
        IMenuComboBox AddComboBox();
        IMenuControl AddDropdown();
        IMenuControl AddEdit();
        IMenuPopup AddPopup();
        IMenuControl Find(ControlType type, string tag, bool recursive);
        IMenuControl Find(ControlType type, string tag);
        IMenuControl Find(ControlType type, bool recursive);
        IMenuControl Find(ControlType type);
        IMenuControl Find(string tag);
        IMenuControl Find(string tag, bool recursive);
        IMenuControl FindByCaption(ControlType type, string caption);
        IMenuControl FindByCaption(ControlType type, string caption, bool recursive);
        IMenuControl FindByCaption(string caption);
        IMenuControl FindByCaption(string caption, bool recursive);
        IMenuControl FindByCommandName(string commandName);
        /// <summary>
        /// Insert works like Add but at a given index. Both return the new control as IMenuControl,
        /// whereas AddButton, AddComboBox and AddPopup return the narrower interfaces directly.
        /// </summary>
        IMenuControl Insert(int index, ControlType type);
        void Remove(IMenuControl control);
        void RemoveAt(int index);
        int Count { get; }
        bool IsEmpty { get; }
        IMenuControl this[int index] { get; }
    }

    public interface IMenuControl
    {
        /// <summary>
        /// Copy and move each come in four forms: with or without a target MenuBar, and to a given
        /// index or to the end.
        /// </summary>
        void CopyTo(MenuBar bar, int index);
        void Copy(int index);
        void CopyToEnd(MenuBar bar);
        void CopyToEnd();
        void Delete();
        void Execute();
        void MoveTo(MenuBar bar, int index);
        void MoveTo(int index);
        void MoveToEnd(MenuBar bar);
        void MoveToEnd();
        void Reset();
        void SetFocus();
        bool BeginGroup { get; set; }
        bool BuiltIn { get; }
        string Caption { get; set; }
        EnvDTE.Command Command { get; }
        string DescriptionText { get; set; }
        bool Enabled { get; set; }
        int Height { get; set; }
        int HelpContextID { get; set; }
        string HelpFile { get; set; }
        int ID { get; }
        int Index { get; }
        /// <summary>
        /// Index has only a getter while SortedIndex also has a setter, so order changes go through
        /// SortedIndex or MoveTo, not Index.
        /// </summary>
        int SortedIndex { get; set; }
        bool IsPriorityDropped { get; }
        /// <summary>
        /// EditorBrowsable Never only hides OLEUsage from IntelliSense; code can still read and set
        /// it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        ControlOLEUsage OLEUsage { get; set; }
        string OnAction { get; set; }
        string Parameter { get; set; }
        MenuBar Parent { get; }
        int Priority { get; set; }
        string Tag { get; set; }
        string TooltipText { get; set; }
        ControlType Type { get; }
        bool Visible { get; set; }
        int Width { get; set; }
    }

    public interface IMenuButton : IMenuControl
    {
        void CopyFace();
        void PasteFace();
        void ResetFace();
        /// <summary>
        /// SetFace sets the image alone or the image plus its mask in one call; Face and Mask are
        /// also settable separately.
        /// </summary>
        void SetFace(Bitmap bmp);
        void SetFace(Bitmap bmp, Bitmap mask);
        bool BuiltInFace { get; }
        Bitmap Face { get; set; }
        int FaceID { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        ButtonHyperlinkType HyperlinkType { get; set; }
        Bitmap Mask { get; set; }
        string ShortcutText { get; set; }
        ButtonState State { get; set; }
        ButtonStyle Style { get; set; }
        /// <summary>
        /// IsDown and State both carry the pressed state, one as a bool and one as the four-valued
        /// ButtonState.
        /// </summary>
        bool IsDown { get; set; }
        event MenuButtonClickEventHandler Click;
    }

    public interface IMenuComboBox : IMenuControl
    {
        /// <summary>
        /// Items are addressed by int index across AddItem, RemoveItem and the indexer, while
        /// SelectedIndex and Text describe the current choice.
        /// </summary>
        void AddItem(string text, int index);
        void AddItem(string text);
        void Clear();
        void RemoveItem(int index);
        int Count { get; }
        int DropDownLines { get; set; }
        int DropDownWidth { get; set; }
        int HeaderCount { get; set; }
        int SelectedIndex { get; set; }
        ComboStyle Style { get; set; }
        string Text { get; set; }
        string this[int index] { get; set; }
        event MenuComboBoxEventHandler Change;
    }

    public interface IMenuPopup : IMenuControl, IMenuContainer
    {
        MenuBar Bar { get; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        OLEMenuGroup OLEMenuGroup { get; set; }
    }

    public interface IMenuDownButton
		: IMenuButton
    {
        Bitmap ImageDown { get; set; }
        Bitmap Image { get; set; }
    }
}
