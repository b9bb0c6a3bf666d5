/*
 * Builds a preview of the difference between two Roslyn solutions. It pairs up text changes for
 * each changed document, then calls a preview factory through reflection to get a native diff view
 * of the first changed document. Both results go into a view model that is bound to a WPF view,
 * which is created on the synchronization context captured at construction. Extension methods
 * convert between editor spans and Roslyn text spans.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text.Differencing;

namespace DevExpress.CodeRush.VisualStudio {
  using DevExpress.CodeAnalysis;
  using System.ComponentModel.Design;
  using System.Threading;
  using Microsoft.VisualStudio.Text.Editor;

  public class PreviewOperationService : IPreviewOperationService {
    /// <summary>
    /// Captured when the object is constructed. The awaits use ConfigureAwait(false) and may resume
    /// on another thread, so the view is created back on this context.
    /// </summary>
    private SynchronizationContext context;

    private dynamic PreviewFactoryService { get; set; }

    private PreviewOperationService() {
      this.context = SynchronizationContext.Current;
    }

    /// <summary>
    /// Loops over each changed document in each changed project. It diffs the document in both
    /// directions and pairs the two change lists by position, so Zip keeps only as many pairs as
    /// the shorter list has.
    /// </summary>
    private async Task<IEnumerable<PreviewTextChange>> GetTextChanges(Solution oldSolution, Solution newSolution) {
      var changes = newSolution.GetChanges(oldSolution).GetProjectChanges();
      var textChanges = new List<PreviewTextChange>();

      foreach(var change in changes) {
        foreach(var docId in change.GetChangedDocuments()) {
          var oldRoot = change.OldProject.GetDocument(docId);
          var newRoot = change.NewProject.GetDocument(docId);

          var oldTextChange = await newRoot.GetTextChangesAsync(oldRoot).ConfigureAwait(false);
          var newTextChange = await oldRoot.GetTextChangesAsync(newRoot).ConfigureAwait(false);

          foreach(var item in oldTextChange.Zip(newTextChange, (o, n) => new PreviewTextChange(oldRoot, newRoot, o, n))) {
            textChanges.Add(item);
          }
        }
      }

      return textChanges;
    }

    public async Task<object> GetViewAsync(Solution oldSolution, Solution newSolution, CancellationToken cancellationToken) {
      var textChanges = await GetTextChanges(oldSolution, newSolution).ConfigureAwait(false);

      // GetType on the dynamic object returns its runtime type, and the cast lets the reflection
      // calls below be statically typed.
      var type = PreviewFactoryService.GetType() as Type;
      // When the solutions have no changed documents there is no native view; only the first
      // change's documents are previewed.
      var change = textChanges.FirstOrDefault();

      // Finds the method by name and exact parameter types. GetMethod returns null when no
      // overload matches.
      var method = type.GetMethod("CreateChangedDocumentPreviewViewAsync",
        new [] { typeof(Document), typeof(Document), typeof(CancellationToken) });

      // This stays null when there are no text changes, so the view model gets no native view.
      dynamic previewView = null;
      if(change != null)
        previewView = await method.Invoke(PreviewFactoryService,
          new object[] { change.OldDocument, change.NewDocument, cancellationToken }).ConfigureAwait(false);

      PreviewOperationView view = null;
      // Send runs the delegate synchronously, so view is assigned before it is returned.
      this.context.Send(s => {
        var vm = new PreviewOperationViewModel() {
          TextChanges = textChanges,
          NativeView = previewView,
        };
        view = new PreviewOperationView() { DataContext = vm };
      }, null);

      return view;
    }
  }

  public class PreviewOperationViewModel : CodeRush.Platform.NotifyPropertyChanged {
    public IEnumerable<PreviewTextChange> TextChanges {
      get { return this.GetProperty(() => TextChanges); }
      set { this.SetProperty(() => TextChanges, value); }
    }

    public object NativeView {
      get { return this.GetProperty(() => NativeView); }
      set { this.SetProperty(() => NativeView, value); }
    }
  }

  public class PreviewTextChange {
    public Document OldDocument { get; }
    public Document NewDocument { get; }
    public TextChange Old { get; }
    public TextChange New { get; }

    /// <summary>
    /// The @ prefix allows the C# keyword new to be used as a parameter name.
    /// </summary>
    public PreviewTextChange(Document oldDocument, Document newDocument, TextChange old, TextChange @new) {
      this.OldDocument = oldDocument;
      this.NewDocument = newDocument;
      this.Old = old;
      this.New = @new;
    }
  }

  public static class SpanExt {
    /// <summary>
    /// Both span types are start plus length, so the conversion copies the two values unchanged.
    /// </summary>
    public static TextSpan ToTextSpan(this Microsoft.VisualStudio.Text.Span span) => new TextSpan(span.Start, span.Length);
    public static Microsoft.VisualStudio.Text.Span ToSpan(this TextSpan textSpan) => new Microsoft.VisualStudio.Text.Span(textSpan.Start, textSpan.Length);
    /// <summary>
    /// Only the span's position is kept and its snapshot is dropped.
    /// </summary>
    public static TextSpan ToTextSpan(this Microsoft.VisualStudio.Text.SnapshotSpan snapshotSpan) => snapshotSpan.Span.ToTextSpan();
    /// <summary>
    /// Converted lazily, one span at a time, as the result is enumerated.
    /// </summary>
    public static IEnumerable<TextSpan> ToTextSpans(this Microsoft.VisualStudio.Text.NormalizedSnapshotSpanCollection snapshotSpans) {
      foreach(var span in snapshotSpans)
        yield return span.ToTextSpan();
    }
  }
}
