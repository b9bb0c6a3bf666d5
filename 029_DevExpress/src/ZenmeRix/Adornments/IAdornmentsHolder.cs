/*
 * A named store of text view adornments. Adornments are added and removed one at a time, all of
 * given owners at once, or cleared; BeginUpdate, EndUpdate and ResetUpdate control updating.
 * Queries return all, one feature's or the default adornments, and Changed reports edits.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments {
  public interface IAdornmentsHolder {
    void AddAdornment(TextViewAdornment adornment);
    void RemoveAdornment(TextViewAdornment adornment);
    void RemoveAdornments(IEnumerable<IAdornmentOwner> owners);
    void Clear();
    void BeginUpdate();
    void EndUpdate();
    void ResetUpdate();
    void UpdateSelection(TextView view);

    IEnumerable<TextViewAdornment> GetAllAdornments();
    IEnumerable<TextViewAdornment> GetAdornments(string feature);
    IEnumerable<TextViewAdornment> GetDefaultAdornments();

    string Name { get; }
    event NamedDataDictionaryChangedEventHandler<TextViewAdornment> Changed;
  }
}
