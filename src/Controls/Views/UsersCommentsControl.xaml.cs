/*
 * Fetches the current app user's comments from a microservice and shows them in listComments.
 * loadCommentsAsync runs only when the DataContext is a Question. It sends a GET request keyed by
 * the user's id, turns a 200 response's JSON into DataUserComment objects and rebinds the list.
 */
using Newtonsoft.Json;
using SketchmanStudio;
using Simulator.DataClasses;
using Simulator.DataClasses.ServiceDatas;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Simulator.Controls.Views
{
    /// <summary>
    /// Interação lógica para UsersCommentsControl.xaml
    /// </summary>
    public partial class UsersCommentsControl : UserControl
    {
        /// <summary>
        /// Keeps its earlier value after a non-200 response, because only the 200 branch assigns
        /// it.
        /// </summary>
        List<DataUserComment> comments = null;
        public UsersCommentsControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public async System.Threading.Tasks.Task loadCommentsAsync()
        {
            Question questionManager = this.DataContext as Question;
            // Without a Question data context, no request is made and the list is left unchanged.
            if (questionManager == null)
                return;

            Simulator.DataClasses.UserWorker userReceived = ((App)Application.Current).user;
            SketchmanStudio.MicroservicesHelper microservicesHelper = new SketchmanStudio.MicroservicesHelper();

            // The query carries only the logged-in user's id; nothing from the question is sent.
            SketchmanStudio.MicroservicesHelper.HttpResponseData reponse = await microservicesHelper.Get("https://community.example", "/api/comments/?act=" + "lf96841b7e1199ad3218072ec9b114f01" + "&l696315e63ffc9f7c8f2d30e32036d58c=" + userReceived.user.id.ToString(), "", null);
            
            if (200 == reponse.code)
            {
                try
                {
                    comments = JsonConvert.DeserializeObject<List<DataUserComment>>(reponse.content);
                }
                catch
                {
                    // Invalid JSON empties the list instead of throwing to the caller.
                    comments = null;
                }
            }
            // Clearing ItemsSource first makes the list refresh even when comments is still the
            // same instance.
            listComments.ItemsSource = null;
            listComments.ItemsSource = comments;
        }

        private async void buttonSendComment_Click(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
