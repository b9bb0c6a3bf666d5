using DevExpress.CodeRush.Core;

namespace Code_Declare
{
    /// <summary>
    /// Where create method stub puts the new method, read from the "General" section of the "Create Method Stub" options
    /// (the page of 162's Refactor_CreateMethodStub writes it); without storage, or without the entry, UsePicker.
    /// </summary>
    public class DeclareMethodStubOptions
    {
        const string STR_General = "General";
        const string STR_MethodPosition = "MethodPosition";

        public DeclareMethodStubOptions()
        {
            MethodPosition = MemberPosition.UsePicker;
        }

        public static DeclareMethodStubOptions LoadFrom(DecoupledStorage storage)
        {
            DeclareMethodStubOptions options = new DeclareMethodStubOptions();
            if (storage != null)
                options.MethodPosition = (MemberPosition)storage.ReadEnum(STR_General, STR_MethodPosition, typeof(MemberPosition), MemberPosition.UsePicker);
            return options;
        }

        public MemberPosition MethodPosition { get; set; }
    }
}
