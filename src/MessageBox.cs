/*
 * A modal question box with OK and an optional Cancel button. Show sets the text, stores the
 * caller's code and shows or hides Cancel, then passes the box to RoboGUI.Current.ShowModal. A
 * click on either button, or a released Enter or Escape key, raises OKClicked with that code and
 * true or false. Update places the buttons from the current size on every frame.
 */
using Microsoft.Xna.Framework.Input;

namespace RoboMiner2
{
    /// <summary>
    /// Question box with OK and (optionally) Cancel. The code given to Show comes back with the
    /// answer in OKClicked; the handler closes the box, the box never closes itself.
    /// </summary>
    class MessageBox : Dialog
    {
        public delegate void OKClickedDelegate(int code, bool ok);
        public event OKClickedDelegate OKClicked;

        /// <summary>
        /// The caller's tag for the question, handed back unchanged in OKClicked so that one
        /// handler can tell several questions apart. Each Show overwrites it.
        /// </summary>
        int code;

        Button but_ok;
        Button but_cancel;

        public MessageBox(string text)
            : base(10, 10, 512, 224, false)
        {
            this.Text = text;
            this.MaxWidth = 512;
            this.MaxHeight = 224;
            this.Margin = new Margins(10, 10, 10, 10);
            this.Dock = DockType.Fill;
            // The inherited close button is hidden, so the only ways out are OK and Cancel, and
            // both report through OKClicked.
            but_close.Visible = false;

            // The positions given here are zero; Update places both buttons on every frame.
            but_ok = new Button("OK", 0, 0, 160, 56, ClickOK);
            this.AddElement(but_ok);
            but_cancel = new Button("Cancel", 0, 0, 160, 56, ClickCancel);
            this.AddElement(but_cancel);
        }

        public void Show(string text, int code)
        {
            // This form always offers Cancel.
            Show(text, code, true);
        }

        public void Show(string text, int code, bool cancel)
        {
            this.Text = text;
            this.code = code;
            but_cancel.Visible = cancel;
            RoboGUI.Current.ShowModal(this);
        }

        void ClickOK(GUIElement sender)
        {
            // With no subscriber nothing happens and the box stays open.
            OKClicked?.Invoke(code, true);
        }

        void ClickCancel(GUIElement sender)
        {
            OKClicked?.Invoke(code, false);
        }

        public override bool KeyUpHandler(Keys key)
        {
            if (key == Keys.Enter)
            {
                ClickOK(this);
                return true;
            }
            if (key == Keys.Escape)
            {
                ClickCancel(this);
                return true;
            }
            // Any other key goes to the base dialog.
            return base.KeyUpHandler(key);
        }

        public override void Update(float seconds)
        {
            base.Update(seconds);

            // The buttons sit side by side at the bottom; OK alone is centred.
            int y = this.Height - 56 - 16;
            if (but_cancel.Visible)
            {
                // Example: with Width 512, OK starts at x 86 and Cancel at x 266. Each button is
                // 160 wide, which leaves a 20-pixel gap centred on 256.
                but_ok.SetLocation(this.Width / 2 - 170, y);
                but_cancel.SetLocation(this.Width / 2 + 10, y);
            }
            else
            {
                // When shown alone, OK is centred: 256 - 80 = 176 for a width of 512.
                but_ok.SetLocation(this.Width / 2 - 80, y);
            }
        }
    }
}
