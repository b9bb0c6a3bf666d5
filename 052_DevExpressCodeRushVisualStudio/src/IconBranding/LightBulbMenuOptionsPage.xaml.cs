/*
 * Options page for the Code Actions menu settings. It is registered under the category and page
 * constants of LightBulbMenuOptions for every language, and it loads a LightBulbMenuOptions
 * container as its data.
 */
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    // Use this attribute to provide path by which Options Page will be accessible in Visual Studio.
    [RegisterOptionsPage(LightBulbMenuOptions.CategoryName, LightBulbMenuOptions.PageName)]
    [LanguageSupport(new string[] { "All Languages" })]
    public partial class LightBulbMenuOptionsPage : OptionsPage {
        // Sets the page's description text and help address, then builds the XAML-defined
        // controls.
        public LightBulbMenuOptionsPage() {
            Description = "The Code Actions Menu holds Refactorings and Code Providers, which allows you to declare missing elements, refactor the existing code to make it more flexible and easier to read, and change the behavior of existing code. You can configure options of the Code Actions Menu on this page.";
            Uri = new Uri(@"https://documentation.example/#CodeRushForRoslyn/CustomDocument115806");
            InitializeComponent();
        }

        // Supplies the container type this page edits, so the page's values come from and go to
        // LightBulbMenuOptions.
        protected override OptionsContainer LoadOptions() {
            return LoadOptions<LightBulbMenuOptions>();
        }
        
    }
}
