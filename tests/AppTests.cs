/*
 * xUnit tests drive the app through ConsolePlatform as a user would, with one typed line per login
 * entry, and check the resulting alerts, focus, password text and pushed page. Each test instance
 * starts a fresh app and a local web responder, which is set as HttpClient's default proxy; its
 * reply to a login is whatever the test puts in answer. The constructor wires events that capture
 * the login page's alerts, the first modal page and the entry that last asked for focus.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LanveRen.Stubs;
using LanveRen.Views;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace LanveRen.Tests
{
    public class AppTests : IDisposable
    {
        readonly App app = ConsolePlatform.Start(() => new App());
        readonly WebApplication responder = WebApplication.Create();
        readonly BlockingCollection<string> alerts = new BlockingCollection<string>();
        readonly TaskCompletionSource<Page> pushed = new TaskCompletionSource<Page>();
        string answer;
        Entry focused;

        public AppTests()
        {
            // Port 0 asks the operating system for a free port.
            responder.Urls.Add("http://127.0.0.1:0");
            // The responder says "request lost its fields" unless the fields are exactly C1, ali
            // and P@ss. Otherwise it waits up to two seconds for a no-op posted to the main loop,
            // so a login that blocks that loop while awaiting the reply gets "main loop blocked
            // while waiting" instead of answer.
            responder.MapGet("/bm-webapi/Login", (string companyCode, string username, string password) =>
                companyCode + " " + username + " " + password != "C1 ali P@ss" ? "request lost its fields"
                : Device.InvokeOnMainThreadAsync(() => { }).Wait(TimeSpan.FromSeconds(2)) ? answer : "main loop blocked while waiting");
            responder.Start();
            HttpClient.DefaultProxy = new WebProxy(responder.Urls.First());
            // The last argument keeps only alerts sent by the app's starting page, and only their
            // message is stored.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => alerts.Add(args.Message), app.MainPage);
            app.ModalPushed += (s, e) => pushed.SetResult(e.Modal);
            foreach (var name in new[] { "txtCompanyCode", "txtUsername", "txtPassword" })
                Field(name).FocusChangeRequested += (s, e) => focused = (Entry)s;
        }

        public void Dispose() => responder.DisposeAsync().AsTask().Wait();

        Entry Field(string name) => app.MainPage.FindByName<Entry>(name);

        /// <summary>
        /// Waits up to five seconds and gives null if no alert came, so the Equal assertion fails.
        /// </summary>
        string Alert() => alerts.TryTake(out var message, TimeSpan.FromSeconds(5)) ? message : null;

        /// <summary>
        /// Text is changed on the main loop, so it is read there too, and Result blocks until the
        /// read has run.
        /// </summary>
        string Password() => Device.InvokeOnMainThreadAsync(() => Field("txtPassword").Text).Result;

        /// <summary>
        /// Each line fills the next entry shown, and the line for the last entry also clicks the
        /// login button.
        /// </summary>
        void Login(params string[] lines)
        {
            foreach (var line in lines)
                ConsolePlatform.Input(line);
        }

        MainContent LoginToMainContent()
        {
            answer = "3";
            Login("C1", "ali", "P@ss");
            Assert.True(pushed.Task.Wait(TimeSpan.FromSeconds(5)));
            var main = Assert.IsType<MainPage>(pushed.Task.Result);
            // The pushed MainPage's Detail must be a NavigationPage whose current page is
            // MainContent.
            return Assert.IsType<MainContent>(Assert.IsType<NavigationPage>(main.Detail).CurrentPage);
        }

        [Fact]
        public void StartOpensLoginPage() => Assert.IsType<LoginPage>(app.MainPage);

        [Theory]
        [InlineData("", "ali", "P@ss", "رجاء إدخال كود الشركة", "txtCompanyCode", "P@ss")]
        [InlineData("C1", " ", "P@ss", "رجاء إدخال اسم الدخول", "txtUsername", "P@ss")]
        [InlineData("C1", "ali", " ", "رجاء إدخال كلمة المرور", "txtPassword", "")]
        public void BlankFieldShowsItsAlertAndTakesFocus(string companyCode, string username, string password, string message, string field, string passwordLeft)
        {
            Login(companyCode, username, password);

            Assert.Equal(message, Alert());
            Assert.Same(Field(field), focused);
            Assert.Equal(passwordLeft, Password());
        }

        [Theory]
        [InlineData("0", "خطأ في كود الشركة")]
        [InlineData("1", "خطأ في اسم الدخول")]
        [InlineData("2", "خطأ في كلمة المرور")]
        [InlineData("error", "رجاء الإتصال بالدعم الفني")]
        public void RefusedLoginShowsItsAlertAndClearsPassword(string answer, string message)
        {
            this.answer = answer;
            Login("C1", "ali", "P@ss");

            Assert.Equal(message, Alert());
            Assert.Equal("", Password());
        }

        [Fact]
        public async Task NoServerShowsOfflineAlert()
        {
            // With the responder stopped, the proxy address refuses connections, which the app
            // reports as being offline.
            await responder.StopAsync();
            Login("C1", "ali", "P@ss");

            Assert.Equal("ربما قد تكون غير متصل بالانترنت", Alert());
        }

        [Fact]
        public void RightAccountOpensMainPageWithMainContent()
        {
            LoginToMainContent();

            Assert.Empty(alerts);
        }

        [Fact]
        public void MainContentStepsLabelAndProgressBarEveryTick()
        {
            var content = LoginToMainContent();
            var label = content.FindByName<Label>("lblUnderDeveloping");
            var bar = content.FindByName<ProgressBar>("progressBar");
            var steps = new BlockingCollection<(string, double)>();
            // Recording the label's text when Progress changes checks that each tick updates the
            // label before the bar.
            bar.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == ProgressBar.ProgressProperty.PropertyName)
                    steps.Add((label.Text, bar.Progress));
            };

            // Each tick adds a dot and 0.25. After four dots the bar drops back to 0 while the
            // label keeps four dots. Every step must arrive within two seconds.
            foreach (var step in new[] { ("Under Developing .", 0.25), ("Under Developing . .", 0.5), ("Under Developing . . .", 0.75), ("Under Developing . . . .", 1), ("Under Developing . . . .", 0) })
            {
                Assert.True(steps.TryTake(out var shown, TimeSpan.FromSeconds(2)));
                Assert.Equal(step, shown);
            }
        }
    }
}
