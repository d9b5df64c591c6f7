using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RoboMiner2
{
    /// <summary>
    /// Base of the modal dialogs: a panel in Color with its Text as a centred title, a close button
    /// in the top-right corner and, with arrows, a left and a right button for flipping pages.
    /// It takes every click that lands on it.
    /// </summary>
    class Dialog : GUIElement
    {
        /// <summary>
        /// The page shown; -1 means the dialog has no pages.
        /// </summary>
        public int ContentOffset;

        protected Button but_close;

        Button but_left;
        Button but_right;

        public Dialog(int x, int y, int w, int h, bool arrows)
            : base(x, y, w, h)
        {
            this.consume_click = true;
            this.ContentOffset = arrows ? 0 : -1;

            but_close = new Button("X", 0, 0, 40, 40, ClickClose);
            this.AddElement(but_close);

            if (arrows)
            {
                but_left = new Button("<", 0, 0, 40, 48, ClickLeft);
                this.AddElement(but_left);
                but_right = new Button(">", 0, 0, 40, 48, ClickRight);
                this.AddElement(but_right);
            }
        }

        void ClickClose(GUIElement sender)
        {
            RoboGUI.Current.CloseCurrentModal();
        }

        protected virtual void ClickLeft(GUIElement sender)
        {
        }

        protected virtual void ClickRight(GUIElement sender)
        {
        }

        /// <summary>
        /// Moves ContentOffset by step through count pages, wrapping at both ends.
        /// </summary>
        protected void FlipPage(int step, int count)
        {
            this.ContentOffset += step;
            if (this.ContentOffset < 0) this.ContentOffset = count - 1;
            if (this.ContentOffset >= count) this.ContentOffset = 0;
        }

        /// <summary>
        /// Escape closes the dialog, as the close button does (and only while that is shown);
        /// Left/Right flip the pages of a dialog with arrows.
        /// </summary>
        public override bool KeyUpHandler(Keys key)
        {
            if (key == Keys.Escape)
            {
                if (but_close.Visible)
                    RoboGUI.Current.CloseCurrentModal();
                return true;
            }
            if (but_left != null && key == Keys.Left)
            {
                ClickLeft(this);
                return true;
            }
            if (but_right != null && key == Keys.Right)
            {
                ClickRight(this);
                return true;
            }
            return base.KeyUpHandler(key);
        }

        public override void Update(float seconds)
        {
            // Base update runs first, so the buttons are placed against this frame's size.
            base.Update(seconds);

            but_close.SetLocation(this.Width - 48, 8);
            if (but_left != null)
            {
                but_left.SetLocation(8, this.Height / 2 - 24);
                but_right.SetLocation(this.Width - 48, this.Height / 2 - 24);
            }
        }

        /// <summary>
        /// Draws the panel, then the title line by line, centred, then the children.
        /// </summary>
        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            Patch6(batch, texture, this.GlobalX, this.GlobalY, this.Width, this.Height, 768, 0, 256, 256, 64, 32, this.Color);

            int y = this.GlobalY + 16;
            foreach (string line in this.Text.Split('\n'))
            {
                this.RenderText(batch, font, line, this.GlobalX + this.Width / 2, y, AlignmentType.CenterX);
                y += font.LineSpacing;
            }

            base.RenderLocal(device, batch, texture, font);
        }
    }
}
