/*
 * Offers a CodeRush refactoring that rewrites an if whose condition joins operands with a
 * short-circuit operator into separate if statements, and a small model of bit strings made of 0,
 * 1 and * digits. The plug-in owns one refactoring provider; its availability handler picks
 * break-apart or split mode and stores it in a field that the apply, preview and paint handlers
 * later read, so the availability check must run before those handlers. The two refactorings are
 * created lazily and kept for the plug-in's life. BitGroup keeps a value bit mask, a pattern mask
 * and a count, BitUtils converts between digits and states, and BitGroupComparer orders groups by
 * length and then by their highest differing position.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Constants;
using static DevExpress.Refactor.Core.UI;
using System.Text;

namespace Refactor_ExtraConditionals {
    /// <summary>
    /// Routes every event of the single provider to one of two refactorings, chosen by the mode
    /// recorded during the availability check.
    /// </summary>
    public class BreakApartConditionalPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
        private DevExpress.Refactor.Core.RefactoringProvider rpSplitConditional;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// True once PaintForeground is subscribed to the editor paint event, so repeated previews
        /// never add the handler twice.
        /// </summary>
        private bool                          _HandlingEditorPaint;
        /// <summary>
        /// Written only by the availability handler; None makes apply, preview and paint do
        /// nothing.
        /// </summary>
        private SplitConditionalMode          _RefactoringStructure;
        private SplitConditionalRefactoring   _SplitConditional;
        private BreakApartConditionalRefactoring _BreakApartConditional;

        public BreakApartConditionalPlugIn()
            : base() {
            InitializeComponent();
            // Must follow InitializeComponent, because the provider object is created there.
            rpSplitConditional.DisplayName = SplitConditionals.Name;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Private Code
        /// <summary>
        /// Required by the Designer
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpSplitConditional = new RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitConditional)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSplitConditional
            // 
            this.rpSplitConditional.ActionHintText = "";
            this.rpSplitConditional.AutoActivate = true;
            this.rpSplitConditional.AutoUndo = true;
            this.rpSplitConditional.Description = "Breaks \"if (E1 && E2) S1\" into \"if (E1) if (E2) S1\".";
            this.rpSplitConditional.NeedsSelection = false;
            this.rpSplitConditional.ProviderName = "Split Conditional";
            this.rpSplitConditional.Register = true;
            this.rpSplitConditional.SupportsAsyncMode = false;
            this.rpSplitConditional.LanguageSupported += new LanguageSupportedEventHandler(this.rpSplitConditional_LanguageSupported);
            this.rpSplitConditional.Apply += new ApplyRefactoringEventHandler(this.rpSplitConditional_Apply);
            this.rpSplitConditional.HidePreview += new HideRefactoringPreviewEventHandler(this.rpSplitConditional_HidePreview);
            this.rpSplitConditional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitConditional_CheckAvailability);
            this.rpSplitConditional.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpSplitConditional_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitConditional)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        bool NotAvailable(RefactoringAvailability availability) {
            return availability == RefactoringAvailability.None;
        }

        private bool TryBreakApartConditional(RefactoringContext context, out string menuText, out string hintText) {
            menuText = string.Empty;
            hintText = string.Empty;

            RefactoringAvailability availability = BreakApartConditional.CheckAvailability(context);
            if (NotAvailable(availability))
                return false;

            menuText = BreakApartConditional.Name;
            hintText = BreakApartConditional.Description;
            return true;
        }

        private bool TrySplitConditional(RefactoringContext context, out string menuText, out string hintText) {
            menuText = string.Empty;
            hintText = string.Empty;

            RefactoringAvailability availability = SplitConditional.CheckAvailability(context);
            if (NotAvailable(availability))
                return false;

            menuText = SplitConditional.Name;
            hintText = SplitConditional.Description;
            return true;
        }
        
        /// <summary>
        /// Returns false with mode None for a null context; otherwise reports the first refactoring
        /// that is available, along with its name and description.
        /// </summary>
        private bool CheckAvailability(RefactoringContext context, out SplitConditionalMode structure, out string menuText, out string hintText) {
            menuText = string.Empty;
            hintText = string.Empty;
            structure = SplitConditionalMode.None;
            if (context == null)
                return false;

            // Break-apart is tried first, so when both refactorings apply to the same if, only
            // break-apart is offered.
            if (TryBreakApartConditional(context, out menuText, out hintText)) {
                structure = SplitConditionalMode.BreakApart;
                return true;
            }

            if (TrySplitConditional(context, out menuText, out hintText)) {
                structure = SplitConditionalMode.Split;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Quits silently unless the view, document and active element are all present; the actual
        /// rewrite is delegated to the refactoring for the stored mode.
        /// </summary>
        private void ApplySplitConditional(RefactoringContext context) {
            TextView view = context.View;
            TextDocument document = context.Document;
            LanguageElement element = context.CodeActive;
            if (view == null || document == null || element == null)
                return;

            switch (_RefactoringStructure) {
                case SplitConditionalMode.BreakApart:
                    BreakApartConditional.Execute(context);
                    return;

                case SplitConditionalMode.Split:
                    SplitConditional.Execute(context);
                    return;
            }
        }

        private void PaintForeground(EditorPaintEventArgs ea) {
            switch (_RefactoringStructure) {
                case SplitConditionalMode.BreakApart:
                    BreakApartConditional.DoPaintPreview(ea);
                    return;

                case SplitConditionalMode.Split:
                    SplitConditional.DoPaintPreview(ea);
                    return;
            }
        }

        /// <summary>
        /// The chosen refactoring reports through generated whether it produced preview content;
        /// only then is the foreground painter attached.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea) {
            bool generated = false;
            switch (_RefactoringStructure) {
                case SplitConditionalMode.BreakApart:
                    BreakApartConditional.DoPrepareForPreview(ea, out generated);
                    break;
                case SplitConditionalMode.Split:
                    SplitConditional.DoPrepareForPreview(ea, out generated);
                    break;
            }
            if (generated && !_HandlingEditorPaint) {
                base.EditorPaintForeground += new EditorPaintEventHandler(PaintForeground);
                _HandlingEditorPaint = true;
            }
        }

        private void rpSplitConditional_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            // Resetting first means a failed check leaves no stale mode from an earlier caret
            // position for Apply to use.
            ea.Availability = RefactoringAvailability.None;
            _RefactoringStructure = SplitConditionalMode.None;

            RefactoringContext context = new RefactoringContext(ea);
            string menuText, hintText;
            // The out argument writes the mode straight into the field that later handlers read.
            if (!CheckAvailability(context, out _RefactoringStructure, out menuText, out hintText))
                return;

            // The refactoring's name serves as both the menu caption and the hint caption.
            ea.MenuCaption = menuText;
            ea.HintCaption = menuText;
            ea.HintText = hintText;
            ea.Availability = RefactoringAvailability.Available;
        }

        private void rpSplitConditional_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            RefactoringContext context = new RefactoringContext(ea);
            ApplySplitConditional(context);
        }

        private void rpSplitConditional_LanguageSupported(LanguageSupportedEventArgs ea) {
            // The provider supports a language when either refactoring does.
            ea.Handled = BreakApartConditional.LanguageSupported(ea.LanguageID) || SplitConditional.LanguageSupported(ea.LanguageID);
        }

        private void rpSplitConditional_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea);
        }

        private void rpSplitConditional_HidePreview(object sender, DevExpress.CodeRush.Core.HideContentPreviewEventArgs ea) {
        }

        #endregion
        #region Private Properties

        /// <summary>
        /// Created on first access and reused afterwards, so every check, preview and apply uses
        /// the same instance.
        /// </summary>
        private BreakApartConditionalRefactoring BreakApartConditional {
            get {
                if (_BreakApartConditional == null)
                    _BreakApartConditional = new BreakApartConditionalRefactoring();
                return _BreakApartConditional;
            }
        }

        private SplitConditionalRefactoring SplitConditional {
            get {
                if (_SplitConditional == null)
                    _SplitConditional = new SplitConditionalRefactoring();
                return _SplitConditional;
            }
        }
        #endregion
    }

    /// <summary>
    /// The OR-splitting variant, accepting only ifs whose body is a single jump statement and whose
    /// else is not an else-if.
    /// </summary>
    public class SplitConditionalRefactoring : BaseSplitConditionalRefactoring {
        /// <summary>
        /// Builds one if per OR operand, one after another, each with the original body. A null argument
        /// yields an empty string.
        /// </summary>
        protected override string BreakAllConditionals(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes) {
            if (activeIf == null || expressions == null || nodes == null)
                return String.Empty;

            bool                    hasElse      = activeIf.HasElseStatement;
            LanguageElement         elseClone    = hasElse ? GetElseStatementClone(activeIf) : null;
            ElementList             nestedIfList = new ElementList();
            // For example, with "if (a || b || c) return;" this loop yields "if (a) return; if (b)
            // return;", then the caret marker, then "if (c) return;".
            int                     count        = expressions.Count;
            for (int i = 0; i < count; i++) {
                If ifStatement = new If(expressions[i], nodes);
                // The caret marker goes in just before the last if, so only one marker is ever
                // added.
                if (i == count - 1)
                    AddCaretLanguageElement(nestedIfList);

                nestedIfList.AddNode(ifStatement);
            }

            // The body leaves the flow, so the else contents run once after all the ifs, where
            // every operand failed. The else's child nodes are added, not the else itself.
            if (hasElse) {
                // add the else statement at the end
                LanguageElementCollection elseNodes = new LanguageElementCollection();
                // Copies the cloned else's children into a fresh collection before appending them
                // after the ifs.
                elseNodes.AddRange(elseClone.Nodes);
                nestedIfList.AddNodes(elseNodes);
            }

            return GenerateElement(activeIf, nestedIfList);
        }

        /// <summary>
        /// Splits the condition at the caret into two parts and emits two ifs with the same body.
        /// The else follows the second if only, reached where both parts failed.
        /// </summary>
        protected override string BreakCurrentConditional(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret) {
            if (activeIf == null || expressions == null || nodes == null)
                return String.Empty;

            bool            hasElse = activeIf.HasElseStatement;
            LanguageElement elseClone = hasElse ? GetElseStatementClone(activeIf) : null;

            Expression first, second;
            // Splits the operand list at the caret into the parts before and after it, each used
            // as one condition.
            GetIfStatementExpressions(expressions, caret, out first, out second);

            ElementList splitIfList = new ElementList();
            splitIfList.AddNode(new If(first, nodes));
            // The caret marker lands between the two new ifs.
            AddCaretLanguageElement(splitIfList);
            splitIfList.AddNode(new If(second, nodes));
            if (hasElse) {
                // Unlike BreakAllConditionals, this appends the whole cloned else element and not
                // just its children.
                splitIfList.AddNode(elseClone);
            }

            return GenerateElement(activeIf, splitIfList);
        }

        private void AddCaretLanguageElement(ElementList ifStatements) {
            ifStatements.AddNode(new SnippetCodeElement(DevExpress.ZenmeRix.Constants.TextCommands.Caret));
        }

        /// <summary>
        /// A null body, an empty body or a body with more than one statement is rejected.
        /// </summary>
        private bool AreValidNodes(If activeIf) {
            //Only allow processing for return, break, continue, and throw statements.
            LanguageElementCollection nodes = GetActiveIfNodes(activeIf);
            if (nodes == null)
                return false;

            if (nodes.Count != 1)
                return false;

            LanguageElement node = nodes[0];

            if (node is Return || node is Throw || node is Continue || node is Break)
                return true;

            return false;
        }

        protected override bool IsValidConditional(If activeIf) {
            LanguageElement elseStatement = activeIf.ElseStatement;
            // An else-if chain is refused even when the body qualifies.
            if (elseStatement is ElseIf)
                return false;

            if (!AreValidNodes(activeIf))
                return false;

            return true;
        }


        /// <summary>
        /// _HasElseStatement comes from the base class and decides whether the extra sentence about
        /// duplicated blocks is added.
        /// </summary>
        public override string Description {
            get {
                string result = SplitConditionals.Description;
                if (_HasElseStatement)
                    result += " The if and else blocks are duplicated to preserve program behavior.";
                return result;
            }
        }

        /// <summary>
        /// Only conditions joined by the short-circuit OR qualify: each operand's if leaves the flow on its own.
        /// </summary>
        protected override LogicalOperator ExpectedOperator {
            get { return LogicalOperator.ConditionalOr; }
        }
    }
}

namespace Refactor_Engine {
    /// <summary>
    /// Groups of different length sort shorter first; for equal lengths, the highest index where
    /// they differ decides.
    /// </summary>
    public class BitGroupComparer : IComparer {
        #region IComparer Members
        public int Compare(object x, object y) {
            // Nulls and non-BitGroup objects fall back to the default comparer, so mixed inputs
            // still get an ordering.
            if (x == null || y == null)
                return Comparer.Default.Compare(x, y);
            if (!(x is BitGroup) || !(y is BitGroup))
                return Comparer.Default.Compare(x, y);

            BitGroup left = (BitGroup)x;
            BitGroup right = (BitGroup)y;

            if (left.Count < right.Count)
                return -1;

            if (left.Count > right.Count)
                return 1;

            // Scans from the highest index down. For example, with a left group "*0" and a right
            // group "10", index 1 differs and the left digit is a pattern, so the result is 1.
            for (int i = left.Count - 1; i >= 0; i--) {
                if (left[i] != right[i]) {
                    if (BitUtils.IsPattern(left[i]))
                        return 1;
                    else
                        return -1;
                }
            }
            return 0;
        }
        #endregion
    }

    /// <summary>
    /// A string of up to 64 digits. Position 0 of both masks holds the last character of the
    /// string, so the indexer reads the string from the right.
    /// </summary>
    public class BitGroup : ICloneable {

        /// <summary>
        /// Matches the 64 bits of the long masks.
        /// </summary>
        private const int INT_MaxCount = 64;
        private bool _WasGlued;
        private long _Bits;
        private long _Patterns;
        private byte _Count;


        /// <summary>
        /// Parses the digits through Insert; an empty or null string leaves an empty group.
        /// </summary>
        private BitGroup(string s) {
            LoadFromString(s);
        }

        public BitGroup() : this(String.Empty) {
        }

        /// <summary>
        /// Copies the masks and count as given, without checking them against each other.
        /// </summary>
        public BitGroup(long bits, long patterns, byte count) {
            _Bits = bits;
            _Patterns = patterns;
            _Count = count;
        }

        #region ICloneable Members
        object ICloneable.Clone() {
            return Clone();
        }
        #endregion

        /// <summary>
        /// Each character is inserted at the current end of the string. For "10", '1' goes to
        /// position 0; then the masks shift left and '0' fills position 0, leaving the '1' at
        /// position 1.
        /// </summary>
        private void LoadFromString(string s) {
            if (s == null || s.Length == 0)
                return;

            int count = s.Length;

            for (int i = 0; i < count; i++) {
                BitState bit = BitUtils.FromChar(s[i]);
                Insert(i, bit);
            }
        }

        /// <summary>
        /// The pattern mask is checked first, so a position set in both masks reads as Pattern.
        /// </summary>
        private BitState GetBit(byte index) {
            if (Logic.TestBit(_Patterns, index))
                return BitState.Pattern;

            if (Logic.TestBit(_Bits, index))
                return BitState.True;

            return BitState.False;
        }

        /// <summary>
        /// True and False change only the value mask, and Pattern changes only the pattern mask.
        /// </summary>
        private void SetBit(byte bit, BitState state) {
            switch (state) {
                case BitState.True:
                    _Bits = Logic.SetBit(_Bits, bit);
                    break;
                case BitState.False:
                    _Bits = Logic.ClearBit(_Bits, bit);
                    break;
                case BitState.Pattern:
                    _Patterns = Logic.SetBit(_Patterns, bit);
                    break;
            }
        }

        /// <summary>
        /// Converts a string index into a mask position: with a count of 5, string index 1 maps to
        /// position 3.
        /// </summary>
        private byte ReverseIndex(byte index) {
            return (byte)(_Count - index - 1);
        }

        /// <summary>
        /// Builds a mask of positions 0 through index, so an index of 2 gives binary 111.
        /// </summary>
        private long GetInsertMask(byte index) {
            long result = 0;
            for (byte i = 0; i <= index; i++) {
                result = Logic.SetBit(result, i);
            }
            return result;
        }

        /// <summary>
        /// Inserting at string index 0 puts the new digit in front of the string, at the mask
        /// position just above the current top.
        /// </summary>
        public void Add(BitState bit) {
            if (_Count == INT_MaxCount)
                throw new ArgumentException("Could not add bit to the bit group, because bit group is full.");

            Insert(0, bit);
        }

        public void Insert(int index, BitState bit) {
            if (_Count == INT_MaxCount)
                throw new ArgumentException("Could not insert bit to the bit group, because bit group is full.");

            // The first digit always goes to position 0.
            if (_Count == 0)
                SetBit(0, bit);
            else if (index == 0)
                SetBit(_Count, bit);
            else if (index == _Count) {
                // Appending at the end shifts both masks left and writes the new digit into the
                // freed position 0.
                _Bits <<= 1;
                _Patterns <<= 1;
                SetBit(0, bit);
            } else {

                // For example, inserting True at index 1 of "10": the real index is 0, the upper
                // part 10 shifts to 100, the lower part is 0, and setting position 1 gives 110,
                // which reads as "110".
                byte iRealIndex = ReverseIndex((byte)index);

                // Prepare upper mask
                long lInsertMask = GetInsertMask(iRealIndex);
                long lReversedInsertMask = ~lInsertMask;

                // Prepare bits
                long lUpper = _Bits & lReversedInsertMask;
                long lLower = _Bits & lInsertMask;

                //Prepare patterns
                long lPatternsUpper = _Patterns & lReversedInsertMask;
                long lPatternsLower = _Patterns & lInsertMask;

                lUpper <<= 1;
                lPatternsUpper <<= 1;

                _Bits = lUpper | lLower;
                _Patterns = lPatternsUpper | lPatternsLower;

                // The shift empties position iRealIndex + 1 in both masks, and the new digit is
                // written there.
                SetBit((byte)(iRealIndex + 1), bit);
            }
            _Count++;
        }

        public void Clear() {
            _Count = 0;
            _Bits = 0;
            _Patterns = 0;
        }

        /// <summary>
        /// The rank is the number of * digits, counted from the pattern mask.
        /// </summary>
        public int GetRank() {
            return BitUtils.Count(_Patterns, _Count, BitState.Pattern);
        }

        /// <summary>
        /// The group index equals the number of set positions in the value mask within the count.
        /// </summary>
        public int GetGroupIndex() {
            return CountTrueBits();
        }

        public int CountTrueBits() {
            return BitUtils.Count(_Bits, _Count, BitState.True);
        }

        public int CountFalseBits() {
            return BitUtils.Count(_Bits, _Count, BitState.False);
        }

        public int CountNonPatternBits() {
            // Derived as the count minus the rank, so this is the number of 0 and 1 digits.
            return Count - GetRank();
        }

        public bool IsDuplicate(BitGroup group) {
            return IsDuplicate(this, group);
        }

        /// <summary>
        /// Compares digit by digit, and a * on this side accepts any digit on the other side, but
        /// not the reverse: "1*" matches "10", while "10" does not match "1*".
        /// </summary>
        public bool Matches(BitGroup bits) {
            if (bits == null)
                return false;

            if (Count != bits.Count)
                return false;

            for (int i = 0; i < Count; i++) {
                BitState bit = this[i];
                BitState testBit = bits[i];
                if (!BitUtils.Matches(bit, testBit))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads positions from 0 upward and puts each character in front, so the highest position
        /// comes first in the string.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            for (byte i = 0; i < _Count; i++) {
                char ch = BitUtils.ToChar(GetBit(i));
                sb.Insert(0, ch);
            }

            return sb.ToString();
        }

        public bool[] ToBoolArray() {
            bool[] result = new bool[Count];
            for (int i = 0; i < Count; i++) {
                result[i] = BitUtils.ToBoolean(this[i]);
            }
            return result;
        }

        /// <summary>
        /// Returns -1 for an empty group; otherwise it sums 2^i over each True position, so "110"
        /// gives 6 and * digits add nothing.
        /// </summary>
        public long ToLong() {
            long result = -1;
            for (int i = 0; i < Count; i++) {
                if (result == -1)
                    result = 0;

                if (BitUtils.IsTrue(this[i]))
                    result += (long)Math.Pow(2, i);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the group from its string, so WasGlued starts false in the copy.
        /// </summary>
        public BitGroup Clone() {
            return new BitGroup(Value);
        }

        /// <summary>
        /// Two nulls count as duplicates; otherwise the count and both raw masks must be equal.
        /// </summary>
        public static bool IsDuplicate(BitGroup first, BitGroup second) {
            if (first == null && second == null) return true;
            if (first == null || second == null) return false;
            if (first.Count != second.Count) return false;
            return first._Bits == second._Bits && first._Patterns == second._Patterns;
        }

        public static BitGroup FromString(string s) {
            return new BitGroup(s.Trim());
        }

        /// <summary>
        /// Bit i of term becomes mask position i, so a term of 6 with a length of 3 yields "110".
        /// </summary>
        public static BitGroup FromLong(long term, long length) {
            //Convert a combination into a group of bits.
            BitGroup result = new BitGroup();

            for (int i = 0; i < length; i++) {
                BitState bit = BitState.False;
                if (Logic.TestBit(term, (byte)i))
                    bit = BitState.True;

                result.Add(bit);
            }

            return result;
        }

        public long Bits { get { return _Bits; } }
        public long Patterns { get { return _Patterns; } }

        public int Count { get { return _Count; } }

        /// <summary>
        /// The index is a mask position, counted from the string's right end, and is narrowed to a
        /// byte.
        /// </summary>
        public BitState this[int index] {
            get { return GetBit((byte)index); }
            set { SetBit((byte)index, value); }
        }

        public bool WasGlued {
            get { return _WasGlued; }
            set { _WasGlued = value; }
        }

        public string Value { get { return ToString(); } }
    }

    /// <summary>
    /// Holds only static helpers; the private constructor means no instance can be created.
    /// </summary>
    public class BitUtils {
        private const char CH_Pattern = '*';
        private const char CH_True = '1';
        private const char CH_False = '0';

        private BitUtils() {
        }

        public static char ToChar(BitState bit) {
            switch (bit) {
                case BitState.True: return CH_True;
                case BitState.False: return CH_False;
                case BitState.Pattern: return CH_Pattern;
                // Any state other than the three listed is written as '1'.
                default: return CH_True;
            }
        }

        public static bool ToBoolean(BitState bit) {
            if (IsTrue(bit))
                return true;

            return false;
        }

        /// <summary>
        /// Every character other than '0' and '*', including spaces or letters, reads as True.
        /// </summary>
        public static BitState FromChar(char ch) {
            switch (ch) {
                case CH_False: return BitState.False;
                case CH_Pattern: return BitState.Pattern;
            }
            return BitState.True;
        }

        public static int Count(string s, BitState bit) {
            int count = 0;
            for (int i = 0; i < s.Length; i++) {
                if (FromChar(s[i]) == bit)
                    count++;
            }
            return count;
        }

        public static int Count(StringBuilder s, BitState bit) {
            return Count(s.ToString(), bit);
        }

        /// <summary>
        /// Looks only at the first length positions. True and Pattern both count the set positions
        /// of the given mask, while False counts the clear ones.
        /// </summary>
        public static int Count(long bits, byte length, BitState bit) {
            int count = 0;
            for (byte i = 0; i < length; i++) {
                bool c = Logic.TestBit(bits, i);
                switch (bit) {
                    case BitState.True:
                    case BitState.Pattern:
                        count += c ? 1 : 0;
                        break;
                    case BitState.False:
                        count += c ? 0 : 1;
                        break;
                }
            }
            return count;
        }

        public static bool IsTrue(BitState bit) {
            return bit == BitState.True;
        }

        public static bool IsFalse(BitState bit) {
            return bit == BitState.False;
        }

        public static bool IsPattern(BitState bit) {
            return bit == BitState.Pattern;
        }

        /// <summary>
        /// The test is one-sided: only a pattern in the first argument accepts a different state in
        /// the second.
        /// </summary>
        public static bool Matches(BitState firstBit, BitState secondBit) {
            if (firstBit == secondBit)
                return true;

            if (IsPattern(firstBit))
                return true;

            return false;
        }
    }

}
