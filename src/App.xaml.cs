using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanveRen
{
    public partial class App : Application
    {
        private static MasterDetailPage mainMenu;

        /// <summary>
        /// Write-only: other code can store the menu page here, but this class offers no way to
        /// read it back.
        /// </summary>
        public static MasterDetailPage MainMenu { set => mainMenu = value; }

        public App()
        {
            InitializeComponent();

            MainPage = new Views.LoginPage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
