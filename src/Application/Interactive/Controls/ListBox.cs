/*
 * Lists rows that the base container stacks, and keeps a single selection among toggleable rows.
 * Before a row is stored, it is sized to the container width and RowHeight, and a ListBoxItem also
 * gets Item_Toggled. That handler turns the other button rows off and raises SelectionChanged.
 * Adds and inserts call Refresh, which narrows the rows by the scroll bar's width when the bar is
 * visible.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FlexNA.Framework.Application.Interactive.Controls
{
	public class ListBox : StackContainer
	{
		#region RowHeight

		/// <summary>
		/// This is read only when a row is added or inserted, so changing it does not resize rows
		/// already in the list.
		/// </summary>
		private int rowHight;

		public int RowHeight
		{
			get { return rowHight; }
			set { rowHight = value; }
		}

		#endregion

		public new ListBoxItem SelectedItem
		{
			get { return (ListBoxItem)base.SelectedItem; }
			set { base.SelectedItem = value; }
		}

		public ListBox(Screen screen)
			: base(screen)
		{
			// Hooked on the list's Before events so each new row gets its size and toggle handler
			// before it is stored.
			Items.BeforeItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Items_BeforeItemAdded);
			Items.BeforeItemInserted += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Items_BeforeItemAdded);
			Items.ItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Items_ItemAdded);
			Items.ItemInserted += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Items_ItemInserted);

			Height = 70;
			rowHight = 20;
			SizeChanged += new EventHandler(ListBox_SizeChanged);

			Frame = Frames.CreateSimpleFrame(1, 1, 0, null, null, null);
		}

		void Items_ItemInserted(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			Refresh();
		}

		void Items_ItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Example: a container width of 200 with a visible scroll bar 16 wide gives rows 184 wide.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();

			foreach (Control c in Items)
			{
				c.Width = ContainerWidth;

				if (VerticalScrollBar.Visible)
				{
					c.Width = ContainerWidth - VerticalScrollBar.Width;
				}
			}
		}

		void Items_BeforeItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			e.Item.Width = ContainerWidth;
			e.Item.Height = RowHeight;

			if (e.Item is ListBoxItem)
			{
				((ListBoxItem)e.Item).Toggled += new EventHandler(Item_Toggled);
			}
		}

		/// <summary>
		/// Example: with B selected, toggling A on selects A, calls Toggle(false) on B and on every
		/// other button row, and then raises SelectionChanged once.
		/// </summary>
		void Item_Toggled(object sender, EventArgs e)
		{
			if (((Button)sender).IsToggled)
			{
				// The selection is set first, so a sibling toggled off re-enters this handler
				// without clearing it or raising SelectionChanged.
				SelectedItem = (ListBoxItem)sender;
				for (int i = 0; i < Items.Count; ++i)
				{
					if (Items[i] is Button)
					{
						Button button = (Button)Items[i];

						if (button != sender)
						{
							button.Toggle(false);
						}
					}
				}

				OnSelectionChanged(EventArgs.Empty);
			}
			else if (SelectedItem == sender)
			{
				SelectedItem = null;
				OnSelectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// This sets the full ContainerWidth, without the scroll bar adjustment that Refresh
		/// applies.
		/// </summary>
		void ListBox_SizeChanged(object sender, EventArgs e)
		{
			foreach (Control c in Items)
			{
				c.Width = ContainerWidth;
			}
		}
	}

    public class ListBoxItem : Button
    {
        public ListBoxItem(Screen screen, string text = "Untitled Item") : base(screen, text) 
        {
            ToggleMode = true;
        }
    }

    public class ControlItem<T> : ListBoxItem
    {
        /// <summary>
        /// Holds any value the caller pairs with this row; the list itself never reads it.
        /// </summary>
        public T Associate
        {
            get;set;
        }

        public ControlItem(Screen screen)
            : base(screen)
        {
        }
    }
}
