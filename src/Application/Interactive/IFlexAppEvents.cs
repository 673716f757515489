/*
 * Declares the IFlexAppEvents contract of thirteen events, each matched by name to an On method
 * taking that event's argument type. KeyDown and KeyUp carry PollingKeyboardEventArgs, MouseMove
 * and MouseHeldDown carry PollingMouseEventArgs, and the other mouse events use MouseEventArgs.
 */
using System;
using System.Windows.Forms;
using FlexNA.Framework.Application.Interactive.Controls;

namespace FlexNA.Framework.Application.Interactive {
	public interface IFlexAppEvents {
		event EventHandler Click;
		event EventHandler DoubleClick;
		event EventHandler<PollingKeyboardEventArgs> KeyDown;
		/// <summary>
		/// Qualified as Controls.KeyPressEventArgs because the System.Windows.Forms import also
		/// brings a KeyPressEventArgs type, so the bare name would be ambiguous.
		/// </summary>
		event EventHandler<Controls.KeyPressEventArgs> KeyPress;
		event EventHandler<PollingKeyboardEventArgs> KeyUp;
		event EventHandler<MouseEventArgs> MouseClick;
		event EventHandler<MouseEventArgs> MouseDoubleClick;
		event EventHandler<MouseEventArgs> MouseWheel;
		event EventHandler<PollingMouseEventArgs> MouseMove;
		event EventHandler<MouseEventArgs> MouseDown;
		event EventHandler<PollingMouseEventArgs> MouseHeldDown;
		event EventHandler<MouseEventArgs> MouseUp;
		event EventHandler GamepadButtonAction;

		void OnKeyDown(PollingKeyboardEventArgs e);
		void OnClick(EventArgs e);
		void OnDoubleClick(EventArgs e);
		void OnKeyPress(Controls.KeyPressEventArgs e);
		void OnKeyUp(PollingKeyboardEventArgs e);
		void OnMouseClick(MouseEventArgs e);
		void OnMouseDoubleClick(MouseEventArgs e);
		void OnMouseWheel(MouseEventArgs e);
		void OnMouseDown(MouseEventArgs e);
		void OnMouseHeldDown(PollingMouseEventArgs e);
		void OnMouseMove(PollingMouseEventArgs e);
		void OnMouseUp(MouseEventArgs e);
		void OnGamepadButtonAction(EventArgs e);
	}
}
