/*
 * Builds and drives the game's on-screen interface: the constructor lays out a docked top bar, a
 * bottom bar, floating action buttons and a set of reusable dialogs, and Update refreshes them
 * every frame from World.Current.robo. Dialogs live on a stack: ShowModal pushes, the Close
 * methods pop, and while any is open the top one alone receives keys and clicks, is updated by
 * Update, and is drawn over the interface. Yes/no questions share msg_confirm, and the code given
 * to Show selects the branch in Msg_confirm_OKClicked. Init must run before Render, since it
 * creates the sprite batch and loads the texture and font.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace RoboMiner2
{
    class RoboGUI : GUIElement
    {
        /// <summary>
        /// Screen pixels per GUI unit, set by Resize so the interface is always 384 units tall;
        /// Render scales the whole sprite batch by it.
        /// </summary>
        public static float Scale = 1.0f;

        /// <summary>
        /// Advanced once per frame at the start of Update.
        /// </summary>
        public AniTicker360 ani_flashing = new AniTicker360(20);

        /// <summary>
        /// Points at the most recently constructed instance; the constructor assigns it.
        /// </summary>
        public static RoboGUI Current = null;

        /// <summary>
        /// Set to true by both instant-ladder buttons; nothing in this class sets it back to false.
        /// </summary>
        public bool reset_camera = false;

        public SpriteBatch batch;
        public SpriteFont font;
        public Texture2D tex_gui;

        List<string> savegame_filenames = new List<string>();
        int savegame_offset = 0;

        /// <summary>
        /// Drawn as the minimap at (0,64), 100 by 200 units, only when it is non-null and
        /// setting_minimap is on; this class never assigns it.
        /// </summary>
        public Texture2D tex_map;

        // Dialogs
        Stack<GUIElement> Modal = new Stack<GUIElement>();

        // Sub-Elements
        GUIElement gui_top;
        /// <summary>
        /// Bottom bar holding the inventory and pillar buttons; the energy bar and counters sit in
        /// the top bar.
        /// </summary>
        GUIElement gui_bot;
        Progress progress_energy;
        public Button but_placepillar;
        Button but_inventory;
        /// <summary>
        /// Dark backdrop with alpha 200 of 255, so the game stays faintly visible behind the
        /// confirm and input boxes.
        /// </summary>
        static public Color DLGCOLOR = new Color(25, 25, 25, 200);
        DialogMenu dlg_menu = null;
        DialogLoad dlg_load = null;
        DialogSettings dlg_settings;
        DialogInventory dlg_inventory;
        DialogShop dlg_shop;
        DialogStats dlg_stats;
        Button but_menu;
        Button but_map;
        Button but_battery;
        Button but_reset;
        Button but_shop;
        Button but_parachute;
        Button but_fullup;
        Button but_fulldn;

        TPanel panel_ladders;
        TPanel panel_pillars;
        TPanel panel_parachutes;
        Label label_ladders;
        Image label_ladder_image;
        Label label_pillars;
        Image label_pillars_image;
        Label label_parachutes;
        Image label_parachutes_image;
        Label label_money;
        MessageBox msg_confirm;
        InputBox dlg_input;

        // Colors
        public static Color BUTCOLOR = new Color(125, 125, 125, 255);

        /// <summary>
        /// True while at least one dialog is on the modal stack.
        /// </summary>
        public bool HasModal { get { return Modal.Count > 0;  } }

        /// <summary>
        /// Starts with zero size; Init calls Resize, which sets Width and Height from the viewport.
        /// </summary>
        public RoboGUI()
            : base(0,0,0,0)
        {
            Current = this;

            // Top GUI elements
            {
                // Primary (visible) container element
                gui_top = new GUIElement(0, 0, 64, 64);
                // Docked at the top; Update later lays out this bar's children right to left from
                // its width.
                gui_top.Dock = DockType.Top;

                // Battery
                but_battery = new Button(10, 10, 32, 32);
                but_battery.SetImageSource(896, 320, 128, 128);
                but_battery.Click += But_battery_Click;
                gui_top.AddElement(but_battery);

                // Info
                but_menu = new Button("...", 0, 0, 64, 64);
                but_menu.Click += But_menu_Click;
                gui_top.AddElement(but_menu);

                // Map
                but_map = new Button("", 0, 0, 64, 64);
                but_map.SetImageSource(384, 320, 128, 128);
                but_map.Click += But_map_Click;
                gui_top.AddElement(but_map);

                // The counter panels start at 0,0; Update moves them to their places every frame.
                panel_ladders = new TPanel(0, 0, 80, 64);
                panel_ladders.Color = Color.White * 0.8f;
                {
                    label_ladder_image = new Image(0, 32, 32, 32, 960, 512, 64, 64);
                    panel_ladders.AddElement(label_ladder_image);

                    label_ladders = new Label(0, 0, 64, 32);
                    label_ladders.Margin.left = 24;
                    label_ladders.Dock = DockType.Bottom;
                    label_ladders.Text = "999";
                    label_ladders.Color = Color.Black;
                    panel_ladders.AddElement(label_ladders);
                }
                gui_top.AddElement(panel_ladders);

                panel_pillars = new TPanel(0, 0, 80, 64);
                panel_pillars.Color = Color.White * 0.8f;
                {
                    label_pillars_image = new Image(0, 32, 32, 32, 896, 512, 64, 64);
                    panel_pillars.AddElement(label_pillars_image);

                    label_pillars = new Label(0, 0, 32, 32);
                    label_pillars.Margin.left = 24;
                    label_pillars.Dock = DockType.Bottom;
                    label_pillars.Text = "999";
                    label_pillars.Color = Color.Black;
                    panel_pillars.AddElement(label_pillars);
                }
                gui_top.AddElement(panel_pillars);

                panel_parachutes = new TPanel(0, 0, 80, 64);
                panel_parachutes.Color = Color.White * 0.8f;
                {
                    label_parachutes_image = new Image(0, 32, 32, 32, 896, 704, 128, 128);
                    panel_parachutes.AddElement(label_parachutes_image);

                    label_parachutes = new Label(0, 0, 64, 32);
                    label_parachutes.Margin.left = 24;
                    label_parachutes.Dock = DockType.Bottom;
                    label_parachutes.Text = "999";
                    label_parachutes.Color = Color.Black;
                    panel_parachutes.AddElement(label_parachutes);
                }
                gui_top.AddElement(panel_parachutes);
                
                // Bottom GUI elements
                gui_bot = new GUIElement(0, 0, 64, 64);
                gui_bot.Dock = DockType.Bottom;

                // Added to the top bar, starting at x 42, just right of the battery button (10 +
                // 32).
                progress_energy = new Progress(42, 10, 128, 32);
                gui_top.AddElement(progress_energy);

                // Placed after the energy bar: 42 + 128 + 10 = 180.
                label_money = new Label(progress_energy.LocalX + progress_energy.Width + 10, 10, 128, 32);
                label_money.Text = "1000";

                // Button Inventory
                but_inventory = new Button(3, 0, 64, 64);
                // The 3,0 position is overwritten by Update, which pins this button 10 units from
                // the bottom bar's right end.
                but_inventory.Color = Color.Gray;
                but_inventory.SetImageSource(512, 320, 128, 128);
                gui_bot.AddElement(but_inventory);

                but_placepillar = new Button(10, 0, 64, 64);
                but_placepillar.Color = Color.Gray;
                but_placepillar.SetImageSource(896, 512, 64, 64);
                gui_bot.AddElement(but_placepillar);

                // Added to the root rather than a bar, so Update can centre it on the right edge
                // of the screen.
                but_parachute = new Button("", 0, 0, 64, 64, ClickParachute);
                but_parachute.SetImageSource(896, 704, 128, 128);
                AddElement(but_parachute);

                // Update decides when this button and the one below are shown and where they sit.
                but_fullup = new Button("", 0, 0, 64, 64, ClickFullUp);
                but_fullup.SetImageSource(896, 448, 64, 64);
                AddElement(but_fullup);

                but_fulldn = new Button("", 0, 0, 64, 64, ClickFullDn);
                but_fulldn.SetImageSource(960, 448, 64, 64);
                AddElement(but_fulldn);
                
                AddElement(gui_top);
                AddElement(gui_bot);
            }

            // Events 
            {
                // CLICK: PlacePillar
                but_placepillar.Click += But_placepillar_Click;

                // CLICK: Inventory
                but_inventory.Click += But_inventory_Click;
            }

            // Dialogs
            {
                // Load
                dlg_load = new DialogLoad();
                // Both actions go through a confirm box; the work happens in Msg_confirm_OKClicked
                // under codes 6 and 7.
                dlg_load.ClickDelete += DeleteSaveGame;
                dlg_load.ClickLoad += LoadSaveGame;


                // Floating GUI elements
                but_reset = new Button("", 10, 48, 48, 48, ResetRobo);
                // Reset and shop buttons share the spot (10,48); Update shows exactly one of them,
                // since their visibility conditions are each other's negation.
                but_reset.SetImageSource(256, 704, 128, 128);
                AddElement(but_reset);

                but_shop = new Button("", 10, 48, 48, 48, ShowShop);
                but_shop.SetImageSource(640, 320, 128, 128);
                AddElement(but_shop);

                // One shared message box for every yes/no question; the code passed to Show picks
                // the branch in Msg_confirm_OKClicked.
                msg_confirm = new MessageBox("");
                msg_confirm.Color = DLGCOLOR;
                msg_confirm.OKClicked += Msg_confirm_OKClicked;

                // Each dialog is built once here and reused; ShowModal only pushes it onto the
                // stack again.
                dlg_inventory = new DialogInventory();
                dlg_shop = new DialogShop();

                dlg_menu = new DialogMenu();

                dlg_settings = new DialogSettings();

                dlg_stats = new DialogStats();

                // Name entry box; it fills the interface up to 512 by 320 units with a 10-unit
                // margin on each side.
                dlg_input = new InputBox("");
                dlg_input.OKClicked += Dlg_input_OKClicked;
                dlg_input.Color = DLGCOLOR;
                dlg_input.Dock = DockType.Fill;
                dlg_input.MaxWidth = 512;
                dlg_input.MaxHeight = 320;
                dlg_input.Margin = new Margins(10, 10, 10, 10);
            }
        }

        /// <summary>
        /// Both ladder buttons call InstantLadder, +1 here and -1 below, and ask for a camera reset
        /// through reset_camera.
        /// </summary>
        private void ClickFullUp(GUIElement sender)
        {
            World.Current.robo.InstantLadder(1);
            reset_camera = true;
        }
        private void ClickFullDn(GUIElement sender)
        {
            World.Current.robo.InstantLadder(-1);
            reset_camera = true;
        }

        private void But_map_Click(GUIElement sender)
        {
            World.Current.ToogleMap();
        }

        /// <summary>
        /// Reply from dlg_input; only code 1, the robot name asked for by CreateNewGame, is
        /// handled, and every other code just closes the box.
        /// </summary>
        private void Dlg_input_OKClicked(int code, string input, bool ok)
        {
            switch (code)
            {
                case 1:
                    {
                        if (ok)
                        {
                            World.Current.save_roboname = input;

                            // Trim is used only for the test, so the name is stored as typed; an
                            // empty or all-space name becomes Robo.
                            if(World.Current.save_roboname.Trim().Length <= 0)
                                World.Current.save_roboname = "Robo";

                            // Closing the name box before AskTutorial continues the new-game
                            // chain: code 5 confirm, name entry, then the code 4 tutorial
                            // question.
                            this.CloseCurrentModal();
                            AskTutorial();
                        }
                        else
                        {
                            this.CloseCurrentModal();
                        }
                    }
                    break;

                default:
                    CloseCurrentModal();
                    break;
            }
        }

        private void ClickParachute(GUIElement sender)
        {
            World.Current.robo.OpenParachute();
        }

        private void ShowShop(GUIElement sender)
        {
            this.ShowModal(dlg_shop);
        }

        public void ShowMenu()
        {
            this.ShowModal(dlg_menu);
        }

        private void LoadSaveGame(GUIElement sender)
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_REALLYLOAD], 7);
        }

        private void DeleteSaveGame(GUIElement sender)
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_REALLYDELETE], 6);
        }

        public void NewGame(GUIElement sender)
        {
            // Starts the new-game chain; the yes branch of code 5 leads on to the name box.
            msg_confirm.Show(Texter.Current.txt[Texter.TX_NEWGAME], 5);
        }

        public void AskTutorial()
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_TUTORIAL], 4);
        }

        /// <summary>
        /// Shows the load error under code 8; the extra false argument is passed only here and for
        /// save errors.
        /// </summary>
        public void ShowLoadError()
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_LOADERROR], 8, false);
        }

        /// <summary>
        /// Pre-fills the box with the current save_roboname; the reply comes back to
        /// Dlg_input_OKClicked as code 1.
        /// </summary>
        public void CreateNewGame()
        {
            dlg_input.Show(Texter.Current.txt[Texter.TX_NAMEROBOT], World.Current.save_roboname, 1);
        }

        /// <summary>
        /// Asks for the name through the platform keyboard and hands the result to dlg_input; a
        /// null answer is treated as a cancel.
        /// </summary>
        async void AsyncWaitRoboName()
        {
            string answer = await KeyboardInput.Show(Texter.Current.txt[Texter.TX_NAMEROBOT], "", World.Current.save_roboname);
            if (answer == null)
                dlg_input.Cancel();
            else
                dlg_input.ForcedInput(answer);
        }

        /// <summary>
        /// Closes every dialog whether or not Load succeeds, since its result is not checked.
        /// </summary>
        private void ClickSavegame(GUIElement sender)
        {
            World.Current.Load(savegame_filenames[savegame_offset]);
            CloseAllModal();
        }

        public void OpenSettings(GUIElement sender)
        {
            ShowModal(dlg_settings);
        }

        /// <summary>
        /// Reply to msg_confirm, keyed by the code given to Show: 1 reset world, 2 quit, 3 reset
        /// robot, 4 tutorial, 5 new game, 6 delete, 7 load, 8 load error, 9 save.
        /// </summary>
        void Msg_confirm_OKClicked(int code, bool ok)
        {
            switch (code)
            {
                case 1: // Reset World
                    {
                        if (ok)
                        {
                            // Rebuilds the world with the current seed, level and robot name, so
                            // the same mine starts over.
                            World.Current.Reset(World.Current.world_seed, World.Current.world_level, World.Current.save_roboname);
                            this.CloseAllModal();
                        }
                        else
                        {
                            this.CloseCurrentModal();
                        }
                    }
                    break;

                case 2: // Quit Game
                    {
                        if (ok)
                        {
                            // The dialog is closed after RemoteExit on both answers.
                            Game1.Instance.RemoteExit();
                        }
                        this.CloseCurrentModal();
                    }
                    break;

                case 3: // Reset Robot
                    {
                        if (ok)
                        {
                            World.Current.robo.Reset();
                        }
                        this.CloseCurrentModal();
                    }
                    break;

                case 4: // Start Game
                    {
                        // Both answers start the game; ok carries the tutorial choice into
                        // StartNewGame.
                        World.Current.StartNewGame(ok);
                        this.CloseAllModal();
                    }
                    break;

                case 5: // New Game
                    {
                        // Only the confirm is closed before the world is cleared and the name box
                        // is opened by CreateNewGame.
                        if (ok)
                        {
                            this.CloseCurrentModal();
                            World.Current.CreateNewGame();
                            this.CreateNewGame();
                        }
                        else
                        {
                            this.CloseCurrentModal();
                        }
                    }
                    break;

                case 6: // Delete save
                    {
                        if (ok)
                        {
                            // Saves are kept in user- and assembly-scoped isolated storage.
                            using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                            {
                                try
                                {
                                    // Deletes the entry the load dialog is showing, at
                                    // ContentOffset; an exception from DeleteFile is ignored, and
                                    // the list is refilled either way.
                                    store.DeleteFile(dlg_load.savegame_filenames[dlg_load.ContentOffset]);
                                }
                                catch { }

                                dlg_load.Refill();
                            }
                        }
                        this.CloseCurrentModal();
                    }
                    break;

                case 7:
                    {
                        if (ok)
                        {
                            // On success every dialog closes, including the load dialog; on
                            // failure only the confirm closes and LoadError takes over.
                            if (World.Current.Load(dlg_load.savegame_filenames[dlg_load.ContentOffset]))
                            {
                                this.CloseAllModal();
                            }
                            else
                            {
                                this.CloseCurrentModal();
                                World.Current.LoadError();
                            }
                        }
                        else
                        {
                            this.CloseCurrentModal();
                        }
                    }
                    break;

                case 8:
                    {
                        // Whatever the answer, the world goes back to GameState.None and every
                        // dialog closes.
                        World.Current.state = World.GameState.None;
                        this.CloseAllModal();
                    }
                    break;

                case 9:
                    {
                        if (ok)
                        {
                            // Writes to setting_lastsave; on failure the same box is reused to
                            // show last_save_error under code 999, which the default branch simply
                            // closes.
                            if (!World.Current.Save(World.Current.setting_lastsave))
                            {
                                this.CloseCurrentModal();
                                msg_confirm.Show("SAVE ERROR:\n" + World.Current.last_save_error, 999, false);
                            }
                            else
                            {
                                this.CloseAllModal();
                            }
                            
                        }
                        else
                        {
                            this.CloseCurrentModal();
                        }
                    }
                    break;

                // Codes without a branch, such as 999, just close the top dialog.
                default:
                    this.CloseCurrentModal();
                    break;
            }
        }

        void ResetRobo(GUIElement sender)
        {
            // A dead robot is reset at once; a living one needs a code 3 confirmation.
            if (World.Current.robo.IsDead)
                World.Current.robo.Reset();
            else
                msg_confirm.Show(Texter.Current.txt[Texter.TX_RESETROBO], 3);            
        }

        public void Save(GUIElement sender)
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_OVERWRITE], 9);
        }

        public void Load(GUIElement sender)
        {
            ShowModal(dlg_load);
        }

        public void RestartMine(GUIElement sender)
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_RESTARTMINE], 1);
        }

        public void ExitGame(GUIElement sender)
        {
            msg_confirm.Show(Texter.Current.txt[Texter.TX_REALLYEXIT], 2);
        }

        void But_battery_Click(GUIElement sender)
        {
            this.ShowModal(dlg_stats);
        }

        void But_menu_Click(GUIElement sender)
        {
            this.ShowMenu();
        }

        /// <summary>
        /// Sets the interface as parent, makes the dialog visible and pushes it; the newest dialog
        /// is the one that gets input and is drawn.
        /// </summary>
        public void ShowModal(GUIElement dlg)
        {
            dlg.Parent = this;
            dlg.VisibleChanges(true);
            Modal.Push(dlg);
        }

        public void CloseAllModal()
        {
            // Pops and hides every dialog, newest first.
            while (Modal.Count > 0)
                Modal.Pop().VisibleChanges(false);
        }

        public void CloseCurrentModal()
        {
            // Does nothing when no dialog is open.
            if (Modal.Count > 0)
                Modal.Pop().VisibleChanges(false);
        }

        public void OpenInventory()
        {
            this.ShowModal(dlg_inventory);
        }

        void But_inventory_Click(GUIElement sender)
        {
            this.OpenInventory();
        }

        void But_placepillar_Click(GUIElement sender)
        {
            World.Current.robo.PlacePillar();
        }

        public void Resize(GraphicsDevice device)
        {
            // Example: a 1920 by 1080 viewport gives Scale 1080 / 384 = 2.8125, Width 682 (682.67
            // truncated) and Height 384.
            Scale = device.Viewport.Height / 384f;
            Width = (int)(device.Viewport.Width / Scale);
            Height = (int)(device.Viewport.Height / Scale);
        }

        /// <summary>
        /// Must run before Render, which uses the batch, texture and font created here.
        /// </summary>
        public void Init(GraphicsDevice device, ContentManager content)
        {
            batch = new SpriteBatch(device);
            tex_gui = content.Load<Texture2D>("robogui");
            font = content.Load<SpriteFont>("speechfont");

            // Keeps the interface at the origin, so the click offset in ClickDownHandler is zero.
            this.LocalX = this.LocalY = 0;
            Resize(device);
        }

        public void Render(GraphicsDevice device)
        {
            // The scale matrix lets all drawing use GUI units; a 100-unit-wide rectangle is about
            // 281 pixels wide at Scale 2.8125.
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null, null, Matrix.CreateScale(Scale));

            // Hiding the interface skips the map, bars and money text, but an open dialog is still
            // drawn below.
            if (Visible)
            {
                // Map
                if (World.Current.setting_minimap)
                    if (tex_map != null)
                        batch.Draw(tex_map, new Rectangle(0,  64, 100, 200), Color.White);

                RenderLocal(device, batch, tex_gui, font);

                // Shop
                this.RenderText(batch, font, World.Current.robo.stat_money.ToString("0") + "$", but_shop.GlobalX + but_shop.Width + 16, but_shop.GlobalY, AlignmentType.Left);
            }

            // Only the top dialog is drawn, after the interface so it appears over it.
            if (Modal.Count > 0)
            {
                Modal.Peek().RenderLocal(device, batch, tex_gui, font);
            }
        
            batch.End();
        }

        public override bool KeyUpHandler(Keys key)
        {
            // With no dialog open, false lets the caller handle the key; otherwise the top dialog
            // decides.
            if (Modal.Count <= 0)
                return false;

            return Modal.Peek().KeyUpHandler(key);
        }

        public override bool KeyUpCharHandler(char c)
        {
            if (Modal.Count <= 0)
                return false;

            return Modal.Peek().KeyUpCharHandler(c);
        }

        /// <summary>
        /// An open dialog takes every press, which is reported as handled even when it lands
        /// outside the dialog; the coordinates are shifted by the interface offset in pixels.
        /// </summary>
        public override bool ClickDownHandler(int mx, int my)
        {
            if (Modal.Count > 0)
            {
                Modal.Peek().ClickDownHandler(mx - (int)(LocalX * Scale), (int)(my - LocalY * Scale));
                return true;
            }

            return base.ClickDownHandler(mx, my);
        }

        public override bool ClickUpHandler(int mx, int my)
        {
            if (Modal.Count > 0)
            {
                // Releases are likewise swallowed while a dialog is open.
                Modal.Peek().ClickUpHandler(mx, my);
                return true;
            }

            return base.ClickUpHandler(mx, my);
        }

        public override void Update(float seconds)
        {
            // Flashing Animation
            ani_flashing.Update(seconds);

            World world = World.Current;

            // Battery Progress
            progress_energy.Minimum = 0;
            // The bar runs from 0 to the robot's energy capacity, so Value is raw energy rather
            // than a percentage.
            progress_energy.Maximum = world.robo.cfg_energymax;

            progress_energy.Value = world.robo.stat_energy;
            // Below 15 percent the bar turns red and flashes; at 15 or more it is green and
            // steady.
            if (world.robo.RoboEnergyPercent < 15)
            {
                progress_energy.ColorProgress = Color.Red;
                progress_energy.Flashing = true;
            }
            else
            {
                progress_energy.ColorProgress = Color.Green;
                progress_energy.Flashing = false;                
            }


            // Ladders
            label_ladders.Text = world.robo.stat_ladders.ToString();

            // Pillars
            label_pillars.Text = world.robo.stat_pillars.ToString();

            // Parachutes
            label_parachutes.Text = world.robo.stat_parachutes.ToString();

            // Money
            label_money.Text = world.robo.stat_money.ToString() + "$";

            // Reset Button
            but_reset.Visible = !world.robo.IsTop || world.robo.IsDead;
            // The shop is offered only at the top with a living robot; a dead or underground robot
            // gets the reset button, which flashes when dead.
            but_shop.Visible = world.robo.IsTop && !world.robo.IsDead;
            but_reset.Flashing = world.robo.IsDead;

            // Parent Element Update
            base.Update(seconds);

            // Top GUI element Positions
            int x = this.gui_top.Width - but_menu.Width - 10;
            // Layout runs right to left: if gui_top is 682 wide, the menu goes at 608, the map at
            // 534, pillars at 444, ladders at 354 and parachutes at 264, each 10 units apart.
            but_menu.SetLocation(x, -10);

            x -= but_map.Width + 10;
            but_map.SetLocation(x, -10);

            x -= panel_pillars.Width + 10;
            panel_pillars.SetLocation(x, -24);

            x -= panel_ladders.Width + 10;
            panel_ladders.SetLocation(x, -24);

            // The parachute counter appears only once the parachute level is above zero, taking
            // the next slot left of the ladders.
            panel_parachutes.Visible = world.robo.LevelParachute > 0;
            if (panel_parachutes.Visible)
            {
                x -= panel_ladders.Width + 10;
                panel_parachutes.SetLocation(x, -24);
            }

            // Offered only while falling more than one block with no parachute open and at least
            // one in stock.
            but_parachute.Visible = world.robo.is_falling && world.robo.falling_blockcount > 1 && !world.robo.parachute_active && world.robo.stat_parachutes > 0;

            // A ladder cell, with or without a pillar, shows both ladder buttons unless the robot
            // is dead.
            but_fullup.Visible = but_fulldn.Visible = !world.robo.IsDead && world.robo.PositionWorld.IsLadder(0, 0);

            if (but_parachute.Visible)
            {
                // Right edge less 74, vertically centred: with Height 384 the 64-unit button sits
                // at y 160.
                but_parachute.SetLocation(this.Width - 64 - 10, this.Height / 2 - 32);
            }

            // Where neither ladder button is shown, a robot at GlobalY 1 with a ladder at offset
            // (0,-1) still gets the down button.
            if ((!but_fulldn.Visible) && (!but_fullup.Visible))
            {
                if (world.robo.PositionWorld.GlobalY == 1 && world.robo.PositionWorld.IsLadder(0, -1))
                {
                    but_fulldn.Visible = true;
                }
            }

            if (but_fullup.Visible)
            {
                // With Height 384, up sits at y 80 and down at 240, 16 units above and below the
                // parachute slot at 160.
                but_fullup.SetLocation(this.Width - 64 - 10, this.Height / 2 - 32 - 64 - 16);
            }
            if (but_fulldn.Visible)
            {
                but_fulldn.SetLocation(this.Width - 64 - 10, this.Height / 2 + 32 + 16);
            }

            // Put the inventory button in the right place
            but_inventory.SetLocation(gui_bot.Width + gui_bot.LocalX - 10 - but_inventory.Width, 0);

            // Async waiting for dialogs/popups
            if (Modal.Count > 0)
            {
                // The top dialog is updated here, after the interface; dialogs beneath it are not
                // updated by this call.
                Modal.Peek().Update(seconds);
            }

        }
    }
}
