/*
 * Asks the user to pick one of several labelled buttons and reports the pick through
 * SelectedIndex. The constructor builds one ActionButton per label in array order, so each
 * button's position in Buttons matches its label's position in the array. DisableButton can grey
 * out buttons by index before the dialog is shown. Clicking an action button sets SelectedIndex
 * and closes with DialogResult true, while Escape or Cancel set DialogResult to false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Simulator.ServiceClasses;
using static Simulator.Windows.ChoiceDialog;

namespace Simulator.Windows
{
    /// <summary>
    /// Логика взаимодействия для ChoiceDialog.xaml
    /// </summary>
    public partial class ChoiceDialog : Window
    {
        public ChoiceDialogViewModel ViewModel { get; set; } = new ChoiceDialogViewModel();
        /// <summary>
        /// Stays -1 unless an action button with a label was clicked.
        /// </summary>
        public int SelectedIndex = -1;

        public ChoiceDialog(Window owner, string title, string message, string[] buttons)
        {
            Owner = owner;
            InitializeComponent();
            ViewModel.Title = title;
            ViewModel.Message = message;
            ViewModel.Buttons = new ObservableCollection<ActionButton>();
            foreach (string label in buttons)
            {
                ViewModel.Buttons.Add(new ActionButton
                {
                    Label = label
                });
            }
            this.DataContext = ViewModel;
        }

        public void DisableButton(int buttonIndex)
        {
            // Indexes outside the button list are ignored.
            if (0 <= buttonIndex && buttonIndex < ViewModel.Buttons.Count)
            {
                ViewModel.Buttons[buttonIndex].IsEnabled = false;
            }
        }

        private void ResetAndClose(object sender, RoutedEventArgs e)
        {
            // Clears any earlier choice, so closing this way reports no selection.
            SelectedIndex = -1;
            Close();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) CancelButton_Click(this,null);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ActionButton_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag carries its ActionButton, and a missing tag or an empty label
            // leaves the dialog open.
            if ((sender as System.Windows.Controls.Button)?.Tag is ActionButton actionButton &&
                !String.IsNullOrEmpty(actionButton.Label))
            {
                // The index is this entry's position in Buttons, which follows the order of the
                // labels given to the constructor.
                SelectedIndex = ViewModel.Buttons.IndexOf(actionButton);
                this.DialogResult = true;
            }
        }

        public class ActionButton : ObservableBase
        {
            public bool IsEnabled
            {
                get => isEnabled;
                set => SetProperty(ref isEnabled, value);
            }
            /// <summary>
            /// Buttons start enabled, and in this window only DisableButton turns them off.
            /// </summary>
            private bool isEnabled = true;

            public string Label { get; set; } = "";
        }

        public class ChoiceDialogViewModel : ObservableBase
        {
            public string Title
            {
                get => _title;
                set => SetProperty(ref _title, value);
            }
            private string _title = "";
            public string Message
            {
                get => message;
                set => SetProperty(ref message, value);
            }
            private string message = "";
            public ObservableCollection<ActionButton> Buttons
            {
                get => buttons;
                set => SetProperty(ref buttons, value);
            }
            private ObservableCollection<ActionButton> buttons = new ObservableCollection<ActionButton>();
        }
    }
}
