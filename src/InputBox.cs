using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RoboMiner2
{
    /// <summary>
    /// Text prompt with OK and Cancel. The answer comes back with the code given to Show in
    /// OKClicked; the handler closes the box, the box never closes itself. While shown it asks for
    /// the platform's soft keyboard.
    /// </summary>
    class InputBox : Dialog
    {
        public delegate void OKClickedDelegate(int code, string input, bool ok);
        public event OKClickedDelegate OKClicked;

        int code;
        string input = "";

        Button but_ok;
        Button but_cancel;

        public InputBox(string text)
            : base(10, 10, 512, 320, false)
        {
            this.Text = text;
            but_close.Visible = false;

            but_ok = new Button("OK", 0, 0, 160, 56, ClickOK);
            this.AddElement(but_ok);
            but_cancel = new Button("Cancel", 0, 0, 160, 56, ClickCancel);
            this.AddElement(but_cancel);
        }

        public void Show(string text, string defaultinput, int code)
        {
            this.Text = text;
            this.input = defaultinput;
            this.code = code;
            RoboGUI.Current.ShowModal(this);
            World.Current.ShowKeyboardHandler?.Invoke(true);
        }

        public override void VisibleChanges(bool state)
        {
            base.VisibleChanges(state);
            if (!state)
                World.Current.ShowKeyboardHandler?.Invoke(false);
        }

        public void Cancel()
        {
            OKClicked?.Invoke(code, input, false);
        }

        /// <summary>
        /// Takes the text from outside (the platform's keyboard dialog) and answers OK with it.
        /// </summary>
        public void ForcedInput(string input)
        {
            this.input = input;
            OKClicked?.Invoke(code, input, true);
        }

        void ClickOK(GUIElement sender)
        {
            OKClicked?.Invoke(code, input, true);
        }

        void ClickCancel(GUIElement sender)
        {
            Cancel();
        }

        public override bool KeyUpCharHandler(char c)
        {
            input += c;
            return true;
        }

        /// <summary>
        /// Released keys: Back deletes, Enter answers OK, Escape cancels, and a key named by a
        /// single letter types that letter.
        /// </summary>
        public override bool KeyUpHandler(Keys key)
        {
            switch (key)
            {
                case Keys.Back:
                    if (input.Length > 0)
                        input = input.Substring(0, input.Length - 1);
                    return true;
                case Keys.Enter:
                    ClickOK(this);
                    return true;
                case Keys.Escape:
                    Cancel();
                    return true;
            }
            string name = key.ToString();
            if (name.Length == 1)
                return KeyUpCharHandler(name[0]);
            return base.KeyUpHandler(key);
        }

        public override void Update(float seconds)
        {
            base.Update(seconds);

            int y = this.Height - 56 - 16;
            but_ok.SetLocation(this.Width / 2 - 170, y);
            but_cancel.SetLocation(this.Width / 2 + 10, y);
        }

        /// <summary>
        /// Draws the input in a box below the prompt, with "_" as the caret.
        /// </summary>
        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            base.RenderLocal(device, batch, texture, font);

            int y = this.GlobalY + this.Height / 2 - 24;
            Patch6(batch, texture, this.GlobalX + 32, y, this.Width - 64, 48, 0, 320, 128, 128, 32, 16, Color.White * 0.8f);
            this.RenderText(batch, font, input + "_", this.GlobalX + 48, y + 24 - font.LineSpacing / 2, AlignmentType.Left);
        }
    }
}
