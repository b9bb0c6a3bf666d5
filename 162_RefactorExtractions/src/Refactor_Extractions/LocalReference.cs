/*
 * Records one occurrence of a local's name as a range of a text buffer. It links back to the
 * LocalDeclaration it belongs to and to the syntax element at that spot. LocalDeclaration reads
 * IsModified in its modification queries and reads the element's parent in its assignment lookups.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Extractions
{
    public class LocalReference : CodeRange
    {
        #region Members
        LocalDeclaration _Declaration;
        TypeDeclaration _DeclarationParentType;
        bool _IsModified;
        LanguageElement _Element;
        #endregion // Members
        #region Constructors
        /// <summary>
        /// Starts unmodified, with no declaration, parent type or element.
        /// </summary>
        public LocalReference(SmartTextBuffer buffer, SourceRange range, string name)
            : base(buffer, range)
        {
            _Name = name;
            _IsModified = false;
        }
        #endregion // Constructors
        #region Properties
        #region Type
        /// <summary>
        /// Empty until Declaration is set; after that it is the declaration's type text.
        /// </summary>
        public string Type
        {
            get
            {
                if (Declaration == null)
                    return string.Empty;
                return Declaration.Type;
            }
        }
        #endregion
        #region IsModified
        /// <summary>
        /// Stays false unless a caller sets it; the setter ignores a value equal to the current
        /// one.
        /// </summary>
        public bool IsModified
        {
            get { return _IsModified; }
            set
            {
                if (_IsModified == value)
                    return;

                _IsModified = value;
            }
        }
        #endregion
        #region Declaration
        public LocalDeclaration Declaration
        {
            get { return _Declaration; }
            set
            {
                if (_Declaration == value)
                    return;

                _Declaration = value;
            }
        }
        #endregion
        #region DeclarationParentType
        public TypeDeclaration DeclarationParentType
        {
            get { return _DeclarationParentType; }
            set
            {
                if (_DeclarationParentType == value)
                    return;

                _DeclarationParentType = value;
            }
        }
        #endregion
        #region Element
        /// <summary>
        /// LocalDeclaration's assignment lookups read this element's parent, so it must be set
        /// before those run.
        /// </summary>
        public LanguageElement Element
        {
            get { return _Element; }
            set
            {
                if (_Element == value)
                    return;

                _Element = value;
            }
        }
        #endregion
        #endregion // Properties
    }
}
