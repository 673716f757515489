/*
 * Implements a UI control that draws itself and its children into an off-screen buffer each frame,
 * then copies that buffer into its parent's buffer, or into the screen's main buffer when it has
 * no parent. Children live in Controls (client area) and FrameControls (drawn over the frame), and
 * adding a control to either list makes this control its Parent. Input arrives through
 * ProcessMessage, which offers each message to the children, frontmost first, and this control
 * acts on it only when no child has marked it processed. Each control keeps its own mouse enter,
 * leave and hover state and mirrors it in the screen's shared mouseEnterControl, inputFocusControl
 * and MouseDownOwner fields, while Update pushes client-area containment down the tree. Hit
 * regions and local mouse coordinates come from combining the cached mouseEnterTransform of each
 * ancestor, which is why the Position, Scale, Origin and Frame setters refresh that cache.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using FlexNA.Framework.Graphics;
using FlexNA.Framework.Application;
using FlexNA.Framework.Application._be;

using WinKeys = System.Windows.Forms.Keys;
using WinMouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace FlexNA.Framework.Application.Interactive.Controls
{
	/// <summary>
	/// Position is relative to the parent's client top-left, while Origin and sizes are in pixels
	/// of this control's whole rectangle, frame included.
	/// </summary>
	public class Control : DrawableEntity2D, IFlexAppEvents
	{
		#region Private Fields

		private float _zOrder = 1;
		private Origins _originOption = Origins.TopLeft;

		/// <summary>
		/// Milliseconds the cursor has stayed nearly still since it entered; -1 means hover is
		/// disarmed, either because it already fired or because the mouse is outside.
		/// </summary>
		private int currentCursorHoverTime = -1;

		private int _height;
		private int _width;
		/// <summary>
		/// Set by the polling mouse handler and cleared in Update when the screen's entered control
		/// moves outside this control's subtree.
		/// </summary>
		internal bool mouseEntered = false;
		/// <summary>
		/// Set when the cursor leaves while a button was held, so that coming back during the same
		/// drag raises MouseEnter again.
		/// </summary>
		private bool mouseLeftAfterEntering = false;

		private bool focused = false;
		/// <summary>
		/// A one-pixel texture rebuilt on every BackColor assignment and released in Dispose.
		/// </summary>
		internal Texture2D backColorTexture;
		private FlexColor backColor;
		/// <summary>
		/// Copied from the parent's mouseWithinClient before each child Update. The root is forced
		/// to true on polls where no button was held.
		/// </summary>
		internal bool mouseCanEnter;
		/// <summary>
		/// True only while the cursor is inside this control's client area and inside every
		/// ancestor's client area as well.
		/// </summary>
		internal bool mouseWithinClient;
		/// <summary>
		/// The render target this control paints into. It is Width by Height and is recreated only
		/// when both are positive.
		/// </summary>
		private RenderTarget2D control_buffer;
		/// <summary>
		/// Cached transform built from Position, the client offset, Scale and Origin. Every setter
		/// that changes one of these rebuilds it, and the region and position methods read it.
		/// </summary>
		private Matrix mouseEnterTransform;
		/// <summary>
		/// When true, the child lists are re-sorted on every Draw and on every ProcessMessage call.
		/// </summary>
		internal bool AutoSort = true;

		private Vector2 position;
		private Vector2 origin;
		private Vector2 scale;
		private Control tabForwardControl;
		private Control tabBackControl;
		private Frame frame;

		#endregion

		#region Public Properties

		/// <summary>
		/// Equal values are ignored, so neither PositionChanged nor the transform rebuild runs for
		/// them.
		/// </summary>
		public Vector2 Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					position = value;
					this.OnPositionChanged(EventArgs.Empty);
					setMouseEnterTransform();
				}
			}
		}

		/// <summary>
		/// Only the SetOrigin overloads assign this, and each assignment rebuilds the hit
		/// transform.
		/// </summary>
		public Vector2 Origin {
			get { return origin; }
			private set {
				origin = value;
				setMouseEnterTransform();
			}
		}

		/// <summary>
		/// Anchors the transform at the client area's top-left. Example: Position (100,50), left
		/// edge 4, top edge 20 and Scale 2 give trueOrigin (108,90).
		/// </summary>
		private void setMouseEnterTransform()
		{
			Vector2 trueOrigin = Position + (client_draw_position) * Scale;
			mouseEnterTransform = new EntityWorld2D(trueOrigin, scale, 0, Origin).GetTransform();
		}

		public Origins OriginOption
		{
			get { return _originOption; }
		}

		public Vector2 Scale
		{
			get { return scale; }
			set
			{
				scale = value; setMouseEnterTransform();
			}
		}

		public bool AutoOrigin {get;set;}

		/// <summary>
		/// Raises ZOrderChanged on every assignment, even when the value is unchanged.
		/// </summary>
		public float ZOrder
		{
			get { return _zOrder; }
			set 
			{
				_zOrder = value;
				this.OnZOrderChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The control's rectangle in its own pixels, shrunk by each enabled frame edge. Example:
		/// 200x100 with edges left 4, top 20, right 4, bottom 4 gives (4,20,192,76). Disabled edges
		/// subtract nothing.
		/// </summary>
		internal Rectangle client_bounds
		{
			get
			{
				Rectangle rt = new Rectangle(0, 0, _width, _height);
				if (this.Frame != null) { 
					Offset offset = Offset.Zero;

					Rectangle buf = rt;
					if (this.Frame.LeftEdgeEnabled)
					{
						offset.Left = this.Frame.LeftEdgeSize;
					}
					if (this.Frame.TopEdgeEnabled)
					{
						offset.Top = this.Frame.TopEdgeSize;
					}
					if (this.Frame.RightEdgeEnabled)
					{
						offset.Right = this.Frame.RightEdgeSize;
					}
					if (this.Frame.BottomEdgeEnabled)
					{
						offset.Bottom = this.Frame.BottomEdgeSize;
					}

					buf.Offset(offset.Left, offset.Top);
					buf.Width -= offset.Left + offset.Right;
					buf.Height -= offset.Top + offset.Bottom;

					rt = buf;
				}
				return rt;
			}
		}

		internal Vector2 client_draw_position
		{
			get
			{
				return new Vector2(client_bounds.X, client_bounds.Y);
			}
		}

		/// <summary>
		/// Adds only this control's Position. Ancestors and Scale are not included.
		/// </summary>
		internal Vector2 client_draw_position_screen_coords
		{
			get
			{
				return Position + client_draw_position;
			}
		}

		/// <summary>
		/// Negative values clamp to 0. Any origin option other than Custom is recomputed for the
		/// new size. The buffer is rebuilt only if Height is also positive, and SizeChanged fires
		/// on every assignment.
		/// </summary>
		public int Width
		{
			get { return _width; }
			set 
			{
				_width = value;
				if (_width < 0) { _width = 0; }
				if (this._originOption != Origins.Custom)
				{
					this.SetOrigin(this._originOption, default(Vector2?));
				}
				this.setControlBuffer(_width, _height);
				this.OnSizeChanged(EventArgs.Empty); 
			}
		}

		public int Height
		{
			get { return _height; }
			set
			{
				_height = value;
				if (_height < 0) { _height = 0; }
				if (this._originOption != Origins.Custom)
				{
					this.SetOrigin(_originOption, default(Vector2?));
				}
				this.setControlBuffer(_width, _height);
				this.OnSizeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Converts a client width into a full Width by adding the enabled left and right edges.
		/// Example: 192 with edges of 4 and 4 sets Width to 200.
		/// </summary>
		public int ClientWidth
		{
			get { return this.client_bounds.Width; }
			set {
				int leftEdge = 0;
				int rightEdge = 0;
				if (this.Frame != null)
				{
					if (this.Frame.LeftEdgeEnabled) { leftEdge = this.Frame.LeftEdgeSize; }
					if (this.Frame.RightEdgeEnabled) { rightEdge = this.Frame.RightEdgeSize; }
				}

				this.Width = value + leftEdge + rightEdge; 
			}
		}

		/// <summary>
		/// Same as ClientWidth, but vertical: adds the enabled top and bottom edge sizes.
		/// </summary>
		public int ClientHeight
		{
			get { return this.client_bounds.Height; }
			set {
				int topEdge = 0;
				int bottomEdge = 0;
				if (this.Frame != null)
				{
					if (this.Frame.TopEdgeEnabled) { topEdge = this.Frame.TopEdgeSize; }
					if (this.Frame.BottomEdgeEnabled) { bottomEdge = this.Frame.BottomEdgeSize; }
				}

				this.Height = value + topEdge + bottomEdge;
			}
		}

		/// <summary>
		/// Disposes the previous texture before creating a new one on
		/// FlexApp.CurrentGraphicsDevice, so the device must exist whenever this is assigned, the
		/// constructor included.
		/// </summary>
		public FlexColor BackColor
		{
			get { return backColor; }
			set 
			{ 
				backColor = value;
				if (backColorTexture != null) { backColorTexture.Dispose(); }
				backColorTexture = TextureCreationMethods.GetBlankTexture(FlexApp.CurrentGraphicsDevice, value, 1); 
			}
		}

		/// <summary>
		/// Used by the constructor when no background image is given; subclasses override these for
		/// their own default size.
		/// </summary>
		protected virtual int DefaultWidth
		{
			get { return 50; }
		}

		protected virtual int DefaultHeight
		{
			get { return 50; }
		}

		#endregion

		#region Public Properties

		public NotifierList<Control> Controls { get; set; }

		public NotifierList<Control> FrameControls { get; set; }
		
		public List<ScreenElement2D> Sprites { get; set; }

		public List<ScreenElement2D> FrameSprites { get; set; }

		/// <summary>
		/// The backing field is written last. A parent gaining focus runs resetParentFocus, which
		/// sets this control's Focused to false, and the final write overrides that. It also means
		/// GotFocus handlers still read false.
		/// </summary>
		internal bool Focused
		{
			get
			{
				return focused;
			}
			set
			{
				if (focused != value)
				{
					
					if (value)
					{
						// Clears Focused on the children of every control from this one up to the
						// root, so focused siblings at each level lose focus.
						this.resetParentFocus();
						this.OnGotFocus(EventArgs.Empty);
						if (this.Parent != null)
						{
							this.Parent.Focused = true;
						}

						// Each level sets the screen's input focus after its parent's setter has
						// returned, so the innermost control ends up holding it.
						MyScreen.inputFocusControl = this; 
					}
					else
					{
						this.OnLostFocus(EventArgs.Empty); 
					}
				}

				// Runs even when focus was already set, so the parent chain and the screen's input
				// focus are reasserted on every true assignment.
				if (value)
				{
					if (this.Parent != null)
					{
						this.Parent.Focused = true;
					}
					MyScreen.inputFocusControl = this;
				}

				focused = value;
				
			}
		}

		public bool CanReceiveFocus { get; set; }
		/// <summary>
		/// Assigning a forward target sets CanReceiveFocus on this control, not on the target. The
		/// Tab handler checks the target's own flag.
		/// </summary>
		public Control TabForwardControl {
			get { return this.tabForwardControl; }
			set {
				this.tabForwardControl = value;
				this.CanReceiveFocus = true;
			}
		}
		public Control TabBackControl
		{
			get { return this.tabBackControl; }
			set {
				this.tabBackControl = value;
			}
		}

		public bool CanReceivePollingKeyboardInput { get; set; }

		public Control Parent { get; set; }

		/// <summary>
		/// Update skips MouseLeave when the newly entered control has this control as its Manager.
		/// </summary>
		internal Control Manager { get; set; }

		public Texture2D BackgroundImage { get; set; }
		public ImageLayoutModes BackgroundImageLayout { get; set; }
		public float BackgroundImageOpacity { get; set; }
		public FlexColor BackgroundImageTint { get; set; }
		public float BackgroundImageSaturation { get; set; }

		public TextureAddressMode HorizontalTileMode { get; set; }
		public TextureAddressMode VerticalTileMode { get; set; }
		
		public ScreenElement2D ScrollingBackground { get; set; }

		/// <summary>
		/// The value must not be null, because its PartChanged event is subscribed right away. A
		/// changed part rebuilds the hit transform.
		/// </summary>
		public Frame Frame 
		{ 
			get { return this.frame; }
			set
			{
				this.frame = value;
				this.setMouseEnterTransform();
				frame.PartChanged += new EventHandler(frame_PartChanged);
			}
		}

		/// <summary>
		/// When false, Draw clips the copy into the parent's buffer to the parent's client bounds.
		/// </summary>
		public bool CanPaintOutsideClientArea { get; set; }

		/// <summary>
		/// When true, ProcessMessage clears Processed before returning, so routing continues past
		/// this control. Such a control also never claims MouseDownOwner.
		/// </summary>
		public bool PassThroughInput { get; set; }

		#endregion

		#region Events

		public event EventHandler Click;
		public event EventHandler DoubleClick;
		public event EventHandler<PollingKeyboardEventArgs> KeyDown;
		public event EventHandler<KeyPressEventArgs> KeyPress;
		public event EventHandler<PollingKeyboardEventArgs> KeyUp;
		public event EventHandler<WinMouseEventArgs> MouseClick;
		public event EventHandler<WinMouseEventArgs> MouseDoubleClick;
		public event EventHandler<WinMouseEventArgs> MouseWheel;
		public event EventHandler<PollingMouseEventArgs> MouseMove;
		public event EventHandler<WinMouseEventArgs> MouseDown;
		public event EventHandler<PollingMouseEventArgs> MouseHeldDown;
		public event EventHandler<WinMouseEventArgs> MouseUp;
		public event EventHandler GamepadButtonAction;
		public event EventHandler SizeChanged;
		public event EventHandler MouseEnter;
		public event EventHandler MouseLeave;
		public event EventHandler MouseHover;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;
		public event EventHandler ZOrderChanged;
		public event EventHandler<PaintEventArgs> Paint;
		public event EventHandler<PaintEventArgs> PaintBackground;
		public event EventHandler<PaintEventArgs> PaintFrame;
		public event EventHandler PositionChanged;
		public event EventHandler<UpdatedEventArgs> Updated;

		#endregion

		#region Public Constructors

		/// <summary>
		/// BackColor needs the graphics device and comes first. With a background image, the
		/// control takes the image's size instead of the defaults. createControl runs after sizing.
		/// </summary>
		public Control(Screen screen, Texture2D backgroundImage = null) : base(screen)
		{
			this.BackColor = Color.LightGray;
			this._zOrder = 1;
			this.Frame = Frame.None;

			if (backgroundImage == null)
			{
				this.Width = DefaultWidth;
				this.Height = DefaultHeight;
			}
			else
			{
				this.BackgroundImage = backgroundImage;
				this.Width = backgroundImage.Width;
				this.Height = backgroundImage.Height;
			}	

			createControl();
		}

		#endregion

		#region private methods

		/// <summary>
		/// Wires both lists so that ItemAdded and ItemInserted set Parent and BeforeItemAdded
		/// cancels duplicates. It also subscribes this control's own KeyPress for Tab navigation.
		/// </summary>
		void createControl()
		{
			this.Tint = Color.White;
			this.BlendState = BlendState.AlphaBlend;
			
			this.BackgroundImageLayout = ImageLayoutModes.None;
			this.HorizontalTileMode = TextureAddressMode.Wrap;
			this.VerticalTileMode = TextureAddressMode.Wrap;
			this.Enabled = true;
			this.Visible = true;
			this.Saturation = 1f;
			this.BackgroundImageOpacity = 1f;
			this.BackgroundImageTint = Color.White;
			this.BackgroundImageSaturation = 1f;
			
			this.Opacity = 1f;
			Controls = new NotifierList<Control>();
			Controls.ItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Controls_ItemAdded);
			Controls.BeforeItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Controls_BeforeItemAdded);
			Controls.ItemInserted += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Controls_ItemAdded);

			FrameControls = new NotifierList<Control>();
			FrameControls.ItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(FrameControls_ItemAdded);
			FrameControls.BeforeItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(FrameControls_BeforeItemAdded);
			FrameControls.ItemInserted += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(FrameControls_ItemAdded);

			Sprites = new List<ScreenElement2D>();
			FrameSprites = new List<ScreenElement2D>();
			// Position already defaults to zero, so its setter skips the rebuild here. The Scale
			// setter and the explicit call below build the transform with Scale one.
			Position = Vector2.Zero;
			Scale = Vector2.One;
			this.setMouseEnterTransform();
			this.mouseEntered = false;

			KeyPress += new EventHandler<KeyPressEventArgs>(Control_KeyPress);
		}

		/// <summary>
		/// Tab focuses the forward control, Shift+Tab the back control.
		/// </summary>
		void Control_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.Key == WinKeys.Tab && !e.Shift && this.TabForwardControl != null && this.TabForwardControl.CanReceiveFocus)
			{
				this.TabForwardControl.Focus();
			}

			if (e.Key == WinKeys.Tab && e.Shift && this.TabBackControl != null && this.TabBackControl.CanReceiveFocus)
			{
				this.TabBackControl.Focus();
			}
		}

		void FrameControls_BeforeItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			this.cancelIfExists(sender, e);
		}

		void FrameControls_ItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			this.setParent(e);
		}

		void Controls_BeforeItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			this.cancelIfExists(sender, e);
		}

		void Controls_ItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			this.setParent(e);
		}

		/// <summary>
		/// Handles both single additions (e.Item) and range additions (e.Collection); either may be
		/// null.
		/// </summary>
		void setParent(NotifierList<Control>.NotifierListEventArgs e)
		{
			if (e.Collection != null)
			{
				foreach (Control item in e.Collection)
				{
					item.Parent = this;
				}
			}

			if (e.Item != null)
			{
				e.Item.Parent = this;
			}
		}

		/// <summary>
		/// Cancels the add on the list that raised the event when the item is already in it.
		/// </summary>
		void cancelIfExists(object sender, NotifierList<Control>.NotifierListEventArgs e)
		{
			// Comparison is by reference, so a distinct control that compares equal in other ways
			// is still added.
			NotifierList<Control> list = (NotifierList<Control>)sender;
			foreach (Control item in list)
			{
				if (item == e.Item)
				{
					list.CancelAdd = true;
				}
			}
		}


		/// <summary>
		/// Frame edge sizes change the client offset, which is part of the hit transform.
		/// </summary>
		void frame_PartChanged(object sender, EventArgs e)
		{
			this.setMouseEnterTransform();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Runs before the children's Update, so each child reads the mouseWithinClient this
		/// control computes in the same frame.
		/// </summary>
		internal override void Update(GameTime gameTime)
		{
			#region if frame is unfocused and was entered before, fire leave event, and check subcontrols even if main control isn't entered

			// A control that was entered, but is no longer the screen's entered control, leaves
			// only if the new entered control is not among its ancestors or its descendants up to
			// four levels down and is not managed by it.
			if (MyScreen.mouseEnterControl != this && this.mouseEntered)
			{
				bool foundOne = false;
				for (Control ancestor = this.Parent; ancestor != null; ancestor = ancestor.Parent)
				{
					if (ancestor == MyScreen.mouseEnterControl)
					{
						foundOne = true;
					}
				}
				foreach (Control control in this.Controls)
				{
					if (control == MyScreen.mouseEnterControl)
					{
						foundOne = true;
					}

					if (control.Controls.Count > 0)
					{
						foreach (Control innerControl in control.Controls)
						{
							if (innerControl == MyScreen.mouseEnterControl)
							{
								foundOne = true;
							}

							if (innerControl.Controls.Count > 0)
							{
								foreach (Control innerMostControl in innerControl.Controls)
								{
									if (innerMostControl == MyScreen.mouseEnterControl)
									{
										foundOne = true;
									}

									if (innerMostControl.Controls.Count > 0)
									{
										foreach (Control lastControl in innerMostControl.Controls)
										{
											if (lastControl == MyScreen.mouseEnterControl)
											{
												foundOne = true;
											}
										}
									}
								}
							}
						}
					}
				}

				// A null entered control raises no leave here; the polling mouse handler covers
				// that case.
				if (!foundOne && MyScreen.mouseEnterControl != null && MyScreen.mouseEnterControl.Manager != this)
				{
					this.OnMouseLeave(EventArgs.Empty);
					this.mouseEntered = false;
				}
			}

			#endregion

			// Checks the client area only, frame excluded. Example: the cursor is over the title
			// edge, so mouseWithinClient becomes false and children cannot be entered.
			Rectangle r = this.getClientMouseEnterRegion();
			if (FlexMethods.IsPointWithin(r, MyScreen.CurrentMousePosition))
			{
				if (this.Parent != null)
				{
					// Inside this client area but outside the parent's client area still yields
					// false, because the parent's value is inherited.
					this.mouseWithinClient = this.Parent.mouseWithinClient;
				}
				else
				{
					this.mouseWithinClient = true;
				}
			}
			else
			{
				this.mouseWithinClient = false;
			}

			updateChildren(gameTime);

			this.OnUpdated(new UpdatedEventArgs(gameTime));
		}

		/// <summary>
		/// Follows the first child at each level and returns the deepest one reached. Example: A
		/// holds [B,C] and B holds [D], so the result is D. A control with no children returns
		/// itself.
		/// </summary>
		internal Control findInnermostChild(Control source, bool atInnerMost)
		{
			
			if (source.Controls.Count > 0)
			{
				foreach (Control item in source.Controls)
				{
					Control ctrl2 = findInnermostChild(item, false);
					return ctrl2;
				}
				return source;
			}
			else
			{
				return source;
			}
		}

		public void Focus()
		{
			this.Focused = true;
		}

		/// <summary>
		/// The chain includes this control, so its own children lose focus too.
		/// </summary>
		void resetParentFocus()
		{
			List<Control> parentChain = new List<Control>();
			GetParentChain(this, ref parentChain);

			foreach (var item in parentChain)
			{
				if (item.Controls != null)
				{
					foreach (var subItem in item.Controls)
					{
						subItem.Focused = false;
					}
				}
			}
		}

		/// <summary>
		/// Innermost first, root last. Example: C inside B inside A gives [C,B,A]. The list is
		/// appended to and never replaced.
		/// </summary>
		public void GetParentChain(Control control, ref List<Control> list)
		{
			if (control.Parent != null)
			{
				list.Add(control);
				GetParentChain(control.Parent, ref list);
			}
			else
			{
				list.Add(control);
			}
		}

		/// <summary>
		/// The flags are set before each child's Update so that the child sees the parent's state
		/// from this frame.
		/// </summary>
		private void updateChildren(GameTime gameTime)
		{
			foreach (Control control in Controls)
			{
				control.mouseCanEnter = this.mouseWithinClient;
				control.mouseWithinClient = this.mouseWithinClient;
				control.Update(gameTime);
			}

			foreach (ScreenElement2D sprite in Sprites)
			{
				sprite.Update(gameTime);
			}
		}

		/// <summary>
		/// The steps run in order into this control's buffer: background, PaintBackground,
		/// children, Paint, frame, PaintFrame, frame children. Each child's Draw ends with the
		/// render target set back to this buffer, which the later steps rely on.
		/// </summary>
		internal override void Draw(GameTime gameTime)
		{	
			FlexApp.CurrentGraphicsDevice.SetRenderTarget(this.control_buffer);

			paintControl(gameTime);

			OnPaintBackground(new PaintEventArgs(MyScreen.Renderer2D, gameTime, client_bounds, control_buffer));

			paintChildren(gameTime);

			OnPaint(new PaintEventArgs(MyScreen.Renderer2D, gameTime, client_bounds, control_buffer));

			if (Frame.Visible) { DrawFrame(); }

			OnPaintFrame(new PaintEventArgs(MyScreen.Renderer2D, gameTime, client_bounds, control_buffer));

			paintFrameChildren(gameTime);

			// The finished buffer goes into the parent's buffer when there is a parent, and into
			// the screen's main buffer at the root.
			if (Parent != null)
			{
				FlexApp.CurrentGraphicsDevice.SetRenderTarget(this.Parent.control_buffer);
				if (!this.CanPaintOutsideClientArea)
				{
					FlexMethods.SetValidScissorRectangle(FlexApp.CurrentGraphicsDevice, this.Parent.client_bounds);
				}
				MyScreen.Renderer2D.BeginControlRendering(BlendState, Matrix.Identity);
			}
			else
			{
				FlexApp.CurrentGraphicsDevice.SetRenderTarget(MyScreen.main_buffer);
				MyScreen.Renderer2D.BeginControlRendering(BlendState, Matrix.Identity);
			}

			renderer2D.RenderSetSpriteEffect(this.FlipMode);
			// The parent's client offset makes child positions relative to the parent's client
			// area. Example: parent edges left 4, top 20 and child Position (10,10) put the child
			// at (14,30).
			renderer2D.RenderSetPosition(Position + (Parent != null ? Parent.client_draw_position : Vector2.Zero));
			renderer2D.RenderSetScale(Scale);
			renderer2D.RenderSetOrigin(Origin);
			renderer2D.RenderSetOpacity(Opacity);
			renderer2D.RenderSetTint(Tint);
			renderer2D.RenderSetSaturation(Saturation);
			renderer2D.RenderTexture(control_buffer);
			renderer2D.End();
		}

		/// <summary>
		/// An opaque fill of BackColor first overwrites the client area. The background image and
		/// the scrolling background are then blended over the same client rectangle at scale one.
		/// </summary>
		private void paintControl(GameTime gameTime)
		{
			renderer2D.BeginRendering(BlendState.Opaque, null, null, null, null);
			renderer2D.RenderFillRectangle(new Rectangle(client_bounds.X, client_bounds.Y, client_bounds.Width, client_bounds.Height),null, this.BackColor, this.Tint, Saturation);
			renderer2D.End();

			renderer2D.BeginRendering();

			Rectangle destRect = FlexMethods.GetScaledRectangle(client_draw_position, client_bounds.Width, client_bounds.Height, Vector2.One, Vector2.Zero);

			if (BackgroundImage != null)
			{
				renderer2D.RenderSetLayoutMode(BackgroundImageLayout);
				renderer2D.RenderSetDestinationRectangle(destRect);
				
				renderer2D.RenderSetOpacity(BackgroundImageOpacity);
				renderer2D.RenderSetTint(BackgroundImageTint);
				renderer2D.RenderSetSaturation(BackgroundImageSaturation);
				renderer2D.RenderSetHorizontalTileMode(HorizontalTileMode);
				renderer2D.RenderSetVerticalTileMode(VerticalTileMode);
				
				renderer2D.RenderTexture(BackgroundImage);
			}

			if (ScrollingBackground != null && ScrollingBackground.Visible)
			{
				renderer2D.renderParallax(this.ScrollingBackground, Vector2.Zero, Vector2.Zero);
			}

			renderer2D.End();
		}

		/// <summary>
		/// Back to front, so the frontmost controls are drawn last and end up on top.
		/// ProcessMessage sorts in the opposite order so that those same controls see input first.
		/// </summary>
		private void paintChildren(GameTime gameTime)
		{
			if (this.AutoSort)
			{
				this.Controls.Sort(new ControlSorter(SortDirections.BackToFront));
			}

			foreach (Control control in this.Controls)
			{
				if (control.Visible)
				{
					control.Draw(gameTime);
				}
			}

			foreach (ScreenElement2D sprite in Sprites)
			{
				if (sprite.Visible)
				{
					sprite.Draw(gameTime);
				}
			}
		}

		private void paintFrameChildren(GameTime gameTime)
		{
			if (this.AutoSort)
			{
				this.FrameControls.Sort(new ControlSorter(SortDirections.BackToFront));
			}

			foreach (Control frameControl in this.FrameControls)
			{
				if (frameControl.Visible)
				{
					frameControl.Draw(gameTime);
				}
			}

			foreach (ScreenElement2D sprite in this.FrameSprites)
			{
				if (sprite.Visible)
				{
					sprite.Draw(gameTime);
				}
			}
		}

		/// <summary>
		/// Returns false when a child marked the message processed, so this control skipped it, and
		/// true otherwise. A set MyScreen.resetMessageLoop stops routing to the remaining children.
		/// </summary>
		internal virtual bool ProcessMessage(InputMessage message)
		{
			if (this.AutoSort)
			{
				this.Controls.Sort(new ControlSorter(SortDirections.FrontToBack));
			}


			if (message is WindowsKeyboardEventMessage)
			{
				WindowsKeyboardEventMessage keyMessage = ((WindowsKeyboardEventMessage)message);
				// Key messages go to every focused child; the Processed flag is checked only after
				// the loop.
				foreach (Control control in Controls)
				{
					if (control.Enabled && control.Visible && control.Focused)
					{
						control.ProcessMessage(keyMessage);
					}

					if (MyScreen.resetMessageLoop)
					{
						break;
					}
				}

				if (message.Processed)
				{
					return false;
				}

				// Dispatches a key press from the decoded message. That is where Tab and Shift+Tab
				// move focus through the Control_KeyPress handler.
				if (Focused)
				{
					FlexMethods.DecodeAndDispatchKeyPress(keyMessage, this);
					keyMessage.Processed = true;
				}
			}

			if (message is WindowsMouseEventMessage)
			{
				WindowsMouseEventMessage mouseMessage = ((WindowsMouseEventMessage)message);
				foreach (Control control in Controls)
				{
					// Button messages go only to children whose whole region, frame included,
					// contains the click point in screen pixels.
					if (control.Enabled && control.Visible && !message.Processed && FlexMethods.IsPointWithin(control.GetMouseEnterRegion(), new Point(mouseMessage.MouseEventArgs.X, mouseMessage.MouseEventArgs.Y)))
					{
						control.ProcessMessage(mouseMessage);
					}

					if (MyScreen.resetMessageLoop)
					{
						break;
					}
				}

				if (message.Processed)
				{
					return false;
				}

				// Converts to coordinates local to this control's outer top-left. Example:
				// absolute position (120,80) and a click at (150,95) give (30,15).
				int x = mouseMessage.MouseEventArgs.X - (int)this.GetAbsolutePosition().X;
				int y = mouseMessage.MouseEventArgs.Y - (int)this.GetAbsolutePosition().Y;

				// Down, click and double-click need mouseEntered, which only the polling mouse
				// handler sets.
				if (mouseEntered)
				{
					if (mouseMessage.MouseButtonEventType == MouseButtonEventTypes.MouseDown)
					{
						if (Parent != null)
						{
							Parent.Focused = true;
						}

						this.Focused = true;

						this.OnMouseDown(new WinMouseEventArgs(mouseMessage.MouseEventArgs.Button, mouseMessage.MouseEventArgs.Clicks, x, y, mouseMessage.MouseEventArgs.Delta));
						mouseMessage.Processed = true;
					}

					if (mouseMessage.MouseButtonEventType == MouseButtonEventTypes.MouseClick)
					{
						if (Parent != null)
						{
							Parent.Focused = true;
						}

						this.Focused = true;
						this.OnMouseClick(new WinMouseEventArgs(mouseMessage.MouseEventArgs.Button, mouseMessage.MouseEventArgs.Clicks, x, y, mouseMessage.MouseEventArgs.Delta));
						this.OnClick(EventArgs.Empty);
						mouseMessage.Processed = true;
					}

					if (mouseMessage.MouseButtonEventType == MouseButtonEventTypes.MouseDoubleClick)
					{
						if (Parent != null)
						{
							Parent.Focused = true;
						}

						this.Focused = true;
						// A double-click also raises Click and MouseClick afterwards, so click
						// handlers run for it as well.
						this.OnMouseDoubleClick(new WinMouseEventArgs(mouseMessage.MouseEventArgs.Button, mouseMessage.MouseEventArgs.Clicks, x, y, mouseMessage.MouseEventArgs.Delta));
						this.OnDoubleClick(EventArgs.Empty);

						this.OnClick(EventArgs.Empty);
						this.OnMouseClick(new WinMouseEventArgs(mouseMessage.MouseEventArgs.Button, mouseMessage.MouseEventArgs.Clicks, x, y, mouseMessage.MouseEventArgs.Delta));
						mouseMessage.Processed = true;
					}
				}

				// A press while the cursor is elsewhere takes focus away from this control.
				if (!this.mouseEntered && mouseMessage.MouseButtonEventType == MouseButtonEventTypes.MouseDown)
				{
					this.Focused = false;
				}

				// MouseUp also reaches a focused control after the cursor has been dragged off it.
				if (this.mouseEntered || this.Focused)
				{
					if (mouseMessage.MouseButtonEventType == MouseButtonEventTypes.MouseUp)
					{
						this.OnMouseUp(new WinMouseEventArgs(mouseMessage.MouseEventArgs.Button, mouseMessage.MouseEventArgs.Clicks, x, y, mouseMessage.MouseEventArgs.Delta));
						mouseMessage.Processed = true;
					}
				}

				// Only the focused control receives wheel messages.
				if (mouseMessage.MouseButtonEventType == MouseButtonEventTypes.MouseWheel && this.focused)
				{
					this.OnMouseWheel(new WinMouseEventArgs(mouseMessage.MouseEventArgs.Button, mouseMessage.MouseEventArgs.Clicks, x, y, mouseMessage.MouseEventArgs.Delta));
					mouseMessage.Processed = true;
				}

			}

			if (message is KeyboardPollingInputMessage)
			{
				KeyboardPollingInputMessage pollingKeyboardMessage = (KeyboardPollingInputMessage)message;
				foreach (Control control in Controls)
				{
					// Only focused children that opt in through CanReceivePollingKeyboardInput
					// receive polled key states.
					if (control.Enabled && control.Visible && !message.Processed && control.CanReceivePollingKeyboardInput && control.Focused)
					{
						control.ProcessMessage(pollingKeyboardMessage);
					}

					if (MyScreen.resetMessageLoop)
					{
						break;
					}
				}

				if (message.Processed)
				{
					return false;
				}

				// Nothing in this branch marks the message processed, so the caller keeps routing
				// it.
				if (this.Focused)
				{
					Control.CheckPressedKeysAndFireEvents(pollingKeyboardMessage, new PollingKeyboardEventDelegate(OnKeyUp), new PollingKeyboardEventDelegate(OnKeyDown));
				}
			}

			if (message is MousePollingInputMessage)
			{
				MousePollingInputMessage mouseMessage = (MousePollingInputMessage)message;
				foreach (Control control in Controls)
				{
					// Every enabled, visible child gets the poll until one marks it processed;
					// each child does its own hit testing.
					if (control.Enabled && control.Visible && !message.Processed)
					{
						control.ProcessMessage(mouseMessage);
					}

					if (MyScreen.resetMessageLoop)
					{
						break;
					}
				}

				if (message.Processed)
				{
					return false;
				}

				MouseState currentMouseMinusOffset, previousMouseState;

				int x = mouseMessage.CurrentMouseState.X - (int)this.GetAbsolutePosition().X;
				int y = mouseMessage.CurrentMouseState.Y - (int)this.GetAbsolutePosition().Y;
				int x2 = mouseMessage.PreviousMouseState.X - (int)this.GetAbsolutePosition().X;
				int y2 = mouseMessage.PreviousMouseState.Y - (int)this.GetAbsolutePosition().Y;

				currentMouseMinusOffset = new MouseState(x, y, mouseMessage.CurrentMouseState.ScrollWheelValue, mouseMessage.CurrentMouseState.LeftButton, mouseMessage.CurrentMouseState.MiddleButton, mouseMessage.CurrentMouseState.RightButton, mouseMessage.CurrentMouseState.XButton1, mouseMessage.CurrentMouseState.XButton2);
				previousMouseState = new MouseState(x2, y2, mouseMessage.PreviousMouseState.ScrollWheelValue, mouseMessage.PreviousMouseState.LeftButton, mouseMessage.PreviousMouseState.MiddleButton, mouseMessage.PreviousMouseState.RightButton, mouseMessage.PreviousMouseState.XButton1, mouseMessage.PreviousMouseState.XButton2);

				// True only when no button was down in the previous state, so enter and leave
				// changes below happen only on polls with no button held.
				bool mouseMoved = (mouseMessage.PreviousMouseState.LeftButton == ButtonState.Released &&
									mouseMessage.PreviousMouseState.MiddleButton == ButtonState.Released &&
									mouseMessage.PreviousMouseState.RightButton == ButtonState.Released &&
									mouseMessage.PreviousMouseState.XButton1 == ButtonState.Released &&
									mouseMessage.PreviousMouseState.XButton2 == ButtonState.Released);

				Rectangle r = this.GetMouseEnterRegion(); // mouse position is reletive to absolute 0,0 not parent's origin

				if (mouseMoved)
				{
					// Root controls may always be entered; children inherit mouseCanEnter from the
					// parent's client containment.
					if (Parent == null)
					{
						this.mouseCanEnter = true;
					}

					// MouseEnter fires only on the transition into the control, and that
					// transition also arms the hover timer at 0.
					if (FlexMethods.IsPointWithin(r, new Point(mouseMessage.CurrentMouseState.X, mouseMessage.CurrentMouseState.Y)) && this.mouseCanEnter)
					{
						if (!this.mouseEntered)
						{
							this.currentCursorHoverTime = 0;
							this.OnMouseEnter(EventArgs.Empty);
							mouseMessage.Processed = true;
						}

						mouseEntered = true;

						MyScreen.mouseEnterControl = this;
					}
					else
					{
						// Clears the screen's entered control whenever this control is not under
						// the cursor on a poll with no button held.
						if (this.mouseEntered)
						{
							this.OnMouseLeave(EventArgs.Empty);
							mouseMessage.Processed = true;
						}

						this.mouseEntered = false;

						MyScreen.mouseEnterControl = null;
					}

					this.mouseLeftAfterEntering = false;
				}

				// Fires only when a button was held, because otherwise the branch above has
				// already cleared mouseEntered. It records the exit so that re-entry can raise
				// MouseEnter below.
				if (!FlexMethods.IsPointWithin(r, new Point(mouseMessage.CurrentMouseState.X, mouseMessage.CurrentMouseState.Y)) && this.mouseEntered)
				{
					mouseLeftAfterEntering = true;
					mouseEntered = false;

					MyScreen.mouseEnterControl = null;

					this.OnMouseLeave(EventArgs.Empty);
					mouseMessage.Processed = true;
				}

				if (FlexMethods.IsPointWithin(r, new Point(mouseMessage.CurrentMouseState.X, mouseMessage.CurrentMouseState.Y)))
				{
					if (mouseMessage.CurrentMouseState.LeftButton == ButtonState.Pressed ||
						mouseMessage.CurrentMouseState.MiddleButton == ButtonState.Pressed ||
						mouseMessage.CurrentMouseState.RightButton == ButtonState.Pressed ||
						mouseMessage.CurrentMouseState.XButton1 == ButtonState.Pressed ||
						mouseMessage.CurrentMouseState.XButton2 == ButtonState.Pressed)
					{
						// The first control under the cursor with a button down claims
						// MouseDownOwner. MouseHeldDown then repeats on every poll while a button
						// stays down inside.
						if (MyScreen.MouseDownOwner == null && !this.PassThroughInput)
						{
							MyScreen.MouseDownOwner = this;
						}
						
						this.OnMouseHeldDown(new PollingMouseEventArgs(currentMouseMinusOffset, previousMouseState));
					}

					if (this.mouseLeftAfterEntering)
					{
						this.mouseLeftAfterEntering = false;
						mouseEntered = true;
						MyScreen.mouseEnterControl = this;
						this.OnMouseEnter(EventArgs.Empty);
						mouseMessage.Processed = true;
					}

					if (mouseMessage.CurrentMouseState.X != mouseMessage.PreviousMouseState.X || mouseMessage.CurrentMouseState.Y != mouseMessage.PreviousMouseState.Y)
					{
						OnMouseMove(new PollingMouseEventArgs(currentMouseMinusOffset, previousMouseState));
					}

					// Any poll with the cursor inside marks the message processed, so controls
					// behind this one and the parent skip it.
					mouseMessage.Processed = true;
				}

				// Hover time grows by the poll's elapsed milliseconds while each step stays within
				// SystemInformation.MouseHoverSize, and a larger step restarts it. Example: a 400
				// ms hover time and 16 ms polls fire after 25 still polls, then disarm until the
				// next enter.
				if (mouseEntered)
				{
					if (currentCursorHoverTime >= 0)
					{
						System.Drawing.Size distance = new System.Drawing.Size(Math.Abs(mouseMessage.CurrentMouseState.X - mouseMessage.PreviousMouseState.X), Math.Abs(mouseMessage.CurrentMouseState.Y - mouseMessage.PreviousMouseState.Y));

						if (distance.Width <= System.Windows.Forms.SystemInformation.MouseHoverSize.Width && distance.Height <= System.Windows.Forms.SystemInformation.MouseHoverSize.Height)
						{
							currentCursorHoverTime += mouseMessage.GameTime.ElapsedGameTime.Milliseconds;
						}
						else
						{
							currentCursorHoverTime = 0;
						}
					}

					if (currentCursorHoverTime >= System.Windows.Forms.SystemInformation.MouseHoverTime)
					{
						currentCursorHoverTime = -1;
						OnMouseHover(EventArgs.Empty);
						mouseMessage.Processed = true;
					}
				}
				else
				{
					this.currentCursorHoverTime = -1;
				}
			}

			if (message is GamepadPollingInputMessage)
			{
				GamepadPollingInputMessage gamepadMessage = (GamepadPollingInputMessage)message;
				// Gamepad polls are not forwarded to children here; they raise events on this
				// control only.
				Control.CheckGamepadButtonsAndFireEvents(gamepadMessage, new GamepadButtonEventDelegate(OnGamepadButtonAction));
			}

			if (this.PassThroughInput)
			{
				// Can also clear a flag this control set earlier in this call.
				message.Processed = false;
			}

			return true;
		}

		/// <summary>
		/// Starts at (0,0) and applies each transform from innermost to root, giving the client
		/// top-left in screen pixels. The size is the client size times the product of all Scales.
		/// </summary>
		private Rectangle getClientMouseEnterRegion()
		{
			List<Control> parents = new List<Control>();
			GetParentChain(this, ref parents);

			Matrix buf;

			Vector2 realMouseEnterOrigin = Vector2.Zero;
			Vector2 realScale = Vector2.One;

			foreach (Control control in parents)
			{
				buf = control.mouseEnterTransform;

				realScale *= control.Scale;
				realMouseEnterOrigin = Vector2.Transform(realMouseEnterOrigin, buf);
			}

			Rectangle r = new Rectangle((int)realMouseEnterOrigin.X, (int)realMouseEnterOrigin.Y, (int)(this.client_bounds.Width * realScale.X), (int)(this.client_bounds.Height * realScale.Y));
			r = FlexMethods.GetNormalizedRectangle(r);

			return r;
		}

		/// <summary>
		/// Same composition as the client region, shifted back by the scaled client offset to the
		/// outer top-left and sized by the full Width and Height. Example: client offset (4,20) at
		/// a combined scale of 2 moves it back by (8,40).
		/// </summary>
		public Rectangle GetMouseEnterRegion()
		{
			List<Control> parents = new List<Control>();
			GetParentChain(this, ref parents);

			Matrix buf;

			Vector2 realMouseEnterOrigin = Vector2.Zero;
			Vector2 realScale = Vector2.One;

			foreach (Control control in parents)
			{
				buf = Matrix.Identity;
				buf = control.mouseEnterTransform;

				realScale *= control.Scale;
				realMouseEnterOrigin = Vector2.Transform(realMouseEnterOrigin, buf);
			}
			
			Rectangle r = new Rectangle((int)(realMouseEnterOrigin.X - (this.client_draw_position.X * realScale.X)), (int)(realMouseEnterOrigin.Y - (this.client_draw_position.Y * realScale.Y)), (int)(this.Width * realScale.X), (int)(this.Height * realScale.Y));
			r = FlexMethods.GetNormalizedRectangle(r);

			return r;
		}

		/// <summary>
		/// The outer top-left in screen pixels, as in GetMouseEnterRegion; ProcessMessage uses it
		/// to make mouse positions local.
		/// </summary>
		public Vector2 GetAbsolutePosition()
		{
			List<Control> parents = new List<Control>();
			GetParentChain(this, ref parents);

			Matrix buf;

			Vector2 realMouseEnterOrigin = Vector2.Zero;
			Vector2 realScale = Vector2.One;

			foreach (Control control in parents)
			{
				buf = Matrix.Identity;
				buf = control.mouseEnterTransform;

				realScale *= control.Scale;
				realMouseEnterOrigin = Vector2.Transform(realMouseEnterOrigin, buf);
			}

			Vector2 res = new Vector2(realMouseEnterOrigin.X - (this.client_draw_position.X * realScale.X), realMouseEnterOrigin.Y - (this.client_draw_position.Y * realScale.Y));
			return res;
		}

		/// <summary>
		/// A zero dimension leaves any existing buffer in place. PreserveContents keeps this
		/// buffer's pixels while children switch render targets in the middle of Draw.
		/// </summary>
		protected void setControlBuffer(int width, int height)
		{
			if (width > 0 && height > 0)
			{
				if (control_buffer != null)
				{
					control_buffer.Dispose();
				}
				control_buffer = new RenderTarget2D(FlexApp.CurrentGraphicsDevice, width, height, false, MyScreen.main_buffer.Format, MyScreen.main_buffer.DepthStencilFormat, 0, RenderTargetUsage.PreserveContents);
			}
		}

		/// <summary>
		/// Marking Custom stops later Width or Height changes from recomputing the origin.
		/// </summary>
		public void SetOrigin(Vector2 position)
		{
			this._originOption = Origins.Custom;
			this.Origin = position;
		}

		public void SetOrigin(float left, float top)
		{
			this._originOption = Origins.Custom;
			this.Origin = new Vector2(left, top);
		}

		/// <summary>
		/// A null custom value becomes zero. Centered uses integer division: 51x51 gives (25,25).
		/// The Width and Height setters call this with the stored option to follow size changes.
		/// </summary>
		public void SetOrigin(Origins option, Vector2? custom = null)
		{
			if (custom == null)
			{
				custom = Vector2.Zero;
			}

			this._originOption = option;

			switch (option)
			{
				case Origins.Centered:
					this.Origin = new Vector2(_width / 2, this._height / 2);
					break;
				case Origins.TopLeft:
					this.Origin = new Vector2(0, 0);
					break;
				case Origins.TopRight:
					this.Origin = new Vector2(_width, 0);
					break;
				case Origins.BottomLeft:
					this.Origin = new Vector2(0, _height);
					break;
				case Origins.BottomRight:
					this.Origin = new Vector2(_width, _height);
					break;
				case Origins.Custom:
					this.Origin = (Vector2)custom;
					break;
				default:
					break;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Each On* method raises its event only when it has subscribers. Subclasses can override
		/// them to react before, after or instead of handlers.
		/// </summary>
		public virtual void OnKeyDown(PollingKeyboardEventArgs e)
		{
			if (KeyDown != null)
			{
				KeyDown(this, e);
			}
		}

		public virtual void OnClick(EventArgs e)
		{
			if (Click != null)
			{
				Click(this, e);
			}
		}

		public virtual void OnDoubleClick(EventArgs e)
		{
			if (DoubleClick != null)
			{
				DoubleClick(this, e);
			}
		}

		public virtual void OnKeyPress(KeyPressEventArgs e)
		{
			if (KeyPress != null)
			{
				KeyPress(this, e);
			}
		}

		public virtual void OnKeyUp(PollingKeyboardEventArgs e)
		{
			if (KeyUp != null)
			{
				KeyUp(this, e);
			}
		}

		public virtual void OnMouseClick(WinMouseEventArgs e)
		{
			if (MouseClick != null)
			{
				MouseClick(this, e);
			}
		}

		public virtual void OnMouseDoubleClick(WinMouseEventArgs e)
		{
			if (MouseDoubleClick != null)
			{
				MouseDoubleClick(this, e);
			}
		}

		public virtual void OnMouseWheel(WinMouseEventArgs e)
		{
			if (MouseWheel != null)
			{
				MouseWheel(this, e);
			}
		}

		public virtual void OnMouseDown(WinMouseEventArgs e)
		{
			if (MouseDown != null)
			{
				MouseDown(this, e);
			}
		}

		public virtual void OnMouseHeldDown(PollingMouseEventArgs e)
		{
			if (MouseHeldDown != null)
			{
				MouseHeldDown(this, e);
			}
		}

		public virtual void OnMouseMove(PollingMouseEventArgs e)
		{
			if (MouseMove != null)
			{
				MouseMove(this, e);
			}
		}

		public virtual void OnMouseUp(WinMouseEventArgs e)
		{
			if (MouseUp != null)
			{
				MouseUp(this, e);
			}
		}

		public virtual void OnGamepadButtonAction(EventArgs e)
		{
			if (GamepadButtonAction != null)
			{
				GamepadButtonAction(this, e);
			}
		}

		protected internal virtual void OnSizeChanged(EventArgs e)
		{
			if (SizeChanged != null)
			{
				SizeChanged(this, e);
			}
		}

		protected internal virtual void OnZOrderChanged(EventArgs e)
		{
			if (ZOrderChanged != null)
			{
				ZOrderChanged(this, e);
			}
		}

		protected internal virtual void OnMouseEnter(EventArgs e)
		{
			if (MouseEnter != null)
			{
				MouseEnter(this, e);
			}
		}

		protected internal virtual void OnMouseLeave(EventArgs e)
		{
			if (MouseLeave != null)
			{
				MouseLeave(this, e);
			}
		}

		protected internal virtual void OnMouseHover(EventArgs e)
		{
			if (MouseHover != null)
			{
				MouseHover(this, e);
			}
		}

		protected internal virtual void OnGotFocus(EventArgs e)
		{
			if (GotFocus != null)
			{
				GotFocus(this, e);
			}
		}

		protected internal virtual void OnLostFocus(EventArgs e)
		{
			if (LostFocus != null)
			{
				LostFocus(this, e);
			}
		}

		protected internal virtual void OnPaint(PaintEventArgs e)
		{
			if (Paint != null)
			{
				Paint(this, e);
			}
		}

		protected internal virtual void OnPaintBackground(PaintEventArgs e)
		{
			if (PaintBackground != null)
			{
				PaintBackground(this, e);
			}
		}

		protected internal virtual void OnPaintFrame(PaintEventArgs e)
		{
			if (PaintFrame != null)
			{
				PaintFrame(this, e);
			}
		}

		protected internal virtual void OnPositionChanged(EventArgs e)
		{
			if (PositionChanged != null)
			{
				PositionChanged(this, e);
			}
		}

		protected internal virtual void OnUpdated(UpdatedEventArgs e)
		{
			if (Updated != null)
			{
				Updated(this, e);
			}
		}

		/// <summary>
		/// Three parts are drawn nested. The outer border sits at 0, the base part is inset by the
		/// outer border's enabled edges, and the inner border is inset by both. Example: outer left
		/// 2 and base left 3 put the base at 2 and the inner border at 5.
		/// </summary>
		protected void DrawFrame()
		{
			MyScreen.Renderer2D.BeginRendering(BlendState.Opaque, null, null, null, null);
			Offset innerPos = Offset.Zero;

			Offset offset = new Offset(
				Frame.LeftEdgeEnabled ? Frame.OuterBorderPart.LeftEdgeSize : 0,
				Frame.RightEdgeEnabled ? Frame.OuterBorderPart.RightEdgeSize : 0,
				Frame.TopEdgeEnabled ? Frame.OuterBorderPart.TopEdgeSize : 0,
				Frame.BottomEdgeEnabled ? Frame.OuterBorderPart.BottomEdgeSize : 0);

			Offset offset3 = new Offset(
				Frame.LeftEdgeEnabled ? Frame.BasePart.LeftEdgeSize + Frame.OuterBorderPart.LeftEdgeSize : 0,
				Frame.RightEdgeEnabled ? Frame.BasePart.RightEdgeSize + Frame.OuterBorderPart.RightEdgeSize : 0,
				Frame.TopEdgeEnabled ? Frame.BasePart.TopEdgeSize + Frame.OuterBorderPart.TopEdgeSize : 0,
				Frame.BottomEdgeEnabled ? Frame.BasePart.BottomEdgeSize + Frame.OuterBorderPart.BottomEdgeSize : 0);

			drawFramePart(MyScreen.Renderer2D, this, Frame.OuterBorderPart, innerPos);

			drawFramePart(MyScreen.Renderer2D, this, Frame.BasePart, offset);

			drawFramePart(MyScreen.Renderer2D, this, Frame.InnerBorderPart, offset3);

			MyScreen.Renderer2D.End();

		}

		/// <summary>
		/// Invisible parts are skipped. innerWidth subtracts this part's enabled edges and its
		/// inset on both sides. Example: Width 200, part edges 3 and 3, inset 2 and 2 give 190.
		/// </summary>
		private void drawFramePart(Renderer2D renderer2D, Control control, ControlFramePart part, Offset offset)
		{
			if (!part.Visible)
			{
				return;
			}

			int leftEdgeSize = part.LeftEdgeSize;
			int rightEdgeSize = part.RightEdgeSize;
			int topEdgeSize = part.TopEdgeSize;
			int bottomEdgeSize = part.BottomEdgeSize;

			if (!control.Frame.LeftEdgeEnabled) { leftEdgeSize = 0; }
			if (!control.Frame.RightEdgeEnabled) { rightEdgeSize = 0; }
			if (!control.Frame.TopEdgeEnabled) { topEdgeSize = 0; }
			if (!control.Frame.BottomEdgeEnabled) { bottomEdgeSize = 0; }
			
			Vector2 pos = new Vector2(offset.Left, offset.Top);
			FlexWindow wdw = null;
			if (control is FlexWindow) { wdw = (FlexWindow)control; }

			int innerWidth = control.Width - leftEdgeSize - rightEdgeSize - offset.Left - offset.Right;
			int innerHeight = control.Height - topEdgeSize - bottomEdgeSize - offset.Top - offset.Bottom;

			FlexColor tint = part.Tint;
			// The frame of an unfocused FlexWindow is drawn at half opacity.
			if (!control.Focused && control is FlexWindow)
			{
				renderer2D.RenderSetOpacity(0.5f);
			}

			if (control.Frame.LeftEdgeEnabled)
			{
				renderer2D.Draw(part.LeftTexture, new Rectangle((int)pos.X, part.TopEdgeSize + offset.Top, part.LeftEdgeSize, innerHeight), tint);
			}
			// A minimized FlexWindow always draws the top-left corner piece.
			if (control.Frame.LeftEdgeEnabled && control.Frame.TopEdgeEnabled || (wdw != null && wdw.WindowState == FlexWindowStates.Minimized))
			{
				renderer2D.Draw(part.LeftTopTexture, new Rectangle((int)pos.X, (int)pos.Y, part.LeftEdgeSize, part.TopEdgeSize), tint);
			}
			if (control.Frame.LeftEdgeEnabled && control.Frame.BottomEdgeEnabled)
			{
				renderer2D.Draw(part.LeftBottomTexture, new Rectangle((int)pos.X, (int)pos.Y + part.TopEdgeSize + innerHeight, part.LeftEdgeSize, part.BottomEdgeSize), tint);
			}
			if (control.Frame.RightEdgeEnabled)
			{
				renderer2D.Draw(part.RightTexture, new Rectangle((int)pos.X + part.LeftEdgeSize + innerWidth, (int)pos.Y + part.TopEdgeSize, part.RightEdgeSize, innerHeight), tint);
			}
			if (control.Frame.RightEdgeEnabled && control.Frame.TopEdgeEnabled)
			{
				renderer2D.Draw(part.RightTopTexture, new Rectangle((int)pos.X + part.LeftEdgeSize + innerWidth, offset.Top, part.RightEdgeSize, part.TopEdgeSize), tint);
			}
			if (control.Frame.RightEdgeEnabled && control.Frame.BottomEdgeEnabled)
			{
				renderer2D.Draw(part.RightBottomTexture, new Rectangle((int)pos.X + part.LeftEdgeSize + innerWidth, (int)pos.Y + part.TopEdgeSize + innerHeight, part.RightEdgeSize, part.BottomEdgeSize), tint);
			}
			if (control.Frame.TopEdgeEnabled)
			{
				renderer2D.Draw(part.TopTexture, new Rectangle((int)pos.X + leftEdgeSize, (int)pos.Y, innerWidth, topEdgeSize), tint);
			}
			if (control.Frame.BottomEdgeEnabled)
			{
				renderer2D.Draw(part.BottomTexture, new Rectangle((int)pos.X + part.LeftEdgeSize, (int)pos.Y + part.TopEdgeSize + innerHeight, innerWidth, part.BottomEdgeSize), tint);
			}
		}

		#endregion

		#region static Methods

		/// <summary>
		/// Goes through every Keys value on each poll. KeyDown repeats for every key held in the
		/// current state, and KeyUp fires only on a down-to-up change between the previous and
		/// current states.
		/// </summary>
		public static void CheckPressedKeysAndFireEvents(KeyboardPollingInputMessage kpm, PollingKeyboardEventDelegate keyUpEventHandler, PollingKeyboardEventDelegate keyDownEventHandler)
		{
			Keys key;
			foreach (int i in Enum.GetValues(typeof(Keys)))
			{
				key = (Keys)i;

				if (kpm.CurrentKeyboardState.IsKeyDown((Keys)i))
				{
					keyDownEventHandler(new PollingKeyboardEventArgs(key));
				}

				if (kpm.CurrentKeyboardState.IsKeyUp(key))
				{
					if (kpm.PreviousKeyboardState.IsKeyDown(key))
					{
						keyUpEventHandler(new PollingKeyboardEventArgs(key));
					}
				}
			}
		}

		/// <summary>
		/// Same pattern for gamepad buttons: Pressed repeats while a button is down, and
		/// PressAndRelease fires once when it goes from down to up.
		/// </summary>
		public static void CheckGamepadButtonsAndFireEvents(GamepadPollingInputMessage gpm, GamepadButtonEventDelegate gamepadButtonEventHandler)
		{
			Buttons key;
			foreach (int i in Enum.GetValues(typeof(Buttons)))
			{
				key = (Buttons)i;

				if (gpm.CurrentGamepadState.IsButtonDown((Buttons)i))
				{
					gamepadButtonEventHandler(new GamepadButtonEventArgs(key, ButtonEvents.Pressed));
				}

				if (gpm.CurrentGamepadState.IsButtonUp(key))
				{
					if (gpm.PreviousGamepadState.IsButtonDown(key))
					{
						gamepadButtonEventHandler(new GamepadButtonEventArgs(key, ButtonEvents.PressAndRelease));
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Disposes the background image, scrolling background, sprites and all children
		/// recursively, so a texture passed in and also used elsewhere is disposed too.
		/// </summary>
		public override void Dispose()
		{
			if (this.control_buffer != null) { this.control_buffer.Dispose(); }
			if (this.backColorTexture != null) { this.backColorTexture.Dispose(); }
			if (BackgroundImage != null) { BackgroundImage.Dispose(); }
			if (ScrollingBackground != null) { ScrollingBackground.Dispose(); }

			foreach (ScreenElement2D sprite in Sprites)
			{
				sprite.Dispose();
			}

			foreach (ScreenElement2D sprite in FrameSprites)
			{
				sprite.Dispose();
			}

			foreach (Control c in Controls)
			{
				c.Dispose();
			}

			foreach (Control c in FrameControls)
			{
				c.Dispose();
			}
		}

		#region Delegates

		/// <summary>
		/// Callback shapes for the static polling checkers, which receive this control's OnKeyUp,
		/// OnKeyDown and OnGamepadButtonAction.
		/// </summary>
		public delegate void PollingKeyboardEventDelegate(PollingKeyboardEventArgs e);

		public delegate void GamepadButtonEventDelegate(GamepadButtonEventArgs e);

		#endregion
	}
}
