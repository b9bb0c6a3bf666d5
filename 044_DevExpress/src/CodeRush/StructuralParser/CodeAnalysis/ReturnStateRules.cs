/*
 * Combines ReturnState values for code with two parts: Sequence for two parts that run one after
 * the other, Parallel for two alternative branches. In Sequence, a definite return in either part
 * is definite, and a possible return otherwise stays possible. In Parallel, the result is Returned
 * only when both branches return and None only when neither can. Every mix of the two gives
 * PossiblyReturned. The class has only static members and a private constructor, so it is never
 * instantiated.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
    public class ReturnStateRules {
        private ReturnStateRules() {
        }
        /// <summary>
        /// For example, Sequence(PossiblyReturned, Returned) is Returned, because the second part
        /// always returns once it is reached.
        /// </summary>
        public static ReturnState Sequence(ReturnState first, ReturnState second) {
            if(first == ReturnState.None && second == ReturnState.None)
                return ReturnState.None;
            if(first == ReturnState.None && second == ReturnState.PossiblyReturned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.None && second == ReturnState.Returned)
                return ReturnState.Returned;
            if(first == ReturnState.PossiblyReturned && second == ReturnState.None)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.PossiblyReturned && second == ReturnState.PossiblyReturned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.PossiblyReturned && second == ReturnState.Returned)
                return ReturnState.Returned;
            // A definite return in the first part wins whatever follows.
            if(first == ReturnState.Returned)
                return ReturnState.Returned;
            return ReturnState.None;
        }
        /// <summary>
        /// For example, Parallel(Returned, None) is PossiblyReturned, because only one branch
        /// returns.
        /// </summary>
        public static ReturnState Parallel(ReturnState first, ReturnState second) {
            if(first == ReturnState.None && second == ReturnState.None)
                return ReturnState.None;
            if(first == ReturnState.None && second == ReturnState.PossiblyReturned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.None && second == ReturnState.Returned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.PossiblyReturned && second == ReturnState.None)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.PossiblyReturned && second == ReturnState.PossiblyReturned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.PossiblyReturned && second == ReturnState.Returned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.Returned && second == ReturnState.None)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.Returned && second == ReturnState.PossiblyReturned)
                return ReturnState.PossiblyReturned;
            if(first == ReturnState.Returned && second == ReturnState.Returned)
                return ReturnState.Returned;
            return ReturnState.None;
        }
    }
}
