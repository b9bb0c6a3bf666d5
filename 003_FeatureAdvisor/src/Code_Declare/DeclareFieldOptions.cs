/*
 * Keeps one setting, the position where declared fields are inserted, and copies it to and from a
 * DecoupledStorage. Load and Save use the same "General" section and "InsertionPosition" key, so a
 * saved value reads back, and Alphabetically is the value whenever nothing is loaded.
 */
using DevExpress.CodeRush.Core;

namespace Code_Declare
{
    public class DeclareFieldOptions
    {
        const string STR_InsertionPosition = "InsertionPosition";
        const string STR_General = "General";
        const DeclareFieldPosition DEFAULT_InsertionPosition = DeclareFieldPosition.Alphabetically;

        public DeclareFieldOptions()
        {
            InsertionPosition = DeclareFieldPosition.Alphabetically;
        }

        public void Load(DecoupledStorage storage)
        {
            // Without storage the value is reset to Alphabetically.
            if (storage == null)
            {
                InsertionPosition = DEFAULT_InsertionPosition;
                return;
            }

            // The last argument is the fallback value when nothing is stored under this key.
            InsertionPosition = (DeclareFieldPosition)storage.ReadEnum(STR_General, STR_InsertionPosition, typeof(DeclareFieldPosition), DeclareFieldPosition.Alphabetically);
        }

        public void Save(DecoupledStorage storage)
        {
            // With no storage, nothing is written and the property keeps its value.
            if (storage == null)
                return;

            storage.WriteEnum(STR_General, STR_InsertionPosition, InsertionPosition);
        }

        public DeclareFieldPosition InsertionPosition { get; set; }
    }
}
