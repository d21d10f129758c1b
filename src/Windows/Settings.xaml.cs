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
            this.DataContext = AppSettings.GetInstance();
        }
     
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        
        private void questionExportType_Click(object sender, RoutedEventArgs e)
        {
            Button but = (Button)sender;
            String path = but.Tag.ToString();
            if (path.Equals("Horizontal"))
                AppSettings.Instance.Layout = AppSettings.LayoutDirection.Horizontal;
            else if (path.Equals("Vertical"))
                AppSettings.Instance.Layout = AppSettings.LayoutDirection.Vertical;
        }

        private void Apptype_Click(object sender, RoutedEventArgs e)
        {
            string optCtType = ((sender as Button).Tag as string);
            switch (optCtType)
            {
                case "LIGHT":
                    AppSettings.GetInstance().Theme = AppSettings.ThemeMode.Light;
                    break;

                case "DARK":
                    AppSettings.GetInstance().Theme = AppSettings.ThemeMode.Dark;
                    break;
            }
        }

        private void cbxDemo_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void closePopup_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HandleMainWindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnResetOptionsFont_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AppSettings.GetInstance().Scale = 100;
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
    }
}
