/*
 * Shows the save files found in isolated storage one at a time, sorted by name, and raises
 * ClickLoad or ClickDelete with the dialog as sender. Refill reads the list when the dialog
 * becomes visible. The public savegame_filenames and ContentOffset tell a handler which file is
 * shown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// Lists the save games one a page; ContentOffset is the index of the file shown. Load and
    /// Delete only raise their events, RoboGUI asks and does the work.
    /// </summary>
    class DialogLoad : Dialog
    {
        /// <summary>
        /// Full file names, including the .sav extension; each Refill replaces the list with a new
        /// one.
        /// </summary>
        public List<string> savegame_filenames = new List<string>();

        /// <summary>
        /// Raised with this dialog as sender; nothing happens when no handler is attached.
        /// </summary>
        public event GUIClickHandler ClickLoad;
        public event GUIClickHandler ClickDelete;

        Button but_load;
        Button but_delete;

        public DialogLoad()
            : base(10, 10, 800, 200, true)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;

            but_load = new Button(Texter.Current.txt[Texter.TX_LOAD], 0, 0, 160, 56, But_load_Click);
            this.AddElement(but_load);
            but_delete = new Button(Texter.Current.txt[Texter.TX_DELETE], 0, 0, 160, 56, But_delete_Click);
            this.AddElement(but_delete);
        }

        void But_load_Click(GUIElement sender)
        {
            ClickLoad?.Invoke(this);
        }

        void But_delete_Click(GUIElement sender)
        {
            ClickDelete?.Invoke(this);
        }

        /// <summary>
        /// Reads the *.sav names from isolated storage again and keeps ContentOffset inside the
        /// list.
        /// </summary>
        public void Refill()
        {
            // The store is disposed as soon as the names are read.
            using (var store = World.GetStore())
            {
                // GetFileNames returns names only; sorting keeps the page order stable between
                // refills.
                this.savegame_filenames = store.GetFileNames("*.sav").OrderBy(f => f).ToList();
            }
            // If the list got shorter, this moves the page back onto the last file; an empty list
            // leaves 0.
            if (this.ContentOffset >= this.savegame_filenames.Count) this.ContentOffset = this.savegame_filenames.Count - 1;
            if (this.ContentOffset < 0) this.ContentOffset = 0;
        }

        public override void VisibleChanges(bool state)
        {
            base.VisibleChanges(state);
            // The files are read only when the dialog is shown, not each frame as in the
            // inventory, so a change made while the dialog is open appears only after Refill is
            // called again.
            if (state)
                Refill();
        }

        protected override void ClickLeft(GUIElement sender)
        {
            FlipPage(-1, this.savegame_filenames.Count);
        }

        protected override void ClickRight(GUIElement sender)
        {
            FlipPage(1, this.savegame_filenames.Count);
        }

        public override void Update(float seconds)
        {
            base.Update(seconds);

            // Both buttons hide while there is no file, so neither event can be raised from an
            // empty list.
            but_load.Visible = but_delete.Visible = this.savegame_filenames.Count > 0;

            int y = this.Height - 56 - 16;
            // Both buttons are 160 wide with a 20-pixel gap centred on the middle: for Width 512,
            // Load spans 86 to 246 and Delete 266 to 426.
            but_load.SetLocation(this.Width / 2 - 170, y);
            but_delete.SetLocation(this.Width / 2 + 10, y);

            but_load.Text = Texter.Current.txt[Texter.TX_LOAD];
            but_delete.Text = Texter.Current.txt[Texter.TX_DELETE];
            this.Text = Texter.Current.txt[Texter.TX_LOADGAME];
        }

        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            base.RenderLocal(device, batch, texture, font);

            if (this.savegame_filenames.Count > 0)
            {
                // The .sav extension is dropped for display, and the counter below is 1-based,
                // e.g. "2 / 5".
                string name = Path.GetFileNameWithoutExtension(this.savegame_filenames[this.ContentOffset]);
                this.RenderText(batch, font, name, this.GlobalX + this.Width / 2, this.GlobalY + 80, AlignmentType.CenterX);
                this.RenderText(batch, font, (this.ContentOffset + 1) + " / " + this.savegame_filenames.Count, this.GlobalX + this.Width / 2, this.GlobalY + 120, AlignmentType.CenterX);
            }
        }
    }
}
