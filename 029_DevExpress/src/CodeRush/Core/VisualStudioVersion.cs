using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// The version of Visual Studio.
  /// </summary>
  public enum VisualStudioVersion {
    /// <summary>
    /// Unknown version of VS.
    /// </summary>
    Unknown = -1,

    /// <summary>
    /// Version of VS 2002.
    /// </summary>
    VS2002 = 1,

    /// <summary>
    /// Version of VS 2003.
    /// </summary>
    VS2003 = 2,

    /// <summary>
    /// VS 2003, under the name the loop refactorings use.
    /// </summary>
    Visual_Studio_2003 = VS2003,

    /// <summary>
    /// Version of VS 2005.
    /// </summary>
    VS2005 = 3,

    /// <summary>
    /// VS 2005, under its code name.
    /// </summary>
    Whidbey = VS2005,

    /// <summary>
    /// VS 2005, under the name the string refactorings use.
    /// </summary>
    VisualStudio2005 = VS2005,

    /// <summary>
    /// VS 2005, under the name the template engine uses.
    /// </summary>
    v2005 = VS2005,

    /// <summary>
    /// Version of VS 2008.
    /// </summary>
    VS2008 = 4,

    /// <summary>
    /// Obsolete description
    /// </summary>
    [Obsolete("Use VisualStudioVersion.VS2008")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    Orcas = VS2008,

    /// <summary>
    /// VS 2008 (version 9.x), under the name the GDI view's painter asks for.
    /// </summary>
    AppIDe9x = VS2008,

    /// <summary>
    /// VS 2008, under the name the template engine uses.
    /// </summary>
    v2008 = VS2008,

    /// <summary>
    /// Version of VS 2010.
    /// </summary>
    VS2010 = 5,
    /// <summary>Another release's name of VS2010.</summary>
    VS_2010 = VS2010,
    /// <summary>Name anonymous type's name of VS2010.</summary>
    v2010 = VS2010,

    /// <summary>
    /// Version of VS 2012.
    /// </summary>
    VS2012 = 6,

    /// <summary>
    /// Obsolete description
    /// </summary>
    [Obsolete("Use VisualStudioVersion.VS2012")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    VS2011 = VS2012,

    /// <summary>
    /// Version of VS 2013.
    /// </summary>
    VS2013 = 7,
    
    /// <summary>
    /// Version of VS 2015.
    /// </summary>
    VS2015 = 8,
    /// <summary>
    /// The newest version, under the name the stand-alone duplicate-code engine registers its parser with.
    /// </summary>
    Comet = VS2015,
    /// <summary>
    /// The unknown version, under the name the stand-alone code-issue engine registers its parser with.
    /// </summary>
    Unknowned = Unknown,
    /// <summary>
    /// The same versions under the names the refactorings use.
    /// </summary>
    vs2005 = VS2005,
    vs2010 = VS2010,
    vs2012 = VS2012,
    /// <summary>VS2005 as the formatting refactorings name it (8.0).</summary>
    v80_2005 = VS2005,
    /// <summary>VS2010 as make implicit names it.</summary>
    VisualStudio2010 = VS2010,
    /// <summary>VS2010 as the parallel refactorings name it.</summary>
    VS10 = VS2010,
  }
}
