using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// Shop with eight pages: the five upgrades (0 to 4) then the three items (5 to 7). The arrows
    /// cycle through them, wrapping at both ends.
    /// </summary>
    class DialogShop : Dialog
    {
        /// <summary>
        /// Index of the last page: five upgrades and three items.
        /// </summary>
        int max_offset = 7;

        Button but_buy;

        public DialogShop()
            : base(10, 10, 800, 200, true)
        {
            this.Color = RoboGUI.DLGCOLOR;
            this.MaxWidth = 512;
            this.MaxHeight = 256;
            this.Margin = new Margins(70, 70, 70, 70);
            this.Dock = DockType.Fill;

            but_buy = new Button(Texter.Current.txt[Texter.TX_BUY], 0, 0, 240, 56, ClickBuy);
            this.AddElement(but_buy);
        }

        protected override void ClickLeft(GUIElement sender)
        {
            FlipPage(-1, this.max_offset + 1);
        }

        protected override void ClickRight(GUIElement sender)
        {
            FlipPage(1, this.max_offset + 1);
        }

        /// <summary>
        /// Price of the page shown: an upgrade's price rises with its level, an item's is fixed.
        /// </summary>
        int Price
        {
            get
            {
                if (this.ContentOffset < 5)
                    return World.Current.robo.upgrade_costs[this.ContentOffset];
                return Robo.item_costs[this.ContentOffset - 4];
            }
        }

        /// <summary>
        /// The current upgrade level, or the count owned of an item.
        /// </summary>
        int Owned
        {
            get
            {
                Robo robo = World.Current.robo;
                switch (this.ContentOffset)
                {
                    case 0: return robo.LevelBattery;
                    case 1: return robo.LevelStorage;
                    case 2: return robo.LevelSensor;
                    case 3: return robo.LevelDrill;
                    case 4: return robo.LevelParachute;
                }
                return robo.inventory[this.ContentOffset - 4];
            }
        }

        /// <summary>
        /// Pays and raises the level (then refills, so the new maximum is full) or the item count;
        /// without the money the robot says so.
        /// </summary>
        void ClickBuy(GUIElement sender)
        {
            Robo robo = World.Current.robo;
            int price = this.Price;

            if (robo.stat_money < price)
            {
                World.Current.speech.SetText(Texter.TX_TOOEXPENSIVE);
                return;
            }

            robo.stat_money -= price;
            robo.stats.AddSpent(price);
            World.Current.PlayCash();

            switch (this.ContentOffset)
            {
                case 0: robo.LevelBattery++; break;
                case 1: robo.LevelStorage++; break;
                case 2: robo.LevelSensor++; break;
                case 3: robo.LevelDrill++; break;
                case 4: robo.LevelParachute++; break;
                default: robo.inventory[this.ContentOffset - 4]++; break;
            }
            if (this.ContentOffset < 5)
                robo.FillAtTop();
        }

        public override void Update(float seconds)
        {
            base.Update(seconds);

            but_buy.SetLocation(this.Width / 2 - 120, this.Height - 56 - 16);
            but_buy.Text = Texter.Current.txt[Texter.TX_BUY] + " " + this.Price + "$";
            this.Text = Texter.Current.txt[Texter.TX_SHOP];
        }

        /// <summary>
        /// Shows the robot's money at the top left and the page's name with its level or count.
        /// </summary>
        public override void RenderLocal(GraphicsDevice device, SpriteBatch batch, Texture2D texture, SpriteFont font)
        {
            base.RenderLocal(device, batch, texture, font);

            string name, owned;
            if (this.ContentOffset < 5)
            {
                name = Texter.Current.txt_upgrade[this.ContentOffset];
                owned = "Lv " + this.Owned;
            }
            else
            {
                name = Texter.Current.txt_item[this.ContentOffset - 4];
                owned = this.Owned + "x";
            }

            this.RenderText(batch, font, World.Current.robo.stat_money + "$", this.GlobalX + 32, this.GlobalY + 16, AlignmentType.Left);
            this.RenderText(batch, font, name, this.GlobalX + 64, this.GlobalY + 80, AlignmentType.Left);
            this.RenderText(batch, font, owned, this.GlobalX + this.Width - 64, this.GlobalY + 80, AlignmentType.Right);
        }
    }
}
