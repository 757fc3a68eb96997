/*
 * Plays the program through Program.Command against a StringWriter, the way Main feeds it console
 * lines, and checks the text screens it prints. Play keeps only the output written by its own
 * commands and splits it into screens at the blank line Show puts after each one. Some tests go
 * past Command with Engine.RunFrame, or reach live objects through FindObjectOfType and
 * reflection, to check state between frames. The engine's state is static: each test's new Program
 * loads MainMenu, which destroys whatever the previous test left. The exit command would set
 * Engine.quit for the whole run, so it is sent only to a separate process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Plays the start's scenes with its typed commands, as a player does, and reads its screens.</summary>
public class GameTests {
    readonly StringWriter output = new StringWriter();
    readonly Program game;

    public GameTests() => game = new Program(output);

    string[] Play(params string[] words) {
        // Output written before these commands is skipped, so the result holds only their screens.
        var before = output.ToString().Length;
        foreach (var word in words)
            game.Command(word);
        // A message such as the unknown-command line ends in a single newline, so it stays joined
        // to the screen after it.
        return output.ToString().Substring(before).Split("\n\n", StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// The first level's screen: 5 by 2 cells, the robot at (0, 0) facing east and painted blue, no
    /// flags, and the flag robot's null state printed as Idle.
    /// </summary>
    const string FirstLevel = ">B .. GG ## bb\ngg rr OO yy ..\nflags: \nflag robot: Idle   robot: Reset\nmusic: HappyCamshaft   sound: -";

    [Fact]
    public void MenuPlaysAndExitEndsTheProgram() {
        // Runs the built program from the test's own directory so that Main reads real standard
        // input.
        var start = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        });
        // All the input is written at once; exit sets Engine.quit, so Main stops before it reads
        // the last play, and the exit code stays 0.
        start.StandardInput.Write("left\nplay\nesc\nexit\nplay\n");
        var shown = start.StandardOutput.ReadToEnd();
        start.WaitForExit();

        Assert.Equal(0, start.ExitCode);
        // Exit adds nothing to the output because the menu screen is unchanged, and the unknown
        // word is answered with the menu's words only.
        Assert.Equal("main menu: [play] [exit]\n\n'left' is no command here; the commands are: play, exit\n" + FirstLevel +
            "\n\nmain menu: [play] [exit]\n\n", shown);
    }

    [Fact]
    public void PlayBuildsTheFirstLevelWithItsRobotAndSong() {
        Assert.Equal(FirstLevel, Play("play").Last());
    }

    [Fact]
    public void FlagsQueueWithTheirSoundsAndResetClearsThem() {
        Play("play");
        var shown = new[] { "left", "right", "leftup", "rightup" }.Select(word => Play(word).Last()).ToArray();
        Assert.EndsWith("flags: left\nflag robot: Idle   robot: Reset\nmusic: HappyCamshaft   sound: Flag4", shown[0]);
        Assert.EndsWith("flags: left right leftup rightup\nflag robot: Idle   robot: Reset\nmusic: HappyCamshaft   sound: Flag1", shown[3]);
        // The receiver's list holds the queued flags in the order they were pressed.
        Assert.Equal(new[] { Flag.Left, Flag.Right, Flag.LeftUp, Flag.RightUp }, UnityEngine.Object.FindObjectOfType<CommandReceiver>().flagsReceived);

        Assert.EndsWith("flags: \nflag robot: Idle   robot: Reset\nmusic: HappyCamshaft   sound: Cancel", Play("reset").Last());
        Assert.Empty(UnityEngine.Object.FindObjectOfType<CommandReceiver>().flagsReceived);
    }

    [Fact]
    public void ReadmeSequenceWinsTheFirstLevelAndTheNextComesWithAnEmptyQueue() {
        var shown = Play("play", "leftup", "leftup", "run");
        // The first flag is highlighted while the flag robot plays its animation, and the second
        // while the robot stands in the second column.
        Assert.Contains(shown, s => s.StartsWith(">B .. GG") && s.Contains("flags: [leftup] leftup\nflag robot: Flag_Left_Up"));
        Assert.Contains(shown, s => s.StartsWith("SS >B GG") && s.Contains("flags: leftup [leftup]"));
        var win = Array.FindIndex(shown, s => s.Contains("flag robot: Win"));
        Assert.Equal("SS .. >B ## bb\ngg rr OO yy ..\nflags: leftup [leftup]\nflag robot: Win   robot: Reset\nmusic: Win   sound: -", shown[win]);
        // The screen right after the win is already the second level, with the flags cleared and
        // its own song.
        Assert.Equal(">B p> dv d<\npb p^ pv d>\np< d^ GG ..\nflags: \nflag robot: Idle   robot: Reset\nmusic: LonesomeAltinator   sound: -", shown[win + 1]);
        Assert.Empty(UnityEngine.Object.FindObjectOfType<CommandReceiver>().flagsReceived);
    }

    [Fact]
    public void ANewRunStopsTheOneUnderWay() {
        Play("play", "leftup", "leftup");
        // Run is called directly and only 64 frames, one simulated second, pass, so the first run
        // is still under way when the run command starts another.
        UnityEngine.Object.FindObjectOfType<CommandReceiver>().Run();
        for (int i = 0; i < 64; i++)
            Engine.RunFrame();
        // The second run still ends on the next level's board.
        Assert.StartsWith(">B p> dv d<", Play("run").Last());
    }

    [Fact]
    public void AnEmptyRunFailsWithTheFlagRobotAngryAndLeavesTheBoardAsItBegan() {
        Play("play");
        var shown = Play("run");
        Assert.Contains(shown, s => s.Contains("flag robot: ANGRY") && s.Contains("sound: ANGRY"));
        // After the failure, the whole screen matches the level's start exactly.
        Assert.Equal(FirstLevel, shown.Last());
    }

    [Fact]
    public void ColourTilesSwitchTheStateAndAHoleEndsTheRun() {
        var shown = Play("play", "right", "leftup", "left", "leftup", "leftup", "run");
        Assert.Contains(shown, s => s.StartsWith("SS .. GG ## bb\nvG rr OO"));
        // Green's leftup moves twice: onto red, then into the hole.
        Assert.Contains(shown, s => s.StartsWith("SS .. GG ## bb\ngg >R OO"));
        Assert.Contains(shown, s => s.StartsWith("SS .. GG ## bb\ngg rr >R") && s.Contains("robot: Fall"));
        // The robot never appears on the cell past the hole.
        Assert.DoesNotContain(shown, s => s.Contains("\ngg rr OO >"));
        Assert.StartsWith(">B .. GG ## bb\ngg rr OO yy ..", shown.Last());
    }

    [Fact]
    public void TheGoalWinsOnlyOnTheLastCommandAndAWallBlocks() {
        var shown = Play("play", "leftup", "leftup", "leftup", "run");
        // The third leftup meets a wall: HitWall sounds while the robot stands where GG was, and
        // no screen shows Win.
        Assert.Contains(shown, s => s.StartsWith("SS .. >B ## bb") && s.Contains("sound: HitWall"));
        Assert.DoesNotContain(shown, s => s.Contains("Win"));
        Assert.StartsWith(">B .. GG ## bb", shown.Last());
    }

    [Fact]
    public void PushesChainOntoASetDirectionTileAndTheGoal() {
        // next skips to the second level before the flags are queued.
        var shown = Play("play", "next", "leftup", "leftup", "run");
        Assert.Contains(shown, s => s.StartsWith("SS >B dv d<"));
        Assert.Contains(shown, s => s.StartsWith("SS p> >B d<"));
        Assert.Contains(shown, s => s.StartsWith("SS p> vB d<\npb p^ pv d>"));
        Assert.Contains(shown, s => s.StartsWith("SS p> dv d<\npb p^ vB d>"));
        Assert.Contains(shown, s => s.StartsWith("SS p> dv d<\npb p^ pv d>\np< d^ vB ..") && s.Contains("flag robot: Win"));
        Assert.StartsWith(">B rr .. ## GG", shown.Last());
    }

    [Fact]
    public void EnemiesStepAndMeetTheRobotAndFireDestroysAWallAndKillsAnEnemyUntilTheReset() {
        // Two skips reach the third level, the one with enemies.
        Play("play", "next", "next");
        var shown = Play("leftup", "rightup", "right", "rightup", "run");
        Assert.Contains(shown, s => s.StartsWith("SS >R .. ## GG\n## e^ ## .. e>\n## .. ## e^ e>"));
        Assert.Contains(shown, s => s.StartsWith("SS >R .. ** GG"));
        Assert.Contains(shown, s => s.StartsWith("SS vR .. xx GG\n## .. ## e< ev\n## ** ## .. e<"));
        Assert.StartsWith(">B rr .. ## GG\n## .. ## e> ..\n## e^ ## e< ev", shown.Last());

        shown = Play("reset", "leftup", "right", "leftup", "run");
        Assert.Contains(shown, s => s.StartsWith("SS rr .. ## GG\n## ev ##") && s.Contains("robot: Die"));

        shown = Play("reset", "leftup", "rightup", "leftup", "leftup", "leftup", "run");
        Assert.Contains(shown, s => s.StartsWith("SS rr .. xx >R") && s.Contains("flag robot: Win"));
    }

    [Fact]
    public void EscapeGoesBackToTheMenuAndRightArrowSkipsToTheNextLevel() {
        var next = Play("play", "left", "next").Last();
        Assert.StartsWith(">B p> dv d<\npb p^ pv d>\np< d^ GG ..\nflags: \n", next);
        Assert.Contains("music: LonesomeAltinator", next);
        Assert.Equal("main menu: [play] [exit]", Play("esc").Last());
        Assert.Equal(FirstLevel, Play("play").Last());
    }

    [Fact]
    public void TilesRobotAndEnemiesTakeTheCellSizeAndEaseToTheirCells() {
        Play("play", "leftup");
        // 5 x 2 cells: the smaller of 1920 / 5 and 0.7 * 1080 / 2.
        var tile = (RectTransform) game.gridParent.GetChild(7);
        Assert.Equal("[3 1]", tile.name);
        Assert.Equal((1134f, -378f, 378f), (tile.anchoredPosition.x, tile.anchoredPosition.y, tile.sizeDelta.x));
        Assert.Equal(378f, game.player.sizeDelta.x);

        UnityEngine.Object.FindObjectOfType<CommandReceiver>().Run();
        var xs = new List<float>();
        // 90 frames after a direct Run, recording the robot's x after each one.
        for (int i = 0; i < 90; i++) {
            Engine.RunFrame();
            xs.Add(game.player.anchoredPosition.x);
        }
        // Some frame catches the robot between cells, and the last one leaves it on cell 1, 378
        // along.
        Assert.Contains(xs, x => x > 100 && x < 300);
        Assert.InRange(xs.Last(), 377, 378);

        Play("next", "next");
        // The third level has 5 columns and 3 rows: the smaller of 1920 / 5 = 384 and 0.7 × 1080 /
        // 3 = 252.
        Assert.All(new[] { game.player }.Concat(Enumerable.Range(0, game.enemyParent.childCount).Select(i => (RectTransform) game.enemyParent.GetChild(i))),
            rt => Assert.Equal(252f, rt.sizeDelta.x));

        // The third level first: its enemies are placed for its cells from the start.
        var levels = ((LevelOrder) typeof(LevelOrder).GetProperty("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).levels;
        levels.Reverse();
        try {
            Assert.StartsWith(">B rr .. ## GG\n## .. ## e> ..\n## e^ ## e< ev\n", Play("esc", "play").Last());
        } finally {
            levels.Reverse();
        }
    }

    [Fact]
    public void SongsLoopAndAJingleStopsTheSongAndIsWaitedForToItsEnd() {
        Play("play");
        var mx = UnityEngine.Object.FindObjectOfType<AudioHandeler>().GetComponentsInChildren<AudioSource>().Single(s => s.name == "MX");
        for (int i = 0; i < 128; i++)
            Engine.RunFrame();
        // After 128 frames, two seconds, the one-second song still plays, so it loops.
        Assert.True(mx.isPlaying);
        Assert.Equal("HappyCamshaft", mx.clip.name);

        UnityEngine.Object.FindObjectOfType<Controller>().StartCoroutine(AudioHandeler.PlayJINGLE(AudioHandeler.JINGLE.Win));
        // StartCoroutine runs the jingle to its first yield at once, so the music source already
        // holds Win.
        Assert.Equal("Win", mx.clip.name);
        int frames = 0;
        for (; Engine.coroutinesRunning; frames++)
            Engine.RunFrame();
        // 64 frames of 1/64 second make the jingle's one second; after them the music source has
        // stopped.
        Assert.Equal(64, frames);
        Assert.False(mx.isPlaying);
    }
}
