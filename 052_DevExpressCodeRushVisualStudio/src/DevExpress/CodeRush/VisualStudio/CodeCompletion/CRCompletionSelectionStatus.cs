/*
 * Adapts a Visual Studio completion selection status to the ICompletionSelectionStatus interface
 * and pairs it with the wrapper completion its owner looked up. IsSelected is read from the
 * wrapped status on every call, while Completion is the value given at construction and may be
 * null.
 */
using System;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
  internal class CRCompletionSelectionStatus : ICompletionSelectionStatus
  {
    #region Fields

    CompletionSelectionStatus selectionStatus;
    ICompletion completion;

    #endregion Fields

    #region Constructors

    internal CRCompletionSelectionStatus(CompletionSelectionStatus selectionStatus, ICompletion completion)
    {
      if (selectionStatus == null)
        throw new ArgumentNullException("selectionStatus");

      this.selectionStatus = selectionStatus;
      this.completion = completion;
    }

    #endregion Constructors

    #region Properties

    public ICompletion Completion { get { return completion; } }
    public bool IsSelected { get { return selectionStatus.IsSelected; } }

    #endregion Properties

  }
}
