/*
 * Holds one assignment to the variable together with a flag that says whether a new variable may
 * start there; AssignmentQualifier builds these and sets the flag.
 */
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    public class AssignmentDescription
    {
        private LanguageElement _Assignment;
        private bool _UseAsSplitPoint;
        //---------------------------------------------
        public AssignmentDescription(LanguageElement assignment)
        {
            _Assignment = assignment;
            // Every assignment starts as a split point until the filters in AssignmentQualifier
            // recompute or clear the flag.
            _UseAsSplitPoint = true;
        }
        //---------------------------------------------
        public LanguageElement Assignment
        {
            get { return _Assignment; }
        }
        //---------------------------------------------
        public bool UseAsSplitPoint
        {
            get { return _UseAsSplitPoint; }
            set { _UseAsSplitPoint = value; }
        }
    }
}
