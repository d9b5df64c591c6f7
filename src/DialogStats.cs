/*
 * Shows the robot's statistics as five pages, using ContentOffset as the page index. ClickLeft and
 * ClickRight step the index and wrap it around, and RenderLocal draws the page for the current
 * index every frame. The pages show the current run, current and all-time totals from
 * world.robo.stats, and death counts by cause, first for the current set and then all-time. Each
 * page has a title at the top, labels in a left column, and values right-aligned 64 pixels in from
 * the right edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RoboMiner2
{
    class DialogStats:Dialog
    {

        /// <summary>
        /// Highest page index; pages run 0 to 4, matching the five cases in RenderLocal, so adding
        /// a page means raising this and adding a case.
        /// </summary>
        int max_offset = 4;

         

        public DialogStats()
            : base(10, 10, 800, 200, true)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;
            // Starts on page 0, the summary of the current run.
            this.ContentOffset = 0;
        }

        protected override void ClickLeft(GUIElement sender)
        {
            base.ClickLeft(sender);
            // Wraps below zero to the last page: from page 0, a left click shows page 4.
            this.ContentOffset--;
            if (this.ContentOffset < 0) this.ContentOffset = this.max_offset;
        }

        protected override void ClickRight(GUIElement sender)
        {
            base.ClickRight(sender);
            // Wraps past the last page back to the first: from page 4, a right click shows page 0.
            this.ContentOffset++;
            if (this.ContentOffset > this.max_offset) this.ContentOffset = 0;
        }

        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            base.RenderLocal(device, batch, texture, font);

            // The local world and World.Current refer to the same object; the code below reads
            // through both.
            World world = World.Current;

            int pos = this.ContentOffset;
            switch (pos)
            {
                case 0:
                    // Estimated diamond depth for this level: 25 at level 1, otherwise 50 per
                    // level after the first. Level 3 gives (3 - 1) * 50 = 100, printed as "~100m".
                    int m = World.Current.world_level;
                    if (m == 1) m = 25;
                    else m = (m - 1) * 50;

                    this.RenderText(batch, font, world.save_roboname, this.GlobalX + 32, this.GlobalY + 10, AlignmentType.Left);

                    // Rows are 40 pixels apart starting at y 60; labels start 64 pixels in from
                    // the left edge.
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_CURLEVEL], this.GlobalX + 64, this.GlobalY + 60, AlignmentType.Left);
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_CURDEPTH], this.GlobalX + 64, this.GlobalY + 60 + 40, AlignmentType.Left);
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_CURDIAMOND], this.GlobalX + 64, this.GlobalY + 60 + 80, AlignmentType.Left);

                    this.RenderText(batch, font, world.world_level.ToString("0"), this.GlobalX + this.Width-64, this.GlobalY + 60, AlignmentType.Right);
                    // Depth is the robot's grid row minus one, printed without decimals and with
                    // an "m" suffix.
                    this.RenderText(batch, font, (world.robo.PositionWorld.GlobalY - 1).ToString("0") + "m", this.GlobalX + this.Width - 64, this.GlobalY + 60 + 40, AlignmentType.Right);
                    this.RenderText(batch, font, "~" + m.ToString("0") + "m", this.GlobalX + this.Width - 64, this.GlobalY + 60 + 80, AlignmentType.Right);

                    break;
                
                case 1:
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_CURRENTSTATS], this.GlobalX + 32, this.GlobalY + 10, AlignmentType.Left);

                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_MAXDEPTH],this.GlobalX + 64, this.GlobalY + 60, AlignmentType.Left);
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_DIGGED], this.GlobalX + 64, this.GlobalY + 60 + 40, AlignmentType.Left);
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_MAXMONEY], this.GlobalX + 64, this.GlobalY + 60 + 80, AlignmentType.Left);

                    // Values use the "0" format, which prints no decimals; the "m" and "$"
                    // suffixes are appended after formatting.
                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_MAXDEPTH].ToString("0")+"m", this.GlobalX + this.Width-64, this.GlobalY + 60, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_DIGGED].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 40, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_MONEY].ToString("0")+"$", this.GlobalX + this.Width - 64, this.GlobalY + 60 + 80, AlignmentType.Right);

                    break;
                case 2:
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_ALLTIMESTATS], this.GlobalX + 32, this.GlobalY + 10, AlignmentType.Left);

                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_MAXDEPTH],  this.GlobalX + 64, this.GlobalY + 60, AlignmentType.Left);
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_DIGGED], this.GlobalX + 64, this.GlobalY + 60 + 40, AlignmentType.Left);
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_MAXMONEY], this.GlobalX + 64, this.GlobalY + 60 + 80, AlignmentType.Left);

                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_MAXDEPTH].ToString("0")+"m", this.GlobalX + this.Width - 64, this.GlobalY + 60, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_DIGGED].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 40, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_MONEY].ToString("0")+"$", this.GlobalX + this.Width - 64, this.GlobalY + 60 + 80, AlignmentType.Right);
                    
                    break;
                case 3:
                    // The title joins the deaths caption and the current-stats caption with " / ";
                    // page 4 uses the all-time caption in the same place.
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_DEATHS]+" / "+Texter.Current.txt[Texter.TX_CURRENTSTATS], this.GlobalX + 32, this.GlobalY + 10, AlignmentType.Left);

                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_DFALLEN], this.GlobalX + 64, this.GlobalY + 60, AlignmentType.Left);
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_DCRUSHED], this.GlobalX + 64, this.GlobalY + 60 + 40, AlignmentType.Left);
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_DEXPLODED], this.GlobalX + 64, this.GlobalY + 60 + 80, AlignmentType.Left);
                    // Death pages add a fourth row at y 180 for out-of-energy deaths, so they are
                    // one row taller than the other pages.
                    this.RenderText(batch, font,Texter.Current.txt[Texter.TX_DENERGY], this.GlobalX + 64, this.GlobalY + 60 + 120, AlignmentType.Left);

                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_FALLEN].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_CRUSHED].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 40, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_EXPLODED].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 80, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.current[Robo.Statistics.STAT_OUTOFENERGY].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 120, AlignmentType.Right);

                    break;
                case 4:
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_DEATHS] + " / " + Texter.Current.txt[Texter.TX_ALLTIMESTATS], this.GlobalX + 32, this.GlobalY + 10, AlignmentType.Left);

                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_DFALLEN], this.GlobalX + 64, this.GlobalY + 60, AlignmentType.Left);
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_DCRUSHED], this.GlobalX + 64, this.GlobalY + 60 + 40, AlignmentType.Left);
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_DEXPLODED], this.GlobalX + 64, this.GlobalY + 60 + 80, AlignmentType.Left);
                    this.RenderText(batch, font, Texter.Current.txt[Texter.TX_DENERGY], this.GlobalX + 64, this.GlobalY + 60 + 120, AlignmentType.Left);

                    // The same four death counters as page 3, read from the alltime array instead
                    // of current.
                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_FALLEN].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_CRUSHED].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 40, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_EXPLODED].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 80, AlignmentType.Right);
                    this.RenderText(batch, font, world.robo.stats.alltime[Robo.Statistics.STAT_OUTOFENERGY].ToString("0"), this.GlobalX + this.Width - 64, this.GlobalY + 60 + 120, AlignmentType.Right);

                    break;
            }
        }

    }
}
