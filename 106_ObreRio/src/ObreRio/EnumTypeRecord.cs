using DevExpress.CodeRush.Core;

namespace ObreRio
{
    /// <summary>
    /// One enum type override: the value (EnumValue) that a property (PropertyName) of a type
    /// (TypeFullName) defaults to, kept in a section of its own in the options storage.
    /// </summary>
    public class EnumTypeRecord
    {
        private const string STR_TypeFullName = "TypeFullName";
        private const string STR_PropertyName = "PropertyName";
        private const string STR_EnumValue = "EnumValue";

        public string TypeFullName { get; set; }
        public string PropertyName { get; set; }
        public string EnumValue { get; set; }

        public static EnumTypeRecord FromStorage(DecoupledStorage storage, string section)
        {
            EnumTypeRecord record = new EnumTypeRecord();
            record.TypeFullName = storage.ReadString(section, STR_TypeFullName, string.Empty);
            record.PropertyName = storage.ReadString(section, STR_PropertyName, string.Empty);
            record.EnumValue = storage.ReadString(section, STR_EnumValue, string.Empty);
            return record;
        }
        public void SaveToStorage(DecoupledStorage storage, string section)
        {
            storage.WriteString(section, STR_TypeFullName, TypeFullName);
            storage.WriteString(section, STR_PropertyName, PropertyName);
            storage.WriteString(section, STR_EnumValue, EnumValue);
        }
    }
}
