/*
 * Takes a parsed member's name and type once, when it is built, and keeps a flag that starts as
 * true and can be turned off. DisplayText joins the type and the name for display.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_SmartConstructor
{
    public class FieldDescription
    {
        private string _FieldName;
        private string _FieldType;
        private bool _UseField;

        /// <summary>
        /// Name and type are read only here, so later changes to the member do not show up in this
        /// object.
        /// </summary>
        public FieldDescription(Member field) 
        {
            _FieldName = field.Name;
            _FieldType = field.MemberType;
            _UseField = true;
        }

        public string FieldName
        {
            get { return _FieldName; }
        }

        public string FieldType
        {
            get { return _FieldType; }
        }

        public bool UseField
        {
            get { return _UseField; }
            set 
            {
                // Setting the value it already holds returns early and changes nothing.
                if (_UseField == value) return;
                _UseField = value;
            }
        }

        public string DisplayText
        {
            get 
            {
                // For a member of type int named count, this gives "int count".
                return FieldType + " " + FieldName;
            }
        }
    }
}
