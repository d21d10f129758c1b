using System.Windows;
using System.Windows.Input;

namespace Simulator.Windows;
/// <summary>Represents the exhibits interface.</summary>
public partial class ShellWindow : Window
{
    /// <summary>Gets or sets the image collection used as the data context of the exhibits view.</summary>
    /// <value>The image collection.</value>
    public ServiceClasses.ImageCollection Session {get; set; } = new();

    /// <summary>Initializes a new instance of the <see cref="ShellWindow" /> class.</summary>
    public ShellWindow()
    {
        InitializeComponent();
    }

    /// <summary>Handles the event that is raised when the left mouse button is pressed over the element.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove must be called while the left button is down, which is why this runs from a
        // preview mouse-down handler on the title bar.
        DragMove();
    }

    /// <summary>Closes the window.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void OnCloseRequested(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>Handles the event that is raised when the calling object has loaded the visual representation.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Runs the state handler once by hand because StateChanged is not raised for the starting
        // state, so the maximize and restore buttons and the margin would otherwise not match a
        // window that opens maximized.
        OnStateChanged(this, null);
        // The exhibits view gets its data context only after load, so bindings inside it see the
        // collection held in Session at that moment; replacing Session later does not reach the
        // view.
        ExhibitsView.DataContext = Session;
    }

    /// <summary>Handles the event that is raised when the <see cref="Window.WindowState" /> property changes value.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnStateChanged(object sender, System.EventArgs e)
    {
        // Only Maximized and Normal are handled, so minimizing leaves the buttons and margin as
        // they were, and the next restore or maximize sets them again.
        if(WindowState == WindowState.Maximized)
        {
            RestoreButton.Visibility = Visibility.Visible;
            MaximizeButton.Visibility = Visibility.Collapsed;
            // A maximized borderless window extends past the screen edges, and the 7-unit margin
            // keeps the content inside the visible area; the normal state resets it to 0.
            ContentBorder.Margin = new Thickness(7);
        }
        else if(WindowState == WindowState.Normal)
        {
            RestoreButton.Visibility = Visibility.Collapsed;
            MaximizeButton.Visibility = Visibility.Visible;
            ContentBorder.Margin = new Thickness(0);
        }
    }

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnMinimizeButtonClick(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnMaximizeButtonClick(object sender, RoutedEventArgs e) => WindowState = WindowState.Maximized;

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnRestoreButtonClick(object sender, RoutedEventArgs e) => WindowState = WindowState.Normal;

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnCloseButtonClick(object sender, RoutedEventArgs e) => Close();

    /// <summary>Handles the event that is raised when a key is pressed while the window has focus.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // Escape closes the window on key down, so the key release that follows falls on whatever
        // window takes focus next.
        if(e.Key == Key.Escape)
        {
            Close();
        }
    }
}
