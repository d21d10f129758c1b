/*
 * Turns a popup list into a control that behaves like a combo box. ItemsSource and SelectedItem
 * are dependency properties copied into the inner list, and the chosen item is shown in the
 * header. A bubbling SelectionChanged event reports each change of SelectedItem. Clicking the
 * header or the button toggles the popup, and picking an item in the list writes it back to
 * SelectedItem, which then updates the list, the header and the event.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Simulator.DataClasses;

namespace Simulator.Controls.Common
{
    public partial class CustomComboBox : UserControl
    {
        public CustomComboBox()
        {
            InitializeComponent();
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        /// <summary>
        /// Each new value replaces the inner list's source, so assigning null empties the list.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CustomComboBox), new PropertyMetadata(null, OnItemsSourceChanged));
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as CustomComboBox;
            if (control != null)
            {
                control.PART_List.ItemsSource = e.NewValue as IEnumerable;
            }
        }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(CustomComboBox), new PropertyMetadata(null, OnSelectedItemChanged));
        /// <summary>
        /// The callback runs only when the value actually changes, so when menuSelectionChanged
        /// writes back the same item it does not start a loop.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as CustomComboBox;
            if (control != null)
            {
                control.PART_List.SelectedItem = e.NewValue;
                control.PART_TextBox.Content = e.NewValue;
                // The event carries exactly one removed item and one added item, and either of
                // them may be null.
                control.OnSelectionChanged(new SelectionChangedEventArgs(SelectionChangedEvent, new[] { e.OldValue }, new[] { e.NewValue }));
            }
        }

        public event SelectionChangedEventHandler SelectionChanged { add => AddHandler(SelectionChangedEvent, value); remove => RemoveHandler(SelectionChangedEvent, value); }
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(CustomComboBox));
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            RaiseEvent(e);
        }

        #region DataTemplate
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(CustomComboBox), new PropertyMetadata(null));
        #endregion

        /// <summary>
        /// It toggles rather than opens, so a second click on the header or the button closes the
        /// popup again.
        /// </summary>
        private void btnItems_Open(object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = !PART_Popup.IsOpen;
        }

        private void menuSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the list selection is cleared this is null and is ignored, so SelectedItem
            // keeps its last value.
            if (PART_List.SelectedItem != null)
            {
                SelectedItem = PART_List.SelectedItem;
                PART_Popup.IsOpen = false;
            }
        }

        #region Events
        /// <summary>
        /// Any item click closes the popup, including a click on the item already selected. That
        /// click raises no SelectionChanged, so menuSelectionChanged would not close the popup.
        /// </summary>
        private void ListBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (PART_Popup.IsOpen)
            {
                PART_Popup.IsOpen = false;
            }
        }

        private void PART_TextBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            btnItems_Open(sender, e);
        }
        /// <summary>
        /// When the data context changes, a SelectedItem that is not among the current course's
        /// questions is replaced by the first question. This assumes the course holds at least one
        /// question.
        /// </summary>
        private void CustomComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                if (!ExamViewModel.Instance.SelectedCourse.Questions.Contains(SelectedItem as Assessment))
                {
                    SelectedItem = ExamViewModel.Instance.SelectedCourse.Questions[0];
                }
            }
        }
        #endregion
    }

}
