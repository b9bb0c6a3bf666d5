using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Serializable issue whose fields are written and read by name, so a clone made through
  /// serialization keeps message, description, ranges, language, weight and related locations.
  /// </summary>
  [
  Serializable()]
  public class CodeIssue : BaseCodeIssue {
    SourceRange _HighlightRange;
    string _Message;
    string _Description;
    string _LanguageID;
    double _MetricWeight;
    object _Data;
    // We need to use a lazy init to make inherited classes constructors possible
    List<CodeIssueRelatedLocation> _RelatedLocations;
    #region Constructors + Finalizer

    // Don't remove this constructor. Otherwise, issue hides serialization information and break serialization cloning.
    protected CodeIssue(SerializationInfo info, StreamingContext context) : base(info, context) {
      // Keys read here must match the keys written in GetObjectData exactly; renaming one on
      // either side breaks deserialization.
      _HighlightRange = (SourceRange)info.GetValue("_HighlightRange", typeof(SourceRange));
      _LanguageID = info.GetString("_LanguageID");
      _Message = info.GetString("_Message");
      _Description = info.GetString("_Description");
      _MetricWeight = info.GetDouble("_MetricWeight");
      // May come back null when no related location was ever added, which GetRelatedLocations and
      // AddRelatedLocation both allow for.
      _RelatedLocations = (List<CodeIssueRelatedLocation>)info.GetValue("_RelatedLocations", typeof(List<CodeIssueRelatedLocation>));
    }

    /// <summary>
    /// Leaves every field at its default: null strings, zero weight and no related locations.
    /// </summary>
    public CodeIssue() { }

    /// <summary>
    /// Shorter overloads pass an empty highlight range, empty message and null data, ending in the
    /// full constructor below.
    /// </summary>
    public CodeIssue(CodeIssueProvider provider, SourceRange range, CodeIssueType type) : this(provider, range, SourceRange.Empty, type, string.Empty, null) { }
    public CodeIssue(CodeIssueProvider provider, SourceRange range, CodeIssueType type, string message) : this(provider, range, SourceRange.Empty, type, message, null) { }
    public CodeIssue(CodeIssueProvider provider, SourceRange range, CodeIssueType type, string message, object data) : this(provider, range, SourceRange.Empty, type, message, data) { }
    /// <summary>
    /// Language ID and description are set to empty strings and metric weight to zero here.
    /// </summary>
    public CodeIssue(CodeIssueProvider provider, SourceRange range, SourceRange highlightRange, CodeIssueType type, string message, object data) : this(provider, range, highlightRange, message, string.Empty, string.Empty, 0.0, data) { }
    public CodeIssue(CodeIssueProvider provider, SourceRange range, SourceRange highlightRange, string message, string languageID, double metricWeight, object data) : this(provider, range, highlightRange, message, string.Empty, languageID, metricWeight, data) { }
    public CodeIssue(CodeIssueProvider provider, SourceRange range, SourceRange highlightRange, string message, string description, string languageID, double metricWeight, object data) : base(provider, range) {
      _Message = message;
      _Description = description;
      // Data is not written by GetObjectData, so it is null after serialization cloning.
      _Data = data;
      _HighlightRange = highlightRange;
      _MetricWeight = metricWeight;
      _LanguageID = languageID;
    }
    #endregion

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // The base state must be written first so the deserializing constructor can call the base
      // with the same info.
      base.GetObjectData(info, context);
      info.AddValue("_HighlightRange", _HighlightRange, typeof(SourceRange));
      info.AddValue("_LanguageID", _LanguageID);
      info.AddValue("_Message", _Message);
      info.AddValue("_Description", _Description);
      info.AddValue("_MetricWeight", _MetricWeight);
      // Stored with an explicit type so a null list round-trips as null.
      info.AddValue("_RelatedLocations", _RelatedLocations, typeof(List<CodeIssueRelatedLocation>));
    }
    /// <summary>
    /// A location without a file path is ignored silently; the project name and range are not
    /// checked.
    /// </summary>
    public virtual void AddRelatedLocation(string projectFullName, string filePath, SourceRange range) {
      if(string.IsNullOrEmpty(filePath))
        return;
      CodeIssueRelatedLocation relatedLocation = new CodeIssueRelatedLocation(projectFullName, filePath, range);
      // The list is created on first use, so issues that never get related locations keep it null.
      if(_RelatedLocations == null)
        _RelatedLocations = new List<CodeIssueRelatedLocation>();
      _RelatedLocations.Add(relatedLocation);
    }
    /// <summary>
    /// Yields nothing when no location was added; callers never get a null sequence.
    /// </summary>
    public virtual IEnumerable<CodeIssueRelatedLocation> GetRelatedLocations() {
      if(_RelatedLocations != null)
        foreach(CodeIssueRelatedLocation location in _RelatedLocations)
          yield return location;
    }

    /// <summary>
    /// Make current code issue effectively point to code.
    /// </summary>
    /// <remarks>This method must not be called anything other than inside <see cref="CodeIssueProvider.CheckCodeIssues"/>
    /// event.</remarks>
    public virtual void ReportIssue() { }

    #region obsolete

    /// <summary>
    /// Taken from the provider rather than stored, so an issue without a provider reports None.
    /// </summary>
    public CodeIssueType Type {
      get {
        if(Provider == null)
          return CodeIssueType.None;
        return Provider.IssueType;
      }
    }
    public MetricType MetricType {
      get {
        if(Provider == null)
          return MetricType.None;
        return Provider.MetricType;
      }
    }

    /// <summary>
    /// The issue message.
    /// </summary>
    public string Message {
      get { return _Message; }
      set { _Message = value; }
    }
    /// <summary>
    /// The issue description.
    /// </summary>
    public string Description{
      get { return _Description; }
      set { _Description = value; }
    }
    /// <summary>
    /// An optional object that you want to associate with the issue.
    /// </summary>
    public object Data {
      get { return _Data; }
      set { _Data = value; }
    }

    /// <summary>
    /// Range to highlight in the document
    /// </summary>
    public SourceRange HighlightRange {
      get { return _HighlightRange; }
      set { _HighlightRange = value; }
    }

    /// <summary>
    /// Language ID (MIME type specified by host) in which this issues was spotted.
    /// </summary>
    public string LanguageID {
      get { return _LanguageID; }
      set { _LanguageID = value; }
    }
    /// <summary>
    /// Gets or sets value indicating metric weight.
    /// </summary>
    public double MetricWeight {
      get { return _MetricWeight; }
      set { _MetricWeight = value; }
    }

    /// <summary>
    /// Checks whether this code issue supports reporting its issue directly in code.
    /// Other API used: <see cref="ReportIssue"/>.
    /// </summary>
    public virtual bool CanReportIssue { get { return false; } }

    #endregion
  }
}
