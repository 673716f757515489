/*
 * Sorts controls by ZOrder: descending with nulls first for BackToFront, ascending with nulls last
 * for FrontToBack.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Application.Interactive.Controls
{
	/// <summary>
	/// REturn 0 for equals, -1 for x goes before y
	/// and 1 for y goes before x
	/// </summary>
	public class ControlSorter : IComparer<Control>
	{
		private SortDirections sortDirection = SortDirections.BackToFront;
		
		public ControlSorter(SortDirections direction)
		{
			this.sortDirection = direction;
		}
		
		public int Compare(Control x, Control y)
		{
			if (this.sortDirection == SortDirections.BackToFront)
			{
				if (x == null && y == null)
					return 0;
				else if (x == null && y != null)
					return -1;
				else if (x != null && y == null)
					return 1;
				
				// Here a higher ZOrder sorts first: x at 5 and y at 2 returns -1, so x goes before
				// y.
				if (x.ZOrder < y.ZOrder)
					return 1;
				if (x.ZOrder == y.ZOrder)
					return 0;
				if (x.ZOrder > y.ZOrder)
					return -1;
			}
			else if (this.sortDirection == SortDirections.FrontToBack)
			{
				if (x == null && y == null)
					return 0;
				else if (x == null && y != null)
					return 1;
				else if (x != null && y == null)
					return -1;
				
				if (x.ZOrder < y.ZOrder)
					return -1;
				if (x.ZOrder == y.ZOrder)
					return 0;
				if (x.ZOrder > y.ZOrder)
					return 1;
			}
			// Any direction other than these two falls through to here, so every pair compares
			// equal.
			return 0;
		}
	}
}
