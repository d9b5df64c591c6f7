/*
 * Shows a panel for choosing between arrow keys and WASD, with rows for the pillar and inventory
 * keys. Both checkboxes share one handler, which writes World.Current.setting_wasd and saves the
 * settings at once. The constructor reads the same flag, so the boxes open in the saved state.
 * Update recomputes positions from the current Width every frame, and RenderLocal draws the row
 * labels at matching heights.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    class DialogKeyMapping:Dialog
    {
        Checkbox chk_arrows;
        Checkbox chk_wasd;

        Button but_pillar;
        Button but_inventory;

        const int diff = 40;

        public DialogKeyMapping()
            : base(10, 10, 800, 200, false)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;
            this.ContentOffset = -1;

            // The arrows box starts checked exactly when WASD is off, so the pair opens with one
            // box checked; both boxes use CheckArrows, which tells them apart by the sender.
            chk_arrows = new Checkbox(Texter.Current.txt[Texter.TX_KEYSARROWS], !World.Current.setting_wasd, 0, 0, 0, 0, CheckArrows);
            chk_wasd = new Checkbox(Texter.Current.txt[Texter.TX_KEYSWASD], World.Current.setting_wasd, 0, 0, 0, 0, CheckArrows);
            this.AddElement(chk_arrows);
            this.AddElement(chk_wasd);

            but_pillar = new Button("SPACE", 0, 0, 0, 0, ClickPillar);
            but_inventory = new Button("I", 0, 0, 0, 0, ClickInventory);
        }

        void ClickPillar(GUIElement sender)
        {
        }

        void ClickInventory(GUIElement sender)
        {

        }

        /// <summary>
        /// Turns the pair into radio buttons. The clicked box decides the setting (clicking the
        /// checked one keeps it), then both boxes are resynced so that exactly one stays checked.
        /// </summary>
        void CheckArrows(GUIElement sender)
        {
            World.Current.setting_wasd = sender == chk_wasd;

            chk_wasd.Checked = World.Current.setting_wasd;
            chk_arrows.Checked = !World.Current.setting_wasd;
            World.Current.SaveSettings();
        }

        

        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            base.RenderLocal(device, batch, texture, font);

            // Labels sit at y 88 and 128, the same rows as the buttons placed in Update (48 + 40
            // and 48 + 80), so changing one offset misaligns a label from its key.
            this.RenderText(batch, font, "Pillar / Action", this.GlobalX + 32, this.GlobalY + 88 + 0, AlignmentType.Left);
            this.RenderText(batch, font, "Inventory", this.GlobalX + 32, this.GlobalY + 88 + 40, AlignmentType.Left);
        }

        public override void Update(float seconds)
        {
            base.Update(seconds);

            // The columns split at half the width: with Width 512, left boxes start at x 32 and
            // right ones at 256 + 32 = 288, each 236 wide.
            chk_arrows.Place(32, 48, (int)(this.Width * 0.5f) - 20, 32);
            chk_wasd.Place((int)(this.Width * 0.5f) + 32, 48, (int)(this.Width * 0.5f) - 20, 32);

            but_pillar.Place((int)(this.Width * 0.5f) + 32, 48 +40, (int)(this.Width * 0.5f) - 20, 32);
            but_inventory.Place((int)(this.Width * 0.5f) + 32, 48 + 40*2, (int)(this.Width * 0.5f) - 20, 32);
        }
    }
}
