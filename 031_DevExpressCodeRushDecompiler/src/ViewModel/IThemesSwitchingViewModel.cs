/*
 * Theme switching state: the active theme name, a flag for each of three themes, and a command to
 * activate each theme or the default.
 */
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.Xpf.Bars;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public interface IThemesSwitchingViewModel : INotifyPropertyChanged {
        bool AllowSwitchThemes { get; set; }
        string ActiveTheme { get; set; }
        bool IsLightThemeActive { get; set; }
        bool IsBlueThemeActive { get; set; }
        bool IsDarkThemeActive { get; set; }
        ICommand SetLightThemeActive { get; }
        ICommand SetBlueThemeActive { get; }
        ICommand SetDarkThemeActive { get; }
        ICommand SetDefaultThemeActive { get; }
    }
}
