/*
 * Shows a speech bubble that pops up when text is set and hides itself after a timeout. Update
 * drives a grow-and-fade value and counts the timeout down. UpdateData draws the bubble frame and
 * text into an offscreen texture, but only when the text has changed. Render draws that cached
 * texture, scaled and faded around an anchor point. Init must run first to create the sprite batch
 * and load the font and bubble texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    class SpeechBubble
    {
        RenderTarget2D _target;
        public string _text = "";
        Texture2D tex_bubble;
        SpriteBatch spb;
        SpriteFont font;
        /// <summary>
        /// Starts true so the first UpdateData call builds the render target even before any text
        /// is set.
        /// </summary>
        bool invalidate = true;
        public int Width;
        public int Height;
        int screen_x;
        int screen_y;
        public bool Visible;
        /// <summary>
        /// Seconds left before the bubble hides itself; Update counts it down only while Visible.
        /// </summary>
        float timeout;
        /// <summary>
        /// Grow/fade progress from 0 (gone) to 1 (full size, opaque); it moves at 5 per second, so
        /// a full grow or shrink takes 0.2 seconds.
        /// </summary>
        float state;

        public int TextID
        {
            set { Text = Texter.Current.txt[value]; }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // An empty value hides the bubble but keeps _text, so the cached texture still
                // matches for the shrink-out; assigning the same non-empty text only re-arms the
                // timeout and skips the rebuild.
                if (value.Length > 0)
                {
                    if (value != _text)
                        invalidate = true;
                    _text = value;
                    Visible = true;
                    timeout = 2;
                }
                else
                {
                    Visible = false;
                    timeout = 0;
                }
            }
        }

        public void SetText(int id, params string[] pars)
        {
            Text = Texter.Current.Resolve(id, pars);
        }


        public void Hide()
        {
        }

        /// <summary>
        /// Sets the remaining time to one second; a hidden bubble stays hidden, because Update only
        /// counts down while Visible.
        /// </summary>
        public void Ping()
        {
            timeout = 1;
        }

        public void Update(float seconds)
        {
            if (Visible)
            {
                state += seconds * 5;
                if (state > 1) state = 1;
                timeout -= seconds;
                if (timeout <= 0)
                {
                    // Goes through the setter, which clears Visible so later updates shrink state
                    // back to 0.
                    Text = "";
                }
            }
            else
            {
                state -= seconds * 5;
                if (state < 0) state = 0;
            }
        }

        // https://developer.mozilla.org/en-US/docs/Web/CSS/border-image
        public void Init(GraphicsDevice device, ContentManager content)
        {
            spb = new SpriteBatch(device);
            font = content.Load<SpriteFont>("speechfont");
            tex_bubble = content.Load<Texture2D>("speechbubble");
        }
        public void Render(GraphicsDevice device, Vector2 ScreenPosition)
        {
            // _target is only built by UpdateData, so that must run before the first visible
            // Render. A hidden bubble is still drawn while it shrinks and fades out.
            if (state <= 0) return;
            Rectangle re = new Rectangle();
            // With Width 200 and Height 150, screen_x is -120 and screen_y -150, so at state 0.5
            // the bubble is drawn at (-60, -75) from the anchor, 100 by 75 in size, its bottom on
            // the anchor row.
            Vector2 scr = ScreenPosition + new Vector2(screen_x * state, screen_y * state);
            re.X = (int)scr.X;
            re.Y = (int)scr.Y;
            re.Width = (int)(Width * state);
            re.Height = (int)(Height * state);
            spb.Begin(blendState: BlendState.AlphaBlend);
            spb.Draw(_target, re, new Color(1f, 1f, 1f, state));
            spb.End();
        }

        public void UpdateData(GraphicsDevice device)
        {
            if (invalidate)
            {
                // Adds 32 pixels of frame left, right and top and a 90-pixel bottom band; text
                // measuring 100 by 20 gives Width 164 and Height 142.
                Vector2 sz = font.MeasureString(_text);
                Width = (int)sz.X + 32 + 32;
                Height = (int)sz.Y + 32 + 90;

                if (_target != null)
                {
                    _target.Dispose();
                }

                _target = new RenderTarget2D(device, Width, Height, true, SurfaceFormat.Color, DepthFormat.None);

                device.SetRenderTarget(_target);
                device.Clear(Color.Transparent);

                spb.Begin(blendState: BlendState.AlphaBlend);

                // Corners are copied at their own size, while the edges and the middle are
                // stretched to the measured size.
                spb.Draw(tex_bubble, new Vector2(0, 0), new Rectangle(0, 0, 32, 32), Color.White);
                spb.Draw(tex_bubble, new Vector2(Width - 32, 0), new Rectangle(224, 0, 32, 32), Color.White);
                spb.Draw(tex_bubble,
                    new Rectangle(32, 0, Width - 32 - 32, 32),
                    new Rectangle(32, 0, 192, 32),
                    Color.White);

                spb.Draw(tex_bubble, new Rectangle(0, Height - 90, 32, 90), new Rectangle(0, 166, 32, 90), Color.White);
                spb.Draw(tex_bubble, new Rectangle(Width - 32, Height - 90, 32, 90), new Rectangle(224, 166, 32, 90), Color.White);
                spb.Draw(tex_bubble,
                    new Rectangle(32, Height - 90, Width - 32-32, 90),
                    new Rectangle(32, 166, 32, 90),
                    Color.White);

                // Centres the tip piece over the bottom band: for Width 164, tipc is 82 - 41 = 41.
                int tipc = Width / 2;
                tipc -= 82 / 2;
                spb.Draw(tex_bubble, new Rectangle(tipc, Height - 90, 82, 90), new Rectangle(90, 166, 82, 90), Color.White);

                spb.Draw(tex_bubble, new Rectangle(0, 32, 32, Height - 32 - 90), new Rectangle(0, 32, 32, 134), Color.White);
                spb.Draw(tex_bubble, new Rectangle(Width - 32, 32, 32, Height - 32 - 90), new Rectangle(224, 32, 32, 134), Color.White);

                spb.Draw(tex_bubble,
                    new Rectangle(32, 32, Width - 32 - 32, Height - 32 - 90),
                    new Rectangle(32, 32, 192, 134),
                    Color.White);

                spb.DrawString(font, _text, new Vector2(32, 32), Color.Black);
                spb.End();

                // Binding null returns drawing to the back buffer, so a render target the caller
                // had set is unbound after a rebuild.
                device.SetRenderTarget(null);

                screen_x = (int)(Width * -0.5f);
                screen_y = -Height;

                screen_x -= 20;

            }
            invalidate = false;
        }
    }
}
