/*
 * A borderless, always-on-top form that the user drags and resizes over the screen to pick a
 * rectangle, which callers read from Result. Mouse events from both layout panels go through one
 * set of handlers. MouseDown either starts a whole-window drag or captures the border side found
 * by getSide. MouseMove applies that drag or resize and sets the resize cursor, and MouseUp ends
 * both. Load, Move and Resize feed setResult once the moved and resized flags allow it, while
 * Paint draws the colored frame chosen by the color button.
 */
using LansaRio.GUI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Common {
	/// <summary>
	/// User can selecte desired Rectangle.
	/// </summary>
	public partial class RectangleSelectionDialog : Form {
		/// <summary>
		/// Ready needs both flags; until then a Move or Resize event only sets its flag and returns
		/// without touching Result, while Load sets moved and records Result directly.
		/// </summary>
		private bool moved = false;
		private bool resized = false;
		/// <summary>
		/// Mouse position in client coordinates at the press, or after the last resize step; drag
		/// and resize deltas are measured from it.
		/// </summary>
		private Point _mouseDown;
		private Point _formLocation;
		/// <summary>
		/// True only while the whole window is being dragged, i.e. the press landed inside the
		/// border strips.
		/// </summary>
		private bool _capture = false;
		/// <summary>
		/// Selected rectangle in screen coordinates, set by the rectangle constructor and by
		/// setResult.
		/// </summary>
		public Rectangle Result { get; private set; }
		/// <summary>
		/// Kept in 0..3 by b_ColorChange_Click and passed to getColors.
		/// </summary>
		private int _colorIndex = 0;
		private bool Ready {
			get {
				return moved && resized;
			}
		}
		private enum BorderSide { Bottom, Top, Right, Left, LowerLeft, LowerRight, UpperLeft, UpperRight, None }
		/// <summary>
		/// Stays None except between a MouseDown on a border strip and the next MouseUp.
		/// </summary>
		private BorderSide _captureSide = BorderSide.None;

		/// <summary>
		/// A new Dialog with default cordinates.
		/// </summary>
		public RectangleSelectionDialog() {

			InitializeComponent();

			// With no system frame, the edges are drawn in Paint and resizing is done in
			// MouseMove; ResizeRedraw repaints the whole form on every size change so the drawn
			// frame follows the new edges.
			FormBorderStyle = FormBorderStyle.None;
			DoubleBuffered = true;
			//https://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles(v=vs.110).aspx
			SetStyle(ControlStyles.ResizeRedraw, true);

			this.Refresh();
		}
		/// <summary>
		/// A new Dialog with a priori Selected cordinates.
		/// </summary>
		public RectangleSelectionDialog(Rectangle rec) {
			InitializeComponent();

			// A negative width or height is replaced by the form's current bounds, i.e. the
			// designer size at its default location.
			if (rec.Height < 0 || rec.Width < 0) {
				rec = this.Bounds;
			}

			// Paint overwrites this BackColor with the current color pair on its first run.
			tableLayoutPanel2.BackColor = Color.Transparent;

			// Result is assigned before Bounds so it already holds rec before any setResult call
			// from the events the Bounds change may raise.
			Result = rec;
			this.Bounds = Result;

			FormBorderStyle = FormBorderStyle.None;
			DoubleBuffered = true;
			//https://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles(v=vs.110).aspx
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		private void RectangleSelectionDialog_Load(object sender, EventArgs e) {
			moved = true;
			setResult();
		}

		/// <summary>
		/// Refresh on each move so the drawn frame is repainted at the new position.
		/// </summary>
		private void RectangleSelectionDialog_Move(object sender, EventArgs e) {
			this.Refresh();
			if (!Ready) {
				moved = true;
				return;
			}
			setResult();
		}

		private void RectangleSelectionDialog_Resize(object sender, EventArgs e) {
			if (!Ready) {
				resized = true;
				return;
			}
			setResult();
		}
		private void b_accept_Click(object sender, EventArgs e) {
		}
		/// <summary>
		/// A maximized form reports the full bounds of its monitor; otherwise the rectangle comes
		/// from WindowHelper for the window handle, with a negative X or Y raised to 0 and size
		/// kept, so (-8, 20, 300, 200) becomes (0, 20, 300, 200).
		/// </summary>
		private void setResult() {
			if (WindowState == FormWindowState.Maximized) {
				Result = Screen.FromControl(this).Bounds;
			} else {
				Result = WindowHelper.GetWindowRectangle(this.Handle);
				if (Result.X < 0) {
					Result = new Rectangle(0, Result.Y, Result.Width, Result.Height);
				}
				if (Result.Y < 0) {
					Result = new Rectangle(Result.X, 0, Result.Width, Result.Height);
				}
			}

			l_result.Text = "Selected: " + Result.ToString();
		}

		/// <summary>
		/// Bounds and Control.MousePosition are both in screen coordinates, so the side test
		/// ignores which panel raised the event.
		/// </summary>
		private void tableLayoutPanel1_MouseDown(object sender, MouseEventArgs e) {
			//Upper left corner of form is set as form position
			//Then second capture can take place.
			// See if we can move it, else start the capture proccess.
			if (getSide(Bounds, Control.MousePosition) != BorderSide.None) {
				_captureSide = getSide(Bounds, Control.MousePosition);
			} else {
				_capture = true;
				_formLocation = ((Form)this.TopLevelControl).Location;
				_captureSide = BorderSide.None;
			}

			_mouseDown = this.PointToClient(Control.MousePosition);



		}
		private void tableLayoutPanel1_MouseUp(object sender, MouseEventArgs e) {
			_capture = false;
			_captureSide = BorderSide.None;
		}
		/// <summary>
		/// For a drag, _mouseDown is left unchanged: moving the form by the delta brings the mouse
		/// back to the same client point, so a grab at client (50,40) followed by a 5 px move right
		/// shifts the form 5 px and the next delta starts from zero again.
		/// </summary>
		private void tableLayoutPanel1_MouseMove(object sender, MouseEventArgs e) {
			if (_capture) {
				int xDiff = this.PointToClient(Control.MousePosition).X - _mouseDown.X;
				int yDiff = this.PointToClient(Control.MousePosition).Y - _mouseDown.Y;
				Point newLocation = new Point(_formLocation.X + xDiff, _formLocation.Y + yDiff);
				((Form)this.TopLevelControl).Location = newLocation;
				_formLocation = newLocation;
			}

			// Left and top edges move the location and shrink the size by the same delta so the
			// opposite edge stays put; _mouseDown is then reset so each event applies only new
			// motion, e.g. a Right drag from client x 400 to 410 adds 10 to Width.
			if (_captureSide != BorderSide.None) {
				int xDiff = this.PointToClient(Control.MousePosition).X - _mouseDown.X;
				int yDiff = this.PointToClient(Control.MousePosition).Y - _mouseDown.Y;
				switch (_captureSide) {
					case BorderSide.Bottom:
						Height += yDiff;
						break;
					case BorderSide.LowerLeft:
						Bounds = new Rectangle(Bounds.X + xDiff, Bounds.Y, Bounds.Width - xDiff, Bounds.Height + yDiff);
						break;
					case BorderSide.Left:
						Location = new Point(Location.X + xDiff, Location.Y);
						Width -= xDiff;
						break;
					case BorderSide.UpperLeft:
						Bounds = new Rectangle(Bounds.X + xDiff, Bounds.Y + yDiff, Bounds.Width - xDiff, Bounds.Height - yDiff);
						break;
					case BorderSide.Top:
						Height -= yDiff;
						Location = new Point(Location.X, Location.Y + yDiff);
						break;
					case BorderSide.UpperRight:
						Bounds = new Rectangle(Bounds.X, Bounds.Y + yDiff, Bounds.Width + xDiff, Bounds.Height - yDiff);
						break;
					case BorderSide.Right:
						Width += xDiff;
						break;
					case BorderSide.LowerRight:
						Bounds = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width + xDiff, Bounds.Height + yDiff);
						break;
					default:
						Cursor.Current = Cursors.Default;
						break;
				}
				_mouseDown.X = this.PointToClient(Control.MousePosition).X;
				_mouseDown.Y = this.PointToClient(Control.MousePosition).Y;
			}

			// The resize cursor is shown on any border strip unless the form is maximized.
			BorderSide bs = getSide(this.Bounds, Control.MousePosition);
			if (bs != BorderSide.None && WindowState != FormWindowState.Maximized) {
				switch (bs) {
					case BorderSide.Bottom:
						Cursor.Current = Cursors.SizeNS;
						break;
					case BorderSide.LowerLeft:
						Cursor.Current = Cursors.SizeNESW;
						break;
					case BorderSide.Left:
						Cursor.Current = Cursors.SizeWE;
						break;
					case BorderSide.UpperLeft:
						Cursor.Current = Cursors.SizeNWSE;
						break;
					case BorderSide.Top:
						Cursor.Current = Cursors.SizeNS;
						break;
					case BorderSide.UpperRight:
						Cursor.Current = Cursors.SizeNESW;
						break;
					case BorderSide.Right:
						Cursor.Current = Cursors.SizeWE;
						break;
					case BorderSide.LowerRight:
						Cursor.Current = Cursors.SizeNWSE;
						break;
					default:
						Cursor.Current = Cursors.Default;
						break;
				}
				Console.WriteLine();
				Console.WriteLine(Bounds + " " + Control.MousePosition);
				Console.WriteLine(System.Enum.GetName(typeof(BorderSide), bs));
			}
		}
		/// <summary>
		/// Top and bottom strips are 5 px deep, and within them 10 px from a side counts as a
		/// corner; with bounds (100,100,300,200), point (105,102) gives UpperLeft and (250,298)
		/// gives Bottom.
		/// </summary>
		private BorderSide getSide(Rectangle bounds, Point point, bool ignoreBorder = false) {
			if (!bounds.Contains(point) | ignoreBorder) {
				return BorderSide.None;
			}
			int hoverBorderDepth = 10;
			int barDepth = 5;
			// determine on which border of dialog the win cursor is
			if (bounds.Top + barDepth > point.Y) {
				if (bounds.Left + hoverBorderDepth > point.X) {
					return BorderSide.UpperLeft;
				} else if (bounds.Right - hoverBorderDepth < point.X) {
					return BorderSide.UpperRight;
				}
				return BorderSide.Top;
			} else if (bounds.Bottom - barDepth < point.Y) {
				if (bounds.Left + hoverBorderDepth > point.X) {
					return BorderSide.LowerLeft;
				} else if (bounds.Right - hoverBorderDepth < point.X) {
					return BorderSide.LowerRight;
				}
				return BorderSide.Bottom;
			} else if (bounds.Left + barDepth > point.X) {
				return BorderSide.Left;
			} else if (bounds.Right - barDepth < point.X) {
				return BorderSide.Right;
			}
			return BorderSide.None;
		}

		/// <summary>
		/// The clip area is filled and framed unless it equals the inner panel's client rectangle;
		/// the inner panel then gets the pair's background color.
		/// </summary>
		private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e) {
			if (!e.ClipRectangle.Equals(tableLayoutPanel2.ClientRectangle)) {
				drawBorder(e.Graphics, e.ClipRectangle, _colorIndex);
			}
			tableLayoutPanel2.BackColor = getColors(_colorIndex).Item1;
		}
		/// <summary>
		/// First is backcolor, second is border color
		/// </summary>
		/// <param name="colorIndex"></param>
		/// <returns></returns>
		private static Tuple<System.Drawing.Color, System.Drawing.Color> getColors(int colorIndex) {
			System.Drawing.Color backgroundColor = Color.Black, borderColor = Color.Wheat;
			switch (colorIndex) {
				case 0:
					backgroundColor = Control.DefaultBackColor;
					borderColor = Color.Black;
					break;
				case 1:
					backgroundColor = Color.White;
					borderColor = Color.DarkGray;
					break;
				case 2:
					backgroundColor = Color.Blue;
					borderColor = Color.Yellow;
					break;
				case 3:
					backgroundColor = Color.Wheat;
					borderColor = Color.Red;
					break;
			}
			Tuple<System.Drawing.Color, System.Drawing.Color> t = new Tuple<Color, Color>(backgroundColor, borderColor);
			return t;
		}
		/// <summary>
		/// Each DrawRectangle includes its right and bottom edge, hence the extra decrement; a clip
		/// of (0,0,473,290) is filled, then framed at (2,2,468,285) and again at (3,3,466,283).
		/// </summary>
		private static void drawBorder(Graphics gra, Rectangle controlRect, int colorIndex) {
			Tuple<System.Drawing.Color, System.Drawing.Color> colorTuple = getColors(colorIndex);
			gra.FillRectangle(new SolidBrush(colorTuple.Item1), controlRect);

			controlRect.Inflate(-2, -2);
			controlRect.Width--;
			controlRect.Height--;
			gra.DrawRectangle(new Pen(colorTuple.Item2), controlRect);

			controlRect.Inflate(-1, -1);
			gra.DrawRectangle(new Pen(colorTuple.Item2), controlRect);
		}

		/// <summary>
		/// Cycles 0, 1, 2, 3, 0; Refresh makes Paint apply the new pair.
		/// </summary>
		private void b_ColorChange_Click(object sender, EventArgs e) {

			_colorIndex++;
			if (_colorIndex > 3) {
				_colorIndex = 0;
			}
			this.Refresh();
		}
		/// <summary>
		/// The inner panel forwards its mouse events so dragging and resizing also work over its
		/// area.
		/// </summary>
		private void tableLayoutPanel2_MouseUp(object sender, MouseEventArgs e) {
			tableLayoutPanel1_MouseUp(sender, e);
		}
		private void tableLayoutPanel2_MouseDown(object sender, MouseEventArgs e) {
			tableLayoutPanel1_MouseDown(sender, e);
		}
		private void tableLayoutPanel2_MouseMove(object sender, MouseEventArgs e) {
			tableLayoutPanel1_MouseMove(sender, e);
		}

		/// <summary>
		/// The form is restored to normal first so the new Bounds take effect; integer halves of
		/// the working area give the quarter, e.g. 1920x1040 at (0,0) yields 960x520 at the origin.
		/// </summary>
		private void b_upperLeft_Click(object sender, EventArgs e) {
			WindowState = FormWindowState.Normal;
			Rectangle workingArea = System.Windows.Forms.Screen.FromControl(this).WorkingArea;
			Bounds = new Rectangle(workingArea.Location, new Size(workingArea.Width / 2, workingArea.Height / 2));
		}

		private void b_lowerLeft_Click(object sender, EventArgs e) {
			WindowState = FormWindowState.Normal;
			Rectangle workingArea = System.Windows.Forms.Screen.FromControl(this).WorkingArea;
			Bounds = new Rectangle(new Point(workingArea.Left, workingArea.Top + workingArea.Height / 2), new Size(workingArea.Width / 2, workingArea.Height / 2));
		}

		private void b_lowerRight_Click(object sender, EventArgs e) {
			WindowState = FormWindowState.Normal;
			Rectangle workingArea = System.Windows.Forms.Screen.FromControl(this).WorkingArea;
			// Same halves as the other quadrant buttons, offset by half the width and half the
			// height, so the example above yields 960x520 at (960,520).
			Bounds = new Rectangle(new Point(workingArea.Left + workingArea.Width / 2, workingArea.Top + workingArea.Height / 2), new Size(workingArea.Width / 2, workingArea.Height / 2));
		}

		private void b_upperRight_Click(object sender, EventArgs e) {
			WindowState = FormWindowState.Normal;
			Rectangle workingArea = System.Windows.Forms.Screen.FromControl(this).WorkingArea;
			Bounds = new Rectangle(new Point(workingArea.Left + workingArea.Width / 2, workingArea.Top), new Size(workingArea.Width / 2, workingArea.Height / 2));
		}

		private void tableLayoutPanel2_DoubleClick(object sender, EventArgs e) {
			toggleMaximized();
		}

		private void tableLayoutPanel1_DoubleClick(object sender, EventArgs e) {
			toggleMaximized();
		}

		/// <summary>
		/// Leaving maximized also moves the window to screen point (100,100); otherwise the form is
		/// maximized.
		/// </summary>
		private void toggleMaximized(bool forceNormal = false) {
			if (WindowState == FormWindowState.Maximized) {
				WindowState = FormWindowState.Normal;
				this.Location = new Point(100, 100);
			} else {
				WindowState = FormWindowState.Maximized;
			}
		}
	}
}
