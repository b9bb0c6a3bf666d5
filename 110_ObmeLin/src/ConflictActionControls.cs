/*
 * Fills the table with two notice blocks, one for a CodeRush feature that ran and one for a Visual
 * Studio feature held back. Each block has a heading row, a row with an icon, a name and a link,
 * and an action link below. The four links are kept in fields and exposed as properties so the
 * owner can react to clicks; this class attaches no handlers itself.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing;

namespace ObmeLin
{
  class ConflictActionControls : ActionControls
  {
    private ActionLink _DXOptions;
    private ActionLink _AlwaysDoThis;
    private ActionLink _VSOptions;
    private ActionLink _EnableVSFeature;

    private Image _CodeRushImage;

    public ConflictActionControls(IFeature feature, string vsFeatureName)
      : base()
    {
        Control Label = CreateStdMultiFontLabel("This CodeRush feature was ", "executed");
        // Headings span all three columns. The description and the link under each block start in
        // column 1 and span two, so they line up with the name rather than the icon.
        AddControlToTable(Label, 0, 3);
        _DXOptions = CreateActionLink("Options", String.Empty, true);
        AddControlsToLine(CreatePictureBox(CodeRushImage), CreateLabel(feature.Name, true), _DXOptions);
        AddControlToTable(CreateMultilineLabel(feature.Description), 1, 2);
        _AlwaysDoThis = CreateActionLink("Always do this", String.Empty, false);
        AddControlToTable(_AlwaysDoThis, 1, 2);

        Label = CreateStdMultiFontLabel("This Visual Studio feature was ", "suppressed");
        AddControlToTable(Label, 0, 3);
        _VSOptions = CreateActionLink("VS Options", String.Empty, true);
        AddControlsToLine(CreatePictureBox(VSImage), CreateLabel(vsFeatureName, true), _VSOptions);
        _EnableVSFeature = CreateActionLink("Enable this VS feature instead", String.Empty, false);
        AddControlToTable(_EnableVSFeature, 1, 2);
    }

    public Image CodeRushImage
    {
      get
      {
        if (_CodeRushImage == null)
        {
         _CodeRushImage = SharedImages.Images16x16.Images[73];
        }
        return _CodeRushImage;
      }
    }

    private Image VSImage
    {
      get 
      {
        // Each read builds a new bitmap from the IDE icon resource and makes its transparent color
        // transparent.
        TransparentBitmap vsIcon = new TransparentBitmap(new Bitmap(CodeRush.Resources.VisualStudioIcon));
        vsIcon.Bitmap.MakeTransparent(vsIcon.TransparentColor);
        return vsIcon.Bitmap;
      }
    }

    public ActionLink DXOptions
    {
      get { return _DXOptions; }
    }

    public ActionLink AlwaysDoThis
    {
      get { return _AlwaysDoThis; }
    }

    public ActionLink VSOptions
    {
      get { return _VSOptions; }
    }

    public ActionLink EnableVSFeature
    {
      get { return _EnableVSFeature; }
    }
  }
}
