namespace DecompilerApp {
    public partial class App : System.Windows.Application {
    }
}
