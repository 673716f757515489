/*
 * Hosts a set of FlexWindow objects on one XNA game component, assigning them depth slots, passing
 * input to them and drawing them. Adds and removes on ManagedFlexWindows are not applied at once:
 * the collection's events queue them and raise resort flags, and refreshUpdateList drains the
 * queues into the update and draw lists before any loop walks those lists. Each Update polls
 * gamepad, keyboard and mouse state, then routes messages either to the modal window alone or to
 * windows front to back, with topmost windows getting the first chance. Events from the host
 * Windows form take the same route. Draw paints the windows back to front into an offscreen render
 * target and then copies it to the back buffer, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;
using FlexColor = FlexNA.Framework.Graphics.FlexColor;
using Control = FlexNA.Framework.Application.Interactive.Controls.Control;
using KeyPressEventArgs = FlexNA.Framework.Application.Interactive.Controls.KeyPressEventArgs;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace FlexNA.Framework.Application.Interactive
{
	/// <summary>
	/// A drawable game component that owns the window lists, the z-order bookkeeping and the
	/// offscreen buffer, and raises screen-level input events before routing them to windows.
	/// </summary>
	public class Screen : DrawableGameComponent, IFlexAppEvents
	{
		/// <summary>
		/// Supplies the AfterDisplayModeReset event and the LoadResourceContent call used by
		/// LoadContent.
		/// </summary>
		protected FlexApp graphicsApplication;

		/// <summary>
		/// Begin and End bracket the polling inside each Update, and each device then exposes a
		/// previous and a current state for comparison.
		/// </summary>
		private PollingInputManager polling = new PollingInputManager();
		/// <summary>
		/// Read once per instance. The [0] index throws when the entry assembly carries no
		/// AssemblyTitleAttribute, so construction fails in that case.
		/// </summary>
		private AssemblyTitleAttribute titleAttribute =
			(AssemblyTitleAttribute)Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0];
		/// <summary>
		/// Set to "Title, Version x" in the constructor and drawn only by the assembly-info
		/// diagnostics line.
		/// </summary>
		private string assemblyInfo = "";
		
		/// <summary>
		/// Holds the same windows as the draw list, sorted front to back, and is used for Update
		/// calls and for input routing.
		/// </summary>
		private List<FlexWindow> fw_update_list;
		/// <summary>
		/// Holds the same windows sorted back to front for painting. Its membership is changed only
		/// by refreshUpdateList.
		/// </summary>
		private List<FlexWindow> fw_draw_list;

		/// <summary>
		/// Set by add, remove, focus and close, and cleared once the matching list is sorted, so a
		/// sort runs only after something changed.
		/// </summary>
		private bool updateListNeedsResorting;
		private bool drawListNeedsResorting;

		/// <summary>
		/// Pending membership changes that are applied to both internal lists at the next
		/// refreshUpdateList.
		/// </summary>
		private List<FlexWindow> fws_to_be_added;
		private List<FlexWindow> fws_to_be_removed;

		/// <summary>
		/// Depth spacing between windows. 1 - 0.01 * Count reaches 0 at 100 managed windows and
		/// goes below 0 past that.
		/// </summary>
		private float zOrderIncrement = 0.01f;
		/// <summary>
		/// The slot given to a newly added or newly focused window. It is recomputed from the
		/// window count after each add or remove.
		/// </summary>
		private float currentClosestZOrder;

		internal Control mouseEnterControl;
		/// <summary>
		/// Cleared to null by handleMouseInput on any poll in which no mouse button is held, and
		/// disposed with the screen.
		/// </summary>
		internal Control MouseDownOwner { get; set; }

		/// <summary>
		/// Null until Initialize creates the buffer.
		/// </summary>
		public RenderTarget2D DrawingSurface
		{
			get { return main_buffer; }
		}
		internal RenderTarget2D main_buffer;

		/// <summary>
		/// Gates the whole diagnostics overlay. The three flags below it each pick one line within
		/// that overlay.
		/// </summary>
		public bool Diagnostics_All_IsVisible { get; set; }
		public bool Diagnostics_FPS_IsVisible { get; set; }
		public bool Diagnostics_AssemblyInfo_IsVisible { get; set; }
		public bool Diagnostics_MousePosition_IsVisible { get; set; }

		/// <summary>
		/// The setter is private, but the collection itself can be changed from outside. Its add
		/// and remove handlers keep z-orders, focus handlers and the pending queues in step.
		/// </summary>
		public NotifierList<FlexWindow> ManagedFlexWindows { get; private set; }
		/// <summary>
		/// A duplicate add is cancelled without an error, and removing a window that is not present
		/// throws. Its windows are disposed together with the screen.
		/// </summary>
		public NotifierList<FlexWindow> RegisteredFlexWindows { get; set; }
		
		/// <summary>
		/// While this is set, it alone receives Windows mouse, key-preview, gamepad and
		/// polling-mouse messages, and polling keyboard messages if it accepts them. Draw excludes
		/// it from the normal passes and paints it last, and Update refocuses it each frame.
		/// </summary>
		public FlexWindow ModalFlexWindow { get; set; }

		/// <summary>
		/// Becomes true only after base.Initialize returns.
		/// </summary>
		public bool Initialized { get; private set; }

		public Color BackColor { get; set; }

		internal Renderer2D Renderer2D { get; set; }

		/// <summary>
		/// Written at the end of handleMouseInput, so during a frame's mouse dispatch it still
		/// holds the previous frame's position.
		/// </summary>
		public Point CurrentMousePosition { get; private set; }

		/// <summary>
		/// Reads the back buffer size and gives 0 before a graphics device exists. The same holds
		/// for Height.
		/// </summary>
		public int Width
		{
			get
			{
				if (this.GraphicsDevice != null)
				{
					return this.GraphicsDevice.PresentationParameters.BackBufferWidth;
				}
				return 0;
			}
		}

		public int Height
		{
			get
			{
				if (this.GraphicsDevice != null)
				{
					return this.GraphicsDevice.PresentationParameters.BackBufferHeight;
				}
				return 0;
			}
		}

		/// <summary>
		/// Set by the display-mode-reset handler and cleared at the start of each Update, so it
		/// stays true at most until the next frame begins.
		/// </summary>
		internal bool resetMessageLoop;

		/// <summary>
		/// Drops the next Windows form input event of any kind and clears itself. Polled input is
		/// not affected. While Enabled is false the forwarders return before they check this flag,
		/// so it stays set.
		/// </summary>
		public bool IgnoreNextInput { get; set; }

		internal Control inputFocusControl = null;
		
		/// <summary>
		/// Wires up the collection and display-reset handlers and stores the back color, using
		/// DimGray when none is passed. It needs an entry assembly with a title attribute and a
		/// version.
		/// </summary>
		public Screen(FlexApp managingApplication, Color? backColor = null)
			: base(managingApplication)
		{
			this.graphicsApplication = managingApplication;
			
			this.ManagedFlexWindows = new NotifierList<FlexWindow>();
			this.RegisteredFlexWindows = new NotifierList<FlexWindow>();
			
			this.fw_update_list = new List<FlexWindow>();
			this.fw_draw_list = new List<FlexWindow>();

			this.fws_to_be_added = new List<FlexWindow>();
			this.fws_to_be_removed = new List<FlexWindow>();

			// Managed windows get all four handlers: the Before handlers validate, and the after
			// handlers update z-orders and the pending queues.
			this.ManagedFlexWindows.ItemAdded += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(ManagedFlexWindows_ItemAdded);
			this.ManagedFlexWindows.BeforeItemAdded += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(ManagedFlexWindows_BeforeItemAdded);
			this.ManagedFlexWindows.ItemRemoved += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(ManagedFlexWindows_ItemRemoved);
			this.ManagedFlexWindows.BeforeItemRemoved += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(ManagedFlexWindows_BeforeItemRemoved);

			// Registered windows get only the Before handlers, which enforce uniqueness and
			// presence. No z-order or queue work is done for them.
			this.RegisteredFlexWindows.BeforeItemAdded += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(RegisteredFlexWindows_BeforeItemAdded);
			this.RegisteredFlexWindows.BeforeItemRemoved += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(RegisteredFlexWindows_BeforeItemRemoved);

			this.graphicsApplication.AfterDisplayModeReset += new EventHandler(graphicsApplication_AfterDisplayModeReset);

			if (backColor == null)
			{
				this.BackColor = Color.DimGray;
			}
			else
			{
				this.BackColor = backColor.Value;
			}

			this.assemblyInfo =
				titleAttribute.Title + ", " +
			   "Version " + Assembly.GetEntryAssembly().GetName().Version.ToString();
		}
		
		void graphicsApplication_AfterDisplayModeReset(object sender, EventArgs e)
		{
			this.resetMessageLoop = true;
		}
		
		/// <summary>
		/// Compares by reference. Removing a window that is not in the collection throws before the
		/// removal happens.
		/// </summary>
		void RegisteredFlexWindows_BeforeItemRemoved(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
		{
			Boolean itemExists = false;
			foreach (FlexWindow fw in this.RegisteredFlexWindows)
			{
				if (fw == e.Item)
				{
					itemExists = true;
				}
			}
			if (!itemExists)
			{
				throw new InvalidOperationException("Cannot remove " + e.Item.GetType().Name + ".  The item does not exist in " + this.RegisteredFlexWindows.GetType().Name + ".  This is most likely caused by manually removing a flex window from the RegisteredFlexWindows collection before or after its Unload() method was called.");
			}
		}

		/// <summary>
		/// Unlike the managed collection, a duplicate is turned away by setting CancelAdd instead
		/// of throwing.
		/// </summary>
		void RegisteredFlexWindows_BeforeItemAdded(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
		{
			foreach (FlexWindow fw in this.RegisteredFlexWindows)
			{
				if (fw == e.Item)
				{
					this.RegisteredFlexWindows.CancelAdd = true;
				}
			}
		}

		/// <summary>
		/// Checks, by reference, that the window is in the managed collection and then in both
		/// internal lists. The first missing one makes the removal throw.
		/// </summary>
		void ManagedFlexWindows_BeforeItemRemoved(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
		{
			Boolean itemExists = false;
			foreach (FlexWindow fw in this.ManagedFlexWindows)
			{
				if (fw == e.Item)
				{
					itemExists = true;
				}
			}
			if (!itemExists)
			{
				throw new InvalidOperationException("Cannot remove " + e.Item.GetType().Name + ".  The item does not exist in " + this.ManagedFlexWindows.GetType().Name + ".  This is most likely caused by manually removing a flex window from the ManagedFlexWindows collection before or after calling its Unload() method.");
			}

			// The window must still be in the internal update and draw lists as well as the
			// managed collection. A window whose removal is still queued fails these checks; one
			// whose add has not been applied yet skips them.
			if (this.fws_to_be_added.Contains(e.Item))
			{
				return;
			}
			itemExists = false;
			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw == e.Item)
				{
					itemExists = true;
				}
			}
			if (!itemExists)
			{
				throw new InvalidOperationException("Cannot remove " + e.Item.GetType().Name + ".  The item does not exist in " + this.fw_update_list.GetType().Name + ".  This is most likely caused by manually removing a flex window from the ManagedFlexWindows collection before or after calling its Unload() method.");
			}

			itemExists = false;
			foreach (FlexWindow fw in this.fw_draw_list)
			{
				if (fw == e.Item)
				{
					itemExists = true;
				}
			}
			if (!itemExists)
			{
				throw new InvalidOperationException("Cannot remove " + e.Item.GetType().Name + ".  The item does not exist in " + this.fw_draw_list.GetType().Name + ".  This is most likely caused by manually removing a flex window from the ManagedFlexWindows collection before or after calling its Unload() method.");
			}
		}

		/// <summary>
		/// Closes the gap left by the removed window, queues it to be removed from the internal
		/// lists and detaches the handlers added in ManagedFlexWindows_ItemAdded.
		/// </summary>
		void ManagedFlexWindows_ItemRemoved(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
		{
			// Z-orders step down from 1 by zOrderIncrement per window, so the newest or most
			// recently focused window sits nearest at 1 - 0.01 * Count. With three windows the
			// closest slot is 0.97. The windows in front of the removed one move back a slot, so
			// the closest slot recomputed from the count is still the front one.
			foreach (FlexWindow fw in this.ManagedFlexWindows)
			{
				// Example: with windows at 0.99, 0.98 and 0.97, removing the 0.98 one moves the
				// 0.97 window to 0.98. With Count then 2, the closest slot also becomes 0.98.
				if (fw.ZOrder < e.Item.ZOrder)
				{
					fw.ZOrder += this.zOrderIncrement;
				}
			}
			this.currentClosestZOrder = 1f - (this.zOrderIncrement * this.ManagedFlexWindows.Count);
			// Removals are queued instead of applied at once, so the update and draw lists are
			// never changed while a loop is iterating them. The queue is drained in
			// refreshUpdateList. A window whose add is still queued is taken off that queue.
			if (!this.fws_to_be_added.Remove(e.Item))
			{
				this.fws_to_be_removed.Add(e.Item);
			}
			// The handlers attached when the window was added are detached, so a window added
			// again has one of each.
			e.Item.GotFocus -= new EventHandler(Item_GotFocus);
			e.Item.Closed -= new EventHandler(Item_Closed);

			this.updateListNeedsResorting = true;
			this.drawListNeedsResorting = true;
		}

		/// <summary>
		/// A second add of the same window throws here, so each managed window appears once and
		/// gets one set of handlers.
		/// </summary>
		void ManagedFlexWindows_BeforeItemAdded(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
		{
			foreach (FlexWindow fw in this.ManagedFlexWindows)
			{
				if (fw == e.Item)
				{
					throw new InvalidOperationException("Cannot add " + e.Item.GetType().Name + ".  The item already exists in the ManagedFlexWindows collection.  This is most likely caused by manually adding a flex window to the ManagedFlexWindows collection before or after calling its Show() or Load() method.");
				}
			}
		}

		/// <summary>
		/// Gives the new window the closest slot. Once the first window is counted it gets 0.99,
		/// and a second window gets 0.98. The window then waits in the add queue until the next
		/// refreshUpdateList.
		/// </summary>
		void ManagedFlexWindows_ItemAdded(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
		{
			this.currentClosestZOrder = 1f - (this.zOrderIncrement * this.ManagedFlexWindows.Count);
			e.Item.ZOrder = this.currentClosestZOrder;
			this.fws_to_be_added.Add(e.Item);

			this.updateListNeedsResorting = true;
			this.drawListNeedsResorting = true;

			// Focus moves the window to the front slot, and Close hands focus to the next-closest
			// visible window. Both handlers are removed again in ManagedFlexWindows_ItemRemoved.
			e.Item.GotFocus += new EventHandler(Item_GotFocus);
			e.Item.Closed += new EventHandler(Item_Closed);
		}

		/// <summary>
		/// Runs for a managed window's Closed event. The closed window stays in the collection, so
		/// it is skipped by reference when choosing the next window to focus.
		/// </summary>
		void Item_Closed(object sender, EventArgs e)
		{
			FlexWindow closedWindow = (FlexWindow)sender;

			Single closest = 1f;
			FlexWindow closestFw = null;

			// The visible window with the lowest ZOrder, other than the one just closed, is the
			// closest one and gets focus after a close. If no other visible window has a ZOrder
			// below 1, closestFw stays null and nothing is focused.
			foreach (FlexWindow fw in this.ManagedFlexWindows)
			{
				if (fw != closedWindow && fw.Visible && fw.ZOrder < closest)
				{
					closest = fw.ZOrder;
					closestFw = fw;
				}
			}
			if (closestFw != null)
			{
				closestFw.Focused = true;
			}

			// Focus changes can move z-orders, so both lists are flagged for sorting at their next
			// refresh.
			this.updateListNeedsResorting = true;
			this.drawListNeedsResorting = true;
		}

		/// <summary>
		/// The type check skips the z-order change for a sender that is not a FlexWindow, but the
		/// lists are still flagged for sorting.
		/// </summary>
		void Item_GotFocus(object sender, EventArgs e)
		{
			if (sender is FlexWindow)
			{
				FlexWindow fw = (FlexWindow)sender;
				this.refreshZOrders(fw);
			}

			this.updateListNeedsResorting = true;
			this.drawListNeedsResorting = true;
		}

		/// <summary>
		/// Example: A 0.99, B 0.98 and C 0.97 (closest). Focusing A records 0.99 and sets A to
		/// 0.97. B (0.98) and C (0.97) are both below 0.99, so they become 0.99 and 0.98. Every
		/// window other than A gets Focused set to false.
		/// </summary>
		private void refreshZOrders(FlexWindow closestFlexWindow)
		{
			// If the window already holds the closest slot, only the other windows lose focus.
			// Otherwise it takes the closest slot and every window in front of its old slot moves
			// back by one increment, so no two windows share a slot.
			if (closestFlexWindow.ZOrder == this.currentClosestZOrder)
			{
				foreach (FlexWindow fw in this.ManagedFlexWindows)
				{
					if (fw != closestFlexWindow)
					{
						fw.Focused = false;
					}
				}
			}
			else
			{
				Single previousZOrder = closestFlexWindow.ZOrder;
				closestFlexWindow.ZOrder = this.currentClosestZOrder;
				foreach (FlexWindow fw in this.ManagedFlexWindows)
				{
					if (fw != closestFlexWindow)
					{
						if (fw.ZOrder < previousZOrder)
						{
							fw.ZOrder += zOrderIncrement;
						}
						fw.Focused = false;
					}
				}
			}
		}

		/// <summary>
		/// Must run before the first Draw, because it creates main_buffer and Renderer2D. It
		/// subscribes to the host form's input events, which then reach the screen through the
		/// forwarders below.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			this.Initialized = true;

			FlexApp.WindowsForm.PreviewKeyDown += WindowsForm_PreviewKeyDown;
			
			FlexApp.WindowsForm.MouseClick += WindowsForm_MouseClick;
			FlexApp.WindowsForm.MouseDoubleClick += WindowsForm_MouseDoubleClick;
			FlexApp.WindowsForm.MouseDown += WindowsForm_MouseDown;
			FlexApp.WindowsForm.MouseUp += WindowsForm_MouseUp;
			FlexApp.WindowsForm.MouseWheel += WindowsForm_MouseWheel;
			FlexApp.WindowsForm.MouseMove += WindowsForm_MouseMove;

			FlexApp.WindowsForm.MouseEnter += WindowsForm_MouseEnter;
			FlexApp.WindowsForm.MouseHover += WindowsForm_MouseHover;
			FlexApp.WindowsForm.MouseLeave += WindowsForm_MouseLeave;
			
			FlexApp.WindowsForm.GotFocus += WindowsForm_GotFocus;
			FlexApp.WindowsForm.LostFocus += WindowsForm_LostFocus;

			FlexApp.WindowsForm.Click += WindowsForm_Click;
			FlexApp.WindowsForm.DoubleClick += WindowsForm_DoubleClick;

			PresentationParameters p = this.GraphicsDevice.PresentationParameters;
			// With PreserveContents, render target contents are kept across SetRenderTarget
			// switches instead of being discarded.
			p.RenderTargetUsage = RenderTargetUsage.PreserveContents;

			// The buffer matches the back buffer's size and formats at the moment Initialize runs,
			// has no mipmaps and no multisampling, and also preserves its contents.
			this.main_buffer = new RenderTarget2D(
				this.GraphicsDevice,
				p.BackBufferWidth,
				p.BackBufferHeight,
				false,
				p.BackBufferFormat,
				p.DepthStencilFormat,
				0,
				RenderTargetUsage.PreserveContents);

			this.Renderer2D = new Renderer2D(this.GraphicsDevice);

			DiagnosticsWriter.Font = Fonts.TahomaRegular8pt;

			// An alpha of 200 gives the diagnostics writer a mostly opaque black background.
			DiagnosticsWriter.BackColor = new FlexColor(0, 0, 0, 200);
			DiagnosticsWriter.ForeColor = Color.WhiteSmoke;
			DiagnosticsWriter.Position = new Vector2(10, 100);
			
			// Runs before the first Update, whose Begin and End need the poller ready.
			this.polling.Initialize();
		}
		
		
		/// <summary>
		/// Enabled=false makes the form forwarders drop input, and Visible=false is the standard
		/// game-component switch for drawing. The two methods below flip both flags together.
		/// </summary>
		public void HideAndDisable()
		{
			this.Enabled = false;
			this.Visible = false;
		}
		public void ShowAndEnable()
		{
			this.Enabled = true;
			this.Visible = true;
		}

		#region events
		
		/// <summary>
		/// Lets the parameterless form forwarders share one enabled check and one IgnoreNextInput
		/// check in DispatchWindowsEvent.
		/// </summary>
		private delegate void WindowsEvent(EventArgs e);

		#endregion

		#region Input Event Forwarders

		/// <summary>
		/// These forwarders only raise the screen's own events. Unlike the mouse-button forwarders,
		/// they send nothing to the windows.
		/// </summary>
		void WindowsForm_DoubleClick(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnDoubleClick, e);
		}
		void WindowsForm_Click(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnClick, e);
		}
		void WindowsForm_LostFocus(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnLostFocus, e);
		}
		void WindowsForm_GotFocus(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnGotFocus, e);
		}
		void WindowsForm_MouseLeave(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnMouseLeave, e);
		}
		void WindowsForm_MouseHover(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnMouseHover, e);
		}
		void WindowsForm_MouseEnter(object sender, EventArgs e)
		{
			DispatchWindowsEvent(this.OnMouseEnter, e);
		}

		/// <summary>
		/// Drops the event while the screen is disabled. Otherwise it uses up a pending
		/// IgnoreNextInput, or failing that invokes the given On* method.
		/// </summary>
		private void DispatchWindowsEvent(WindowsEvent winEvent, EventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			winEvent(e);
		}

		/// <summary>
		/// Each mouse forwarder raises the screen-level event first and then sends a
		/// WindowsMouseEventMessage to the windows under the cursor.
		/// </summary>
		void WindowsForm_MouseWheel(object sender, MouseEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			this.OnMouseWheel(e);
			this.sendWindowsMouseEventMessage(MouseButtonEventTypes.MouseWheel, e);
		}
		void WindowsForm_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			this.OnWindowsMouseMove(e);
			this.sendWindowsMouseEventMessage(MouseButtonEventTypes.MouseMove, e);
		}
		void WindowsForm_MouseUp(object sender, MouseEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			this.OnMouseUp(e);
			this.sendWindowsMouseEventMessage(MouseButtonEventTypes.MouseUp, e);
		}
		void WindowsForm_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			this.OnMouseDown(e);
			this.sendWindowsMouseEventMessage(MouseButtonEventTypes.MouseDown, e);
		}
		void WindowsForm_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			this.OnMouseDoubleClick(e);
			this.sendWindowsMouseEventMessage(MouseButtonEventTypes.MouseDoubleClick, e);
		}
		void WindowsForm_MouseClick(object sender, MouseEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}
			this.OnMouseClick(e);
			this.sendWindowsMouseEventMessage(MouseButtonEventTypes.MouseClick, e);
		}

		/// <summary>
		/// Passes the key code and the Shift state to FlexMethods.DecodeAndDispatchKeyPress along
		/// with this screen, then routes the same message to the windows.
		/// </summary>
		void WindowsForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (this.Enabled == false)
			{
				return;
			}
			if (this.IgnoreNextInput)
			{
				this.IgnoreNextInput = false;
				return;
			}

			WindowsKeyboardEventMessage msg = new WindowsKeyboardEventMessage();
			msg.Key = e.KeyCode;
			msg.Shift = e.Shift;
			FlexMethods.DecodeAndDispatchKeyPress(msg, this);

			// As for the mouse, a shown modal window takes the keys alone.
			if (this.ModalFlexWindow != null)
			{
				this.ModalFlexWindow.ProcessMessage(msg);
				return;
			}

			// Applies pending adds and removes before the loop, so the loop sees current
			// membership and does not change the list while walking it.
			this.refreshUpdateList();

			// The Processed flag is not checked here, so every enabled and visible window receives
			// the key.
			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.Enabled && fw.Visible)
				{
					fw.ProcessMessage(msg);
				}
			}
		}

		#endregion

		/// <summary>
		/// Applies queued removals before queued adds, so a window removed and then added again
		/// before a drain ends up once in each list. Both lists get the same members, but only the
		/// update list is sorted here.
		/// </summary>
		private void refreshUpdateList()
		{
			foreach (FlexWindow fw in this.fws_to_be_removed)
			{
				this.fw_update_list.Remove(fw);
				this.fw_draw_list.Remove(fw);
			}
			this.fws_to_be_removed.Clear();

			foreach (FlexWindow fw in this.fws_to_be_added)
			{
				this.fw_update_list.Add(fw);
				this.fw_draw_list.Add(fw);
			}
			this.fws_to_be_added.Clear();

			if (this.updateListNeedsResorting)
			{
				// Front to back gives the nearest window the first chance to mark a message
				// Processed.
				this.fw_update_list.Sort(new ControlSorter(FlexNA.Framework.Application.Interactive.Controls.SortDirections.FrontToBack));
				this.updateListNeedsResorting = false;
			}
		}

		/// <summary>
		/// Only reorders the draw list. Its membership is changed by refreshUpdateList, so a window
		/// added after the last Update or input event is not drawn until the next drain.
		/// </summary>
		private void refreshDrawList()
		{
			if (this.drawListNeedsResorting)
			{
				this.fw_draw_list.Sort(new ControlSorter(FlexNA.Framework.Application.Interactive.Controls.SortDirections.BackToFront));
				this.drawListNeedsResorting = false;
			}
		}

		/// <summary>
		/// Content loading is left to the managing application.
		/// </summary>
		protected override void LoadContent()
		{
			this.graphicsApplication.LoadResourceContent();
		}

		/// <summary>
		/// Makes two passes over the front-to-back list: first topmost windows, then the others. A
		/// window receives the message only if the cursor point lies within its mouse-enter region
		/// and no earlier window has marked it Processed. For example, a topmost window under the
		/// cursor that handles a click keeps a nearer non-topmost window from seeing it.
		/// </summary>
		private void sendWindowsMouseEventMessage(MouseButtonEventTypes type, MouseEventArgs e)
		{
			WindowsMouseEventMessage msg = new WindowsMouseEventMessage();

			msg.MouseButtonEventType = type;
			msg.MouseEventArgs = e;

			if (this.ModalFlexWindow != null)
			{
				// this is a special case.  as long as a modal FlexWindow is shown, messages are sent only to it.
				this.ModalFlexWindow.ProcessMessage(msg);
				return;
			}

			this.refreshUpdateList();

			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.TopMost &&
					fw.Enabled &&
					fw.Visible &&
					msg.Processed == false &&
					FlexMethods.IsPointWithin(
						fw.GetMouseEnterRegion(),
						new Point(msg.MouseEventArgs.X, msg.MouseEventArgs.Y)))
				{
					fw.ProcessMessage(msg);
				}
			}
			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.TopMost == false &&
					fw.Enabled &&
					fw.Visible &&
					msg.Processed == false &&
					FlexMethods.IsPointWithin(
						fw.GetMouseEnterRegion(),
						new Point(msg.MouseEventArgs.X, msg.MouseEventArgs.Y)))
				{
					fw.ProcessMessage(msg);
				}
			}
		}

		/// <summary>
		/// Runs in this order: poll, route gamepad, keyboard and mouse input, end the poll, then
		/// call Update on windows in front-to-back order. Windows are updated when Enabled and
		/// IsLoaded, whether or not they are visible.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			this.resetMessageLoop = false;

			this.polling.Begin();
			
			// All three handlers read the same Begin and End bracket, so they see one consistent
			// snapshot of this frame's input.
			this.handleGamepadInput(gameTime);
			this.handleKeyboardInput(gameTime);
			this.handleMouseInput(gameTime);

			this.polling.End();

			this.refreshUpdateList();

			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.Enabled && fw.IsLoaded)
				{
					fw.Update(gameTime);
				}
			}

			if (this.ModalFlexWindow != null && this.ModalFlexWindow.Focused == false)
			{
				this.ModalFlexWindow.Focused = true;
			}
		}
		
		#region input waypoint methods

		/// <summary>
		/// Raises GamepadButtonAction through CheckGamepadButtonsAndFireEvents, then sends the
		/// message on. The window loop does not check Processed, so every enabled and visible
		/// window receives it.
		/// </summary>
		private void handleGamepadInput(GameTime gameTime)
		{
			GamepadPollingInputMessage gpm = new GamepadPollingInputMessage(gameTime);
			gpm.PreviousGamepadState = polling.GamePad.PreviousState;
			gpm.CurrentGamepadState = polling.GamePad.CurrentState;

			Control.CheckGamepadButtonsAndFireEvents(
				gpm,
				this.OnGamepadButtonAction);

			// As with the keyboard, a modal window takes the message alone.
			if (this.ModalFlexWindow != null)
			{
				this.ModalFlexWindow.ProcessMessage(gpm);
				return;
			}

			this.refreshUpdateList();

			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.Enabled && fw.Visible)
				{
					fw.ProcessMessage(gpm);
				}
			}
		}

		/// <summary>
		/// Raises the screen's KeyUp and KeyDown through CheckPressedKeysAndFireEvents, then routes
		/// the message topmost first and stops handing it on once a window marks it Processed.
		/// </summary>
		private void handleKeyboardInput(GameTime gameTime)
		{
			KeyboardPollingInputMessage kbm = new KeyboardPollingInputMessage(gameTime);
			kbm.PreviousKeyboardState = polling.Keyboard.PreviousState;
			kbm.CurrentKeyboardState = polling.Keyboard.CurrentState;

			Control.CheckPressedKeysAndFireEvents(
				kbm,
				OnKeyUp,
				OnKeyDown);

			// When the modal window does not accept polling keyboard input, the message still goes
			// to the other windows, even while the modal window is set.
			if (this.ModalFlexWindow != null && this.ModalFlexWindow.CanReceivePollingKeyboardInput)
			{
				// this is a special case.  any messages received while a modal flex window is present and can received polling messages, go to only that window.
				this.ModalFlexWindow.ProcessMessage(kbm);
				return;
			}

			this.refreshUpdateList();

			// Only windows that accept polling keyboard input take part in either pass.
			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.Enabled &&
					fw.Visible &&
					kbm.Processed == false &&
					fw.TopMost &&
					fw.CanReceivePollingKeyboardInput)
				{
					fw.ProcessMessage(kbm);
				}
			}
			foreach (FlexWindow fw in this.fw_update_list)
			{
				if (fw.Enabled &&
					fw.Visible &&
					kbm.Processed == false &&
					fw.TopMost == false &&
					fw.CanReceivePollingKeyboardInput)
				{
					fw.ProcessMessage(kbm);
				}
			}
		}

		/// <summary>
		/// Raises MouseHeldDown when any of the five buttons is pressed and MouseNotHeldDown
		/// otherwise, and raises MouseMove only if X or Y changed since the last poll. No hit test
		/// is done here: windows decide from the message itself.
		/// </summary>
		private void handleMouseInput(GameTime gameTime)
		{
			MousePollingInputMessage mmm = new MousePollingInputMessage(gameTime);
			mmm.PreviousMouseState = polling.Mouse.PreviousState;
			mmm.CurrentMouseState = polling.Mouse.CurrentState;

			if (mmm.CurrentMouseState.LeftButton == ButtonState.Pressed ||
				mmm.CurrentMouseState.MiddleButton == ButtonState.Pressed ||
				mmm.CurrentMouseState.RightButton == ButtonState.Pressed ||
				mmm.CurrentMouseState.XButton1 == ButtonState.Pressed ||
				mmm.CurrentMouseState.XButton2 == ButtonState.Pressed)
			{
				OnMouseHeldDown(new PollingMouseEventArgs(mmm.CurrentMouseState, mmm.PreviousMouseState));
			}
			else
			{
				OnMouseNotHeldDown(new PollingMouseEventArgs(mmm.CurrentMouseState, mmm.PreviousMouseState));
				// Any poll with every button released ends the current press, so the next press
				// can claim a new owner.
				this.MouseDownOwner = null;
			}

			if (mmm.CurrentMouseState.X != mmm.PreviousMouseState.X ||
				mmm.CurrentMouseState.Y != mmm.PreviousMouseState.Y)
			{
				OnMouseMove(new PollingMouseEventArgs(mmm.CurrentMouseState, mmm.PreviousMouseState));
			}

			// The modal window gets the message. The non-modal passes below run only when no modal
			// window is set.
			if (this.ModalFlexWindow != null)
			{
				this.ModalFlexWindow.ProcessMessage(mmm);
			}

			if (this.ModalFlexWindow == null)
			{
				this.refreshUpdateList();
				
				foreach (FlexWindow fw in this.fw_update_list)
				{
					if (fw.Enabled && fw.Visible && mmm.Processed == false && fw.TopMost)
					{
						fw.ProcessMessage(mmm);
					}
				}
				foreach (FlexWindow fw in this.fw_update_list)
				{
					if (fw.Enabled && fw.Visible && mmm.Processed == false && fw.TopMost == false)
					{
						fw.ProcessMessage(mmm);
					}
				}
			}

			this.CurrentMousePosition = new Point(mmm.CurrentMouseState.X, mmm.CurrentMouseState.Y);
		}

		#endregion

		/// <summary>
		/// Paints into main_buffer in layers, with later layers on top: background, non-topmost
		/// windows, topmost windows, the modal window, then diagnostics. It then copies the buffer
		/// to the back buffer. A disposed device makes it return before touching any target.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if (FlexApp.CurrentGraphicsDevice.IsDisposed)
				return;

			FlexApp.CurrentGraphicsDevice.SetRenderTarget(this.main_buffer);

			this.DrawBackground(gameTime);

			this.refreshDrawList();
		
			// The modal window is excluded from both passes so it is drawn once, above everything
			// else.
			foreach (FlexWindow fw in this.fw_draw_list)
			{
				if (fw.Visible && fw.IsLoaded && fw != this.ModalFlexWindow && fw.TopMost == false)
				{
					fw.Draw(gameTime);
				}
			}
			foreach (FlexWindow fw in this.fw_draw_list)
			{
				if (fw.Visible && fw.IsLoaded && fw != this.ModalFlexWindow && fw.TopMost == true)
				{
					fw.Draw(gameTime);
				}
			}

			if (this.ModalFlexWindow != null)
			{
				this.ModalFlexWindow.Draw(gameTime);
			}

			if (Diagnostics_All_IsVisible)
			{
				this.drawDiagnostics(gameTime);
			}

			// Binding null restores the back buffer as the target for the final copy.
			FlexApp.CurrentGraphicsDevice.SetRenderTarget(null);

			// draw the main render target to the screen.
			this.Renderer2D.BeginRendering();
			this.Renderer2D.RenderTexture(main_buffer);
			this.Renderer2D.End();
		}
		
		/// <summary>
		/// Called with main_buffer bound, before any window is drawn. The base version clears the
		/// buffer to BackColor, and an override replaces that clear.
		/// </summary>
		public virtual void DrawBackground(GameTime gameTime)
		{
			FlexApp.CurrentGraphicsDevice.Clear(this.BackColor);
		}

		/// <summary>
		/// Each text line is drawn twice: first in DimGray, offset by 1.5 pixels, then in
		/// WhiteSmoke, so the offset copy shows as a shadow.
		/// </summary>
		private void drawDiagnostics(GameTime gameTime)
		{
			DiagnosticsWriter.Draw(this);

			this.Renderer2D.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

			#region fps
			if (Diagnostics_FPS_IsVisible)
			{
				// FPS is 1 / elapsed seconds, rounded. An elapsed time of 0.0167 s gives 59.88,
				// which is shown as 60.
				this.Renderer2D.DrawString(
					Fonts.TahomaRegular18pt,
					"FPS: " + Math.Round(1 / gameTime.ElapsedGameTime.TotalSeconds).ToString(),
					new Vector2(11.5f, 6.5f),
					Color.DimGray);

				this.Renderer2D.DrawString(
					Fonts.TahomaRegular18pt,
					"FPS: " + Math.Round(1 / gameTime.ElapsedGameTime.TotalSeconds).ToString(),
					new Vector2(10, 5),
					Color.WhiteSmoke);
			}
			#endregion

			#region AssemblyInfo
			if (Diagnostics_AssemblyInfo_IsVisible)
			{
				// Placed 20 pixels above the bottom of the viewport.
				this.Renderer2D.DrawString(
					Fonts.TahomaRegular8pt,
					this.assemblyInfo,
					new Vector2(10, this.GraphicsDevice.Viewport.Height - 20),
					Color.WhiteSmoke);
			}
			#endregion

			#region mouse pos
			if (Diagnostics_MousePosition_IsVisible)
			{
				Vector2 mousePosWritePos = new Vector2();
				// When the FPS line is shown at y=5, the mouse line moves down to y=30 to stay
				// clear of it.
				if (Diagnostics_FPS_IsVisible)
				{
					mousePosWritePos = new Vector2(10, 30);
				}
				else
				{
					mousePosWritePos = new Vector2(10, 5);
				}

				String mousePos = "Mouse (X:" + this.CurrentMousePosition.X + ", Y: " + this.CurrentMousePosition.Y + ")";

				this.Renderer2D.DrawString(
					Fonts.TahomaRegular18pt,
					mousePos,
					mousePosWritePos + new Vector2(1.5f, 1.5f),
					Color.DimGray);

				this.Renderer2D.DrawString(
					Fonts.TahomaRegular18pt,
					mousePos,
					mousePosWritePos,
					Color.WhiteSmoke);
			}
			#endregion

			this.Renderer2D.End();
		}

		#region event triggers

		/// <summary>
		/// Each trigger copies the event to a local before the null check, so an unsubscribe
		/// between the check and the call cannot leave it invoking null.
		/// </summary>
		public void OnKeyDown(PollingKeyboardEventArgs e)
		{
			EventHandler<PollingKeyboardEventArgs> handler = this.KeyDown;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnClick(EventArgs e)
		{
			EventHandler handler = this.Click;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnDoubleClick(EventArgs e)
		{
			EventHandler handler = this.DoubleClick;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnKeyPress(KeyPressEventArgs e)
		{
			EventHandler<KeyPressEventArgs> handler = this.KeyPress;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnKeyUp(PollingKeyboardEventArgs e)
		{
			EventHandler<PollingKeyboardEventArgs> handler = this.KeyUp;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
		{
			EventHandler<System.Windows.Forms.MouseEventArgs> handler = this.MouseClick;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{
			EventHandler<System.Windows.Forms.MouseEventArgs> handler = this.MouseDoubleClick;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			EventHandler<System.Windows.Forms.MouseEventArgs> handler = this.MouseWheel;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			EventHandler<System.Windows.Forms.MouseEventArgs> handler = this.MouseDown;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseMove(PollingMouseEventArgs e)
		{
			EventHandler<PollingMouseEventArgs> handler = this.MouseMove;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnWindowsMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			EventHandler<System.Windows.Forms.MouseEventArgs> handler = this.WindowsMouseMove;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseEnter(EventArgs e)
		{
			EventHandler handler = this.MouseEnter;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseLeave(EventArgs e)
		{
			EventHandler handler = this.MouseLeave;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseHover(EventArgs e)
		{
			EventHandler handler = this.MouseHover;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			EventHandler<System.Windows.Forms.MouseEventArgs> handler = this.MouseUp;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnGotFocus(EventArgs e)
		{
			EventHandler handler = this.GotFocus;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnLostFocus(EventArgs e)
		{
			EventHandler handler = this.LostFocus;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnGamepadButtonAction(EventArgs e)
		{
			EventHandler handler = this.GamepadButtonAction;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void OnMouseHeldDown(PollingMouseEventArgs e)
		{
			EventHandler<PollingMouseEventArgs> handler = this.MouseHeldDown;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		public void OnMouseNotHeldDown(PollingMouseEventArgs e)
		{
			EventHandler<PollingMouseEventArgs> handler = this.MouseNotHeldDown;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#region events

		#region polling key events
		/// <summary>
		/// Click, DoubleClick and the other form events are raised by the forwarders. KeyDown and
		/// KeyUp come from the polled keyboard state.
		/// </summary>
		public event EventHandler<PollingKeyboardEventArgs> KeyDown;
		public event EventHandler Click;
		public event EventHandler DoubleClick;
		public event EventHandler<KeyPressEventArgs> KeyPress;
		public event EventHandler<PollingKeyboardEventArgs> KeyUp;
		#endregion

		#region windows mouse events
		public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseClick;
		public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseDoubleClick;
		public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseWheel;
		#endregion
		#region polling mouse events
		public event EventHandler<PollingMouseEventArgs> MouseMove;
		#endregion
		#region windows mouse events
		/// <summary>
		/// Carries the form's mouse-move args, while MouseMove above carries polled states.
		/// </summary>
		public event EventHandler<System.Windows.Forms.MouseEventArgs> WindowsMouseMove;
		#endregion
		#region windows mouse events
		public event EventHandler MouseEnter;
		public event EventHandler MouseLeave;
		public event EventHandler MouseHover;
		public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseDown;
		public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseUp;
		public event EventHandler GamepadButtonAction;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;
		public event EventHandler<PollingMouseEventArgs> MouseHeldDown;
		public event EventHandler<PollingMouseEventArgs> MouseNotHeldDown;
		#endregion
		#endregion
		#endregion

		/// <summary>
		/// Disposes the base component first, then the buffer, the modal window, the mouse-down
		/// owner, the renderer and every managed and registered window. A window held in more than
		/// one of these places gets Dispose called once per place.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (this.main_buffer != null)
				this.main_buffer.Dispose();

			if (this.ModalFlexWindow != null)
			{
				this.ModalFlexWindow.Dispose();
			}
			if (this.MouseDownOwner != null)
			{
				this.MouseDownOwner.Dispose();
			}
			if (this.Renderer2D != null)
			{
				this.Renderer2D.Dispose();
			}

			foreach (FlexWindow fw in this.ManagedFlexWindows)
			{
				fw.Dispose();
			}
			foreach (FlexWindow fw in this.RegisteredFlexWindows)
			{
				fw.Dispose();
			}
		}
	}
}
