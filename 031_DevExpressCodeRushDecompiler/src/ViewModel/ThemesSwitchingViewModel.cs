/*
 * Links theme menu commands to the global UIThemeHolder in both directions. Setting ActiveTheme
 * here pushes it to the holder and re-raises the three theme flags, and holder changes flow back
 * into ActiveTheme. The boolean flags and the four commands are shortcuts that set ActiveTheme to
 * one of three theme names, with null meaning the default.
 */
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    internal class ThemesSwitchingViewModel : ViewModelBase, IThemesSwitchingViewModel
    {
        public bool AllowSwitchThemes { get => GetProperty(() => AllowSwitchThemes); set => SetProperty(() => AllowSwitchThemes, value); }

        /// <summary>
        /// A null write stores VS2017Blue, and the getter falls back to the holder's theme when
        /// nothing is stored. For example, SetDefaultThemeActive writes null, so ActiveTheme
        /// becomes VS2017Blue.
        /// </summary>
        public string ActiveTheme { get => (string)GetProperty(() => ActiveTheme) ?? UIThemeHolder.Instance.ActiveTheme; set => SetProperty(() => ActiveTheme, value ?? "VS2017Blue"); }

        /// <summary>
        /// Clearing a flag selects the default theme. Setting IsDarkThemeActive false while dark is
        /// active switches to blue, and setting IsBlueThemeActive false leaves blue active.
        /// </summary>
        public bool IsLightThemeActive { get => ActiveTheme == "VS2017Light"; set => ActiveTheme = value ? "VS2017Light" : null; }
        public bool IsBlueThemeActive { get => ActiveTheme == "VS2017Blue"; set => ActiveTheme = value ? "VS2017Blue" : null; }
        public bool IsDarkThemeActive { get => ActiveTheme == "VS2017Dark"; set => ActiveTheme = value ? "VS2017Dark" : null; }

        public ThemesSwitchingViewModel()
        {
            // The holder's theme is copied before the handler below is attached, so this first
            // assignment is not written back to the holder.
            ActiveTheme = UIThemeHolder.Instance.ActiveTheme;
            UIThemeHolder.Instance.ThemeChanged += UIThemeHolder_ThemeChanged;
            PropertyChanged += ThemesSwitchingViewModel_PropertyChanged;
        }

        private void ThemesSwitchingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ActiveTheme):
                    // Pushes the change to the holder, then notifies all three flags, since
                    // switching theme can change each of them.
                    UIThemeHolder.Instance.ActiveTheme = ActiveTheme;
                    RaisePropertiesChanged(nameof(IsLightThemeActive), nameof(IsBlueThemeActive), nameof(IsDarkThemeActive));
                    break;
            }
        }

        private void UIThemeHolder_ThemeChanged(object sender, EventArgs e)
        {
            ActiveTheme = UIThemeHolder.Instance.ActiveTheme;
        }

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        ICommand setLightThemeActive, setBlueThemeActive, setDarkThemeActive, setDefaultThemeActive;
        public ICommand SetLightThemeActive => setLightThemeActive ?? (setLightThemeActive = RelayCommandExt.Command(DoSetLightThemeActive));
        public ICommand SetBlueThemeActive => setBlueThemeActive ?? (setBlueThemeActive = RelayCommandExt.Command(DoSetBlueThemeActive));
        public ICommand SetDarkThemeActive => setDarkThemeActive ?? (setDarkThemeActive = RelayCommandExt.Command(DoSetDarkThemeActive));
        public ICommand SetDefaultThemeActive => setDefaultThemeActive ?? (setDefaultThemeActive = RelayCommandExt.Command(DoSetDefaultThemeActive));

        void DoSetLightThemeActive(object arg) => ActiveTheme = "VS2017Light";
        void DoSetBlueThemeActive(object arg) => ActiveTheme = "VS2017Blue";
        void DoSetDarkThemeActive(object arg) => ActiveTheme = "VS2017Dark";
        void DoSetDefaultThemeActive(object arg) => ActiveTheme = null;
    }
}
