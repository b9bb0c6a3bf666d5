using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  /// <remarks>
  /// Use one of the static methods 
  /// (NextStatementResult.Found, NextStatementResult.Unknown, NextStatementResult.SkipToNextElement, NextStatementResult.SkipTo, NextStatementResult.CannotProcess) 
  /// instead of this constructor.
  /// </remarks>
  public struct NextStatementResult {
    /// <summary>
    /// Shared cached instances are returned for results that carry no element or point; being a
    /// struct, each caller gets its own copy.
    /// </summary>
    private static readonly NextStatementResult SkipElement = new NextStatementResult {
      IsProcessed = true,
      IsFound = false,
      Point = SourcePoint.Empty,
      NextElement = null,
    };

    private static readonly NextStatementResult CannotProcessElement = new NextStatementResult {
      IsProcessed = false,
      IsFound = false,
      Point = SourcePoint.Empty,
      NextElement = null,
    };

    /// <summary>
    /// IsFound is true with an empty Point, so the caller stops searching without having a position
    /// to follow.
    /// </summary>
    private static readonly NextStatementResult UnknownResult = new NextStatementResult {
      IsProcessed = true,
      IsFound = true,
      Point = SourcePoint.Empty,
      NextElement = null,
    };

    /// <summary>
    /// Returns a result that contains the the element to follow and the position it is to be followed.
    /// </summary>
    /// <param name="nextElement">The next element to follow.</param>
    /// <param name="nextPoint">The actual statement to follow in the next element.</param>
    /// <returns>A result that contains the the element to follow and the position it is to be followed.</returns>
    public static NextStatementResult Found(LanguageElement nextElement, SourcePoint nextPoint) {
      return new NextStatementResult {
        IsProcessed = true,
        IsFound = true,
        Point = nextPoint,
        NextElement = nextElement,
      };
    }

    /// <summary>
    /// Returns a result that indicates that the current element should definitely not be followed.
    /// </summary>
    /// <returns>A result that indicates that the current element should definitely not be followed.</returns>
    public static NextStatementResult Unknown() {
      return UnknownResult;
    }

    /// <summary>
    /// Returns a result that indicates that the caller should try the next element in the document.
    /// </summary>
    /// <returns>A result that indicates that the caller should try the next element in the document.</returns>
    public static NextStatementResult SkipToNextElement() {
      return SkipElement;
    }

    /// <summary>
    /// Returns a result that indicates that the caller should try the specified element before trying the next element.
    /// </summary>
    /// <param name="nextElement">The element to try next instead of the next element in the document.</param>
    /// <returns>A result that indicates that the caller should try the specified element before trying the next element.</returns>
    public static NextStatementResult SkipTo(LanguageElement nextElement) {
      // Without an explicit entry point the element is entered as if arriving from the preceding
      // statement.
      return new NextStatementResult {
        IsProcessed = true,
        IsFound = false,
        Point = SourcePoint.Empty,
        NextElement = nextElement,
        NextEntryPoint = StatementEntryPoint.PreviousStatement
      };
    }

    /// <summary>
    /// Returns a result that indicates that the caller should try the specified element before trying the next element.
    /// </summary>
    /// <param name="nextElement">The element to try next instead of the next element in the document.</param>
    /// <param name="nextEntryPoint">The entry point for the new element.</param>
    /// <returns>A result that indicates that the caller should try the specified element before trying the next element.</returns>
    public static NextStatementResult SkipTo(LanguageElement nextElement, StatementEntryPoint nextEntryPoint) {
      return new NextStatementResult {
        IsProcessed = true,
        IsFound = false,
        Point = SourcePoint.Empty,
        NextElement = nextElement,
        NextEntryPoint = nextEntryPoint
      };
    }

    /// <summary>
    /// Returns a result that indicates that the visitor does not know this element and doesn't need to do anything with it.
    /// </summary>
    /// <returns></returns>
    public static NextStatementResult CannotProcess() {
      // IsProcessed false tells the caller this visitor does not handle the element, so another
      // visitor can be tried.
      return CannotProcessElement;
    }
    /// <summary>
    /// The position of the actual statement.
    /// </summary>
    public SourcePoint Point { get; private set; }
    /// <summary>
    /// The element to follow.
    /// </summary>
    public LanguageElement NextElement { get; private set; }
    /// <summary>
    /// The location within the element where processing must reach to find an actual statement.
    /// </summary>
    public StatementEntryPoint NextEntryPoint { get; private set; }
    /// <summary>
    /// Returns whether the visitor knows this element.
    /// </summary>
    public bool IsProcessed { get; private set; }
    /// <summary>
    /// Returns whether an actual statement to follow was found in the visitor's element.
    /// </summary>
    public bool IsFound { get; private set; }
  }

}
