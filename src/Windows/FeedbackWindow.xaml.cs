using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Simulator.Windows;
/// <summary>Represents the feedback interface.</summary>
public partial class FeedbackWindow : Window
{
    /// <summary>Represents the name of the tag.</summary>
    public string TagName = "";

    /// <summary>Initializes a new instance of the <see cref="FeedbackWindow" /> class.</summary>
    public FeedbackWindow()
    {
        InitializeComponent();
    }

    /// <summary>Handles the event that is raised when the calling object has loaded the visual representation.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The first category is preselected on load, so TagName holds that border's Tag even when
        // the user never clicks a category; a border without a string Tag yields null.
        TagName = TagBorderOne.Tag as string;
        TagBorderOne.BorderBrush = new SolidColorBrush(Colors.CornflowerBlue);
    }

    /// <summary>Handles the event that is raised when the left mouse button is released over the calling object.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
    private void OnTagBorderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if(sender is not Border border) return;

        TagName = border.Tag as string;

        // All four borders are cleared before the clicked one is highlighted, which keeps exactly
        // one category marked.
        TagBorderOne.BorderBrush = new SolidColorBrush(Colors.Transparent);
        TagBorderTwo.BorderBrush = new SolidColorBrush(Colors.Transparent);
        TagBorderThree.BorderBrush = new SolidColorBrush(Colors.Transparent);
        TagBorderFour.BorderBrush = new SolidColorBrush(Colors.Transparent);
        border.BorderBrush = new SolidColorBrush(Colors.CornflowerBlue);
    }

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void OnCancelButtonClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>Handles the event that is raised when a key is released while the window has focus.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
    private void OnKeyUp(object sender, KeyEventArgs e)
    {
        if(e.Key == Key.Escape) Close();
    }

    /// <summary>Handles the event that is raised when the left mouse button is pressed over the element.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
    private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void OnSendButtonClick(object sender, RoutedEventArgs e)
    {
        // Only the title is required; a title of spaces passes this check, and an empty message is
        // sent as it is.
        if(string.IsNullOrEmpty(TitleTextBox.Text))
        {
            // The "{{FIELD}}" placeholder in the resource text is replaced with the field name, so
            // the resource must contain that exact token for the name to appear.
            MessageBox.Show(Properties.Resources.ErrorFieldIsRequired.Replace("{{FIELD}}", "Title"), Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }
            
        // The caption changes before the send, but the send blocks the UI thread, so the new text
        // may not be drawn until it returns.
        SendButton.Content = Properties.Resources.ButtonSending;

        string description = string.IsNullOrEmpty(EmailTextBox.Text.Trim()) ? 
            MessageTextBox.Text : "Email: " + EmailTextBox.Text + "\r\n"+ MessageTextBox.Text;
        
        DataClasses.FeedbackMessage feedback =
            new()
            {
                Activation = DataClasses.ActivationManager.GetInstance().GetActivationId(),
                Description = description,
                TagItem = TagName,
                Title = TitleTextBox.Text,
                ProductCodeName = Properties.Resources.AppCodeName,
                ProductVersion = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version.ToString()
            };

        // The window closes only when this call returns true; otherwise it stays open with the
        // text kept so sending can be retried.
        if(ServiceClasses.FeedbackSender.SendFeedback(feedback))
        {
            MessageBox.Show(Properties.Resources.MsgThankFeedback, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Close();
        }

        // Also runs after Close on success, which is harmless because the button text is only
        // reset.
        SendButton.Content = Properties.Resources.ButtonSend;			
    }
}
