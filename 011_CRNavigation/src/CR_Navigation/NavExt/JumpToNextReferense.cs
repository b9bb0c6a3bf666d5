/*
 * Two helpers that hand the move to the IDE commands for the next and previous reference instead
 * of computing a target list of their own. Both are valid only when the caret context satisfies
 * all four system contexts at once. Both report a first target as always available, so
 * availability rests on the context check alone.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace CR_Navigation.NavExt
{
    public class JumpToNextReferenseNavHelper : NavigationHelperBase
    {
        public JumpToNextReferenseNavHelper(IElement start)
            : base(start)
        {
        }
        /// <summary>
        /// Names the IDE command for this jump; this class builds no element list of its own.
        /// </summary>
        public override string ExecCommand {
            get { return "ReferenceNext"; }
        }
        protected override bool CheckStartElementValidation() {
            // All four contexts must return Satisfied; any other ContextResult from any one of
            // them makes the start invalid.
            return CodeRush.Context.Satisfied( "System\\In Linked Identifier" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied &&
                   CodeRush.Context.Satisfied( "System\\In Nav Field" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied &&
                   CodeRush.Context.Satisfied( "System\\In Nav Link" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied &&
                   CodeRush.Context.Satisfied( "System\\In TextField" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied;
        }
        protected override bool CheckFirstNavigableElement() {
            return true;
        }
        public override bool DropsMarker {
            get { return false; }
        }
    }
    public class JumpToPrevReferenseNavHelper : NavigationHelperBase
    {
        public JumpToPrevReferenseNavHelper(IElement start)
            : base(start)
        {
        }
        /// <summary>
        /// Mirror of the next-reference helper; only the command name differs.
        /// </summary>
        public override string ExecCommand {
            get { return "ReferencePrevious"; }
        }
        protected override bool CheckStartElementValidation() {
            return CodeRush.Context.Satisfied( "System\\In Linked Identifier" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied &&
                   CodeRush.Context.Satisfied( "System\\In Nav Field" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied &&
                   CodeRush.Context.Satisfied( "System\\In Nav Link" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied &&
                   CodeRush.Context.Satisfied( "System\\In TextField" ) == DevExpress.CodeRush.Core.ContextResult.Satisfied;
        }
        protected override bool CheckFirstNavigableElement() {
            return true;
        }
        public override bool DropsMarker {
            get { return false; }
        }
    }
}
