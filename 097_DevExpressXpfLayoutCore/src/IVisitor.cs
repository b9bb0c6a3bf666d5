/*
 * Visitor contract and a matching delegate, each applying an action to one visited reference-type
 * element.
 */
namespace DevExpress.Xpf.Layout.Core {
    public interface IVisitor<T> where T : class {
        void Visit(T element);
    }
    public delegate void VisitDelegate<T>(T element) where T : class;
}
