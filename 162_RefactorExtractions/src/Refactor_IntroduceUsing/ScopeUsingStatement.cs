/*
 * Holds one using-statement declaration's span as an inclusive range of body node indices,
 * together with the declaration's position and a flag for whether no other span's endpoint falls
 * inside it. SplitUsingStatementPlugIn creates one of these per declaration, widens the ranges and
 * reads the flag.
 */
namespace Refactor_IntroduceUsing
{
    class ScopeUsingStatement
    {
        private int _FirstNodeNumber;
        private int _LastNodeNumber;
        private int _IndexStatement;
        private bool _IsSingle;


        public int FirstNodeNumber
        {
            get { return _FirstNodeNumber; }
            set { _FirstNodeNumber = value; }
        }

        public int LastNodeNumber
        {
            get { return _LastNodeNumber; }
            set { _LastNodeNumber = value; }
        }

        public int IndexStatement
        {
            get { return _IndexStatement; }
            set { _IndexStatement = value; }
        }

        public bool IsSingle
        {
            get { return _IsSingle; }
            set { _IsSingle = value; }
        }

        public ScopeUsingStatement()
        {
            _FirstNodeNumber = 0;
            _LastNodeNumber = 0;
            _IndexStatement = 0;
            _IsSingle = false;
        }

        /// <summary>
        /// Both bounds are inclusive, so 2..2 contains only node 2, and a freshly constructed
        /// instance contains node 0.
        /// </summary>
        public bool Contains(int nodeNumber)
        {
            return nodeNumber >= _FirstNodeNumber && nodeNumber <= _LastNodeNumber;
        }
    }
}
