/*
 * Tree of rectangles, each node holding a label, category rectangles and child nodes, mapped to
 * short JSON keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Simulator.DataClasses
{
	public class TreeNode
	{
		public int Depth { get; set; }
		[JsonProperty(PropertyName = "d0")] public DoubleRect Label { get; set; }
		[JsonProperty(PropertyName = "d1")] public List<DoubleRect> Categories { get; set; }
		[JsonProperty(PropertyName = "d2")] public List<TreeNode> Children { get; set; }

		public TreeNode()
		{
			Categories = new List<DoubleRect>();
			Children = new List<TreeNode>();
		}

		public int FindPosition(DoubleRect rect)
		{
			// Numbers slots from 1: this node's categories, then for each child its label and its
			// categories, returning the first matching rect by IsSameAs or containment either way,
			// else 0; grandchildren are not searched, and two categories followed by a child put
			// that child's label at 3.
			int position = 0;
			foreach (var itm in Categories)
			{
				position++;
				if (rect.IsSameAs(itm) ||
				    rect.contains(itm) || 
				    itm.contains(rect))
					return position;
			}

			foreach (var para in Children)
			{
				position++;
				if (para.Label.IsSameAs(rect) ||
				    rect.contains(para.Label) || 
				    para.Label.contains(rect))
					return position;
				foreach (var itm in para.Categories)
				{
					position++;
					if (rect.IsSameAs(itm) ||
					    rect.contains(itm) ||
					    itm.contains(rect))
						return position;
				}
			}

			return 0;
		}
	}
}
