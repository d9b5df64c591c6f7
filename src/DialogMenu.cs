/*
 * Builds the main menu as a two-column grid of buttons. Most buttons forward their clicks to
 * RoboGUI.Current handlers, and the ad-free purchase goes to Game1.Instance. The constructor lays
 * buttons out from MaxWidth, but Update places them again every frame from the actual Width, so
 * layout edits must be made in both places. Update also reloads button texts from Texter, so a
 * language switch shows without rebuilding the dialog.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    class DialogMenu:Dialog
    {

        Button but_new;
        Button but_restart;
        Button but_exit;
        Button but_load;
        Button but_save;
        Button but_settings;
        Button but_adfree;

        public DialogMenu():base(10,10,800,200,false)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;
            this.ContentOffset = -1;

            this.AddElement(new Image(16, 0 - 16, 224, 42,0,832,1024,192));

            // Column width is half the panel less 20; for 512 this is 236, so the right column
            // starts at 20 + 236 = 256.
            int w = (int)(this.MaxWidth * 0.5f) - 20;

            but_new = new Button("New Game", 10, 32, w, 64, RoboGUI.Current.NewGame);
            this.AddElement(but_new);

            but_restart = new Button("Restart Mine", 10, 32+70, w, 64, RoboGUI.Current.RestartMine);
            this.AddElement(but_restart);

            but_exit = new Button("Exit Game", 10, 32 + 2*70, w, 64, RoboGUI.Current.ExitGame);
            this.AddElement(but_exit);

            but_load = new Button("Load Game", 20+w, 32, w, 64, RoboGUI.Current.Load);
            this.AddElement(but_load);

            but_save = new Button("Save Game", 20+w, 32+70, w, 64, RoboGUI.Current.Save);
            this.AddElement(but_save);

            // Shares the third row with the settings button and is 64 + 10 narrower, leaving room
            // for the 64-wide icon and a 10-pixel gap. It is attached only when a purchase is
            // possible, but it is always created because the settings button is positioned from
            // it.
            but_adfree = new Button("AdFree", 20 + w, 32 + 70*2, w-64-10, 64, ClickAdFree);
            if (World.Current.can_purchase_addfree) this.AddElement(but_adfree);

            // Placed right after the ad-free button; with width 512 this is 256 + 162 + 10 = 428,
            // on row 172, which equals 32 + 2 * 70.
            but_settings = new Button("", but_adfree.LocalX + but_adfree.Width + 10, 172, 64, 64, RoboGUI.Current.OpenSettings);
            but_settings.SetImageSource(576, 0 + 256, 64, 64);
            this.AddElement(but_settings);
        }

        void ClickAdFree(GUIElement sender)
        {
            Game1.Instance.PurchaseAdFree();
        }

        public override void Update(float seconds)
        {
            int w = (int)(this.Width * 0.5f) - 20;

            but_new.Place(10, 32, w, 64);
            but_restart.Place(10, 32 + 70, w, 64);
            but_exit.Place(10, 32 + 2 * 70, w, 64);

            but_load.Place(20 + w, 32, w, 64);
            but_save.Place(20 + w, 32 + 70, w, 64);
            
            but_adfree.Place(20 + w, 32 + 70 * 2, w-64-10, 64);

            but_settings.Place(but_adfree.LocalX + but_adfree.Width + 10, 172, 64, 64);

            // An empty setting_lastsave hides the close button here and the restart and save
            // buttons below; all three show again once it is non-empty.
            but_close.Visible = World.Current.setting_lastsave.Length > 0;

            but_new.Text = Texter.Current.txt[Texter.TX_BNEWGAME];
            but_restart.Text = Texter.Current.txt[Texter.TX_BRESTART];
            but_exit.Text = Texter.Current.txt[Texter.TX_BEXIT];
            but_load.Text = Texter.Current.txt[Texter.TX_LOADGAME];
            but_save.Text = Texter.Current.txt[Texter.TX_BSAVE];

            but_restart.Visible = World.Current.setting_lastsave.Length > 0;
            but_save.Visible = World.Current.setting_lastsave.Length > 0;

            if (World.Current.is_ad_free)
            {
                but_adfree.Visible = false;
            }
            else
            {
                but_adfree.Visible = true;
            }

            base.Update(seconds);
        }

    }
}
