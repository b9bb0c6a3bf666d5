namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Represents an event handler which is called whenever a refactroing becomes available or unavailable.
  /// </summary>
  /// 
  /// <param name="ea">Parent <see cref="RefactoringActivationEventArgs"/> object.</param>
  public delegate void RefactoringActivationEventHandler(RefactoringActivationEventArgs ea);

}
