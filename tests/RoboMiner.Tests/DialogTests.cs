/*
 * Drives the game's dialogs through the shared game fixture and checks what they answer and what
 * they change: message and input boxes, the main menu, settings, key mapping, the stats pages, the
 * reset button and the tutorial. Tests click named buttons or send key releases and typed
 * characters to the GUI, then read the top of its modal stack and the code that dialog was shown
 * with. All tests sit in the "game" collection and share World.Current. Each test that changes the
 * last save, the settings or the language puts them back, in memory and in the settings file,
 * inside a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static RoboMiner2.Tests.Play;

namespace RoboMiner2.Tests;

[Collection("game")]
public class DialogTests(GameFixture fixture)
{
    /// <summary>
    /// Read through World.Current on every use, so the helpers follow whichever world is current at
    /// the moment of the call.
    /// </summary>
    static RoboGUI Gui => World.Current.gui;

    /// <summary>
    /// Null when no modal is open; otherwise it peeks, without popping, the dialog shown last,
    /// which is the one ClickTop presses.
    /// </summary>
    static GUIElement Top => Gui.HasModal ? Field<Stack<GUIElement>>(Gui, "Modal").Peek() : null;
    /// <summary>
    /// The number the top dialog was shown with; the tests use it to tell which question is open,
    /// e.g. 5 after but_new in the menu.
    /// </summary>
    static int Code => Field<int>(Top, "code");
    static void Key(Keys key) => Gui.KeyUpHandler(key);

    static void ClickTop(string button) => Click(Top, button);

    // Runs with that last save (null: as it is); then drops a save a new game wrote, puts the
    // last save back in memory and file and closes the dialogs.
    static void WithLastSave(string name, Action body)
    {
        var world = World.Current;
        string old = world.setting_lastsave;
        // A null name keeps the current last save for the body, while "" or a file name replaces
        // it; old holds what must come back.
        world.setting_lastsave = name ?? old;
        try
        {
            body();
        }
        finally
        {
            // A new game may have stored a new save name. Its file is deleted only when that name
            // is not the starting one, is not empty and exists, so the save the test began with is
            // never removed.
            string made = world.setting_lastsave;
            using (var store = Store())
                if (made != old && made.Length > 0 && store.FileExists(made))
                    store.DeleteFile(made);
            // SaveSettings after the restore writes old back to the settings file, so a later
            // LoadSettings does not bring back the dropped save.
            world.setting_lastsave = old;
            world.SaveSettings();
            Gui.CloseAllModal();
        }
    }

    [Fact]
    public void MessageBoxAnswersWithItsCode()
    {
        Play.NewMine();
        var box = new MessageBox("");
        var answers = new List<(int, bool)>();
        box.OKClicked += (code, ok) => { answers.Add((code, ok)); Gui.CloseCurrentModal(); };

        // The handler closes each box before the next Show. Enter answers like OK and Escape like
        // Cancel, as the expected answers show.
        box.Show("a", 11); ClickTop("but_ok");
        box.Show("b", 12); ClickTop("but_cancel");
        box.Show("c", 13); Key(Keys.Enter);
        box.Show("d", 14); Key(Keys.Escape);
        // Without cancel only OK is there: a tap where Cancel would be does nothing.
        box.Show("e", 15, false); Click(box, "but_cancel");
        // The box is still open, so the tap where Cancel would be neither answered nor closed it.
        Assert.Same(box, Top);
        ClickTop("but_ok");

        Assert.Equal(new[] { (11, true), (12, false), (13, true), (14, false), (15, true) }, answers);
        Assert.False(Gui.HasModal);
    }

    [Fact]
    public void InputBoxTypesAndAnswers()
    {
        Play.NewMine();
        var box = new InputBox("");
        var answers = new List<(int, string, bool)>();
        var keyboard = new List<bool>();
        box.OKClicked += (code, input, ok) => { answers.Add((code, input, ok)); Gui.CloseCurrentModal(); };
        // Records each keyboard request: true when a box opens and false when it answers, giving
        // true, false, true, false for the two boxes.
        World.Current.ShowKeyboardHandler = keyboard.Add;
        box.Show("?", "Ro", 21);
        // "Ro" becomes "Rob". Then the released O adds "O", X is typed and removed again by Back,
        // Space and D1 type nothing, and Enter answers "RobO".
        Gui.KeyUpCharHandler('b');
        // Released keys: one-letter names type, Back deletes, other names do nothing.
        foreach (var k in new[] { Keys.O, Keys.X, Keys.Back, Keys.Space, Keys.D1, Keys.Enter })
            Key(k);
        box.Show("?", "", 22);
        // Back on an empty input does nothing, Q gives "Q", and Escape answers with ok false.
        foreach (var k in new[] { Keys.Back, Keys.Q, Keys.Escape })
            Key(k);
        World.Current.ShowKeyboardHandler = null;
        Assert.Equal(new[] { (21, "RobO", true), (22, "Q", false) }, answers);
        Assert.Equal(new[] { true, false, true, false }, keyboard);
    }

    [Fact]
    public void NewGameTakesTheTypedNameAndStartsWithoutTutorial() => WithLastSave(null, () =>
    {
        var world = Play.NewMine();
        // A known seed, level and money, so the asserts can see that the new game replaced all
        // three.
        world.Reset(77, 3, "Robo");
        world.robo.stat_money = 12345;
        Gui.ShowMenu();
        ClickTop("but_new");
        // 5 is the menu's new game question; OK opens the name input box.
        Assert.Equal(5, Code);
        ClickTop("but_ok");
        Assert.IsType<InputBox>(Top);
        // Four Backs clear "Robo", Z types "Z", then 'e' and 'd' make "Zed".
        foreach (var k in new[] { Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Z })
            Key(k);
        Gui.KeyUpCharHandler('e');
        Gui.KeyUpCharHandler('d');
        Key(Keys.Enter);
        // 4 is the tutorial question; Cancel starts the mine without it.
        Assert.Equal(4, Code);
        ClickTop("but_cancel"); // no tutorial

        Assert.Equal((false, false, "Zed", 1), (Gui.HasModal, world.Tutorial, world.save_roboname, world.world_level));
        Assert.NotEqual(77, world.world_seed);
        Assert.NotEqual(12345, world.robo.stat_money);
        // The new game wrote a save and stored its name in the settings file: after the name is
        // blanked in memory, LoadSettings reads it back.
        string save = world.setting_lastsave;
        using (var store = Store())
            Assert.True(store.FileExists(save));
        world.setting_lastsave = "";
        world.LoadSettings();
        Assert.Equal(save, world.setting_lastsave);
    });

    [Fact]
    public void MenuButtonsAskOrOpenAndExitRaisesFinished() => WithLastSave("kept.sav", () =>
    {
        var world = Play.NewMine(3);
        var pos = world.robo.PositionWorld;
        int finished = 0;
        Game1.FinishedDelegate onFinished = () => finished++;
        fixture.Game.Finished += onFinished;
        try
        {
            Gui.ShowMenu();
            var menu = Top;
            // The question each button opens, by code. Escape cancels each one and leaves the menu
            // on top, so the game neither ends nor moves the robot.
            foreach (var (button, code) in new[] { ("but_new", 5), ("but_restart", 1), ("but_exit", 2), ("but_save", 9) })
            {
                Click(menu, button);
                Assert.Equal(code, Code);
                Key(Keys.Escape); // cancel keeps the game
                Assert.Same(menu, Top);
            }
            Assert.Equal(0, finished);
            Assert.True(world.robo.PositionWorld.SameAs(pos));

            // Load and settings open their dialogs at once, without a question.
            Click(menu, "but_load");
            Assert.IsType<DialogLoad>(Top);
            Gui.CloseCurrentModal();
            Click(menu, "but_settings");
            Assert.IsType<DialogSettings>(Top);
            Gui.CloseCurrentModal();
            // Only exit confirmed with OK raises Finished.
            Click(menu, "but_exit");
            ClickTop("but_ok");
            Assert.Equal(1, finished);
        }
        finally
        {
            fixture.Game.Finished -= onFinished;
        }
        // On DesktopGL Game.Exit only asks Run's loop to stop; the fixture never enters that loop
        // (it calls RunOneFrame), so the shared game runs on.
        world.Reset(7, 1, "Robo");
        for (int i = 0; i < 200; i++)
            fixture.Game.RunOneFrame();
        // Row 1 is the first sky row above surface row 0, so this shows frames still update the
        // world after the exit.
        Assert.Equal(1, world.robo.PositionWorld.GlobalY);
    });

    [Fact]
    public void RestartMineRebuildsTheSameMineAndDropsTheRobot() => WithLastSave("kept.sav", () =>
    {
        var world = Play.NewMine();
        world.Reset(9, 2, "Robo");
        // The block at column 0, row -2 is dug to air and the robot is moved, so the restart must
        // rebuild the block from seed 9, level 2.
        byte kind = world.GetBlock(0, -2).BlockType;
        Play.Cell(0, -2, BlockType.Air);
        world.robo.SetGlobalPosition(5, -3, true);
        Gui.ShowMenu();
        ClickTop("but_restart");
        Assert.Equal(1, Code);
        ClickTop("but_ok");

        Assert.Equal((false, 9, 2), (Gui.HasModal, world.world_seed, world.world_level));
        Assert.Equal(kind, world.GetBlock(0, -2).BlockType);
        // The restart puts the robot at its spawn column on row 15, high above the surface.
        Assert.True(world.robo.PositionWorld.SameAs(new WorldPosition(world.robo.position_spawn.GlobalX, 15)));
    });

    [Fact]
    public void FirstStartOpensTheMenuWhichClosesOnlyOnceThereIsASave() => WithLastSave("", () =>
    {
        var world = Play.NewMine();
        // With "" as the last save, Init opens the menu by itself.
        world.Init(fixture.Game.GraphicsDevice, fixture.Game.Content);
        var menu = Assert.IsType<DialogMenu>(Top);
        // One update lets the menu set which buttons show; with no save, close, restart and save
        // stay hidden.
        Gui.Update(0);
        foreach (var button in new[] { "but_close", "but_restart", "but_save" })
            Assert.False(Field<GUIElement>(menu, button).Visible);
        Key(Keys.Escape);
        Assert.Same(menu, Top);

        // Once a last save is named, but_close closes the menu.
        world.setting_lastsave = "kept.sav";
        ClickTop("but_close");
        Assert.False(Gui.HasModal);
        world.Init(fixture.Game.GraphicsDevice, fixture.Game.Content); // with a save nothing opens
        Assert.False(Gui.HasModal);
    });

    [Fact]
    public void ResetRobotAsksWhileAliveAndResetsAtOnceWhenDead()
    {
        var robo = Play.NewMine().robo;
        robo.SetGlobalPosition(2, -3, true);
        // While the robot is alive, reset asks with code 3. Escape leaves the robot on row -3; OK
        // puts it on row 15.
        Click(Gui, "but_reset");
        Assert.Equal(3, Code);
        Key(Keys.Escape);
        Assert.Equal((false, -3), (Gui.HasModal, robo.PositionWorld.GlobalY));
        Click(Gui, "but_reset");
        ClickTop("but_ok");
        Assert.Equal((false, 15), (Gui.HasModal, robo.PositionWorld.GlobalY));

        robo.SetGlobalPosition(2, -3, true);
        robo.IsDead = true;
        // When the robot is dead, the same button resets it at once, with no dialog, and brings it
        // back to life.
        Click(Gui, "but_reset");
        Assert.Equal((false, false, 15), (Gui.HasModal, robo.IsDead, robo.PositionWorld.GlobalY));
    }

    /// <summary>
    /// The order matches the checkbox names in the settings test, index for index.
    /// </summary>
    static bool[] Flags(World w) => new[] { w.setting_sound, w.setting_rumble, w.setting_minimap, w.setting_camtilt };

    static void SetFlags(World w, bool[] f)
    {
        w.setting_sound = f[0]; w.setting_rumble = f[1]; w.setting_minimap = f[2]; w.setting_camtilt = f[3];
        // Keeps robo.tilt in step with camtilt: 0.5 when on, 0 when off, as the asserts expect.
        w.UpdateTilt();
    }

    [Fact]
    public void SettingsSwitchAtOnceAndComeBackAfterARestart()
    {
        var world = Play.NewMine();
        bool[] before = Flags(world);
        var lang = Texter.Current.CurrentLanguage;
        var other = lang == Texter.Language.EN ? Texter.Language.DE : Texter.Language.EN;
        string soundText = Texter.Current.txt[27];
        Gui.OpenSettings(null);
        var dlg = Top;
        var boxes = new[] { "chk_sounds", "chk_rumble", "chk_minimap", "chk_camtilt" }.Select(n => Field<Checkbox>(dlg, n)).ToArray();
        var langs = Field<List<Checkbox>>(dlg, "chk_lang");
        string keysText = Field<GUIElement>(dlg, "but_keymapping").Text;
        Assert.NotEmpty(keysText);
        try
        {
            // Each click flips its setting at once and saves it. A restart is then copied by
            // putting memory back and reading the file, which must give the flipped value. The
            // flag stays flipped until the finally block.
            for (int i = 0; i < boxes.Length; i++)
            {
                Click(boxes[i]);
                Assert.Equal(!before[i], Flags(world)[i]);
                Assert.Equal(world.setting_camtilt ? 0.5f : 0f, world.robo.tilt);
                // A restart: memory as it was, then the file is read.
                var flags = Flags(world);
                flags[i] = before[i];
                SetFlags(world, flags);
                world.LoadSettings();
                Assert.Equal(!before[i], Flags(world)[i]);
                Assert.Equal(world.setting_camtilt ? 0.5f : 0f, world.robo.tilt);
            }
            // Choosing the other language relabels the open dialog on the next update: the sound
            // box shows txt[27] in the new language, and the key mapping button changes its text.
            Click(langs.Single(c => (Texter.Language)c.Tag == other));
            Gui.Update(0);
            Assert.NotEqual(soundText, boxes[0].Text);
            Assert.Equal(Texter.Current.txt[27], boxes[0].Text);
            Assert.NotEqual(keysText, Field<GUIElement>(dlg, "but_keymapping").Text);
            // Init switches the language in memory only; LoadSettings brings the saved choice
            // back.
            Texter.Current.Init(lang);
            world.LoadSettings();
            Assert.Equal(other, Texter.Current.CurrentLanguage);
        }
        finally
        {
            // Puts the flags, checkboxes and language back and saves them, so the file matches
            // what the test began with.
            SetFlags(world, before);
            for (int i = 0; i < boxes.Length; i++)
                boxes[i].Checked = before[i];
            foreach (var c in langs)
                c.Checked = (Texter.Language)c.Tag == lang;
            Texter.Current.Init(lang);
            world.SaveSettings();
            Gui.CloseAllModal();
        }
    }

    [Fact]
    public void KeyMappingChoiceIsKept()
    {
        var world = Play.NewMine();
        bool before = world.setting_wasd;
        Gui.OpenSettings(null);
        ClickTop("but_keymapping");
        var dlg = Assert.IsType<DialogKeyMapping>(Top);
        try
        {
            // Radio buttons: the clicked box wins, also when it was already checked.
            foreach (var (box, wasd) in new[] { ("chk_wasd", true), ("chk_wasd", true), ("chk_arrows", false), ("chk_arrows", false) })
            {
                Click(dlg, box);
                Assert.Equal((wasd, !wasd), (Field<Checkbox>(dlg, "chk_wasd").Checked, Field<Checkbox>(dlg, "chk_arrows").Checked));
                // Memory is set to the opposite, so only the saved choice can make LoadSettings
                // return this value.
                world.setting_wasd = !wasd;
                world.LoadSettings();
                Assert.Equal(wasd, world.setting_wasd);
            }
        }
        finally
        {
            // The dialog is still open, so its boxes are reset together with the setting before
            // saving.
            world.setting_wasd = Field<Checkbox>(dlg, "chk_wasd").Checked = before;
            Field<Checkbox>(dlg, "chk_arrows").Checked = !before;
            world.SaveSettings();
            Gui.CloseAllModal();
        }
    }

    [Fact]
    public void StatsPagesWrapAround()
    {
        Play.NewMine();
        Click(Gui, "but_battery");
        var dlg = Assert.IsType<DialogStats>(Top);
        // From page 0, four rights reach page 4, a fifth wraps to 0, and a left wraps back to 4,
        // which gives five pages.
        dlg.ContentOffset = 0;
        var pages = new List<int>();
        foreach (var arrow in new[] { "but_right", "but_right", "but_right", "but_right", "but_right", "but_left" })
        {
            Click(dlg, arrow);
            pages.Add(dlg.ContentOffset);
        }
        Gui.CloseAllModal();
        Assert.Equal(new[] { 1, 2, 3, 4, 0, 4 }, pages);
    }

    [Fact]
    public void TutorialSaysItsLinesOneTapOrKeyAtATime() => WithLastSave(null, () =>
    {
        var world = Play.NewMine();
        var view = fixture.Game.GraphicsDevice.Viewport;
        // "Ed" fills the name box. Enter accepts the new game, two Backs clear the name, and then
        // a lone space is typed before Enter.
        world.save_roboname = "Ed";
        Gui.NewGame(null);
        foreach (var k in new[] { Keys.Enter, Keys.Back, Keys.Back }) // new game: yes; clear the name
            Key(k);
        Gui.KeyUpCharHandler(' ');
        Key(Keys.Enter);
        Assert.Equal("Robo", world.save_roboname); // a blank name
        Assert.Equal(4, Code);
        Key(Keys.Enter); // tutorial: yes
        // Runs 200 frames before the robot's position is taken for the last assert.
        Play.Frames(200);
        var pos = world.robo.PositionWorld;

        var lines = Texter.Current.txt_tutorial;
        // Fifteen lines. Even ones are advanced by a tap 200 pixels right of centre and odd ones
        // by the Right key, with one frame before each so that the line is said.
        Assert.Equal(15, lines.Length);
        for (int i = 0; i < lines.Length; i++)
        {
            Play.Frames(1);
            Assert.True(world.Tutorial);
            Assert.Equal(lines[i], world.speech.Text);
            if (i % 2 == 0)
            {
                world.MouseLeftDown(view.Width / 2 + 200, view.Height / 2);
                world.MouseLeftUp(view.Width / 2 + 200, view.Height / 2);
            }
            else
                world.KeyDown(GameKey.Right);
        }
        Assert.False(world.Tutorial);
        Assert.True(world.robo.PositionWorld.SameAs(pos)); // the taps and keys only advanced it
    });
}
