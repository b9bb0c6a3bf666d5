namespace DevExpress.CodeRush.Core {
    public partial class ReverseSourceRangeSorter : System.Collections.IComparer {
    }
}
