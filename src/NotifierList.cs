using System;
using System.Collections.Generic;

namespace FlexNA.Framework
{
	/// <summary>
	/// Represents a list that raises notifications of changes that have/will occur in it
	/// </summary>
	/// <typeparam name="T">The generic type of the list</typeparam>
	public class NotifierList<T> : List<T>
	{
		/// <summary>
		/// EventArgs used for NotifierList notifications
		/// </summary>
		public class NotifierListEventArgs : EventArgs
		{
			/// <summary>
			/// Get/Set the item affected
			/// </summary>
			public T Item { get; set; }
			/// <summary>
			/// Get/Set the collection of items affected
			/// </summary>
			public IEnumerable<T> Collection { get; set; }
			/// <summary>
			/// Get/Set the index of the affected item
			/// </summary>
			public int Index { get; set; }

			/// <summary>
			/// Get/Set the item affected
			/// </summary>
			public NotifierListEventArgs(T item)
			{
				this.Item = item;
			}

			/// <summary>
			/// Get/Set the collection affected
			/// </summary>
			public NotifierListEventArgs(IEnumerable<T> collection)
			{
				this.Collection = collection;
			}

			/// <summary>
			/// Get/Set the index and item affected
			/// </summary>
			public NotifierListEventArgs(int index, T item)
			{
				this.Item = item;
				this.Index = index;
			}

			/// <summary>
			/// Get/Set the index and collection affected
			/// </summary>
			public NotifierListEventArgs(int index, IEnumerable<T> collection)
			{
				this.Collection = collection;
				this.Index = index;
			}
		}

		/// <summary>
		/// Get/Set a value indicating whether the Add will be cancelled
		/// </summary>
		public bool CancelAdd { get; set; }
		/// <summary>
		/// Get/Set a value indicating whether the Remove will be cancelled
		/// </summary>
		public bool CancelRemove { get; set; }
		/// <summary>
		/// Get/Set a value indicating whether the Insert will be cancelled
		/// </summary>
		public bool CancelInsert { get; set; }

		// Item added event
		EventHandler<NotifierListEventArgs> itemAdded;
		/// <summary>
		/// Occurs when an item is added
		/// </summary>
		public event EventHandler<NotifierListEventArgs> ItemAdded
		{
			// Lock-free subscribe: retry the compare-exchange until no other thread has swapped
			// the delegate between the read and the write, so concurrent adds are not lost.
			add
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = itemAdded;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref itemAdded, on + value, on);
				}
				while (dn!=on);
			}
			// Lock-free unsubscribe with the same retry loop; removing a handler that was never
			// added leaves the delegate unchanged.
			remove
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = itemAdded;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref itemAdded, on - value, on);
				}
				while (dn!=on);
			}
		}

		// Item removed event
		EventHandler<NotifierListEventArgs> itemRemoved;
		/// <summary>
		/// Occurs when an item is removed
		/// </summary>
		public event EventHandler<NotifierListEventArgs> ItemRemoved
		{
			add
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = itemRemoved;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref itemRemoved, on + value, on);
				}
				while (dn!=on);
			}
			remove
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = itemRemoved;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref itemRemoved, on - value, on);
				}
				while (dn!=on);
			}
		}

		// Before item added event
		EventHandler<NotifierListEventArgs> beforeItemAdded;
		/// <summary>
		/// Occurs before an item is added, setting NotifierList.CancelAdd to true will cancel the add
		/// </summary>
		public event EventHandler<NotifierListEventArgs> BeforeItemAdded
		{
			add
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = beforeItemAdded;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref beforeItemAdded, on + value, on);
				}
				while (dn!=on);
			}
			remove
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = beforeItemAdded;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref beforeItemAdded, on - value, on);
				}
				while (dn!=on);
			}
		}

		// Before item removed event
		EventHandler<NotifierListEventArgs> beforeItemRemoved;
		/// <summary>
		/// Occurs before an item is removed, setting NotifierList.CancelRemove will cancel the removal
		/// </summary>
		public event EventHandler<NotifierListEventArgs> BeforeItemRemoved
		{
			add
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = beforeItemRemoved;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref beforeItemRemoved, on + value, on);
				}
				while (dn!=on);
			}
			remove
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = beforeItemRemoved;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref beforeItemRemoved, on - value, on);
				}
				while (dn!=on);
			}
		}

		// Item inserted event
		EventHandler<NotifierListEventArgs> itemInserted;
		/// <summary>
		/// Occurs when an item is inserted
		/// </summary>
		public event EventHandler<NotifierListEventArgs> ItemInserted
		{
			add
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = itemInserted;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref itemInserted, on + value, on);
				}
				while (dn!=on);
			}
			remove
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = itemInserted;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref itemInserted, on - value, on);
				}
				while (dn!=on);
			}
		}

		// Before item inserted event
		EventHandler<NotifierListEventArgs> beforeItemInserted;
		/// <summary>
		/// Occurs before an item is inserted, setting NotifierList.CancelInsert to true will cancel the insertion
		/// </summary>
		public event EventHandler<NotifierListEventArgs> BeforeItemInserted
		{
			add
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = beforeItemInserted;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref beforeItemInserted, on + value, on);
				}
				while (dn!=on);
			}
			remove
			{
				EventHandler<NotifierListEventArgs> dn;
				EventHandler<NotifierListEventArgs> on;
				dn = beforeItemInserted;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler<NotifierListEventArgs>>(ref beforeItemInserted, on - value, on);
				}
				while (dn!=on);
			}
		}

		// Collection cleared event
		EventHandler cleared;
		/// <summary>
		/// Occurs when the list is cleared
		/// </summary>
		public event EventHandler Cleared
		{
			add
			{
				EventHandler dn;
				EventHandler on;
				dn = cleared;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler>(ref cleared, on + value, on);
				}
				while (dn!=on);
			}
			remove
			{
				EventHandler dn;
				EventHandler on;
				dn = cleared;
				do
				{
					on = dn;
					dn = System.Threading.Interlocked.CompareExchange<EventHandler>(ref cleared, on - value, on);
				}
				while (dn!=on);
			}
		}

		protected virtual void OnItemAdded(NotifierListEventArgs e)
		{
			// The field is read twice, so a handler removed on another thread between the check
			// and the call can leave it null at the call.
			if (itemAdded != null) itemAdded(this, e);
		}

		protected virtual void OnItemRemoved(NotifierListEventArgs e)
		{
			if (itemRemoved != null) itemRemoved(this, e);
		}

		protected virtual void OnBeforeItemAdded(NotifierListEventArgs e)
		{
			if (beforeItemAdded != null) beforeItemAdded(this, e);
		}

		protected virtual void OnBeforeItemRemoved(NotifierListEventArgs e)
		{
			if (beforeItemRemoved != null) beforeItemRemoved(this, e);
		}

		protected virtual void OnItemInserted(NotifierListEventArgs e)
		{
			if (itemInserted != null) itemInserted(this, e);
		}

		protected virtual void OnBeforeItemInserted(NotifierListEventArgs e)
		{
			if (beforeItemInserted != null) beforeItemInserted(this, e);
		}

		protected virtual void OnCleared(EventArgs e)
		{
			if (cleared != null) cleared(this, e);
		}

		public new void Add(T item)
		{
			// Handlers see the item before it is stored and may set CancelAdd to veto the add.
			OnBeforeItemAdded(new NotifierListEventArgs(item));

			if (!this.CancelAdd)
			{
				base.Add(item);

				OnItemAdded(new NotifierListEventArgs(item));
			}

			// The flag is reset after every call, cancelled or not, so a veto applies to this one
			// add only and handlers must set it again each time.
			this.CancelAdd = false;
		}

		public new void Remove(T item)
		{
			OnBeforeItemRemoved(new NotifierListEventArgs(item));

			if (!this.CancelRemove)
			{
				// Raised only when base.Remove found the item.
				if (base.Remove(item))
					OnItemRemoved(new NotifierListEventArgs(item));
			}

			this.CancelRemove = false;
		}

		public new void Insert(int index, T item)
		{
			OnBeforeItemInserted(new NotifierListEventArgs(index, item));

			if (!this.CancelInsert)
			{
				base.Insert(index, item);

				OnItemInserted(new NotifierListEventArgs(index, item));
			}

			this.CancelInsert = false;
		}

		public new void RemoveAt(int index)
		{
			// Read before notifying so handlers get the item; an index out of range throws here
			// before any event fires.
			T item = this[index];

			OnBeforeItemRemoved(new NotifierListEventArgs(item));

			if (!this.CancelRemove)
			{
				base.RemoveAt(index);

				OnItemRemoved(new NotifierListEventArgs(item));
			}

			this.CancelRemove = false;
		}

		public new void AddRange(IEnumerable<T> collection)
		{
			// Raises the single-item events once for the whole range, with Item left at its
			// default and only Collection set.
			OnBeforeItemAdded(new NotifierListEventArgs(collection));

			if (!this.CancelAdd)
			{
				base.AddRange(collection);

				// If the collection is a lazy sequence it is enumerated again by handlers, so it
				// may yield different items than were added.
				OnItemAdded(new NotifierListEventArgs(collection));
			}

			this.CancelAdd = false;
		}

		public new void InsertRange(int index, IEnumerable<T> collection)
		{
			OnBeforeItemInserted(new NotifierListEventArgs(index, collection));

			if (!this.CancelInsert)
			{
				base.InsertRange(index, collection);

				OnItemInserted(new NotifierListEventArgs(index, collection));
			}

			this.CancelInsert = false;
		}

		public new void RemoveRange(int index, int count)
		{
			// The range is copied first because after base.RemoveRange the items can no longer be
			// read from the list.
			List<T> removed = GetRange(index, count);

			foreach (T item in removed)
			{
				// One Before event per item, but any handler setting CancelRemove cancels the
				// whole range; there is no per-item veto.
				OnBeforeItemRemoved(new NotifierListEventArgs(item));
			}

			if (!this.CancelRemove)
			{
				base.RemoveRange(index, count);

				foreach (T item in removed)
				{
					OnItemRemoved(new NotifierListEventArgs(item));
				}
			}

			this.CancelRemove = false;
		}

		/// <summary>
		/// Clear has no Before event and cannot be cancelled, and it raises no ItemRemoved for the
		/// items it drops.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			OnCleared(EventArgs.Empty);
		}
	}
}
