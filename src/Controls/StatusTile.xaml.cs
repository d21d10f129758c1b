/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;


namespace Simulator.Controls
{
	public partial class StatusTile : UserControl
	{
		public StatusTile()
		{
			InitializeComponent();
		}
	}
}
