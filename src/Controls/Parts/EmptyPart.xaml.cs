/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;


namespace Simulator.Controls.Parts
{
	public partial class EmptyPart : UserControl
	{
		public EmptyPart()
		{
			InitializeComponent();
		}
	}
}
