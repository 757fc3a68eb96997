/*
 * Unit tests for the game's rules, built by creating Unity objects directly in code: robot turning
 * and movement, how levels find their start, copy, detach enemies and resize, how flags map to
 * command lists, tile type cycling, placeholder art lookup, and music crossfade volumes. Parallel
 * test execution is switched off for the whole assembly, so these tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using Xunit;
using static TileType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests {
    /// <summary>
    /// Each inner array becomes one Row's columns, so rows[y].columns[x] addresses a tile.
    /// </summary>
    static Level Board(params TileType[][] rows) {
        var level = ScriptableObject.CreateInstance<Level>();
        level.rows = rows.Select(r => new Row { columns = r }).ToArray();
        return level;
    }

    [Fact]
    public void RightAndLeftGoRoundTheFourFacings() {
        var clockwise = new[] { Robot.North, Robot.East, Robot.South, Robot.West };
        for (int i = 0; i < 4; i++) {
            // The modulo wraps the cycle: (i + 1) % 4 makes North follow West going right, and (i
            // + 3) % 4 steps back one, so North's left is West.
            Assert.Same(clockwise[(i + 1) % 4], clockwise[i].right);
            Assert.Same(clockwise[(i + 3) % 4], clockwise[i].left);
        }
    }

    [Fact]
    public void ForwardAndJumpFollowTheFacing() {
        // y grows southward, so North is (0, -1).
        var steps = new Dictionary<RotationStep, (int x, int y)> {
            [Robot.North] = (0, -1), [Robot.East] = (1, 0), [Robot.South] = (0, 1), [Robot.West] = (-1, 0),
        };
        foreach (var (facing, step) in steps) {
            var robot = new Robot(new IntVector2(5, 5), facing, new GameObject("Robot").transform);
            // For example, East from (5, 5) moves forward to (6, 5) and jumps to (7, 5), double
            // the step.
            Assert.Equal((5 + step.x, 5 + step.y), Xy(robot.RelativePosition(Robot.forward)));
            Assert.Equal((5 + 2 * step.x, 5 + 2 * step.y), Xy(robot.RelativePosition(Robot.forwardJump)));
        }
    }

    static (int, int) Xy(IntVector2 v) => (v.x, v.y);

    [Fact]
    public void LevelFindsItsStartAndCopiesAndDetachesEnemiesInColumnOrder() {
        // Row 0 is Wall, Enemy_FacingSouth, Blank and row 1 is Enemy_FacingEast, Start,
        // Enemy_FacingNorth, which puts Start at x = 1, y = 1.
        var level = Board(new[] { Wall, Enemy_FacingSouth, Blank }, new[] { Enemy_FacingEast, Start, Enemy_FacingNorth });
        level.startDirection = Level.StartDirection.Up;
        level.blueState = new SerializableState();
        Assert.Equal((1, 1), Xy(level.startPosition));

        var copy = level.Copy();
        Assert.Equal(Level.StartDirection.Up, copy.startDirection);
        // Assert.Same requires the copy to share the same blueState object rather than hold a
        // clone.
        Assert.Same(level.blueState, copy.blueState);
        var enemies = copy.DetachEnemies((type, position) => {
            var rt = (RectTransform) new GameObject("ENEMY", typeof(RectTransform)).transform;
            new GameObject("Body").transform.parent = rt;
            return rt;
        });

        // Enemies come back by column, not by row: column 0 first (East at (0, 1)), then column 1
        // (South at (1, 0)), then column 2 (North at (2, 1)).
        Assert.Equal(new[] { Enemy_FacingEast, Enemy_FacingSouth, Enemy_FacingNorth }, enemies.Select(e => e.tileType));
        Assert.Equal(new[] { (0, 1), (1, 0), (2, 1) }, enemies.Select(e => Xy(e.position)));
        // Detaching blanks the enemy tiles in the copy only, while the original still holds
        // Enemy_FacingSouth at level[1, 0], which shows the indexer takes x before y.
        Assert.Equal(new[] { Wall, Blank, Blank, Blank, Start, Blank }, copy.rows.SelectMany(r => r.columns));
        Assert.Equal(Enemy_FacingSouth, level[1, 0]);
    }

    [Fact]
    public void SerializableStateGivesEachFlagItsList() {
        var serialized = new SerializableState {
            LeftFlag = new List<CommandType> { CommandType.TurnLeft }, RightFlag = new List<CommandType> { CommandType.TurnRight },
            UpLeftFlag = new List<CommandType> { CommandType.MoveForward }, UpRightFlag = new List<CommandType> { CommandType.Jump },
        };
        // After the implicit conversion, Flag.LeftUp reads UpLeftFlag and Flag.RightUp reads
        // UpRightFlag.
        State state = serialized;
        Assert.Same(serialized.LeftFlag, state.GetCommands(Flag.Left));
        Assert.Same(serialized.RightFlag, state.GetCommands(Flag.Right));
        Assert.Same(serialized.UpLeftFlag, state.GetCommands(Flag.LeftUp));
        Assert.Same(serialized.UpRightFlag, state.GetCommands(Flag.RightUp));
    }

    [Fact]
    public void ResizingKeepsTheTilesThatFitAndFillsBlank() {
        var level = Board(new[] { Wall, Goal }, new[] { Start, Hole });
        level.width = 3;
        level.height = 3;
        // Growing keeps the 2x2 block in the top-left corner and pads with Blank, and shrinking to
        // 1x1 keeps only tile (0, 0).
        Assert.Equal(new[] { Wall, Goal, Blank, Start, Hole, Blank, Blank, Blank, Blank }, level.rows.SelectMany(r => r.columns));
        level.width = 1;
        level.height = 1;
        Assert.Equal(new[] { Wall }, level.rows.SelectMany(r => r.columns));
    }

    [Fact]
    public void TileTypesCycleWithWrap() {
        Assert.Equal(Wall, Blank.Next());
        // Blank comes just before Wall, and Enemy_FacingWest is last, so it wraps around to Blank.
        Assert.Equal(Blank, Enemy_FacingWest.Next());
        Assert.Equal(Enemy_FacingWest, Blank.Previous());
        Assert.All(Enum.GetValues<TileType>(), t => Assert.Equal(t, t.Next().Previous()));
    }

    [Fact]
    public void EveryTileTypeHasItsOwnPlaceholder() {
        var types = Enum.GetValues<TileType>();
        // The distinct name count equals the type count only if no two tile types share a sprite
        // or texture.
        Assert.Equal(types.Length, types.Select(t => TextureRegister.GetSprite(t).name).Distinct().Count());
        Assert.Equal(types.Length, types.Select(t => TextureRegister.GetTexture(t).name).Distinct().Count());
        // A cast value that matches no defined TileType must throw instead of returning art.
        Assert.Throws<InvalidEnumArgumentException>(() => TextureRegister.GetSprite((TileType) 22));
        Assert.Throws<InvalidEnumArgumentException>(() => TextureRegister.GetTexture((TileType) 22));
    }

    [Fact]
    public void CrossfadeRampsOverItsDurationAndCutsAtZero() {
        var (a, b) = (AudioClip.Create("a", 100, 1, 100, false), AudioClip.Create("b", 100, 1, 100, false));
        var keeper = new GameObject("Music");
        var fade = new Crossfade(keeper, a, b);
        // The asserts below expect two sources: the first plays a and the second plays b.
        var sources = keeper.GetComponentsInChildren<AudioSource>();
        fade.volume = 0.5f;
        fade.loop = true;
        Assert.All(sources, s => Assert.True(s.loop));

        fade.HardCutTo(a);
        Assert.Equal(new[] { 0.5f, 0f }, sources.Select(s => s.volume));
        fade.CrossfadeTo(b, 2);
        fade.Update(0.5f);
        // The fade lasts 2 seconds, so 0.5 s is a quarter of it: 0.5 × 0.75 = 0.375 for the
        // outgoing source and 0.5 × 0.25 = 0.125 for the incoming one.
        Assert.Equal(new[] { 0.375f, 0.125f }, sources.Select(s => s.volume));
        for (int i = 0; i < 3; i++)
            fade.Update(0.5f);
        // Four updates of 0.5 s add up to the full 2 seconds, leaving b at the full 0.5 volume.
        Assert.Equal(new[] { 0f, 0.5f }, sources.Select(s => s.volume));
        fade.CrossfadeTo(a, 0);
        // A zero duration finishes on the next Update, whatever the elapsed time.
        fade.Update(0.1f);
        Assert.Equal(new[] { 0.5f, 0f }, sources.Select(s => s.volume));
    }
}
