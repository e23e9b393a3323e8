using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Init keeps its state in static fields: one scene for the whole run, built as the host builds it,
// and each test starts from the restart button. The figures are fixed: upright bars (f4).
public class GameTests
{
    private const float frame = 1f / 30f;
    private const int firstTick = 15; // frames from the restart click to the first tick; then a tick every 16 at 0.5 s
    /// <summary>
    /// These four are set only in the static constructor; the two flags record whether the broken
    /// Init's message objects appeared.
    /// </summary>
    static readonly bool startFailed;
    static readonly bool updateFailed;
    static readonly string firstScore;
    static readonly string firstBest;

    /// <summary>
    /// Runs once before the first test, so every test shares this one scene and its Init.
    /// </summary>
    static GameTests()
    {
        // An Init started before the scene has a camera: its start fails, then a frame that clicks fails
        Init broken = new GameObject("broken").AddComponent<Init>();
        Frames(1);
        startFailed = GameObject.Find("repStart") != null;
        Click(270, 480);
        updateFailed = GameObject.Find("repUpdate") != null;
        // GameObject.Frame skips disabled MonoBehaviours, so the broken Init no longer runs its
        // failing Update in later frames.
        broken.enabled = false;

        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Init").AddComponent<Init>();
        // This frame runs the Init's Start, which makes the digit objects read just after.
        Frames(1);
        firstScore = Digits(4.4f);
        firstBest = Digits(4.75f);
        // It is set after that first frame, so Range calls made in Start still return random
        // values.
        UnityEngine.Random.fixedValue = 4;
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Each frame clears the input afterwards, so a press counts in exactly one frame.
            GameObject.Frame(frame);
        }
    }

    static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Frames(1);
    }

    static void Click(float x, float y)
    {
        Input.PressMouse(x, y);
        Frames(1);
    }

    static void Restart()
    {
        // The ten frames come first; the button test shows a pressed button back at full scale
        // after ten frames. At 10/960 units a pixel, (394, 931) lies about 1.29 right of and 4.70
        // above the camera's point.
        Frames(10);
        Click(394, 931);
    }

    // Restarts and runs to the first tick: the first figure, at 0 4.8, with the next tick 16 frames on
    static GameObject FirstFigure()
    {
        Restart();
        Frames(firstTick);
        return Fig();
    }

    // The figure just come, the highest on the panel (figures are named by number; the heap is at x 100)
    static GameObject Fig()
    {
        // LastOrDefault after ordering by y gives the highest such figure, or null while none is
        // on the panel.
        return GameObject.scene.Where(go => int.TryParse(go.name, out _) && go.transform.position.x < 100f)
                               .OrderBy(go => go.transform.position.y).LastOrDefault();
    }

    static float[] At(GameObject go)
    {
        return new[] { go.transform.position.x, go.transform.position.y };
    }

    // Drops the figure by the down key until it lands, then waits for the next one to be counted
    static void Drop()
    {
        GameObject fig = Fig();
        string score = Digits(4.4f);
        bool falling = true;
        // The loop ends when the score digits change, that is when the next figure has been
        // counted, or after 200 frames.
        for (int i = 0; i < 200 && Digits(4.4f) == score; i++)
        {
            float y = fig.transform.position.y;
            // Down is pressed only while the last frame moved the figure; once it rests, frames
            // run with no input until the next one comes.
            if (falling) Input.PressKey(KeyCode.DownArrow);
            Frames(1);
            falling = fig.transform.position.y != y;
        }
    }

    // Moves the bar into column 0...10 of the panel, then drops it
    static void Place(int column)
    {
        // The bar starts in column 5 at x 0, and two presses of 0.2 make one column: column 0
        // takes ten left presses, to x -2.
        for (int i = 0; i < Math.Abs(column - 5) * 2; i++)
        {
            Key(column < 5 ? KeyCode.LeftArrow : KeyCode.RightArrow);
        }
        Drop();
    }

    // The three digits shown at that height, as numbers: the score at 4.4, the best at 4.75
    static string Digits(float y)
    {
        // Each digit object is picked by name and exact height, and its texture's PNG is looked up
        // in Init.LstCif; the index found is the digit shown.
        return string.Concat(new[] { "c2", "c1", "c0" }.Select(name => GameObject.scene.First(go => go.name == name && go.transform.position.y == y))
                                                     .Select(go => Init.LstCif.IndexOf(go.GetComponent<SpriteRenderer>().sprite.texture.png)));
    }

    static string[] Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // The finally restores the console even when an assertion inside the action throws.
            Console.SetOut(console);
        }
        // Empty entries are dropped, so only the written lines remain.
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void StartBuildsTheScene()
    {
        Assert.Equal("000", firstScore);
        Assert.Equal("100", firstBest);
        foreach (string name in new[] { "backspace", "question", "refr", "u", "r", "l", "d" })
        {
            Assert.NotNull(GameObject.Find(name).GetComponent<BoxCollider>());
        }
    }

    [Fact]
    public void FailuresShowTheirMessages()
    {
        Assert.True(startFailed);
        Assert.True(updateFailed);
    }

    [Fact]
    public void FigureAppearsOnTheFirstTickAndFalls()
    {
        Restart();
        Frames(firstTick - 1);
        Assert.Null(Fig());
        Frames(1);
        GameObject fig = Fig();
        Assert.Equal(new[] { 0f, 4.8f }, At(fig));
        Assert.Equal("001", Digits(4.4f));
        // Sixteen frames are one tick: the figure falls 0.2.
        Frames(16);
        Assert.Equal(new[] { 0f, 4.6f }, At(fig));
    }

    [Fact]
    public void KeysAndZonesMoveTheFigureWithinThePanel()
    {
        GameObject fig = FirstFigure();
        Key(KeyCode.LeftArrow);
        Assert.Equal(-0.2f, fig.transform.position.x);
        Key(KeyCode.RightArrow);
        Assert.Equal(0f, fig.transform.position.x);
        // At 10/960 units a pixel, (500, 480) is about 2.4 right of the camera's point, the right
        // zone; (40, 480) is about 2.4 left, the left zone.
        Click(500, 480);
        Click(500, 480); // within 0.18 s of the first: nothing
        Assert.Equal(0.2f, fig.transform.position.x);
        // Six frames are 0.2 s, past the 0.18 s pause, so the next press counts again.
        Frames(6);
        Click(40, 480);
        Assert.Equal(0f, fig.transform.position.x);
        Frames(6);
        Input.BeginTouch(500, 480);
        Frames(1);
        Assert.Equal(0.2f, fig.transform.position.x);
        // Twelve presses would reach x -2.4, but the figure stops at -2, the panel's edge.
        for (int i = 0; i < 12; i++)
        {
            Key(KeyCode.LeftArrow);
        }
        Assert.Equal(-2f, fig.transform.position.x);
    }

    [Fact]
    public void PlacedFigureBlocksMovingAndTurningBesideIt()
    {
        FirstFigure();
        // Place(4) leaves a bar at x -0.4, beside the next figure's column, so moving left and
        // turning are refused.
        Place(4);
        GameObject fig = Fig();
        for (int i = 0; i < 10; i++)
        {
            Key(KeyCode.DownArrow);
        }
        // Each Down moves 0.8: ten take 4.8 to -3.2.
        Assert.Equal(new[] { 0f, -3.2f }, At(fig));
        Key(KeyCode.LeftArrow);
        Key(KeyCode.UpArrow);
        Assert.Equal(new[] { 0f, -3.2f }, At(fig));
        Assert.Equal(0f, fig.transform.eulerAngles.z);
    }

    [Fact]
    public void UpAndTheRotateZoneTurnTheFigureUnlessItWouldLeaveThePanel()
    {
        GameObject fig = FirstFigure();
        Key(KeyCode.UpArrow);
        Assert.Equal(90f, fig.transform.eulerAngles.z);
        // (270, 600) lies about 1.25 above the camera's point, the turn zone; (270, 96) lies 4
        // below it, the drop zone.
        Click(270, 600);
        Assert.Equal(180f, fig.transform.eulerAngles.z);
        for (int i = 0; i < 10; i++)
        {
            Key(KeyCode.LeftArrow);
        }
        Key(KeyCode.UpArrow);
        Assert.Equal(-2f, fig.transform.position.x);
        Assert.Equal(180f, fig.transform.eulerAngles.z);
    }

    [Fact]
    public void DownAndTheDropZoneDropTheFigure()
    {
        GameObject fig = FirstFigure();
        Key(KeyCode.DownArrow);
        Assert.Equal(4f, fig.transform.position.y);
        Click(270, 96);
        Assert.Equal(3.2f, fig.transform.position.y);
    }

    [Fact]
    public void FiguresLandOnTheFloorAndOnEachOther()
    {
        GameObject first = FirstFigure();
        Drop();
        GameObject second = Fig();
        Drop();
        // Three ticks pass, showing that landed bars stay put.
        Frames(48);
        Assert.Equal(new[] { 0f, -3.8f }, At(first));
        // An upright bar is 1.6 high: -3.8 + 1.6 = -2.2.
        Assert.Equal(new[] { 0f, -2.2f }, At(second));
    }

    [Fact]
    public void FullBottomRowMovesTheStackDownAndReusesFiguresUnderThePanel()
    {
        FirstFigure();
        GameObject[] row = new GameObject[11];
        for (int column = 0; column < 11; column++)
        {
            row[column] = Fig();
            Place(column);
        }
        Assert.All(row, go => Assert.Equal(-4.2f, go.transform.position.y));
        // Once full, the row moves down: 0.4 in the next 16 frames, then 0.8 more over the
        // following 96.
        Frames(16);
        Assert.All(row, go => Assert.Equal(-4.6f, go.transform.position.y));
        Frames(16 * 6);
        Assert.All(row, go => Assert.Equal(-5.4f, go.transform.position.y));

        // Twelve more bars follow; figures gone under the panel are parked at x 100 and one is
        // taken again as the new figure.
        for (int column = 0; column < 12; column++)
        {
            Place(column % 11);
        }
        Assert.Contains(row, go => go.transform.position.x == 100f);
        Assert.Contains(Fig(), row);
    }

    [Fact]
    public void GameOverStopsTheFigureAndKeysUntilRestart()
    {
        FirstFigure();
        // Six bars stacked in the middle column reach the top and end the game.
        for (int i = 0; i < 6; i++)
        {
            Drop();
        }
        GameObject fig = Fig();
        Assert.NotNull(GameObject.Find("repStop"));
        // Two ticks and then keys must leave the stopped figure unchanged.
        Frames(32);
        Key(KeyCode.LeftArrow);
        Key(KeyCode.UpArrow);
        Assert.Equal(new[] { 0f, 4.8f }, At(fig));
        Assert.Equal(0f, fig.transform.eulerAngles.z);

        Restart();
        Assert.Null(GameObject.Find("repStop"));
        Assert.Null(Fig());
        Frames(firstTick);
        Assert.Equal("001", Digits(4.4f));
        Assert.Equal(new[] { 0f, 4.8f }, At(Fig()));
    }

    [Fact]
    public void TicksQuickenAndTheHundredthFigureWins()
    {
        FirstFigure();
        for (int i = 0; i < 11; i++)
        {
            Place(i);
        }
        GameObject fig = Fig();
        float y = fig.transform.position.y;
        // Counts the frames to the next fall; under 16 shows the tick has shortened after eleven
        // bars.
        int frames = 0;
        while (fig.transform.position.y == y && frames < 20)
        {
            Frames(1);
            frames += 1;
        }
        Assert.True(frames < 16, frames + " frames a tick");

        // With 99 bars placed, the figure that comes next is the hundredth.
        for (int i = 11; i < 99; i++)
        {
            Place(i % 11);
        }
        Assert.Equal("100", Digits(4.4f));
        Assert.NotNull(GameObject.Find("win"));
        fig = Fig();
        Frames(32);
        Assert.Equal(new[] { 0f, 4.8f }, At(fig));
        Restart();
        Assert.Null(GameObject.Find("win"));
        Assert.Equal("110", Digits(4.75f));
    }

    [Fact]
    public void ButtonsAndKeysOpenTheirAddressesAndButtonsShrinkForAMoment()
    {
        Restart();
        Transform backspace = GameObject.Find("backspace").transform;
        string[] opened = Output(() =>
        {
            Frames(10);
            // (78, 931) is the backspace button; its scale drops by 1.3 and is back after ten
            // frames.
            Click(78, 931);
            Assert.Equal(1.7f / 1.3f, backspace.localScale.x);
            Frames(10);
            Assert.Equal(1.7f, backspace.localScale.x);
            Click(164, 931);
            Key(KeyCode.Backspace);
            Key(KeyCode.Question);
        });
        string portal = "Application.OpenURL https://gameportal.example/GP/GamePortal/index.html";
        string help = "Application.OpenURL https://gameportal.example/Pg/Index/PgF-PgFGP_TetrisAbout-GP";
        Assert.Equal(new[] { portal, help, portal, help }, opened);
    }

    [Fact]
    public void EscapeAndQQuit()
    {
        Restart();
        foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.Q })
        {
            // Application.quit is static and stays set, so it is cleared before each key is tried.
            Application.quit = false;
            Key(key);
            Assert.True(Application.quit);
        }
    }
}
