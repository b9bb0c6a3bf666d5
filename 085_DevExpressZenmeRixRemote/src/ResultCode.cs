namespace DevExpress.ZenmeRix.Remote {
    /// <summary>
    /// Sent between processes as ints, so existing numbers must never be reordered or reused.
    /// </summary>
    public enum ResultCode {
        Success = 0,
        ReflectorNotRunning = 1,
        AssemblyNotFound = 2,
        CouldNotGetLanguageWriter = 3,
        DeclarationNotFound = 4,
        MethodDecompileFailed = 5,
        PropertyDecompileFailed = 6,
        EventDecompileFailed = 7,
        FieldDecompileFailed = 8,
        ICodeDecompilerIsNotInitialized = 9,
        MemberSignatureIsNull = 10,
        OtherError = 11
    }
}
