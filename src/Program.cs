using Velnerio.User2;
using System.Globalization;

namespace Velnerio
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // Force a global culture (1234.56 format)
                CultureInfo customCulture = new CultureInfo("en-GB");
                // Set before the login form is created, so every thread without its own culture
                // uses these formats.
                CultureInfo.DefaultThreadCurrentCulture = customCulture;
                CultureInfo.DefaultThreadCurrentUICulture = customCulture;

                // To customize application configuration such as set high DPI settings or default font,
                // see https://aka.ms/applicationconfiguration.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

                // Catches exceptions from non-UI threads; the process still terminates once the
                // message is closed.
                AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                {
                    MessageBox.Show("Fatal Error: " + e.ExceptionObject.ToString(), "Unhandled Exception");
                };
                // Because of CatchException mode, UI-thread exceptions arrive here and the app
                // keeps running after the message.
                Application.ThreadException += (s, e) =>
                {
                    MessageBox.Show("UI Error: " + e.Exception.Message, "Thread Exception");
                };

                ApplicationConfiguration.Initialize();
                Application.Run(new LoginForm());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Startup Error: " + ex.Message, "Fatal Startup Error");
            }
        }
    }
}
