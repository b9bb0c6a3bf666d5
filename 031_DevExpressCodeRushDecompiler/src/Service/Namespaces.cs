// The decompiler service names these namespaces in its usings; none of their types is used by the files in the build.
namespace DevExpress.CodeRush.Platform.Logging { }
namespace DevExpress.CodeRush.Platform.Services { }
namespace DevExpress.CodeRush.Wpf.Services { }
namespace DevExpress.CodeRush.Wpf.Win.Watermark { }
