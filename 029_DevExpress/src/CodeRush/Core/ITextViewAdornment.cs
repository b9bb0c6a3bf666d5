/*
 * An adornment that Add attaches to a TextView; Remove takes no view.
 */
namespace DevExpress.CodeRush.Core {
  public interface ITextViewAdornment {
    void Add(TextView textView);
    void Remove();
  }
}
