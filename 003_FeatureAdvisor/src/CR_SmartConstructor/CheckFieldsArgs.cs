/*
 * Holds two field lists, one for checked and one for unchecked fields. The constructor stores the
 * given list references without copying them, and either property can swap a list out later.
 */
using System.Collections;

namespace CR_SmartConstructor
{
    public class CheckFieldsArgs
    {
        private ArrayList _CheckedFields;
        private ArrayList _UncheckedFields;

        /// <summary>
        /// Neither argument is checked, so a null list is stored as null and handed back by its
        /// property.
        /// </summary>
        public CheckFieldsArgs(ArrayList checkedFields, ArrayList uncheckedFields) 
        {
            this._CheckedFields = checkedFields;
            this._UncheckedFields = uncheckedFields;
        }

        public ArrayList CheckedFields
        {
            get { return _CheckedFields;  }
            set { _CheckedFields = value;  }
        }

        public ArrayList UncheckedFields
        {
            get { return _UncheckedFields; }
            set { _UncheckedFields = value; }
        }
    }
}
