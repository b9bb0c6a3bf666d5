/*
 * Paints an adornment over single-line comments while the feature is enabled, leaving undecorated
 * the connected comment block that holds the caret. InitializePlugIn subscribes to
 * DecorateLanguageElement and FinalizePlugIn unsubscribes. Each decoration request checks the
 * lazily loaded Options, filters the element through CanPaintComment and adds a
 * CommentPainterDocAdornment. When the caret moves to another element, LanguageElementActivated
 * redraws both the comment block being entered and the one being left, so each is decorated again
 * under the new caret position. A toolbar action flips Options.Enabled, saves it to the options
 * page storage, reloads the options and refreshes the views, while OptionsChanged reloads Options
 * whenever that page changes.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CommentPainter
{
	public class CommentPainterPlugIn : StandardPlugIn
	{
        private DevExpress.CodeRush.Core.Action actToggleCommentPainter;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Null until the Options property is first read; LoadOptions replaces it with a fresh
        /// instance each time it runs.
        /// </summary>
        private Options _Options;

		public CommentPainterPlugIn()
		{
            InitializeComponent();
		}
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // Reading Options here triggers the first load from storage, which also sets the
            // button state.
            actToggleCommentPainter.ToolbarItem.ButtonIsPressed = Options.Enabled;            

            EventNexus.DecorateLanguageElement += ehDecorateLanguageElement;
        }
        public override void FinalizePlugIn()
        {
            // Detaching before base finalization stops decoration requests from reaching this
            // instance.
            EventNexus.DecorateLanguageElement -= ehDecorateLanguageElement;
            base.FinalizePlugIn();
        }
        #region Component Designer generated code
        private void InitializeComponent() 
		{
            this.components = new System.ComponentModel.Container();
            
            this.actToggleCommentPainter = new DevExpress.CodeRush.Core.Action(this.components);
             ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
             ((System.ComponentModel.ISupportInitialize)(this.actToggleCommentPainter)).BeginInit();
             ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            //  actToggleCommentPainter
            // 
            this.actToggleCommentPainter.ActionName = "ToggleCommentPainter";
            this.actToggleCommentPainter.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleCommentPainter.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleCommentPainter.RegisterInVS = true;
            this.actToggleCommentPainter.ToolbarItem.ButtonIsPressed = false;
            this.actToggleCommentPainter.ToolbarItem.Caption = "Comment Painter";
            this.actToggleCommentPainter.ToolbarItem.Enabled = true;
            this.actToggleCommentPainter.ToolbarItem.Image = null;
            this.actToggleCommentPainter.ToolbarItem.ImageIndex = 401;
            this.actToggleCommentPainter.ToolbarItem.Index = 9;
            this.actToggleCommentPainter.ToolbarItem.PlaceIntoToolbar = true;
            this.actToggleCommentPainter.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            this.actToggleCommentPainter.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleCommentPainter_Execute);
            this.actToggleCommentPainter.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleCommentPainter_BeforeQueryStatus);

            // CommentPainterPlugIn
            //
            this.OptionsChanged += CommentPainterPlugIn_OptionsChanged;
            this.LanguageElementActivated += CommentPainterPlugIn_LanguageElementActivated;

            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleCommentPainter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

        private void GetFirstAndLastConnectedComments(Comment comment, out Comment first, out Comment last)
        {
            comment.GetFirstAndLastConnectedComments(out first, out last);
        }

        private bool CommentBlockContainsPoint(Comment comment, SourcePoint point)
        {
            return CommentBlockContainsPoint(comment, point.Line, point.Offset);
        }
        private bool CommentBlockContainsPoint(Comment comment, int line, int offset)
        {
            if (comment == null)
                return false;

            Comment first;
            Comment last;
            GetFirstAndLastConnectedComments(comment, out first, out last);

            if (first.Contains(line, offset))
                return true;

            LanguageElement curElement = first;
            while (curElement != last)
            {
                curElement = curElement.NextSibling;
                // Stops at a null sibling rather than dereferencing it.
                if (curElement == null)
                    break;

                if (curElement.Contains(line, offset))
                    return true;
            }

            return false;
        }
        #region ---------- Invalidation------------------------
        void CommentPainterPlugIn_LanguageElementActivated(LanguageElementActivatedEventArgs ea)
        {
            // When painting is off there are no adornments to refresh.
            if (Options.Enabled == false)
                return;
            if (CodeRush.Source.TextChangeTranslateIsActive)
                return;

            Comment newFirst       = null;
            Comment newLast        = null;
            if (ea.Element is Comment)
                GetFirstAndLastConnectedComments((Comment)ea.Element, out newFirst, out newLast);

            Comment oldFirst = null;
            Comment oldLast  = null;
            if (ea.OldElement is Comment)
                GetFirstAndLastConnectedComments((Comment)ea.OldElement, out oldFirst, out oldLast);

            // Blocks are compared by their first comment. Moving within one block, or between two
            // non-comment elements where both values are null, redraws nothing. Otherwise both the
            // entered and the left block are redrawn so that CanPaintComment is evaluated again
            // for the new caret position.
            if (newFirst != oldFirst)
            {
                if (newFirst != null  && ea.Element.Document != null)
                {
                    InvalidateRange(ea.Document, newFirst, newLast);
                }

                if (oldFirst != null)
                {
                    InvalidateRange(ea.Document, oldFirst, oldLast);
                }
            }
        }

        private void InvalidateRange(Document document, Comment first, Comment last)
        {
            if (document == null || first == null || last == null)
                return;

            DevExpress.CodeRush.Core.TextDocument textDocument = document as DevExpress.CodeRush.Core.TextDocument;
            if (textDocument == null)
                return;

            DevExpress.CodeRush.StructuralParser.SourceRange range = DevExpress.CodeRush.StructuralParser.SourceRange.Union(first.Range, last.Range);

            textDocument.UpdateAdornments(range);
        }
        #endregion


        #region --------------- Event handling---------------

        private void ehDecorateLanguageElement(object sender, DecorateLanguageElementEventArgs args)
        {
            if (Options.Enabled == false)
                return;

            Comment comment = args.LanguageElement as Comment;
            if (CanPaintComment(comment) == false)
                return;

            // A new adornment is created for each decoration request.
            CommentPainterDocAdornment adornment = new CommentPainterDocAdornment(comment);
            args.AddAdornment(adornment);
        }

        /// <summary>
        /// Accepts only single-line comments whose connected block does not contain the caret.
        /// </summary>
        private bool CanPaintComment(Comment comment)
        {
            if (comment == null)
                return false;

            // The parser's single-line comment: a Comment element of the single-line kind.
            if (comment.ElementType != LanguageElementType.Comment || comment.CommentType != CommentType.SingleLine)
                return false;
            if (comment.CommentType == CommentType.XmlDoc)
                return false;

            // Skips the block holding the caret; LanguageElementActivated triggers a repaint when
            // the caret enters or leaves it.
            if (CommentBlockContainsPoint(comment, CodeRush.Caret.SourcePoint))
                return false;

            return true;
        }
        #endregion

        public Options Options
        {
            get 
            {
                // Lazy load, so the first reader, wherever it is, pulls the values from storage.
                if (_Options == null)
                    LoadOptions();
                return _Options; 
            }
        }

        private void LoadOptions()
        {
            _Options = new Options();
            _Options.Load(CommentPainterOptionsPage.Storage);
            // Keeps the toolbar button in step with every load.
            actToggleCommentPainter.ToolbarItem.ButtonIsPressed = Options.Enabled;            
        }
        private void CommentPainterPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads only when this plug-in's page is among the changed pages.
            if (ea.OptionsPages.Contains(typeof(CommentPainterOptionsPage)))
                LoadOptions();
        }

        private void actToggleCommentPainter_Execute(ExecuteEventArgs ea)
        {
            // Flips the flag and saves it, disposing the storage afterwards, then reloads the page
            // and refreshes the views and adornments so comments repaint or clear at once.
            Options.Enabled = !Options.Enabled;
            using (var storage = CommentPainterOptionsPage.Storage)
                Options.Save(storage);
            CodeRush.Options.Reload(typeof(CommentPainterOptionsPage));
            CodeRush.TextViews.Refresh();
            CodeRush.Adornments.RefreshAll();
        }

        private void actToggleCommentPainter_BeforeQueryStatus(QueryStatusEventArgs ea)
        {
            // Latches the action to the current flag so the toolbar shows it as pressed while
            // painting is on.
            ea.Action.Latched = Options.Enabled;
        }
	}
}
