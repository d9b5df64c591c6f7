/*
 * Builds a page list of the robot's items from World.Current.robo.inventory and lets the player
 * use one. Refill rebuilds the list whenever the dialog turns visible and again at the start of
 * each Update, so items used up elsewhere drop out before anything is placed or drawn. The
 * inherited arrows flip through the list, and the use button acts on the page shown.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// Shows the items the robot owns, one a page, with a button that uses the one shown and closes
    /// the dialog. With nothing owned it shows txt_item[0] and no button.
    /// </summary>
    class DialogInventory : Dialog
    {
        /// <summary>
        /// Item numbers (Robo.ITEM_...) with a count above zero; ContentOffset indexes it.
        /// </summary>
        List<int> owned = new List<int>();

        /// <summary>
        /// Hidden while nothing is owned, so ClickUse only runs when there is a page to index.
        /// </summary>
        Button but_use;

        public DialogInventory()
            : base(10, 10, 800, 200, true)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;

            but_use = new Button(Texter.Current.txt[Texter.TX_USEITEM], 0, 0, 240, 56, ClickUse);
            this.AddElement(but_use);
        }

        /// <summary>
        /// Rebuilds the owned list and keeps ContentOffset inside it.
        /// </summary>
        void Refill()
        {
            this.owned.Clear();
            // Every item from ITEM_DYN1 up to but not including ITEM_MAX is checked, in that
            // order.
            for (int i = Robo.ITEM_DYN1; i < Robo.ITEM_MAX; i++)
            {
                if (World.Current.robo.inventory[i] > 0)
                    this.owned.Add(i);
            }
            // Example: with two items owned and page 1 shown, using the last of the second item
            // leaves a list of one, so ContentOffset drops to 0; an empty list gives -1, then 0.
            if (this.ContentOffset >= this.owned.Count) this.ContentOffset = this.owned.Count - 1;
            if (this.ContentOffset < 0) this.ContentOffset = 0;
        }

        public override void VisibleChanges(bool state)
        {
            base.VisibleChanges(state);
            if (state)
                Refill();
        }

        protected override void ClickLeft(GUIElement sender)
        {
            FlipPage(-1, this.owned.Count);
        }

        protected override void ClickRight(GUIElement sender)
        {
            FlipPage(1, this.owned.Count);
        }

        void ClickUse(GUIElement sender)
        {
            int item = this.owned[this.ContentOffset];
            // The scanner has its own placing method; every other item number is passed to
            // PlaceDynamite.
            if (item == Robo.ITEM_SCANNER)
                World.Current.robo.PlaceScanner();
            else
                World.Current.robo.PlaceDynamite(item);
            RoboGUI.Current.CloseCurrentModal();
        }

        public override void Update(float seconds)
        {
            // Refill runs before the base update and the layout, so this frame's button visibility
            // and drawing match the current inventory.
            Refill();
            base.Update(seconds);

            but_use.Visible = this.owned.Count > 0;
            // The button is 240 wide, so Width / 2 - 120 centres it; it sits 16 pixels above the
            // bottom edge.
            but_use.SetLocation(this.Width / 2 - 120, this.Height - 56 - 16);
            but_use.Text = Texter.Current.txt[Texter.TX_USEITEM];
            // Texts are reassigned each frame, so a change of language shows without rebuilding
            // the dialog.
            this.Text = Texter.Current.txt[Texter.TX_INVENTORY];
        }

        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            base.RenderLocal(device, batch, texture, font);

            if (this.owned.Count == 0)
            {
                this.RenderText(batch, font, Texter.Current.txt_item[0], this.GlobalX + this.Width / 2, this.GlobalY + 80, AlignmentType.CenterX);
                return;
            }
            int item = this.owned[this.ContentOffset];
            this.RenderText(batch, font, Texter.Current.txt_item[item], this.GlobalX + 64, this.GlobalY + 80, AlignmentType.Left);
            // The count is right-aligned 64 pixels from the right edge, across from the item name.
            this.RenderText(batch, font, World.Current.robo.inventory[item] + "x", this.GlobalX + this.Width - 64, this.GlobalY + 80, AlignmentType.Right);
        }
    }
}
