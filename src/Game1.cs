using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace RoboMiner2
{
  public class Game1 : Game
  {
    /// <summary>
    /// Set by each constructor, so it refers to the most recently created game.
    /// </summary>
    public static Game1 Instance;
    public delegate void ShowAdDelegate(bool show);
    /// <summary>
    /// Raised by AdShow and AdHide; nothing happens when no handler is attached.
    /// </summary>
    public event ShowAdDelegate ShowAd;

    public delegate void FinishedDelegate();
    /// <summary>
    /// Raised by RemoteExit after Exit has been requested.
    /// </summary>
    public event FinishedDelegate Finished;

    public delegate void PurchaseAdFreeDelegate();
    public event PurchaseAdFreeDelegate PurchaseAdFreeHandler;

    public bool test_ad_visible = true;

    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;
    BasicEffect fx_trace;
    public Game1()
    {
      Instance = this;
      graphics = new GraphicsDeviceManager(this);
      Content.RootDirectory = "Content";
      // Update runs at the fixed target rate, so the per-frame seconds stay close to one constant
      // step.
      IsFixedTimeStep = true; // consistant frame rate not modifiable
      graphics.IsFullScreen = true;
      graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
      Window.OrientationChanged += Window_OrientationChanged;
      Window.ClientSizeChanged += Window_ClientSizeChanged;

      // Ore data and ore names are expected to hold 23 entries each; any other count breaks into
      // the debugger instead of throwing.
      if (ChunkData.ore_info.Length != 23)
      {
        System.Diagnostics.Debugger.Break();
      }

      if (Texter.Current.txt_orenames.Length != 23)
      {
        System.Diagnostics.Debugger.Break();
      }
    }

    protected override void OnDeactivated(object sender, EventArgs args)
    {
    }

    protected override void OnActivated(object sender, EventArgs args)
    {
    }

    MouseState ms_old;
    KeyboardState ks_old;
    GamePadState gs_old;
    Keys[] pressed_keys = null;

    public IVibro Vibro;

    private void Window_OrientationChanged(object sender, EventArgs e)
    {
#if ANDROID
      // The cast throws if the sender is not an AndroidGameWindow.
      var window = (Microsoft.Xna.Framework.AndroidGameWindow)sender;
      // LandscapeLeft maps to Landscape and LandscapeRight to ReverseLandscape; any other value
      // falls back to Portrait even though only landscape is listed as supported.
      if (window.CurrentOrientation == DisplayOrientation.LandscapeLeft)
      {
        Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
      }
      else if (window.CurrentOrientation == DisplayOrientation.LandscapeRight)
      {
        Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
      }
      else
      {
        Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
      }
#endif
    }

    public bool size_changed = false;
    /// <summary>
    /// Only sets a flag; the resize itself is applied at the start of the next Update.
    /// </summary>
    private void Window_ClientSizeChanged(object sender, EventArgs e)
    {
      this.size_changed = true;
    }

    public void PurchaseAdFree()
    {
      PurchaseAdFreeHandler?.Invoke();
    }

    public void AdShow()
    {
      // The flag is set before the event, so it changes even when no handler is attached.
      test_ad_visible = true;
      ShowAd?.Invoke(true);
    }
    public void AdHide()
    {
      test_ad_visible = false;
      ShowAd?.Invoke(false);
    }

    /// <summary>
    /// Allows the game to perform any initialization it needs to before starting to run.
    /// This is where it can query for any required services and load any non-graphic
    /// related content.  Calling base.Initialize will enumerate through any components
    /// and initialize them as well.
    /// </summary>
    protected override void Initialize()
    {
      // Settings are read first because they name the last save; an empty name means nothing is
      // loaded.
      World.Current.LoadSettings();
      if (World.Current.setting_lastsave.Length > 0)
      {
        if (!World.Current.Load(World.Current.setting_lastsave))
        {
          World.Current.LoadError();
        }
      }
      // base.Initialize leads into LoadContent, so a loaded save is already in place when
      // World.Init runs.
      base.Initialize();
    }

    /// <summary>
    /// LoadContent will be called once per game and is the place to load
    /// all of your content.
    /// </summary>
    protected override void LoadContent()
    {
      // Create a new SpriteBatch, which can be used to draw textures.
      spriteBatch = new SpriteBatch(GraphicsDevice);
      World.Current.Init(GraphicsDevice, Content);


      fx_trace = new BasicEffect(GraphicsDevice);
    }

    /// <summary>
    /// UnloadContent will be called once per game and is the place to unload
    /// game-specific content.
    /// </summary>
    protected override void UnloadContent()
    {
    }

    public void RemoteExit()
    {
      this.Exit();
      Finished?.Invoke();
    }

    /// <summary>
    /// Allows the game to run logic such as updating the world,
    /// checking for collisions, gathering input, and playing audio.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Update(GameTime gameTime)
    {
      float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

      if (size_changed)
      {
        // The client offset is added on both sides, assuming a symmetric inset: X = 40 with Width
        // = 1000 gives a 1080-pixel back buffer.
        graphics.PreferredBackBufferWidth = Window.ClientBounds.Width + Window.ClientBounds.X * 2;
        graphics.PreferredBackBufferHeight = Window.ClientBounds.Height + Window.ClientBounds.Y * 2;
        graphics.ApplyChanges();

        // Runs after ApplyChanges so the world sees the new back buffer size.
        World.Current.CheckResize(GraphicsDevice);

        size_changed = false;
      }

      // While inactive, no input is read and the old states are kept, so a press or release made
      // meanwhile is reported on the first active frame.
      if (IsActive)
      {
        // Allows the game to exit
        GamePadState gs = GamePad.GetState(PlayerIndex.One);
        // Back acts only on its released-to-pressed edge: it closes an open modal as Escape,
        // otherwise it asks to exit.
        if (gs_old.Buttons.Back == ButtonState.Released)
        {
          if (gs.Buttons.Back == ButtonState.Pressed)
          {
            if (World.Current.gui.HasModal)
            {
              World.Current.gui.KeyUpHandler(Keys.Escape);
            }
            else
            {
              World.Current.gui.ExitGame(null);
            }
          }
        }

        // Every button is edge-triggered against the previous frame: KeyDown once per press, KeyUp
        // once per release.
        if (gs.IsButtonDown(Buttons.DPadDown) && gs_old.IsButtonUp(Buttons.DPadDown))
        {
          World.Current.KeyDown(GameKey.Down);
        }

        if (gs.IsButtonDown(Buttons.DPadUp) && gs_old.IsButtonUp(Buttons.DPadUp))
        {
          World.Current.KeyDown(GameKey.Up);
        }

        if (gs.IsButtonDown(Buttons.DPadLeft) && gs_old.IsButtonUp(Buttons.DPadLeft))
        {
          World.Current.KeyDown(GameKey.Left);
        }

        if (gs.IsButtonDown(Buttons.DPadRight) && gs_old.IsButtonUp(Buttons.DPadRight))
        {
          World.Current.KeyDown(GameKey.Right);
        }


        if (gs.IsButtonUp(Buttons.DPadDown) && gs_old.IsButtonDown(Buttons.DPadDown))
        {
          World.Current.KeyUp(GameKey.Down);
        }

        if (gs.IsButtonUp(Buttons.DPadUp) && gs_old.IsButtonDown(Buttons.DPadUp))
        {
          World.Current.KeyUp(GameKey.Up);
        }

        if (gs.IsButtonUp(Buttons.DPadLeft) && gs_old.IsButtonDown(Buttons.DPadLeft))
        {
          World.Current.KeyUp(GameKey.Left);
        }

        if (gs.IsButtonUp(Buttons.DPadRight) && gs_old.IsButtonDown(Buttons.DPadRight))
        {
          World.Current.KeyUp(GameKey.Right);
        }

        if (gs.IsButtonDown(Buttons.A) && gs_old.IsButtonUp(Buttons.A))
        {
          World.Current.KeyDown(GameKey.Space);
        }

        if (gs.IsButtonUp(Buttons.A) && gs_old.IsButtonDown(Buttons.A))
        {
          World.Current.KeyUp(GameKey.Space);
        }

        if (gs.IsButtonDown(Buttons.B) && gs_old.IsButtonUp(Buttons.B))
        {
          World.Current.KeyDown(GameKey.Cancel);
        }

        if (gs.IsButtonUp(Buttons.B) && gs_old.IsButtonDown(Buttons.B))
        {
          World.Current.KeyUp(GameKey.Cancel);
        }


        // Y toggles the map on press, while M toggles it on release.
        if (gs.IsButtonDown(Buttons.Y) && gs_old.IsButtonUp(Buttons.Y))
        {
          World.Current.ToogleMap();
        }

        if (gs.IsButtonDown(Buttons.X) && gs_old.IsButtonUp(Buttons.X))
        {
          World.Current.KeyDown(GameKey.Inventory);
        }


        if (gs.IsButtonUp(Buttons.X) && gs_old.IsButtonDown(Buttons.X))
        {
          World.Current.KeyUp(GameKey.Inventory);
        }

        // Stored only after every gamepad comparison, since each one needs the previous frame.
        gs_old = gs;
        KeyboardState ks = Keyboard.GetState();

        if (ks_old.IsKeyUp(Keys.Left) && ks.IsKeyDown(Keys.Left))
        {
          World.Current.KeyDown(GameKey.Left);
        }

        if (ks_old.IsKeyUp(Keys.Right) && ks.IsKeyDown(Keys.Right))
        {
          World.Current.KeyDown(GameKey.Right);
        }

        if (ks_old.IsKeyUp(Keys.Up) && ks.IsKeyDown(Keys.Up))
        {
          World.Current.KeyDown(GameKey.Up);
        }

        if (ks_old.IsKeyUp(Keys.Down) && ks.IsKeyDown(Keys.Down))
        {
          World.Current.KeyDown(GameKey.Down);
        }

        // WASD repeats the arrow mapping; holding A and Left together sends two KeyDown(Left)
        // calls and two KeyUp(Left) calls.
        if (ks_old.IsKeyUp(Keys.A) && ks.IsKeyDown(Keys.A))
        {
          World.Current.KeyDown(GameKey.Left);
        }

        if (ks_old.IsKeyUp(Keys.D) && ks.IsKeyDown(Keys.D))
        {
          World.Current.KeyDown(GameKey.Right);
        }

        if (ks_old.IsKeyUp(Keys.W) && ks.IsKeyDown(Keys.W))
        {
          World.Current.KeyDown(GameKey.Up);
        }

        if (ks_old.IsKeyUp(Keys.S) && ks.IsKeyDown(Keys.S))
        {
          World.Current.KeyDown(GameKey.Down);
        }

        if (ks_old.IsKeyUp(Keys.Space) && ks.IsKeyDown(Keys.Space))
        {
          World.Current.KeyDown(GameKey.Space);
        }

        if (ks_old.IsKeyUp(Keys.I) && ks.IsKeyDown(Keys.I))
        {
          World.Current.KeyDown(GameKey.Inventory);
        }

        if (ks_old.IsKeyDown(Keys.Left) && ks.IsKeyUp(Keys.Left))
        {
          World.Current.KeyUp(GameKey.Left);
        }

        if (ks_old.IsKeyDown(Keys.Right) && ks.IsKeyUp(Keys.Right))
        {
          World.Current.KeyUp(GameKey.Right);
        }

        if (ks_old.IsKeyDown(Keys.Up) && ks.IsKeyUp(Keys.Up))
        {
          World.Current.KeyUp(GameKey.Up);
        }

        if (ks_old.IsKeyDown(Keys.Down) && ks.IsKeyUp(Keys.Down))
        {
          World.Current.KeyUp(GameKey.Down);
        }

        if (ks_old.IsKeyDown(Keys.A) && ks.IsKeyUp(Keys.A))
        {
          World.Current.KeyUp(GameKey.Left);
        }

        if (ks_old.IsKeyDown(Keys.D) && ks.IsKeyUp(Keys.D))
        {
          World.Current.KeyUp(GameKey.Right);
        }

        if (ks_old.IsKeyDown(Keys.W) && ks.IsKeyUp(Keys.W))
        {
          World.Current.KeyUp(GameKey.Up);
        }

        if (ks_old.IsKeyDown(Keys.S) && ks.IsKeyUp(Keys.S))
        {
          World.Current.KeyUp(GameKey.Down);
        }



        if (ks_old.IsKeyDown(Keys.Space) && ks.IsKeyUp(Keys.Space))
        {
          World.Current.KeyUp(GameKey.Space);
        }

        if (ks_old.IsKeyDown(Keys.I) && ks.IsKeyUp(Keys.I))
        {
          World.Current.KeyUp(GameKey.Inventory);
        }

        if (ks_old.IsKeyDown(Keys.M) && ks.IsKeyUp(Keys.M))
        {
          World.Current.ToogleMap();
        }

        // pressed_keys holds the previous frame's keys; each one now up is forwarded to an open
        // modal as a key release.
        Keys[] pressed_keys_new = ks.GetPressedKeys();

        // Skipped on the first active frame, while there is no previous key list yet.
        if (pressed_keys != null)
        {
          if (World.Current.gui.HasModal)
          {
            foreach (var key in pressed_keys)
            {
              if (ks.IsKeyUp(key))
              {
                World.Current.gui.KeyUpHandler(key);
              }
            }
          }
        }
        // Both stores must follow the release checks above, which compare against the previous
        // frame.
        pressed_keys = pressed_keys_new;
        ks_old = ks;

        MouseState ms = Mouse.GetState();

        if (ms.MiddleButton == ButtonState.Pressed)
        {
          // Old minus new, scaled by the frame time: a 30-pixel drag at 1/60 s rotates by 0.5.
          int dx = ms_old.Position.X - ms.Position.X;
          World.Current.camera.RotateY(dx * seconds);
        }
        // Scrolling in a direction that raises ScrollWheelValue gives a negative value; a rise of
        // 120 at 1/60 s lowers Zoom by 2.
        int scroll = ms_old.ScrollWheelValue - ms.ScrollWheelValue;
        World.Current.camera.Zoom += scroll * seconds;
        if (ms_old.LeftButton == ButtonState.Released && ms.LeftButton == ButtonState.Pressed)
        {
          World.Current.MouseLeftDown(ms.X, ms.Y);
        }
        if (ms_old.LeftButton == ButtonState.Pressed && ms.LeftButton == ButtonState.Released)
        {
          World.Current.MouseLeftUp(ms.X, ms.Y);
        }

        World.Current.current_mouse = new Vector2(ms.X, ms.Y);

        ms_old = ms;

        // Each touch sends its own down and up, so several fingers send several calls; Moved
        // touches are ignored.
        TouchCollection touches = TouchPanel.GetState();
        foreach (var touch in touches)
        {
          if (touch.State == TouchLocationState.Pressed)
          {
            World.Current.MouseLeftDown((int)touch.Position.X, (int)touch.Position.Y);
          }
          else if (touch.State == TouchLocationState.Released)
          {
            World.Current.MouseLeftUp((int)touch.Position.X, (int)touch.Position.Y);
          }
        }


        World.Current.Update(seconds);
      }

      // Runs even while inactive, so the base game components still update.
      base.Update(gameTime);
    }

    /// <summary>
    /// This is called when the game should draw itself.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Draw(GameTime gameTime)
    {
      GraphicsDevice.Clear(Color.Black);

      World.Current.Render(GraphicsDevice);

      // Set after World.Render, so the trace lines use the camera matrices for this frame.
      fx_trace.Projection = World.Current.camera.mtx_proj;
      fx_trace.View = World.Current.camera.mtx_view;
      fx_trace.LightingEnabled = false;
      fx_trace.TextureEnabled = false;
      fx_trace.VertexColorEnabled = true;
      fx_trace.CurrentTechnique.Passes[0].Apply();

      // Vertices are taken in pairs as separate lines; with an odd count the last vertex is not
      // drawn.
      if (Trace.lines.Count > 0)
      {
        GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, Trace.lines.ToArray(), 0, Trace.lines.Count / 2);
      }
      // Cleared every frame, so trace lines must be added again each frame to stay visible.
      Trace.Reset();
      base.Draw(gameTime);
    }
  }
}
