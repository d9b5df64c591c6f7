/*
 * Presents the game options in two columns. The left column holds toggles for sound, vibration,
 * minimap and camera tilt plus a key-mapping button; the right holds one checkbox per
 * Texter.Language value. Each toggle handler copies its checkbox state into a World.Current
 * setting and saves immediately, so nothing waits for the dialog to close. The language boxes
 * carry their language in Tag and are kept as a radio group by LangClicked. Update re-places every
 * element from the current Width and reloads all captions from Texter each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    class DialogSettings : Dialog
    {
        Checkbox chk_sounds;
        Checkbox chk_minimap;
        Checkbox chk_rumble;
        Checkbox chk_camtilt;
        Button but_keymapping;
        /// <summary>
        /// Created once with this dialog, and that same instance is shown on every key-mapping
        /// click.
        /// </summary>
        DialogKeyMapping dlg_keymapping = new DialogKeyMapping();

        List<Checkbox> chk_lang = new List<Checkbox>();

        const int diff = 40;

        public DialogSettings()
            : base(10, 10, 800, 200, false)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;
            this.ContentOffset = -1;

            // Left rows are 40 apart starting at 48 (48, 88, 128, 168, then the button at 208);
            // Update repeats these numbers as literals, so both must be edited together.
            chk_sounds = new Checkbox(Texter.Current.txt[Texter.TX_SOUNDS], World.Current.setting_sound, 32, 48, (int)(this.MaxWidth * 0.5f) - 20, 32, SoundsChecked);
            chk_rumble = new Checkbox(Texter.Current.txt[Texter.TX_VIBRATE], World.Current.setting_rumble, 32, 48 + 40, (int)(this.MaxWidth * 0.5f) - 20, 32, RumbleChecked);
            chk_minimap = new Checkbox(Texter.Current.txt[Texter.TX_MINIMAP], World.Current.setting_minimap, 32, 48 + 80, (int)(this.MaxWidth * 0.5f) - 20, 32, MiniMapChecked);
            chk_camtilt = new Checkbox(Texter.Current.txt[Texter.TX_CAMTILT], World.Current.setting_camtilt, 32, 48 + 120, (int)(this.MaxWidth * 0.5f) - 20, 32, CamTiltChecked);

            this.AddElement(chk_sounds);
            this.AddElement(chk_rumble);
            this.AddElement(chk_minimap);
            this.AddElement(chk_camtilt);

            but_keymapping = new Button(Texter.Current.txt[Texter.TX_KEYMAPPING], 32, 208, (int)(this.MaxWidth * 0.5f) - 20, 32, KeyMappingClicked);
            this.AddElement(but_keymapping);

            int i = 0;
            // One box per enum value in the order Enum.GetValues returns, stacked diff pixels
            // apart: the third language (i = 2) lands at y 48 + 80 = 128. Only the current
            // language's box starts checked.
            foreach (Texter.Language l in Enum.GetValues(typeof(Texter.Language)))
            {
                Checkbox cb = new Checkbox(Texter.GetLanguageName(l), Texter.Current.CurrentLanguage == l, (int)(this.MaxWidth * 0.5f) + 32, 48 + diff * i, (int)(this.MaxWidth * 0.5f) - 20, 32, LangClicked);
                cb.Tag = l;
                chk_lang.Add(cb);

                this.AddElement(cb);

                i++;
            }


        }

        void KeyMappingClicked(GUIElement sender)
        {
            RoboGUI.Current.ShowModal(dlg_keymapping);
        }

        void CamTiltChecked(GUIElement sender)
        {
            World.Current.setting_camtilt = chk_camtilt.Checked;
            World.Current.SaveSettings();
            World.Current.UpdateTilt();
        }

        /// <summary>
        /// Makes the language boxes act as radio buttons. Clicking the current language only
        /// checks its box again, so re-initialising the text is skipped.
        /// </summary>
        void LangClicked(GUIElement sender)
        {
            Texter.Language l = (Texter.Language)sender.Tag;

            if (l != Texter.Current.CurrentLanguage)
            {
                foreach (Checkbox c in chk_lang)
                {
                    // Setting every box from the tag comparison unchecks the previous language and
                    // checks the new one in one pass, whatever state the click left them in.
                    c.Checked = (Texter.Language)c.Tag == l;
                }
                // Captions in this dialog change on the next Update, which reads every text from
                // Texter again.
                Texter.Current.Init(l);
                World.Current.SaveSettings();
            }
            else
                ((Checkbox)sender).Checked = true;
        }

        void RumbleChecked(GUIElement sender)
        {
            World.Current.setting_rumble = chk_rumble.Checked;
            World.Current.SaveSettings();


        }

        void MiniMapChecked(GUIElement sender)
        {
            World.Current.setting_minimap =chk_minimap.Checked;
            World.Current.SaveSettings();


        }

        void SoundsChecked(GUIElement sender)
        {
            World.Current.setting_sound = chk_sounds.Checked;
            World.Current.SaveSettings();


        }

        public override void Update(float seconds)
        {
            base.Update(seconds);

            chk_sounds.Place(32, 48, (int)(this.Width * 0.5f) - 20, 32);
            chk_rumble.Place(32, 88, (int)(this.Width * 0.5f) - 20, 32);
            chk_minimap.Place(32, 128, (int)(this.Width * 0.5f) - 20, 32);
            chk_camtilt.Place(32, 168, (int)(this.Width * 0.5f) - 20, 32);
            but_keymapping.Place(32, 208, (int)(this.Width * 0.5f) - 20, 32);

            int i = 0;
            // Uses the same diff spacing as the constructor, so boxes keep their order and rows
            // when the width changes.
            foreach (Checkbox c in chk_lang)
            {
                c.Place((int)(this.Width * 0.5f) + 32, 48 + diff * i, (int)(this.Width * 0.5f) - 20, 32);
                i++;
            }

            chk_sounds.Text = Texter.Current.txt[Texter.TX_SOUNDS];
            chk_rumble.Text = Texter.Current.txt[Texter.TX_VIBRATE];
            chk_minimap.Text = Texter.Current.txt[Texter.TX_MINIMAP];
            chk_camtilt.Text = Texter.Current.txt[Texter.TX_CAMTILT];
            but_keymapping.Text = Texter.Current.txt[Texter.TX_KEYMAPPING];

            this.Text = Texter.Current.txt[Texter.TX_SETTINGS];
        }
    }
}
