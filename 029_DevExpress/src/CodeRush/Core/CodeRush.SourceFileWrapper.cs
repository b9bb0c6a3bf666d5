namespace DevExpress.CodeRush.Core
{
    using DevExpress.CodeRush.StructuralParser;

    /// <summary>
    /// Pairs a source file with a check-out request; the request can only be true when the file can
    /// be checked out at all.
    /// </summary>
    public class SourceFileWrapper
    {
        private SourceFile _File;
        private bool _CheckOut;
        private bool _CanBeCheckedOut;

        public SourceFileWrapper(SourceFile file, bool canBeCheckedOut)
            : this(file, true, canBeCheckedOut)
        {
        }

        public SourceFileWrapper(SourceFile file, bool checkOut, bool canBeCheckedOut)
        {
            _File = file;
            _CanBeCheckedOut = canBeCheckedOut;
            // A file that cannot be checked out never starts with a pending check-out, whatever
            // checkOut says.
            if (!canBeCheckedOut)
            {
                _CheckOut = false;
                return;
            }

            _CheckOut = checkOut;
        }

        public SourceFile File
        {
            get { return _File; }
        }
        /// <summary>
        /// Gets or sets whether the source file should be checked out.
        /// </summary>
        public bool CheckOut
        {
            get { return _CheckOut; }
            set
            {
                // Refuse to change state if the file cannot be checked out.
                if (!CanBeCheckedOut)
                    return;
                _CheckOut = value;
            }
        }
        public bool CanBeCheckedOut
        {
            get { return _CanBeCheckedOut; }
        }
    }
}
