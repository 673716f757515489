/*
 * Holds four integer edge amounts for left, right, top and bottom. Zero is the default value with
 * all sides 0, and One sets every side to 1.
 */
namespace FlexNA.Framework
{
	public struct Offset
	{
		private int left;
		private int right;
		private int top;
		private int bottom;

		public static Offset Zero
		{
			get { return new Offset(); }
		}

		public static Offset One
		{
			get { return new Offset(1, 1, 1, 1); }
		}

		public int Left
		{
			get { return left; }
			set { left = value; }
		}

		public int Right
		{
			get { return right; }
			set { right = value; }
		}

		public int Top
		{
			get { return top; }
			set { top = value; }
		}

		public int Bottom
		{
			get { return bottom; }
			set { bottom = value; }
		}

		/// <summary>
		/// The parameter order is left, right, top, bottom, not clockwise.
		/// </summary>
		public Offset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}
}
