using System.Drawing;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// The colours of the refactorings' smart tag menu (the "ZenmeRix Smart Tag Menu.Refactor" colour
	/// group the refactoring engine registers), after the light or dark scheme; each set is built once per
	/// instance.
	/// </summary>
	public class RefactorPopupMenuColors : SmartTagPopupMenuColors
	{
		public const string STR_SubGroupName = "Refactor";
		static RefactorPopupMenuColors _Instance;
		ColorSet _Light;
		ColorSet _Dark;

		public static RefactorPopupMenuColors Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = new RefactorPopupMenuColors();
				return _Instance;
			}
		}
		protected override string GetSubGroupName()
		{
			return STR_SubGroupName;
		}
		protected override ColorSet Light
		{
			get
			{
				if (_Light == null)
					_Light = GetLightColorSet();
				return _Light;
			}
		}
		protected override ColorSet Dark
		{
			get
			{
				if (_Dark == null)
					_Dark = GetDarkColorSet();
				return _Dark;
			}
		}

		/// <summary>A new set on each call: the defaults on a light scheme.</summary>
		public static ColorSet GetLightColorSet()
		{
			return new ColorSet
			{
				_MenuTextColor = Color.FromArgb(64, 64, 64),
				_MenuBackgroundColor = Color.FromArgb(252, 250, 246),
				_MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
				_MenuSelectedBackgroundColor = Color.FromArgb(196, 132, 60),
				_MenuSelectedBorderColor = Color.FromArgb(150, 96, 36),
				_MenuBorderRightOuterColor = Color.FromArgb(206, 160, 104),
				_MenuBorderRightInnerColor = Color.FromArgb(232, 204, 170),
				_MenuBorderLeftOuterColor = Color.FromArgb(238, 216, 188),
				_MenuBorderLeftInnerColor = Color.FromArgb(234, 210, 180),
				_MenuBorderTopColor = Color.FromArgb(234, 210, 180),
				_MenuBorderBottomColor = Color.FromArgb(240, 222, 198),
				_TitleTextColor = Color.FromArgb(184, 150, 110),
				_TitleActiveTextColor = Color.FromArgb(150, 96, 36),
				_TitleBackgroundColor = Color.FromArgb(250, 240, 226),
				_TitleActiveBackgroundColor = Color.FromArgb(253, 246, 236)
			};
		}
		/// <summary>A new set on each call: the defaults on a dark scheme.</summary>
		public static ColorSet GetDarkColorSet()
		{
			return new ColorSet
			{
				_MenuTextColor = Color.FromArgb(220, 220, 220),
				_MenuBackgroundColor = Color.FromArgb(45, 45, 48),
				_MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
				_MenuSelectedBackgroundColor = Color.FromArgb(150, 96, 36),
				_MenuSelectedBorderColor = Color.FromArgb(196, 132, 60),
				_MenuBorderRightOuterColor = Color.FromArgb(90, 70, 50),
				_MenuBorderRightInnerColor = Color.FromArgb(70, 60, 50),
				_MenuBorderLeftOuterColor = Color.FromArgb(90, 70, 50),
				_MenuBorderLeftInnerColor = Color.FromArgb(70, 60, 50),
				_MenuBorderTopColor = Color.FromArgb(70, 60, 50),
				_MenuBorderBottomColor = Color.FromArgb(90, 70, 50),
				_TitleTextColor = Color.FromArgb(160, 140, 120),
				_TitleActiveTextColor = Color.FromArgb(220, 170, 110),
				_TitleBackgroundColor = Color.FromArgb(56, 52, 48),
				_TitleActiveBackgroundColor = Color.FromArgb(64, 58, 52)
			};
		}
	}
}
