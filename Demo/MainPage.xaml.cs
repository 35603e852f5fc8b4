/*
 * Hosts the game on a DrawingSurface: the page builds one Game1, hands it every Draw callback of
 * the surface, and disposes it when the surface unloads.
 */
namespace Demo
{
   using ThreeDWorld;
   using System.Windows.Controls;
   using System.Windows;

   public partial class MainPage : UserControl
   {
      private Game1 _Game;

      public MainPage()
      {
         this.InitializeComponent();

         // Input is given this page before the game is constructed.
         Input.SetSource(this);

         _Game = new Game1();
      }

      private void DrawingSurface_Loaded(object sender, RoutedEventArgs e)
      {
      }

      private void DrawingSurface_Draw(object sender, DrawEventArgs e)
      {
         _Game.OnDraw(e);
      }

      private void DrawingSurface_Unloaded(object sender, RoutedEventArgs e)
      {
         _Game.Dispose();
      }
   }
}
