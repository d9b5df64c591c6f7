using System;
using System.Collections.Generic;
#if ANDROID
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
#endif

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace RoboMiner2
{

	class GUIElement
	{
		protected string _text="";
		public string Text {
			get {
				return _text;
			}
			set {
				_text = value;
				OnTextChanged ();
			}
		}

		public virtual void OnTextChanged()
		{

		}

		public Color Color = Color.White;
		public Color FontColor = Color.White;

		public bool Visible=true;
		public bool Enabled=true;
		public bool Flashing=false;
		protected float flashing_ox;
		protected float flashing_oy;

		protected bool pressed_down;

		protected bool consume_click = false;

		public object Tag;

		public int MaxWidth;
		public int MaxHeight;

		/// <summary>
		/// The LocalX/LocalY getters shift left/up by the flashing offset, while the Width/Height
		/// getters grow by twice that offset, so a flashing element swells evenly around its
		/// centre. The setters store raw values, so reading a property and writing it back while
		/// flashing folds the offset in.
		/// </summary>
		private int localx;
		public int LocalX {
			get {
				return (int)(localx - flashing_ox);
			}
			set  {
				localx = value;
			}
		}
		private int localy;
		public int LocalY {
			get {
				return (int)(localy - flashing_oy);
			}
			set  {
				localy = value;
			}
		}

		private int width;
		public int Width {
			get {
				return (int)(width + flashing_ox+flashing_ox);
			}
			set {
				width = value;
			}
		}
		private int height;
		public int Height {
			get {
				return (int)(height + flashing_oy+flashing_oy);
			}
			set {
				height = value;
			}
		}

		public void Place(int x, int y, int w, int h)
		{
			SetLocation (x, y);
			SetSize (w, h);
		}

		public void SetLocation(int x, int y)
		{
			LocalX = x;
			LocalY = y;
		}
		public void SetSize(int w, int h)
		{
			Width = w;
			Height = h;
		}

		public struct Margins
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
			public Margins(int left,int top,int right,int bottom)
			{
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}
		}

		public Margins Margin = new Margins (0, 0, 0, 0);

		private List<GUIElement> Elements = new List<GUIElement>();

		public GUIElement Parent;
		public enum DockType
		{
			None,
			Top,
			Left,
			Right,
			Bottom,
			Fill,
		}
		public DockType Dock;
		private AlignmentType Alignment;

		public GUIElement(int x, int y,int w, int h)
		{
			SetLocation (x, y);
			SetSize (w, h);
		}
		public virtual void VisibleChanges(bool state)
		{
		}
		public void AddElement(GUIElement element)
		{
			Elements.Add (element);
			element.Parent = this;
		}
		public virtual void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			foreach (var el in Elements) {
				if (el.Visible)
					el.RenderLocal (device, batch, texture,font);
			}
		}

		public int GlobalX
		{
			get
			{
				if (Parent == null)
					return LocalX;

				return Parent.GlobalX + LocalX;
			}
		}

		public int GlobalY
		{
			get
			{
				if (Parent == null)
					return LocalY;

				return Parent.GlobalY + LocalY;
			}
		}

		public delegate void GUIClickHandler(GUIElement sender);
		public event GUIClickHandler Click;

		public virtual bool KeyUpHandler(Keys key)
		{
			bool handled = false;
			foreach (var el in Elements)
			{
				handled = handled || el.KeyUpHandler(key);
				if (handled)
					break;
			}
			return handled;
		}

		public virtual bool KeyUpCharHandler(char c)
		{
			bool handled = false;
			foreach (var el in Elements)
			{
				handled = handled || el.KeyUpCharHandler(c);
				if (handled)
					break;
			}
			return handled;
		}

		public virtual bool ClickDownHandler(int mx,int my)
		{
			if (!Visible)
				return false;
			float localmx = mx / RoboGUI.Scale;
			float localmy = my / RoboGUI.Scale;
			// Hit test runs in unscaled units: the touch point is divided by RoboGUI.Scale and
			// compared with LocalX/LocalY, so (mx, my) must be relative to the parent's origin in
			// screen pixels. The left and top edges are exclusive and the right and bottom edges
			// inclusive.
			if (localmx > LocalX && localmy > LocalY && localmx <= LocalX + Width && localmy <= LocalY + Height)
			{

				bool childhandled = false;
				foreach (var el in Elements)
				{
					// Children get the point shifted by this element's scaled origin, keeping it
					// in screen pixels relative to the child's parent. Only the first visible
					// child that returns true handles the press, so list order decides which
					// overlapping child wins.
					if ((el.Visible) && el.ClickDownHandler(mx-((int)(LocalX*RoboGUI.Scale)), (int)(my - LocalY*RoboGUI.Scale)))
					{
						childhandled = true;
						break;
						
					}
				}
				if (!childhandled)
				{
					if (Enabled)
					{
						pressed_down = true;

						OnClickDown();
					}
					// A press on an enabled element marks it pressed_down even when consume_click
					// is false, so the matching ClickUpHandler can still raise Click.
					return consume_click;
				}
				else
					return true;
				
			}
			return false;
		}

		/// <summary>
		/// Release is not hit-tested: any element still pressed_down fires its click wherever the
		/// finger lifts. Hiding an element clears pressed_down, so its next release does not fire.
		/// </summary>
		public virtual bool ClickUpHandler(int mx,int my)
		{
			if (!Visible)
			{
				pressed_down = false;
				return false;
			}
			bool childhandled = false;
			foreach (var el in Elements)
			{
				if (el.ClickUpHandler(mx, my))
				{
					childhandled = true;
					return true;
				}
			}
			if (!childhandled)
			{
				if (pressed_down)
				{
					pressed_down = false;

					OnClickUp();
					// A click with a subscribed handler always counts as handled; with no handler,
					// consume_click decides whether parents see the release.
					if (Click != null)
					{
						Click (this);
						return true;
					}
					return consume_click;
				}
			}
			return false;
		}


		protected virtual bool OnClickDown()
		{
			return false;
		}
		protected virtual bool OnClickUp()
		{
			return false;
		}

		/// <summary>
		/// Flash offsets are refreshed before docking so the docking math reads the current frame's
		/// inflated Width/Height. Children update after their parent so they dock against its new
		/// size.
		/// </summary>
		public virtual void Update(float seconds)
		{
			if (Flashing) {
				// Both offsets follow RoboGUI.Current.ani_flashing.sin times 2, so if that value
				// stays within -1 to 1 the element grows or shrinks by up to 2 units on each side.
				flashing_oy = flashing_ox = RoboGUI.Current.ani_flashing.sin*2;

			} else {
				flashing_ox = 0;
				flashing_oy = 0;
			}
			// Any Dock other than None reads Parent, so a docked element must be added to a parent
			// before its first Update.
			switch (Dock)
			{
				case DockType.Top:
					LocalX = 0;
					LocalY = 0;
					Width = Parent.Width;
					break;
				case DockType.Bottom:
					LocalX = Margin.left;
					LocalY = Parent.Height - Height - Margin.bottom;
					Width = Parent.Width - Margin.left - Margin.right;
					break;
				case DockType.Left:
					LocalX = Margin.left;
					LocalY = Margin.top;
					Height = Parent.Height - Margin.top - Margin.bottom;
					break;
				case DockType.Right:
					// Right and Fill read the raw width/height fields of this element and its
					// parent, ignoring the flash inflation that the other cases pick up through
					// the properties.
					LocalX = Parent.width - width - Margin.right;
					LocalY = Margin.top;
					Height = Parent.Height - Margin.top - Margin.bottom;
					break;
				case DockType.Fill:
					int w = Parent.width;
					int h = Parent.height;
					w -= Margin.left;
					w -= Margin.right;
					h -= Margin.top;
					h -= Margin.bottom;
					// A MaxWidth or MaxHeight of zero means no limit. Fill centres the clamped
					// size in the parent, e.g. parent width 400 with margins 10/10 gives w = 380;
					// with MaxWidth 200, LocalX = 200 - 100 = 100.
					if (MaxWidth > 0 && w > MaxWidth)
						w = MaxWidth;
					if (MaxHeight > 0 && h > MaxHeight)
						h = MaxHeight;

					LocalX = Parent.width / 2 - w / 2;
					LocalY = Parent.height / 2 - h / 2;
					width = w;
					height = h;
					break;
			}
			foreach (var el in Elements) {
				if (el.Visible)
					el.Update (seconds);
			}
		}

		/// <summary>
		/// Draws a nine-slice box. Source region (ox, oy, ow, oh) has corners of size owh, and they
		/// are drawn at size wh on screen. Edges and centre stretch a single owh square taken next
		/// to the corner, so w and h should be at least 2*wh.
		/// </summary>
		protected void Patch6(SpriteBatch batch, Texture2D texture, int x, int y,int w,int h,int ox,int oy,int ow, int oh,int owh,int wh, Color color)
		{
			batch.Draw (texture, new Rectangle (x, y, wh, wh), new Rectangle (ox, oy, owh, owh), color);
			batch.Draw (texture, new Rectangle (x + w - wh, y, wh, wh), new Rectangle (ox + ow - owh, oy, owh, owh), color);
			batch.Draw (texture, new Rectangle (x, y + h - wh, wh, wh), new Rectangle (ox, oy + oh - owh, owh, owh), color);
			batch.Draw (texture, new Rectangle (x + w - wh, y + h - wh, wh, wh), new Rectangle (ox + ow - owh, oy + oh - owh, owh, owh), color);

			batch.Draw (texture, new Rectangle (x + wh, y, w - wh - wh, wh), new Rectangle (ox + owh, oy, owh, owh), color);
			batch.Draw (texture, new Rectangle (x + wh, y + h - wh, w - wh - wh, wh), new Rectangle (ox + owh, oy + oh - owh, owh, owh), color);

			batch.Draw (texture, new Rectangle (x, y + wh, wh, h - wh - wh), new Rectangle (ox, oy + owh, owh, owh), color);
			batch.Draw (texture, new Rectangle (x + w - wh, y + wh, wh, h - wh - wh), new Rectangle (ox + ow - owh, oy + owh, owh, owh), color);

			batch.Draw (texture, new Rectangle (x + wh, y + wh, w - wh - wh, h - wh - wh), new Rectangle (ox + owh, oy + owh, owh, owh), color);
		}
		/// <summary>
		/// Draws an outline by drawing the text four times in black, offset one pixel diagonally
		/// each way, then once in FontColor on top. CenterX and Right shift x by half or all of the
		/// measured width; vertical flags have no effect.
		/// </summary>
		public void RenderText(SpriteBatch batch, SpriteFont font, string text, int x, int y, AlignmentType alignment)
		{
			float scale = 1;
			Vector2 pos = new Vector2 (x, y);
			switch (alignment) {
				case  AlignmentType.CenterX:
					Vector2 measure0 = font.MeasureString (text);
					pos.X -= (int)(measure0.X / 2);
					break;
				case AlignmentType.Right:
					Vector2 measure1 = font.MeasureString (text);
					pos.X -= (int)(measure1.X);
					break;
			}
			batch.DrawString (font, text, pos + new Vector2 (1 * scale, 1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, text, pos + new Vector2 (-1 * scale, 1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, text, pos + new Vector2 (1 * scale, -1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, text, pos + new Vector2 (-1 * scale, -1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);

			batch.DrawString (font, text, pos, FontColor);
		}
		/// <summary>
		/// Static form of the outlined text draw, with the fill colour passed in instead of taken
		/// from FontColor.
		/// </summary>
		public static void RenderText(SpriteBatch batch, SpriteFont font, string text, int x, int y, AlignmentType alignment,Color color)
		{
			float scale = 1;
			Vector2 pos = new Vector2 (x, y);
			switch (alignment){
				case  AlignmentType.CenterX:
					Vector2 measure0 = font.MeasureString (text);
					pos.X -= (int)(measure0.X / 2);
					break;
				case AlignmentType.Right:
					Vector2 measure1 = font.MeasureString (text);
					pos.X -= (int)(measure1.X);
					break;
			}
			batch.DrawString (font, text, pos + new Vector2 (1 * scale, 1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, text, pos + new Vector2 (-1 * scale, 1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, text, pos + new Vector2 (1 * scale, -1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, text, pos + new Vector2 (-1 * scale, -1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);

			batch.DrawString (font, text, pos, color);
		}

			/// <summary>
			/// Horizontal values sit in the low nibble and vertical ones in the next, so the flags
			/// can be combined.
			/// </summary>
			public enum AlignmentType
			{
			None=0,
			Left=1,
			CenterX=2,
			Right=4,
			Top=0x10,
			CenterY=0x20,
			Bottom=0x40

		}
	}

	class Button : GUIElement
	{
		public Rectangle ImageSourceRect;
		public bool UseImage;

		float press_state;
		float press_state_target;

		public void SetImageSource(int sx, int sy, int sw, int sh)
		{
			UseImage = true;
			ImageSourceRect = new Rectangle (sx, sy, sw, sh);
		}
		/// <summary>
		/// Buttons consume clicks, so a press on a button stops the event from going further.
		/// </summary>
		public Button(int x, int y, int w, int h) : base(x, y, w, h)
		{
			Color = RoboGUI.BUTCOLOR;
			consume_click = true;

		}

		public Button(string text,int x, int y, int w, int h) : this(x,y,w,h)
		{
			Color = RoboGUI.BUTCOLOR;
			Text = text;
		}

		public Button(string text, int x, int y, int w, int h, GUIClickHandler handler) : this(x, y, w, h)
		{
			Color = RoboGUI.BUTCOLOR;
			Text = text;
			Click += handler;
		}


		protected override bool OnClickDown()
		{
			World.Current.PlayBClick ();
			World.Current.VibroSingle (50);
			return base.OnClickDown();
		}
		public override void Update(float seconds)
		{
			


			if (pressed_down)
			{
				press_state_target = 1;
			}
			else
			{
				press_state_target = 0;
			}


			// Eases press_state toward the target by 30% per update call, independent of frame
			// time; from 0 it reaches about 0.3, then 0.51, then 0.66.
			press_state = press_state * 0.7f + press_state_target * 0.3f;

			base.Update(seconds);
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			// A full press shrinks the frame by up to 5 pixels on every side, which gives the
			// pushed-in look.
			int off = (int)(press_state * 5);
			Patch6(batch, texture, GlobalX+off, GlobalY+off, Width-off-off, Height-off-off, 0, 0, 256, 256, 64, 16,Color);
			if (UseImage) {
				// The image is inset by a quarter of the height on all sides, so with Height 80 it
				// sits 20 pixels in from each edge.
				int off2 = (int)(Height * 0.25f);
				batch.Draw (texture, new Rectangle (GlobalX + off2, GlobalY + off2 , Width - off2* 2,Height - off2 * 2), ImageSourceRect, Color.White);
			}
			if (Text.Length > 0) {
				Vector2 size = font.MeasureString (Text);
				int offlblx = (int)(Width * 0.5f - size.X * 0.5f);
				int offlbly = (int)(Height * 0.5f - size.Y * 0.5f);
				Vector2 pos=new Vector2(GlobalX+offlblx,GlobalY+offlbly);
				float scale=1;
				batch.DrawString (font, Text, pos + new Vector2 (1 * scale, 1 * scale), Color.Black, 
					0, /* angle */
					Vector2.Zero,
					scale, SpriteEffects.None, 0);
				batch.DrawString (font, Text, pos + new Vector2 (-1 * scale, 1 * scale), Color.Black, 
					0, /* angle */
					Vector2.Zero,
					scale, SpriteEffects.None, 0);
				batch.DrawString (font, Text, pos + new Vector2 (1 * scale, -1 * scale), Color.Black, 
					0, /* angle */
					Vector2.Zero,
					scale, SpriteEffects.None, 0);
				batch.DrawString (font, Text, pos + new Vector2 (-1 * scale, -1 * scale), Color.Black, 
					0, /* angle */
					Vector2.Zero,
					scale, SpriteEffects.None, 0);

				batch.DrawString (font, Text, pos, FontColor);
			}
			base.RenderLocal(device, batch, texture,font);
		}
	}
	class Progress : GUIElement
	{
		public Color ColorProgress=Color.Red;
		public float Minimum;
		public float Maximum = 100;
		public float Value=50;
		public Progress(int x, int y, int w, int h) : base(x, y, w, h)
		{
			consume_click = true;
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			// The fill fraction is clamped to 0..1. Maximum equal to Minimum divides by zero.
			float val = Value - Minimum;
			float max = Maximum - Minimum;
			float progress = 0;
			if(val>max)
				val = max;
			if (val > 0)
			{
				progress = val * 100.0f / max / 100.0f;
			}
			// Caps and inset scale with Height against a 128-pixel source, e.g. Height 64 gives s
			// = 0.5, caps of 16 and an inset of 8.
			float s = Height / 128.0f;
			int sb = (int)(32.0f * s);
			int sb2 = (int)(16.0f * s);
			batch.Draw (texture, new Rectangle (GlobalX, GlobalY,sb,Height), new Rectangle (320, 128, 32, 128), Color);
			batch.Draw (texture, new Rectangle (GlobalX+Width-sb, GlobalY,sb, Height), new Rectangle (416, 128, 32, 128), Color);
			batch.Draw (texture, new Rectangle (GlobalX+sb, GlobalY,Width-sb-sb, Height), new Rectangle (352, 128, 64, 128), Color);

			// The fill is drawn between the two frame layers. Its height is the full Height, not
			// reduced by the inset.
			batch.Draw (texture, new Rectangle (GlobalX+sb2, GlobalY+sb2, (int)((Width - sb2 - sb2) * progress),Height), new Rectangle (512, 0, 32, 128), ColorProgress);
			batch.Draw (texture, new Rectangle (GlobalX, GlobalY,sb, Height), new Rectangle (320, 0, 32, 128), Color);
			batch.Draw (texture, new Rectangle (GlobalX+Width-sb, GlobalY,sb, Height), new Rectangle (416, 0, 32, 128), Color);
			batch.Draw (texture, new Rectangle (GlobalX+sb, GlobalY,Width-sb-sb, Height), new Rectangle (352, 0, 64, 128), Color);
			base.RenderLocal(device, batch, texture,font);
		}
	}
	class Image : GUIElement
	{
		int ox;
		int oy;
		int ow;
		int oh;
		public Image(int x, int y, int w, int h,int ox,int oy,int ow,int oh) : base(x, y, w, h)
		{
			this.ox = ox;
			this.oy = oy;
			this.ow = ow;
			this.oh = oh;
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			batch.Draw (texture, new Rectangle (GlobalX, GlobalY, Width, Height), new Rectangle (ox, oy, ow, oh), Color);
			base.RenderLocal(device, batch, texture,font);
		}
	}
	class Panel : GUIElement
	{
		public Panel(int x, int y, int w, int h) : base(x, y, w, h)
		{
			consume_click = true;
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			Patch6(batch, texture, GlobalX, GlobalY, Width, Height, 768, 0, 256, 256, 64, 32, Color);
			base.RenderLocal(device, batch, texture,font);
		}
	}
	class ScrollPanel : GUIElement
	{
		public ScrollPanel(int x, int y, int w, int h) : base(x, y, w, h)
		{
			consume_click = true;
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			base.RenderLocal(device, batch, texture,font);
		}
	}
	class TPanel : GUIElement
	{
		public TPanel(int x, int y, int w, int h) : base(x, y, w, h)
		{
			consume_click = true;
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			Patch6(batch, texture, GlobalX, GlobalY, Width, Height, 0, 320, 128, 128, 32, 16, Color);
			base.RenderLocal(device, batch, texture,font);
		}
	}
	class Checkbox : GUIElement
	{
		private bool value;
		public bool Checked {
			get {
				return value;
			}
			set {
				this.value = value;
			}
		}
		public Checkbox(string label,bool value,int x, int y, int w, int h,GUIClickHandler handler) : base(x, y, w, h)
		{
			this.value = value;
			Text = label;
			if(handler!=null)
				Click += handler;
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			Patch6(batch, texture, GlobalX, GlobalY, Height, Height, 0, 320, 128, 128, 32, 16, Color);
			// The box is square at Height by Height, and the label is placed at a fixed 40 pixels
			// to the right of its left edge.
			if(value)
				batch.Draw (texture, new Rectangle (GlobalX, GlobalY, Height, Height), new Rectangle (128, 704, 128, 128), Color.White);

			Vector2 pos=new Vector2(GlobalX+40,GlobalY-4);
			float scale=1;
			batch.DrawString (font, Text, pos + new Vector2 (1 * scale, 1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, Text, pos + new Vector2 (-1 * scale, 1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, Text, pos + new Vector2 (1 * scale, -1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);
			batch.DrawString (font, Text, pos + new Vector2 (-1 * scale, -1 * scale), Color.Black, 
				0, /* angle */
				Vector2.Zero,
				scale, SpriteEffects.None, 0);

			batch.DrawString (font, Text, pos, FontColor);

			base.RenderLocal(device, batch, texture,font);
		}
		protected override bool OnClickUp()
		{

			// The checkbox toggles before the Click event is raised, so handlers see the new
			// Checked state.
			value = !value;

			return base.OnClickUp();
		}
	}
	class Slider : GUIElement
	{
		public Slider(int x, int y, int w, int h) : base(x, y, w, h)
		{
		}
	}
	class Label : GUIElement
	{
		int ox;
		int oy;
		int ow;
		int oh;
		/// <summary>
		/// The text size is measured lazily on the next render after a change; text_changed is
		/// never cleared, so every later frame measures again.
		/// </summary>
		bool text_changed;
		public override void OnTextChanged ()
		{
			text_changed = true;
		}
		public Label(int x, int y, int w, int h) : base(x, y, w, h)
		{
		}
		public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture,SpriteFont font)
		{
			if (text_changed) {
				Vector2 size = font.MeasureString (Text);
				ox = (int)(size.X * 0.5f);
				oy = (int)(size.Y * 0.5f);
				ow = (int)(size.X);
				oh = (int)(size.Y);
			}
			// Centres the text in the element's box using half the measured size, and draws it in
			// Color without an outline.
			batch.DrawString (font, Text, new Vector2 (GlobalX + Width * 0.5f - ox, GlobalY + Height * 0.5f - oy), Color);
			base.RenderLocal(device, batch, texture,font);
		}
	}

}
