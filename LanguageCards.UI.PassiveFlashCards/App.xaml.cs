/*
 * Entry point that runs the WPF application and shows the card-show window at startup.
 */
using System;
using System.Windows;

namespace LanguageCards.UI.PassiveFlashCards
{
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var window = new PassiveFlashCardDisplayWindow();
            window.Show();
        }
    }
}
