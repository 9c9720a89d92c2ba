/*
 * Animates a label's trailing dots and a progress bar in quarter steps every half second while the
 * page is visible, then sends the bar back to zero and repeats. Each appearance starts a new timer
 * that keeps its own copy of Shown, and disappearing bumps Shown so that timer stops on its next
 * tick.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanveRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainContent : ContentPage
    {
        /// <summary>
        /// Starts at 5, so the first tick empties the bar and moves on to 1; it keeps its value
        /// between appearances, so the cycle resumes where it left off.
        /// </summary>
        int Count = 5;

        /// <summary>Bumped on each appearing and disappearing: a timer stops once it no longer matches.</summary>
        int Shown;

        public MainContent()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With a copy, a quick hide and show (1, then 2, then 3) still stops the old timer,
            // since 1 no longer matches 3.
            int shown = ++Shown;
            Device.StartTimer(TimeSpan.FromSeconds(0.5), () => {
                if (shown != Shown)
                    return false;

                switch (Count)
                {
                    case 1:
                        this.lblUnderDeveloping.Text = "Under Developing .";
                        // 400 ms finishes before the next 500 ms tick.
                        this.progressBar.ProgressTo(0.25, 400, Easing.Linear);
                        Count = Count + 1;
                        break;
                    case 2:
                        this.lblUnderDeveloping.Text = "Under Developing . .";
                        this.progressBar.ProgressTo(0.50, 400, Easing.Linear);
                        Count = Count + 1;
                        break;
                    case 3:
                        this.lblUnderDeveloping.Text = "Under Developing . . .";
                        this.progressBar.ProgressTo(0.75, 400, Easing.Linear);
                        Count = Count + 1;
                        break;
                    case 4:
                        this.lblUnderDeveloping.Text = "Under Developing . . . .";
                        this.progressBar.ProgressTo(1, 400, Easing.Linear);
                        Count = Count + 1;
                        break;
                    case 5:
                        // Keeps four dots while the bar runs back to empty.
                        this.lblUnderDeveloping.Text = "Under Developing . . . .";
                        this.progressBar.ProgressTo(0, 400, Easing.Linear);
                        Count = 1;
                        break;
                }

                // Returning true keeps the timer firing every half second while the page shows.
                return true;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Shown++;
        }
    }
}
