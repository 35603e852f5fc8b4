/*
 * Starts the Silverlight application by showing MainPage. When no debugger is attached, exceptions
 * that nothing else handled are passed to the hosting browser as script errors.
 */
namespace Demo
{
   using System;
   using System.Diagnostics;
   using System.Windows;
   using System.Windows.Browser;
   using System.Windows.Controls;

   public partial class App : Application
   {
      public App()
      {
         // Handlers are attached before InitializeComponent, so they are in place before the
         // XAML-declared application resources are built.
         this.Startup += this.Application_Startup;
         this.Exit += this.Application_Exit;
         this.UnhandledException += this.Application_UnhandledException;

         this.InitializeComponent();
      }

      private void Application_Startup(object sender, StartupEventArgs e)
      {
         this.RootVisual = new MainPage();
      }

      private void Application_Exit(object sender, EventArgs e)
      {
      }

      private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
      {
         // If the app is running outside of the debugger then report the exception using
         // the browser's exception mechanism. On IE this will display it a yellow alert 
         // icon in the status bar and Firefox will display a script error.
         if (!Debugger.IsAttached)
         {
            // NOTE: This will allow the application to continue running after an exception has been thrown
            // but not handled. 
            e.Handled = true;
            // The report is queued on the dispatcher rather than run inside the handler, so the
            // browser call happens after the exception event has returned.
            Deployment.Current.Dispatcher.BeginInvoke(() => this.ReportErrorToDOM(e));
         }
      }

      private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
      {
         try
         {
            string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
            // Double quotes become single quotes and line breaks become a literal backslash-n, so
            // the text can sit inside the double-quoted JavaScript string built below.
            errorMsg = errorMsg.Replace('"', '\'').Replace(Environment.NewLine, @"\n");

            // Any failure while reporting is swallowed, so the report itself cannot raise another
            // unhandled exception.
            System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
         }
         catch (Exception)
         {
         }
      }
   }
}
