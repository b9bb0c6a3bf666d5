using System.Drawing;
using DevExpress.CodeRush.Core;

namespace CR_XmlDocCommentPainter
{
	/// <summary>
	/// The doc comment painter's settings (Editor\Painting\XML Doc Comments): on or off, the master
	/// background colour that the name cells, icon column and lines are shaded from, and the fonts and
	/// colours of its four kinds of text (Tags). The margins of the table's cells are fixed.
	/// </summary>
	public class Setting
	{
		const string Section = "Settings";
		const bool DefaultEnabled = false;
		static readonly Color DefaultMasterBackgroundColor = Color.FromArgb(232, 238, 247);

		readonly TagSettingCollection _Tags = new TagSettingCollection();
		readonly TagSetting _Name;
		readonly TagSetting _OtherName;
		readonly TagSetting _Detail;
		readonly TagSetting _Remarks;
		bool _Enabled;
		Color _MasterBackgroundColor;

		public Setting()
		{
			_Name = new TagSetting("Name", "Name", "Tahoma", 8.25f, FontStyle.Bold, Color.FromArgb(0, 0, 128));
			_OtherName = new TagSetting("Other tag name", "OtherName", "Tahoma", 8.25f, FontStyle.Italic, Color.FromArgb(64, 64, 64));
			_Detail = new TagSetting("Detail text", "Detail", "Tahoma", 8.25f, FontStyle.Regular, Color.Black);
			_Remarks = new TagSetting("Remarks", "Remarks", "Tahoma", 8.25f, FontStyle.Italic, Color.FromArgb(64, 64, 64));
			_Tags.Add(_Name);
			_Tags.Add(_OtherName);
			_Tags.Add(_Detail);
			_Tags.Add(_Remarks);
			RestoreDefaults();
		}

		static Color Blend(Color color, Color with, double amount)
		{
			return Color.FromArgb(
				(int)(color.R + (with.R - color.R) * amount),
				(int)(color.G + (with.G - color.G) * amount),
				(int)(color.B + (with.B - color.B) * amount));
		}

		public void RestoreDefaults()
		{
			_Enabled = DefaultEnabled;
			_MasterBackgroundColor = DefaultMasterBackgroundColor;
			foreach (TagSetting tag in _Tags)
				tag.RestoreDefaults();
		}

		public void Load(DecoupledStorage storage)
		{
			_Enabled = storage.ReadBoolean(Section, "Enabled", DefaultEnabled);
			_MasterBackgroundColor = storage.ReadColor(Section, "MasterBackgroundColor", DefaultMasterBackgroundColor);
			foreach (TagSetting tag in _Tags)
				tag.Load(storage);
		}

		public void Save(DecoupledStorage storage)
		{
			storage.WriteBoolean(Section, "Enabled", _Enabled);
			storage.WriteColor(Section, "MasterBackgroundColor", _MasterBackgroundColor);
			foreach (TagSetting tag in _Tags)
				tag.Save(storage);
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public Color MasterBackgroundColor
		{
			get { return _MasterBackgroundColor; }
			set { _MasterBackgroundColor = value; }
		}
		public TagSettingCollection Tags { get { return _Tags; } }

		// The cells' colours, shaded from the master colour: the summary's name cell in it, the
		// parameters' and the return's lighter, the lines darker.
		public Color SummaryBackgroundColor { get { return _MasterBackgroundColor; } }
		public Color ParamBackgroundColor { get { return Blend(_MasterBackgroundColor, Color.White, 0.4); } }
		public Color ReturnBackgroundColor { get { return Blend(_MasterBackgroundColor, Color.White, 0.2); } }
		public Color IconGradientStartColor { get { return _MasterBackgroundColor; } }
		public Color DetailLineColor { get { return Blend(_MasterBackgroundColor, Color.Black, 0.3); } }

		public Font NameFont { get { return _Name.Font; } }
		public Brush NameTextBrush { get { return _Name.Brush; } }
		public Color NameTextColor { get { return _Name.TextColor; } }
		public Font OtherNameFont { get { return _OtherName.Font; } }
		public Brush OtherNameTextBrush { get { return _OtherName.Brush; } }
		public Font DetailTextFont { get { return _Detail.Font; } }
		public Brush DetailTextBrush { get { return _Detail.Brush; } }
		public Color DetailTextColor { get { return _Detail.TextColor; } }
		public Font RemarksFont { get { return _Remarks.Font; } }
		public Brush RemarksTextBrush { get { return _Remarks.Brush; } }
		public Color RemarksTextColor { get { return _Remarks.TextColor; } }

		// The cells' margins, in pixels.
		public int TopTextMargin { get { return 2; } }
		public int BottomTextMargin { get { return 2; } }
		public int NameLeftRightMargin { get { return 3; } }
		public int DetailLeftMargin { get { return 3; } }
		public int DetailRightMargin { get { return 3; } }
		// What GDI+'s wrapped text may need beyond the width it was measured in.
		public int DetailWrapAdjust { get { return 2; } }
		public int IconColumnWidth { get { return 20; } }
		public int IconLeftMargin { get { return 2; } }
		public int IconTopMargin { get { return 2; } }
	}
}
