/*
 * Supplies user-facing text through static read-only properties that each fill a private static
 * field on first read and return that cached string afterwards. Most fetch their text from
 * Loc.GetString with a numeric id and an English default, while Refactoring, Get, Extracted and
 * Operator assign a fixed literal instead. Nothing clears the fields, so each property keeps its
 * first value for as long as the type stays loaded.
 */
using DevExpress.ZenmeRix.Localization;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Sealed with only a private constructor and static members, so it serves purely as a holder
    /// for the text properties.
    /// </summary>
    public sealed class SharedText
    {
        private SharedText() { }
        /// <summary>
        /// A null field means not yet loaded; the getter treats null as the signal to fetch, and
        /// nothing in this class sets a field back to null.
        /// </summary>
        static string _ReplaceCall;
        public static string ReplaceCall
        {
            get
            {
                // If Loc.GetString returned null, the field would stay null, so the lookup would
                // repeat on every read and null would be returned each time.
                if (_ReplaceCall == null)
                    _ReplaceCall = Loc.GetString(170, "Replace Call");
                return _ReplaceCall;
            }
        }

        static string _ReplaceExpressions;
        public static string ReplaceExpressions
        {
            get
            {
                if (_ReplaceExpressions == null)
                    _ReplaceExpressions = Loc.GetString(171, "Replace Expressions");
                return _ReplaceExpressions;
            }
        }

        static string _ReplaceReferences;
        public static string ReplaceReferences
        {
            get
            {
                if (_ReplaceReferences == null)
                    _ReplaceReferences = Loc.GetString(172, "Replace References");
                return _ReplaceReferences;
            }
        }

        static string _ReplaceAssignments;
        public static string ReplaceAssignments
        {
            get
            {
                if (_ReplaceAssignments == null)
                    _ReplaceAssignments = Loc.GetString(173, "Replace Assignments");
                return _ReplaceAssignments;
            }
        }

        static string _Refactoring;
        public static string Refactoring
        {
            get
            {
                // A literal rather than a Loc.GetString lookup, so this text is the same whatever
                // culture is in effect.
                if (_Refactoring == null)
                    _Refactoring = "Refactoring";
                return _Refactoring;
            }
        }


        static string _CommitChanges;
        public static string CommitChanges
        {
            get
            {
                if (_CommitChanges == null)
                    _CommitChanges = Loc.GetString(175, "<b>Commit</b> changes.");
                return _CommitChanges;
            }
        }

        static string _CancelChanges;
        public static string CancelChanges
        {
            get
            {
                if (_CancelChanges == null)
                    _CancelChanges = Loc.GetString(176, "<b>Cancel</b> changes.");
                return _CancelChanges;
            }
        }

        static string _CancelThisRefactoring;
        public static string CancelThisRefactoring
        {
            get
            {
                if (_CancelThisRefactoring == null)
                    _CancelThisRefactoring = Loc.GetString(177, "<b>Cancel</b> this refactoring.");
                return _CancelThisRefactoring;
            }
        }

        static string _MoveTargetPickerUp;
        public static string MoveTargetPickerUp
        {
            get
            {
                if (_MoveTargetPickerUp == null)
                    _MoveTargetPickerUp = Loc.GetString(178, "Move the target picker <b>up</b>.");
                return _MoveTargetPickerUp;
            }
        }

        static string _MoveTargetPickerDown;
        public static string MoveTargetPickerDown
        {
            get
            {
                if (_MoveTargetPickerDown == null)
                    _MoveTargetPickerDown = Loc.GetString(179, "Move the target picker <b>down</b>.");
                return _MoveTargetPickerDown;
            }
        }

        static string _SelectNextParameter;
        public static string SelectNextParameter
        {
            get
            {
                // The next and previous parameter texts are cached separately, so reading one does
                // not load the other.
                if (_SelectNextParameter == null)
                    _SelectNextParameter = Loc.GetString(180, "Select the <b>next</b> parameter.");
                return _SelectNextParameter;
            }
        }

        static string _SelectPreviousParameter;
        public static string SelectPreviousParameter
        {
            get
            {
                if (_SelectPreviousParameter == null)
                    _SelectPreviousParameter = Loc.GetString(181, "Select the <b>previous</b> parameter.");
                return _SelectPreviousParameter;
            }
        }

        static string _Get;
        public static string Get
        {
            get
            {
                // Get, Extracted and Operator are plain literals like Refactoring and do not pass
                // through Loc.GetString.
                if (_Get == null)
                    _Get = "Get";
                return _Get;
            }
        }
        
        static string _Extracted;
        public static string Extracted
        {
            get
            {
                if (_Extracted == null)
                    _Extracted = "Extracted";
                return _Extracted;
            }
        }
        static string _Operator;
        public static string Operator
        {
            get
            {
                if (_Operator == null)
                    _Operator = "Operator";
                return _Operator;
            }
        }

    }
}
