/*
 * Checks three login fields, sends them as escaped query parameters in one HTTP GET, and acts on
 * the plain-string reply. Login stops at the first blank field, in the order company code,
 * username, password. A reply of "3" opens MainPage modally. Other replies show an alert and clear
 * the password.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanveRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            // Each click starts a new Login call that runs without the handler waiting for it.
            btnLogin.Clicked += (s, e) => Login();
        }

        private async void Login()
        {
            // IsNullOrWhiteSpace treats null, empty and all-space text alike as missing.
            if (string.IsNullOrWhiteSpace(txtCompanyCode.Text))
            {
                DisplayAlert("خطأ", "رجاء إدخال كود الشركة", "موافق");
                txtCompanyCode.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                DisplayAlert("خطأ", "رجاء إدخال اسم الدخول", "موافق");
                txtUsername.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                DisplayAlert("خطأ", "رجاء إدخال كلمة المرور", "موافق");
                txtPassword.Text = string.Empty;
                txtPassword.Focus();
                return;
            }

            try
            {
                string login;
                // EscapeDataString keeps characters such as & or = inside one parameter; "a&b" is
                // sent as a%26b.
                using (var client = new HttpClient())
                    login = await client.GetStringAsync(string.Format("http://demo.example/bm-webapi/Login?ApiKey=YOUR_API_KEY&CompanyCode={0}&Username={1}&Password={2}", Uri.EscapeDataString(txtCompanyCode.Text), Uri.EscapeDataString(txtUsername.Text), Uri.EscapeDataString(txtPassword.Text)));

                // Only the exact strings "0" to "3" match; a reply with extra whitespace or quotes
                // falls to default.
                switch (login)
                {
                    case "0":
                        DisplayAlert("خطأ", "خطأ في كود الشركة", "موافق");
                        txtCompanyCode.Focus();
                        txtPassword.Text = string.Empty;
                        break;
                    case "1":
                        DisplayAlert("خطأ", "خطأ في اسم الدخول", "موافق");
                        txtUsername.Focus();
                        txtPassword.Text = string.Empty;
                        break;
                    case "2":
                        DisplayAlert("خطأ", "خطأ في كلمة المرور", "موافق");
                        txtPassword.Text = string.Empty;
                        txtPassword.Focus();
                        break;
                    case "3":
                        Navigation.PushModalAsync(new MainPage());
                        break;
                    default:
                        DisplayAlert("خطأ", "رجاء الإتصال بالدعم الفني", "موافق");
                        txtPassword.Text = string.Empty;
                        break;
                }
            }
            catch (Exception)
            {
                // Any failure lands here, including a non-success status from GetStringAsync, and
                // the typed password is kept.
                DisplayAlert("خطأ", "ربما قد تكون غير متصل بالانترنت", "موافق");
            }
        }
    }
}
