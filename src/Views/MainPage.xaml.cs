/*
 * Menu page whose constructor loads its XAML, then stores itself in the static App.MainMenu.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanveRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            App.MainMenu = this;
        }
    }
}
