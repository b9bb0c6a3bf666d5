namespace DevExpress.CodeRush.StructuralParser.Images {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Images16x16 {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Images16x16() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DevExpress.CodeRush.StructuralParser.Images.Images16x16", typeof(Images16x16).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0001 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0001", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0002 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0002", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0003 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0003", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0004 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0004", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0005 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0005", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0006 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0006", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0007 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0007", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0008 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0008", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0009 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0009", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0010 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0010", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0011 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0011", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0012 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0012", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0013 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0013", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0014 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0014", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0015 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0015", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0016 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0016", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0017 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0017", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0018 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0018", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0019 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0019", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0020 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0020", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0021 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0021", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0022 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0022", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0023 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0023", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0024 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0024", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0025 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0025", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0026 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0026", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0027 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0027", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0028 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0028", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0029 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0029", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0030 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0030", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0031 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0031", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0032 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0032", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0033 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0033", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0034 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0034", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0035 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0035", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0036 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0036", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0037 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0037", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0038 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0038", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0039 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0039", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0040 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0040", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0041 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0041", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0042 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0042", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0043 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0043", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0044 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0044", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0045 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0045", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0046 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0046", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0047 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0047", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0048 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0048", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0049 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0049", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0050 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0050", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0051 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0051", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0052 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0052", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0053 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0053", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0054 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0054", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0055 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0055", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0056 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0056", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0057 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0057", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0058 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0058", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0059 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0059", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0060 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0060", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0061 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0061", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0062 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0062", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0063 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0063", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0064 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0064", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0065 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0065", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0066 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0066", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0067 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0067", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0068 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0068", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0069 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0069", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0070 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0070", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0071 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0071", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0072 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0072", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0073 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0073", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0074 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0074", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0075 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0075", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0076 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0076", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0077 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0077", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0078 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0078", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0079 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0079", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0080 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0080", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0081 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0081", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0082 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0082", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0083 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0083", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0084 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0084", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0085 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0085", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0086 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0086", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0087 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0087", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0088 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0088", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0089 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0089", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0090 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0090", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0091 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0091", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0092 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0092", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0093 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0093", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0094 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0094", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0095 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0095", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0096 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0096", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0097 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0097", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0098 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0098", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0099 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0099", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0100 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0100", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0101 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0101", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0102 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0102", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0103 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0103", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0104 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0104", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0105 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0105", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0106 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0106", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0107 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0107", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0108 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0108", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0109 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0109", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0110 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0110", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0111 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0111", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0112 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0112", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0113 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0113", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0114 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0114", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0115 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0115", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0116 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0116", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0117 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0117", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0118 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0118", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0119 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0119", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0120 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0120", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0121 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0121", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0122 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0122", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0123 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0123", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0124 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0124", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0125 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0125", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0126 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0126", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0127 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0127", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0128 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0128", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0129 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0129", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0130 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0130", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0131 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0131", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0132 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0132", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0133 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0133", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0134 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0134", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0135 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0135", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0136 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0136", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0137 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0137", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0138 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0138", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0139 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0139", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0140 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0140", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0141 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0141", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0142 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0142", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0143 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0143", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0144 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0144", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0145 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0145", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0146 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0146", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0147 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0147", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0148 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0148", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0149 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0149", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0150 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0150", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0151 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0151", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0152 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0152", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0153 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0153", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0154 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0154", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0155 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0155", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0156 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0156", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0157 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0157", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0158 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0158", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0159 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0159", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0160 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0160", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0161 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0161", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0162 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0162", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0163 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0163", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0164 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0164", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0165 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0165", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0166 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0166", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0167 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0167", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0168 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0168", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0169 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0169", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0170 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0170", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0171 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0171", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0172 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0172", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0173 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0173", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0174 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0174", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0175 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0175", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0176 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0176", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0177 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0177", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0178 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0178", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0179 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0179", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0180 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0180", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0181 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0181", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0182 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0182", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0183 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0183", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0184 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0184", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0185 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0185", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0186 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0186", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0187 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0187", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0188 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0188", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0189 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0189", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0190 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0190", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0191 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0191", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0192 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0192", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0193 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0193", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0194 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0194", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0195 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0195", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0196 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0196", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0197 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0197", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0198 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0198", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0199 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0199", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0200 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0200", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0201 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0201", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0202 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0202", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0203 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0203", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0204 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0204", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0205 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0205", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0206 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0206", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0207 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0207", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0208 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0208", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0209 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0209", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0210 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0210", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0211 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0211", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0212 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0212", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0213 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0213", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0214 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0214", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0215 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0215", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0216 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0216", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0217 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0217", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0218 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0218", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0219 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0219", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0220 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0220", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0221 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0221", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0222 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0222", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0223 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0223", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0224 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0224", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0225 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0225", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0226 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0226", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0227 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0227", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0228 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0228", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0229 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0229", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0230 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0230", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0231 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0231", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0232 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0232", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0233 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0233", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0234 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0234", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0235 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0235", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0236 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0236", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0237 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0237", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0238 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0238", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0239 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0239", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0240 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0240", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0241 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0241", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0242 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0242", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0243 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0243", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0244 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0244", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0245 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0245", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0246 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0246", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0247 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0247", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0248 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0248", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0249 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0249", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0250 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0250", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0251 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0251", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0252 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0252", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0253 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0253", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0254 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0254", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0255 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0255", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0256 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0256", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0257 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0257", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0258 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0258", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0259 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0259", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0260 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0260", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0261 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0261", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0262 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0262", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0263 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0263", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0264 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0264", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0265 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0265", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0266 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0266", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0267 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0267", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0268 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0268", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0269 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0269", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0270 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0270", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0271 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0271", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0272 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0272", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0273 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0273", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0274 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0274", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0275 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0275", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0276 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0276", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0277 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0277", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0278 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0278", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0279 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0279", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0280 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0280", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0281 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0281", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0282 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0282", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0283 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0283", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0284 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0284", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0285 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0285", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0286 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0286", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0287 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0287", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0288 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0288", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0289 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0289", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0290 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0290", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0291 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0291", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0292 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0292", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0293 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0293", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0294 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0294", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0295 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0295", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0296 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0296", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0297 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0297", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0298 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0298", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0299 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0299", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0300 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0300", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0301 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0301", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0302 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0302", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0303 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0303", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0304 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0304", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0305 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0305", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0306 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0306", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0307 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0307", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0308 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0308", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0309 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0309", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0310 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0310", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0311 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0311", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0312 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0312", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0313 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0313", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0314 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0314", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0315 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0315", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0316 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0316", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0317 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0317", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0318 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0318", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0319 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0319", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0320 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0320", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0321 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0321", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0322 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0322", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0323 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0323", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0324 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0324", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0325 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0325", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0326 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0326", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0327 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0327", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0328 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0328", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0329 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0329", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0330 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0330", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0331 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0331", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0332 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0332", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0333 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0333", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0334 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0334", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0335 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0335", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0336 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0336", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0337 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0337", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0338 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0338", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0339 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0339", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0340 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0340", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0341 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0341", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0342 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0342", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0343 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0343", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0344 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0344", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0345 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0345", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0346 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0346", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0347 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0347", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0348 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0348", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0349 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0349", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0350 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0350", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0351 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0351", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0352 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0352", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0353 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0353", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0354 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0354", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0355 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0355", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0356 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0356", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0357 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0357", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0358 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0358", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0359 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0359", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0360 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0360", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0361 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0361", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0362 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0362", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0363 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0363", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0364 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0364", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0365 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0365", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0366 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0366", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0367 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0367", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0368 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0368", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0369 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0369", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0370 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0370", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0371 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0371", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0372 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0372", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0373 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0373", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0374 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0374", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0375 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0375", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0376 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0376", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0377 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0377", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0378 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0378", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0379 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0379", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0380 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0380", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0381 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0381", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0382 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0382", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0383 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0383", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0384 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0384", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0385 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0385", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0386 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0386", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0387 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0387", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0388 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0388", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0389 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0389", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0390 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0390", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0391 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0391", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0392 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0392", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0393 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0393", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0394 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0394", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0395 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0395", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0396 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0396", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0397 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0397", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0398 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0398", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0399 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0399", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0400 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0400", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0401 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0401", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0402 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0402", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0403 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0403", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0404 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0404", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0405 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0405", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0406 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0406", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0407 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0407", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0408 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0408", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0409 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0409", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0410 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0410", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0411 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0411", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0412 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0412", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0413 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0413", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0414 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0414", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0415 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0415", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0416 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0416", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0417 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0417", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0418 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0418", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0419 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0419", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0420 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0420", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0421 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0421", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0422 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0422", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0423 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0423", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0424 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0424", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0425 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0425", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0426 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0426", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0427 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0427", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0428 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0428", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0429 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0429", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0430 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0430", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0431 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0431", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0432 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0432", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0433 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0433", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0434 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0434", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0435 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0435", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0436 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0436", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0437 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0437", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0438 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0438", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0439 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0439", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0440 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0440", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0441 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0441", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0442 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0442", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0443 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0443", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0444 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0444", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0445 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0445", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0446 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0446", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0447 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0447", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0448 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0448", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0449 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0449", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0450 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0450", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0451 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0451", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0452 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0452", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0453 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0453", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0454 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0454", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0455 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0455", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0456 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0456", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0457 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0457", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0458 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0458", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0459 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0459", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0460 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0460", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0461 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0461", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0462 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0462", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0463 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0463", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0464 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0464", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0465 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0465", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0466 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0466", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0467 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0467", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0468 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0468", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0469 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0469", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0470 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0470", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0471 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0471", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0472 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0472", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0473 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0473", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0474 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0474", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0475 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0475", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0476 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0476", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0477 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0477", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0478 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0478", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0479 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0479", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0480 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0480", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0481 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0481", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0482 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0482", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0483 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0483", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0484 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0484", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0485 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0485", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0486 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0486", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0487 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0487", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0488 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0488", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0489 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0489", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0490 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0490", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0491 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0491", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0492 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0492", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0493 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0493", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0494 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0494", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0495 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0495", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0496 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0496", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0497 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0497", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0498 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0498", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0499 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0499", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0500 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0500", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0501 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0501", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0502 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0502", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0503 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0503", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0504 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0504", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0505 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0505", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0506 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0506", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0507 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0507", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0508 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0508", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0509 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0509", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0510 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0510", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0511 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0511", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0512 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0512", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0513 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0513", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0514 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0514", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0515 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0515", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        internal static global::System.Drawing.Bitmap img16x16_0516 {
            get {
                object obj = ResourceManager.GetObject("img16x16_0516", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
