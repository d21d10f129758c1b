using System.Windows;
using System.Windows.Input;

namespace Simulator.Windows;
/// <summary>Represents the interface for using and managing the simulator functions.</summary>
public partial class NavigationWindow : Window
{
    /// <summary>Specifies the sections that can be opened in the window.</summary>
    public enum Section
    {
        /// <summary>
        /// The order of these members is used as a tab index when the window loads, so each value
        /// must match the position of its tab in SectionTabs; reordering members or tabs opens the
        /// wrong section.
        /// </summary>
        MainInterface,
        Welcome,
        ListOfAllQuestions,
        StartNewSession,
        Exhibitions,
        CaseStudy,
        ScoreReport,
        MultipleChoice,
        Feedback,
        Settings,
        Help,
        Credits
    }

    /// <summary>
    /// Set this before the window is shown; it is read only in OnLoaded, so changing it afterwards
    /// does not switch tabs.
    /// </summary>
    public Section CurrentSection { get; set; }

    /// <summary>Initializes a new instance of the <see cref="NavigationWindow" /> class.</summary>
    public NavigationWindow()
    {
        InitializeComponent();

        CurrentSection = Section.MainInterface;
    }

    /// <summary>Handles the event that is raised when the calling object has loaded the visual representation.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Applies the starting window state to the caption buttons and margin, since StateChanged
        // does not fire for the state the window opens in.
        OnStateChanged(this, null);

        // Casting to int relies on the default numbering from 0; a section whose index has no tab
        // leaves SelectedIndex at -1, which means no tab is selected.
        SectionTabs.SelectedIndex = (int)CurrentSection;
    }

    /// <summary>Handles the event that is raised when a key is released while the window has focus.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
    private void OnKeyUp(object sender, KeyEventArgs e)
    {
        if(e.Key == Key.Escape)
        {
            // Escape closes on key up, matching the feedback window, so a key press begun in
            // another window still closes this one when it is released here.
            Close();
        }
    }

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void OnExitClick(object sender, RoutedEventArgs e)
    {
        Close();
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

    /// <summary>Handles the event that is raised when the <see cref="Window.WindowState" /> property changes value.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnStateChanged(object sender, System.EventArgs e)
    {
        // Minimized is not handled, so the buttons and margin stay as they were until the window
        // is restored or maximized.
        if(WindowState.Maximized == WindowState)
        {
            MaximizeButton.Visibility = Visibility.Collapsed;
            RestoreButton.Visibility = Visibility.Visible;
            // The 7-unit margin keeps content from being clipped when this borderless window is
            // maximized past the screen edges.
            ContentBorder.Margin = new Thickness(7);
        }
        else if(WindowState == WindowState.Normal)
        {
            MaximizeButton.Visibility = Visibility.Visible;
            RestoreButton.Visibility = Visibility.Collapsed;
            ContentBorder.Margin = new Thickness(0);
        }
    }

    /// <summary>Handles the event that is raised when the calling object has been clicked.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnBackdropButtonClick(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>Handles the event that is raised when the left mouse button is pressed over the element.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove requires the left button to be pressed, which is why it runs from the title
        // bar's preview mouse-down event.
        DragMove();
    }
}
