/*
 * Takes a one-time snapshot of one language's editor preferences from a LANGPREFERENCES2 structure
 * and exposes it through read-only getters. The constructor does all the work: it copies or
 * converts every structure field into a readonly field, so later changes to the preferences are
 * not reflected in an existing instance. Flag fields go through UInt32ToBool and the file type
 * name through BytesToString. Counts are cast from unsigned to int. One property, InsertSpaces, is
 * derived rather than read.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using System;
using EnvDTE;
namespace DevExpress.CodeRush.Core
{
  public class LanguageSettings
  {
    /// <summary>
    /// Taken from the structure's szFileType byte buffer, not from any language service lookup.
    /// </summary>
    private readonly string m_Name;
    /// <summary>
    /// Copied as-is from guidLang; Guid is a value type, so the struct field's value is stored.
    /// </summary>
    private readonly Guid m_LanguageServiceId;
    private readonly bool m_AutoListMembers;
    private readonly bool m_HideAdvancedMembers;
    private readonly bool m_CutCopyBlanks;
    private readonly bool m_HotUrls;
    private readonly int m_IndentSize;
    private readonly IndentStyle m_IndentStyle;
    private readonly bool m_InsertSpaces;
    private readonly bool m_InsertTabs;
    private readonly bool m_LineNumbers;
    private readonly bool m_NavigationBar;
    private readonly bool m_ParameterInformation;
    private readonly int m_TabSize;
    private readonly bool m_VirtualSpace;
    private readonly bool m_WordWrap;
    private readonly bool m_WordWrapGlyphs;

    /// <summary>
    /// Internal, so instances come only from this assembly; once built, no member changes any
    /// field.
    /// </summary>
    internal LanguageSettings(LANGPREFERENCES2 langPrefs)
    {
      m_Name = DevExpress.ZenmeRix.Interop.Unmanaged.BytesToString(langPrefs.szFileType);
      m_LanguageServiceId = langPrefs.guidLang;
      m_AutoListMembers = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fAutoListMembers);
      m_HideAdvancedMembers = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fHideAdvancedAutoListMembers);
      m_CutCopyBlanks = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fCutCopyBlanks);
      m_HotUrls = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fHotURLs);
      // The unsigned count is cast to int, so sizes up to int.MaxValue keep their value; for
      // example uIndentSize 4 gives IndentSize 4.
      m_IndentSize = (int)langPrefs.uIndentSize;
      // A numeric cast between enum types: the member with the same underlying number is kept,
      // whatever its name in IndentStyle.
      m_IndentStyle = (IndentStyle)langPrefs.IndentStyle;
      m_InsertTabs = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fInsertTabs);
      // Not read from the structure: InsertSpaces is always the inverse of InsertTabs, so exactly
      // one of the two properties is true; fInsertTabs must be assigned first.
      m_InsertSpaces = !m_InsertTabs;
      m_LineNumbers = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fLineNumbers);
      // Several structure fields have different names from the properties they feed: fDropdownBar
      // feeds NavigationBar, and fAutoListParams feeds ParameterInformation.
      m_NavigationBar = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fDropdownBar);
      m_ParameterInformation = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fAutoListParams);
      m_TabSize = (int)langPrefs.uTabSize;
      m_VirtualSpace = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fVirtualSpace);
      m_WordWrap = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fWordWrap);
      m_WordWrapGlyphs = DevExpress.ZenmeRix.Interop.Unmanaged.UInt32ToBool(langPrefs.fWordWrapGlyphs);
    }
    public string Name
    {
      get { return m_Name; }
    }
    public Guid LanguageServiceId
    {
      get { return m_LanguageServiceId; }
    }
    public bool AutoListMembers
    {
      get { return m_AutoListMembers; }
    }
    public bool HideAdvancedMembers
    {
      get { return m_HideAdvancedMembers; }
    }
    public bool CutCopyBlanks
    {
      get { return m_CutCopyBlanks; }
    }
    public bool HotUrls
    {
      get { return m_HotUrls; }
    }
    public int IndentSize
    {
      get { return m_IndentSize; }
    }
    public IndentStyle IndentStyle
    {
      get { return m_IndentStyle; }
    }
    /// <summary>
    /// Has no source field of its own; see the derivation in the constructor.
    /// </summary>
    public bool InsertSpaces
    {
      get { return m_InsertSpaces; }
    }
    public bool InsertTabs
    {
      get { return m_InsertTabs; }
    }
    public bool LineNumbers
    {
      get { return m_LineNumbers; }
    }
    public bool NavigationBar
    {
      get { return m_NavigationBar; }
    }
    public bool ParameterInformation
    {
      get { return m_ParameterInformation; }
    }
    public int TabSize
    {
      get { return m_TabSize; }
    }
    public bool VirtualSpace
    {
      get { return m_VirtualSpace; }
    }
    public bool WordWrap
    {
      get { return m_WordWrap; }
    }
    public bool WordWrapGlyphs
    {
      get { return m_WordWrapGlyphs; }
    }
  }
}
