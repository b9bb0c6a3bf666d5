/*
 * Holds the setting for where a newly declared type is placed, with its default and its
 * persistence in DecoupledStorage under the "General" section and "NewTypePosition" key.
 */
using DevExpress.CodeRush.Core;

namespace Code_Declare
{
    public class TypeDeclarationOptions
    {
        private const string STR_General = "General";
        private const string STR_NewTypePosition = "NewTypePosition";

        private const NewTypePosition DEFAULT_NewTypePosition = NewTypePosition.SeparateFile;

        private NewTypePosition _NewTypePosition;
        public static TypeDeclarationOptions GetDefaults()
        {
            return new TypeDeclarationOptions
                       {
                           NewTypePosition = DEFAULT_NewTypePosition
                       };
        }

        public void Load(DecoupledStorage storage)
        {
            // Passes the same default that GetDefaults uses, SeparateFile.
            NewTypePosition = storage.ReadEnum(STR_General, STR_NewTypePosition, DEFAULT_NewTypePosition);
        }

        public void Save(DecoupledStorage storage)
        {
            // Written under the same section and key that Load reads, so the saved value is read
            // back on the next Load.
            storage.WriteEnum(STR_General, STR_NewTypePosition, NewTypePosition);
        }

        public NewTypePosition NewTypePosition
        {
            get { return _NewTypePosition; }
            set { _NewTypePosition = value; }
        }
    }
}
