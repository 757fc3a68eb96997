// The start: does the engine's part. It builds the "MainMenu" and "Scene" scenes in code as their
// scene files would hold them, takes one typed command a line for the buttons and keys, runs the
// frames and prints the screen as text whenever it changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Program {
    /// <summary>
    /// Receives every screen and message: the console in Main, a StringWriter in the tests.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// shown is the last screen written, so Show prints only changes; positions is the last string
    /// of enemy and robot coordinates, which Settle compares to see whether anything still moves.
    /// </summary>
    string shown, positions;
    /// <summary>
    /// Set each time the MainMenu scene is built and never reset to null, but loading Scene
    /// destroys its object, so the implicit bool conversion makes menu read as false from then on.
    /// </summary>
    MainMenuController menu;
    CommandReceiver receiver;
    History history;
    /// <summary>
    /// Public so the tests can read cell sizes and children directly.
    /// </summary>
    public RectTransform player, gridParent, enemyParent;
    Transform rotationRoot;
    Image colour;
    Animator robotAnimator, flagRobot;
    AudioSource mx, sfx;

    public static void Main() {
        var program = new Program(Console.Out);
        string line;
        // Stops once the exit command has set Engine.quit, or when standard input ends.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            program.Command(line.Trim());
    }

    public Program(TextWriter output) {
        this.output = output;
        // The lambda stores the new controller in menu on every build of the scene, including the
        // one after esc.
        Engine.AddScene("MainMenu", () => menu = new GameObject("Menu", typeof(MainMenuController)).GetComponent<MainMenuController>());
        Engine.AddScene("Scene", BuildScene);
        // LoadScene only marks the scene; Settle's first frame builds it at the frame's end, and
        // the following frames run its behaviours.
        SceneManager.LoadScene("MainMenu");
        Settle();
    }

    /// <summary>
    /// Builds the Scene scene by hand: every object that Controller, History and AudioHandeler are
    /// given is made here, before any of their Awake, Start or Update can run, which happens only
    /// from the next frame.
    /// </summary>
    void BuildScene() {
        var game = new GameObject("Game", typeof(Controller), typeof(CommandReceiver));
        receiver = game.GetComponent<CommandReceiver>();
        // Starts the flag queue empty; the tests read it back through FindObjectOfType.
        receiver.flagsReceived = new List<Flag>();

        history = Ui("History", null).AddComponent<History>();
        history.imagePrefab = Ui("Flag", null, typeof(Image));
        // The sprite names double as the words printed on the flags line, and Game brackets the
        // icon coloured highlightColor.
        history.LeftSprite = new Sprite { name = "left" };
        history.RightSprite = new Sprite { name = "right" };
        history.UpLeftSprite = new Sprite { name = "leftup" };
        history.UpRightSprite = new Sprite { name = "rightup" };
        history.highlightColor = Color.yellow;

        var audio = new GameObject("Audio", typeof(AudioHandeler));
        mx = new GameObject("MX", typeof(AudioSource)).GetComponent<AudioSource>();
        sfx = new GameObject("SFX", typeof(AudioSource)).GetComponent<AudioSource>();
        // The chained assignment makes both sources children of Audio, where
        // GetComponentsInChildren finds them.
        mx.transform.parent = sfx.transform.parent = audio.transform;
        var handler = audio.GetComponent<AudioHandeler>();
        // One clip per enum name, so each clip's name is what Game prints for music and sound.
        handler.songsIn = Clips<AudioHandeler.MX>();
        handler.jinglesIn = Clips<AudioHandeler.JINGLE>();
        handler.effectsIn = Clips<AudioHandeler.SFX>();

        // The robot: an Animator on the root, whose last trigger Game prints; Rotation holds the
        // turn that Facing reads; the Image on Paint gives the colour letter.
        player = (RectTransform) Ui("Player", null, typeof(Animator)).transform;
        robotAnimator = player.GetComponent<Animator>();
        rotationRoot = Ui("Rotation", player).transform;
        Ui("Body", rotationRoot, typeof(Image));
        colour = Ui("Paint", Ui("Colour", rotationRoot).transform, typeof(Image)).GetComponent<Image>();
        // A plain object without a RectTransform; only its Animator state is read.
        flagRobot = new GameObject("FlagRobot", typeof(Animator)).GetComponent<Animator>();
        gridParent = (RectTransform) Ui("Grid", null).transform;
        enemyParent = (RectTransform) Ui("Enemies", null).transform;
        // Enemies() and Game expect this shape: a root named ENEMY whose first child carries the
        // Image and the rotation.
        var enemyPrefab = Ui("ENEMY", null);
        Ui("Body", enemyPrefab.transform, typeof(Image));

        var fields = new Dictionary<string, object> {
            ["player"] = player, ["rotationRoot"] = rotationRoot, ["flagRobot"] = flagRobot,
            ["tilePrefab"] = Ui("Tile", null, typeof(Image)), ["enemyPrefab"] = enemyPrefab,
            ["gridParent"] = gridParent, ["enemyParent"] = enemyParent, ["history"] = history,
            ["bazookaRocket"] = Ui("Rocket", null, typeof(Image)), ["destroyedSprite"] = new Sprite { name = "xx" },
            ["explosionPrefab"] = Ui("Explosion", null, typeof(Image)),
        };
        // Each key must name a private instance field of Controller: GetField gives null for any
        // other name, and SetValue on null throws.
        foreach (var field in fields)
            typeof(Controller).GetField(field.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game.GetComponent<Controller>(), field.Value);
    }

    static GameObject Ui(string name, Transform parent, params Type[] components) {
        // Prepending RectTransform makes the GameObject constructor use one in place of a plain
        // Transform, which Children and Cell cast to.
        var obj = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        obj.transform.parent = parent;
        return obj;
    }

    static AudioClip[] Clips<T>() where T : Enum =>
        Enum.GetNames(typeof(T)).Select(name => AudioClip.Create(name, 44100, 1, 44100, false)).ToArray();

    /// <summary>Runs the button or key that the word names, then the frames that follow it.</summary>
    public void Command(string word) {
        // Whether menu is still alive picks the word set: only play and exit on the main menu, and
        // the receiver's buttons plus two keys in the game.
        var commands = menu ? new Dictionary<string, Action> { ["play"] = menu.Play, ["exit"] = menu.Exit }
            : new Dictionary<string, Action> {
                ["left"] = receiver.ReceiveLeft, ["right"] = receiver.ReceiveRight, ["leftup"] = receiver.ReceiveLeftUp,
                ["rightup"] = receiver.ReceiveRightUp, ["run"] = receiver.Run, ["reset"] = receiver.Reset,
                ["esc"] = () => Engine.PressKey(KeyCode.Escape), ["next"] = () => Engine.PressKey(KeyCode.RightArrow),
            };
        // An unknown word prints the valid ones and runs no frame.
        if (!commands.TryGetValue(word, out var action)) {
            output.WriteLine($"'{word}' is no command here; the commands are: {string.Join(", ", commands.Keys)}");
            return;
        }
        action();
        Settle();
    }

    /// <summary>Runs frames until no coroutine runs and the robot and enemies have reached their cells.</summary>
    void Settle() {
        // running is read before the frame, so a coroutine that ends during it earns one more
        // frame; frames > 1 forces at least two frames, because a scene loaded at the end of one
        // frame only starts its behaviours in the next.
        for (int frames = 1; ; frames++) {
            var running = Engine.coroutinesRunning;
            Engine.RunFrame();
            Show();
            // Empty on the menu; in the game it lists every live enemy and then the robot to one
            // decimal, so any change means something is still easing.
            var now = menu ? "" : string.Join(" ", Enemies().Append(player).Select(rt => $"{rt.anchoredPosition.x:F1},{rt.anchoredPosition.y:F1}"));
            var moved = now != positions;
            positions = now;
            // && binds tighter than ||, so quit alone ends the loop; otherwise the frame must
            // begin and end with no coroutine running and leave every position unchanged.
            if (Engine.quit || frames > 1 && !running && !Engine.coroutinesRunning && !moved)
                return;
        }
    }

    /// <summary>
    /// Leaves out explosions, which share the parent, and enemies whose body image is disabled; the
    /// childCount test guards GetChild, which throws on an object with no children.
    /// </summary>
    IEnumerable<RectTransform> Enemies() => Children(enemyParent).Where(e => e.name == "ENEMY" && e.childCount > 0 && e.GetChild(0).GetComponent<Image>().enabled);

    static IEnumerable<RectTransform> Children(Transform parent) =>
        Enumerable.Range(0, parent.childCount).Select(i => (RectTransform) parent.GetChild(i));

    void Show() {
        // While the grid has no tiles, the old screen is kept, so nothing is printed.
        var screen = menu ? "main menu: [play] [exit]" : Children(gridParent).Any() ? Game() : shown;
        if (screen != shown)
            output.WriteLine(screen + Environment.NewLine);
        shown = screen;
    }

    string Game() {
        var board = new Dictionary<(int, int), string>();
        foreach (var tile in Children(gridParent)) {
            // Tile names must read "[x y]", so "[3 1]" gives cell (3, 1); any other name makes
            // int.Parse throw.
            var xy = tile.name.Trim('[', ']').Split(' ').Select(int.Parse).ToArray();
            board[(xy[0], xy[1])] = tile.GetComponent<Image>().sprite.name;
        }
        var colours = new Dictionary<Color, string> { [Color.blue] = "B", [Color.red] = "R", [Color.green] = "G", [Color.yellow] = "Y" };
        // Later writes cover earlier ones: the robot hides its tile, an enemy hides whatever is
        // below it, and an explosion covers all. A paint colour outside these four makes the
        // lookup throw KeyNotFoundException.
        board[Cell(player)] = Facing(rotationRoot) + colours[colour.color];
        foreach (var enemy in Enemies())
            board[Cell(enemy)] = "e" + Facing(enemy.GetChild(0));
        foreach (var explosion in Children(enemyParent).Where(e => e.name == "Explosion"))
            board[Cell(explosion)] = "**";

        // The board is as wide and tall as its highest tile indices plus one; a cell with no tile
        // makes board[(x, y)] throw.
        int width = board.Keys.Max(k => k.Item1) + 1, height = board.Keys.Max(k => k.Item2) + 1;
        var rows = Enumerable.Range(0, height).Select(y => string.Join(" ", Enumerable.Range(0, width).Select(x => board[(x, y)])));
        // History's icons in order, with the one coloured highlightColor in brackets, as in
        // "[leftup] leftup".
        var flags = Children(history.transform).Select(icon => icon.GetComponent<Image>())
            .Select(icon => icon.color.Equals(history.highlightColor) ? $"[{icon.sprite.name}]" : icon.sprite.name);
        // An Animator never played has a null state, which is shown as Idle.
        return string.Join(Environment.NewLine, rows) + Environment.NewLine +
            $"flags: {string.Join(" ", flags)}" + Environment.NewLine +
            $"flag robot: {flagRobot.state ?? "Idle"}   robot: {robotAnimator.trigger}" + Environment.NewLine +
            $"music: {(mx.isPlaying ? mx.clip.name : "-")}   sound: {(sfx.isPlaying ? sfx.clip.name : "-")}";
    }

    /// <summary>
    /// Position divided by cell size, with y negated because rows run downward: (1134, -378) at
    /// size 378 gives (3, 1).
    /// </summary>
    static (int, int) Cell(RectTransform rt) =>
        ((int) Math.Round(rt.anchoredPosition.x / rt.sizeDelta.x), (int) Math.Round(-rt.anchoredPosition.y / rt.sizeDelta.y));

    /// <summary>The robot's sprite faces south at no rotation and turns counter-clockwise.</summary>
    static string Facing(Transform image) {
        // Atan2(z, w) is half the turn about z, so times 4/π it counts quarter turns: at 90° z = w
        // ≈ 0.707, Atan2 gives π/4, so quarter 1 and ">". The double modulo maps negative counts
        // into 0..3, so -1 becomes 3, "<".
        var quarter = (int) Math.Round(Math.Atan2(image.rotation.z, image.rotation.w) * 4 / Math.PI);
        return "v>^<"[(quarter % 4 + 4) % 4].ToString();
    }
}
