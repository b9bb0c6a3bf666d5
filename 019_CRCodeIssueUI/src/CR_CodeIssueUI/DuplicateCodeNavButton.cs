/*
 * Creates the small Previous, See all and Next buttons that a message hint uses to move between
 * the blocks of a duplicate-code cluster. The factory lays the three buttons out in a row inside
 * the parent hint and wires their clicks. Previous and Next look up the neighbouring block in the
 * issue's cluster, wrapping at either end, and navigate to it, while See all opens a tool window
 * for the issue. Each button remembers which kind it is and where it was last pressed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using Images = DevExpress.CodeRush.StructuralParser.SharedImages;

namespace CR_CodeIssueUI {
    class DuplicateCodeNavButton : SimpleButton {
        public const int DefaultSize = 16;
        const string STR_PREVIOUS = "Previous duplicate block";
        const string STR_SEEALL = "See all duplicates";
        const string STR_NEXT = "Next duplicate block";
        /// <summary>
        /// Fixed at construction; it selects the image, the tooltip and the position multiplier.
        /// </summary>
        readonly DuplicateCodeNavButtonType _ButtonType;
        Point _MouseDownLocation;

        /// <summary>
        /// nameIndex only makes the control name unique; for example, 3 gives "btnDupCodeNav3".
        /// </summary>
        public DuplicateCodeNavButton(DuplicateCodeNavButtonType type, int nameIndex) {
            _ButtonType = type;
            SetDefaultProperties();
            SetSpecificProperties(type, nameIndex);
        }

        /// <summary>
        /// Appearance shared by all three kinds: a flat, white 16x16 button that takes no focus and
        /// stays out of the tab order.
        /// </summary>
        void SetDefaultProperties() {
            AllowFocus = false;
            Appearance.BackColor = Color.FromArgb(255, 255, 255);
            Appearance.Options.UseBackColor = true;
            BackgroundImageLayout = ImageLayout.None;
            ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            ImageLocation = ImageLocation.MiddleCenter;
            LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
            Size = new Size(DefaultSize, DefaultSize);
            TabIndex = 666;
            TabStop = false;
        }

        void SetSpecificProperties(DuplicateCodeNavButtonType type, int nameIndex) {
            Name = "btnDupCodeNav" + nameIndex;
            Image = GetImage(type);
            ToolTip = GetToolTip(type);
        }

        /// <summary>
        /// An unknown button type gets no image here and an empty tooltip in GetToolTip.
        /// </summary>
        Image GetImage(DuplicateCodeNavButtonType type) {
            switch (type) {
                case DuplicateCodeNavButtonType.Next:
                    return Images.Images16x16.Images[28];
                case DuplicateCodeNavButtonType.Previous:
                    return Images.Images16x16.Images[29];
                case DuplicateCodeNavButtonType.SeeAll:
                    return Images.Images16x16.Images[30];
                default:
                    return null;
            }
        }

        string GetToolTip(DuplicateCodeNavButtonType type) {
            switch (type) {
                case DuplicateCodeNavButtonType.Next:
                    return STR_NEXT;
                case DuplicateCodeNavButtonType.Previous:
                    return STR_PREVIOUS;
                case DuplicateCodeNavButtonType.SeeAll:
                    return STR_SEEALL;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The press point, in button coordinates, is stored before the base handler runs, so any
        /// MouseDown handler already sees the new value.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            _MouseDownLocation = e.Location;
            base.OnMouseDown(e);
        }

        public Point MouseDownLocation {
            get { return _MouseDownLocation; }
        }

        public DuplicateCodeNavButtonType ButtonType {
            get { return _ButtonType; }
        }

        /// <summary>
        /// Maps Previous, See all and Next to 3, 2 and 1, the reverse of their left-to-right order
        /// in AddButtons, and any other type to 0.
        /// </summary>
        internal int GetMiltiplierPosition() {
            switch (ButtonType) {
                case DuplicateCodeNavButtonType.Previous:
                    return 3;
                case DuplicateCodeNavButtonType.SeeAll:
                    return 2;
                case DuplicateCodeNavButtonType.Next:
                    return 1;
                default:
                    return 0;
            }
        }
    }

    class DuplicateCodeNavButtonFactory {
        public const int NEXTBUTTON_OFFSET = 5;

        /// <summary>
        /// Same as the overload below, but the parent hint stays open on click.
        /// </summary>
        public static int AddButtons(MessageHintBase parentHint, CodeIssue issue, Point location, ref int nameIndex) {
            return AddButtons(parentHint, issue, location, ref nameIndex, false);
        }

        /// <summary>
        /// nameIndex is advanced three times so buttons added later keep unique names. With
        /// 16-pixel buttons and a 5-pixel gap, Previous sits at location.X, See all at +21 and Next
        /// at +42, so the returned right edge is location.X + 58 in the parent's coordinates.
        /// </summary>
        public static int AddButtons(MessageHintBase parentHint, CodeIssue issue, Point location, ref int nameIndex, bool closeParentHintOnClick) {
            Point location2Show = location;
            DuplicateCodeNavButton btnPreviousDupBlock = new DuplicateCodeNavButton(DuplicateCodeNavButtonType.Previous, nameIndex++) { Location = location2Show };
            // Each handler first closes the parent hint when asked to, then acts on the issue
            // captured by the closure.
            btnPreviousDupBlock.Click += (sender, e) => {
                if (closeParentHintOnClick)
                    parentHint.Close();
                NavigateNextBlock(issue, btnPreviousDupBlock, Direction.Prev);
            };

            DuplicateCodeNavButton btnSeeAll = new DuplicateCodeNavButton(DuplicateCodeNavButtonType.SeeAll, nameIndex++);
            location2Show.Offset(NEXTBUTTON_OFFSET + btnPreviousDupBlock.Width, 0);
            btnSeeAll.Location = location2Show;
            btnSeeAll.Click += (sender, e) => {
                if (closeParentHintOnClick)
                    parentHint.Close();
                // The tool window is shown and then given the issue as its argument under the same
                // identifier, after which the code fix hint is closed.
                CodeRush.ToolWindows.Show(new System.Guid("0508d38d-1e10-481a-8c27-bce65c12263f"));
                CodeRush.ToolWindows.ProcessArgs(new ToolWindowArgs(issue), new System.Guid("0508d38d-1e10-481a-8c27-bce65c12263f"));
                CodeFixHintManager.Instance.CloseHint();
            };

            DuplicateCodeNavButton btnNextDupBlock = new DuplicateCodeNavButton(DuplicateCodeNavButtonType.Next, nameIndex++);
            location2Show.Offset(NEXTBUTTON_OFFSET + btnNextDupBlock.Width, 0);
            btnNextDupBlock.Location = location2Show;
            btnNextDupBlock.Click += (sender, e) => {
                if (closeParentHintOnClick)
                    parentHint.Close();
                NavigateNextBlock(issue, btnNextDupBlock, Direction.Next);
            };


            // The buttons are added to the parent only after all three have been positioned.
            parentHint.Controls.Add(btnPreviousDupBlock);
            parentHint.Controls.Add(btnSeeAll);
            parentHint.Controls.Add(btnNextDupBlock);
            return btnNextDupBlock.Right;
        }

        /// <summary>
        /// Nothing happens when no neighbouring block is found. Otherwise it navigates to the
        /// block's start and asks for the cursor on the right side of the target button for Next
        /// and on the left side for Previous.
        /// </summary>
        private static void NavigateNextBlock(CodeIssue issue, DuplicateCodeNavButton button, Direction direction) {
            string filePath;
            SourceRange range;
            GetNextOrPreviousBlockArgs(issue, direction, out filePath, out range);
            if (string.IsNullOrEmpty(filePath) || range.IsEmpty)
                return;
            var btnPosition = (direction == Direction.Next)
                                  ? DevExpress.CodeRush.Core.TargetButtonMouseCursorPosition.Right
                                  : DevExpress.CodeRush.Core.TargetButtonMouseCursorPosition.Left;
            CodeFixHintManager.Instance.NavigateToIssue(filePath, range.Start, issue, true, btnPosition);
        }

        /// <summary>
        /// Both outputs start empty, so every early return means no target. The issue's Data must
        /// be a duplicate cluster, and the current block is the first one whose range equals the
        /// issue's range.
        /// </summary>
        private static void GetNextOrPreviousBlockArgs(CodeIssue issue, Direction args, out string filePath, out SourceRange range) {
            filePath = string.Empty;
            range = SourceRange.Empty;
            if (issue == null)
                return;
            var dupClusterIssue = issue.Data as DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeCluster;
            if (dupClusterIssue == null)
                return;
            // Copying the duplicates into a list gives the index access that the wrap-around step
            // needs.
            List<DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeItem> blocks = new List<DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeItem>(dupClusterIssue.Duplicates);
            DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeItem currentBlock = null;
            foreach (var block in blocks) {
                if (block.Range == issue.Range) {
                    currentBlock = block;
                    break;
                }
            }
            if (currentBlock == null)
                return;
            int cIndex = blocks.IndexOf(currentBlock);
            if (cIndex < 0)
                return;
            // Indexes wrap around: with 3 blocks, Previous from index 0 gives -1, which becomes 2,
            // and Next from 2 gives 3, which becomes 0; with a single block, both directions
            // return that same block.
            cIndex = (args == Direction.Next) ? cIndex + 1 : cIndex - 1;
            if (cIndex < 0)
                cIndex = blocks.Count - 1;
            else if (cIndex >= blocks.Count)
                cIndex = 0;

            // A null entry in the cluster leaves both outputs empty.
            var nextBlock = blocks[cIndex];
            if (nextBlock == null)
                return;
            filePath = nextBlock.FilePath;
            range = nextBlock.Range;
        }

        enum Direction {
            Next,
            Prev
        }
    }
}
