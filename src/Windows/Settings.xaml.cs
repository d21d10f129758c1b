/*
 * Code-behind for the settings window. It binds to the shared AppSettings object and writes
 * layout, theme and zoom changes straight to it, so the changes take effect without a separate
 * save step. Close, title-bar dragging and Escape handle the window itself.
 */
using Simulator.DataClasses;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Simulator.Windows
{
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
            // The window binds to the shared settings object itself, so changes made through
            // bindings update that object directly.
            this.DataContext = AppSettings.GetInstance();
        }
     
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        
        private void LayoutButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag selects the layout. Matching is case-sensitive: only "Horizontal"
            // and "Vertical" change anything, and any other tag is ignored.
            Button button = (Button)sender;
            String layout = button.Tag.ToString();
            if (layout.Equals("Horizontal"))
                AppSettings.Instance.Layout = AppSettings.LayoutDirection.Horizontal;
            else if (layout.Equals("Vertical"))
                AppSettings.Instance.Layout = AppSettings.LayoutDirection.Vertical;
        }

        private void ThemeButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the tags "LIGHT" and "DARK" change the theme; a null or other tag leaves it
            // unchanged.
            string theme = ((sender as Button).Tag as string);
            switch (theme)
            {
                case "LIGHT":
                    AppSettings.GetInstance().Theme = AppSettings.ThemeMode.Light;
                    break;

                case "DARK":
                    AppSettings.GetInstance().Theme = AppSettings.ThemeMode.Dark;
                    break;
            }
        }

        private void TipsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ResetZoom_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Sets the zoom back to 100.
            AppSettings.GetInstance().Scale = 100;
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window, like the close button.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
    }
}
