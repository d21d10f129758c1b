using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// One area of an area-selection question; a click marks or unmarks it.
    /// </summary>
    public class PartialRubberBandItem : Border
    {
        private bool isMarked = false;
        private bool isEditable = true;

        /// <summary>
        /// Raised when the user marks or unmarks the area.
        /// </summary>
        public event EventHandler OnContentChanged;

        public PartialRubberBandItem()
        {
            BorderThickness = new Thickness(2);
            Cursor = Cursors.Hand;
            Refresh();
        }

        /// <summary>
        /// Whether the user has marked the area.
        /// </summary>
        public bool IsMarked
        {
            get => isMarked;
            set { isMarked = value; Refresh(); }
        }

        /// <summary>
        /// False in review: the area shows its mark and cannot be changed.
        /// </summary>
        public bool IsEditable
        {
            get => isEditable;
            set { isEditable = value; Cursor = value ? Cursors.Hand : Cursors.Arrow; Refresh(); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!isEditable) return;
            IsMarked = !IsMarked;
            OnContentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Refresh()
        {
            BorderBrush = isMarked ? Brushes.RoyalBlue : (isEditable ? Brushes.Gray : Brushes.LightGray);
            Background = new SolidColorBrush(isMarked ? Color.FromArgb(70, 65, 105, 225) : Color.FromArgb(1, 255, 255, 255));
        }
    }
}
