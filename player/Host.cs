// The start: does the host's part that Unity does for the game. It registers the scenes (Scenes.cs), runs the
// frames (60 a second, only while a command runs) and turns typed lines into touches:
//   tap NAME | tap C R | drag FROM C R | drag FROM off | wait S | key escape | show
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class Host
{
    /// <summary>
    /// Returned for an unknown command, and for a known one whose words are missing or are not
    /// numbers, since the catch below lets both of those exceptions fall through to this text.
    /// </summary>
    private const string Usage = "commands: tap NAME | tap C R | drag FROM C R | drag FROM off | wait S | key escape | show\n";

    // A finger lands a little off a cell's centre; the board snaps the pipe to it.
    private static readonly Vector2 Finger = new Vector2(9f, -7f);
    private static readonly Vector2 OffBoard = new Vector2(0f, -900f);

    /// <summary>
    /// Keyed by the name typed after tap. The object tells Tap whether the button is on screen, and
    /// the action is called directly in place of a click.
    /// </summary>
    private readonly Dictionary<string, KeyValuePair<GameObject, UnityAction>> buttons = new Dictionary<string, KeyValuePair<GameObject, UnityAction>>();
    private readonly LevelScriptableObject levels;
    /// <summary>
    /// canvas is the root that Show walks. board is the parent whose children are the pipes and
    /// sources that PipeAt and Grid read; it is null in a scene without one.
    /// </summary>
    private Transform canvas;
    private Transform board;
    /// <summary>
    /// Indexed by kind in the order A to E, as Drag picks them; null where the scene has no pipe
    /// buttons.
    /// </summary>
    private PipeButton[] pipeButtons;
    private AudioSource music;
    private AudioSource effects;

    // prefsFile: where PlayerPrefs are kept; null keeps them in memory only.
    public Host(string prefsFile)
    {
        // Clears any scene, time and input a previous Host left, so each Host starts from frame
        // zero.
        Engine.Reset();
        // Set before the first scene loads, so its scripts read the saved values from the first
        // Awake on.
        PlayerPrefs.UseFile(prefsFile);
        levels = ScriptableObject.CreateInstance<LevelScriptableObject>();
        // Levels.json is read from the folder of the running program, not the working directory; a
        // missing file throws here.
        string table = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Levels.json"));
        // IncludeFields lets System.Text.Json fill public fields as well as properties.
        levels.configList = JsonSerializer.Deserialize<List<LevelConfig>>(table, new JsonSerializerOptions { IncludeFields = true });
        Engine.AddScene("Menu", BuildMenu);
        Engine.AddScene("Game", BuildGame);
        // The menu is built and awoken now; its Start calls wait for the first frame that a
        // command runs.
        Engine.LoadScene("Menu");
    }

    public string Run(string line)
    {
        // Words are split on spaces and tabs; a blank line or one starting with # gives empty
        // output, so a script of commands can hold comments.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        try
        {
            // Each case reads its words by index, so a short line throws IndexOutOfRangeException
            // and a word that is not a number throws FormatException; both end in Usage below, as
            // does an unknown first word.
            switch (words[0])
            {
                case "tap":
                    // Three words mean a cell, as in "tap 2 3" for column 2, row 3; any other
                    // length taps the named object, so "tap 2" looks for an object named 2.
                    return words.Length == 3 ? TapCell(int.Parse(words[1]), int.Parse(words[2])) : Tap(words[1]);
                case "drag":
                    // The target is either OffBoard or the cell's point moved by the same Finger
                    // offset, as in "drag 1,4 2 0" or "drag A 3 3".
                    return Drag(words[1], words[2] == "off" ? OffBoard : CellPoint(int.Parse(words[2]), int.Parse(words[3])) + Finger);
                case "wait":
                    // Seconds become frames at 60 a second, rounded: "wait 0.5" runs 30 frames,
                    // "wait 0.01" runs 1.
                    Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60f));
                    return "";
                case "key":
                    // The key counts as pressed for exactly the one frame that follows, since the
                    // end of that frame clears it.
                    Input.PressKey(words[1]);
                    Frames(1);
                    return "";
                case "show":
                    return Show();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
        }
        return Usage;
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    // What that on-screen object's OnClick calls, as the scene wires it.
    private string Tap(string name)
    {
        KeyValuePair<GameObject, UnityAction> button;
        // Unknown names and objects that are not active in the hierarchy give a message and run no
        // frame.
        if (!buttons.TryGetValue(name, out button)) return "no " + name + " in this scene\n";
        if (!button.Key.activeInHierarchy) return name + " is not on screen\n";
        // Runs the action directly, then one frame so that Start and Update see its effect.
        button.Value();
        Frames(1);
        return "";
    }

    private string TapCell(int c, int r)
    {
        PipeAbstract pipe = PipeAt(c, r);
        if (pipe == null) return "no pipe at " + c + " " + r + "\n";
        Touch(CellPoint(c, r) + Finger, CellPoint(c, r) + Finger, pipe, null, 0);
        return "";
    }

    private string Drag(string from, Vector2 to)
    {
        // FROM is either "c,r" for a pipe on the board or a single letter A-E for a pipe button.
        string[] cell = from.Split(',');
        if (cell.Length == 2)
        {
            int c = int.Parse(cell[0]), r = int.Parse(cell[1]);
            PipeAbstract pipe = PipeAt(c, r);
            if (pipe == null) return "no pipe at " + c + " " + r + "\n";
            Touch(CellPoint(c, r) + Finger, to, pipe, null, 20);
            return "";
        }
        // The length check is needed because IndexOf also finds a longer string such as "AB" at 0.
        int kind = "ABCDE".IndexOf(from);
        if (from.Length != 1 || kind < 0) return Usage;
        if (pipeButtons == null) return "no pipe buttons in this scene\n";
        Touch((Vector2)pipeButtons[kind].transform.localPosition + Finger, to, null, pipeButtons[kind], 20);
        return "";
    }

    // Press, move over frames, hold, release, then let the board settle.
    private void Touch(Vector2 from, Vector2 to, PipeAbstract pipe, PipeButton button, int moveFrames)
    {
        PointerEventData data = new PointerEventData();
        Point(from, true);
        if (pipe != null)
        {
            pipe.OnPointerEnter(data);
            pipe.OnPointerDown(data);
        }
        if (button != null) button.OnPointerDown();
        Frames(1);
        // Moves in moveFrames equal steps and ends exactly on to: with 20, each frame moves a
        // twentieth of the way. With 0 the loop is skipped, so nothing is divided by zero.
        for (int i = 1; i <= moveFrames; i++)
        {
            Point(from + (to - from) * ((float)i / moveFrames), true);
            Frames(1);
        }
        // Five frames held at the target, then the release. The button gets no up call; Point(to,
        // false) lets the mouse button go in Input, and GetMouseButtonUp reports that on the next
        // frame.
        Frames(5);
        Point(to, false);
        if (pipe != null) pipe.OnPointerUp(data);
        // Thirty frames, half a second at time scale 1, let the board settle before the next
        // command.
        Frames(30);
    }

    private static void Point(Vector2 onCanvas, bool down)
    {
        // Canvas coordinates have their origin at the centre; adding half the screen size turns
        // them into screen pixels counted from the lower left.
        Input.mousePosition = new Vector3(onCanvas.x + Screen.width / 2f, onCanvas.y + Screen.height / 2f);
        Input.SetMouseButton(down);
    }

    private static Vector2 CellPoint(int c, int r)
    {
        // Cells are 228 units apart, with column 0 at x -456 and row 0 at y 456, and rows going
        // down: cell 2 2 is the centre and cell 0 0 the top left. The result is scaled by
        // BoardScale into canvas units.
        return new Vector2(-456 + c * 228, 456 - r * 228) * BoardScale;
    }

    private static int[] CellOf(Transform t)
    {
        // The inverse of CellPoint, taken on the unscaled local position and rounded to the
        // nearest cell: local (228, -228) gives (684/228, 684/228), cell 3 3. Objects off the
        // board give values outside 0-4, such as -1.
        return new[] { Mathf.RoundToInt((t.localPosition.x + 456f) / 228f), Mathf.RoundToInt((456f - t.localPosition.y) / 228f) };
    }

    // The topmost pipe that takes touches on that cell.
    private PipeAbstract PipeAt(int c, int r)
    {
        // Every child is checked, so when several match, the last in sibling order wins. Disabled
        // or inactive pipes are passed over, and the result is null when there is no board.
        PipeAbstract found = null;
        for (int i = 0; board != null && i < board.childCount; i++)
        {
            PipeAbstract pipe = board.GetChild(i).GetComponent<PipeAbstract>();
            int[] cell = pipe == null ? null : CellOf(pipe.transform);
            if (pipe != null && pipe.enabled && pipe.gameObject.activeInHierarchy && cell[0] == c && cell[1] == r) found = pipe;
        }
        return found;
    }

    // What a person would see: the visible texts and pictures, the board and the sources, and what plays.
    public string Show()
    {
        StringBuilder s = new StringBuilder("scene " + Engine.sceneName + "\n");
        Lines(canvas, s);
        if (board != null) Grid(s);
        s.Append("music: " + Sound(music) + "; effect: " + Sound(effects) + "\n");
        return s.ToString();
    }

    private void Lines(Transform t, StringBuilder s)
    {
        // Inactive objects are skipped with all their children, and so is the board, which Grid
        // draws.
        if (!t.gameObject.activeInHierarchy || t == board) return;
        string own = Token(t);
        // An object with an image or text of its own prints one line, name:, then its tokens and
        // those of its children; it is not descended further. An object without either passes on
        // to each child.
        if (own.Length > 0)
        {
            s.Append(t.name + ":" + own + Inner(t) + "\n");
            return;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Lines(t.GetChild(i), s);
        }
    }

    private static string Inner(Transform t)
    {
        string all = "";
        for (int i = 0; i < t.childCount; i++)
        {
            // Depth first over active children only; an inactive child hides its whole subtree.
            if (t.GetChild(i).gameObject.activeInHierarchy) all += Token(t.GetChild(i)) + Inner(t.GetChild(i));
        }
        return all;
    }

    private static string Token(Transform t)
    {
        string token = "";
        Image image = t.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null)
        {
            // Images count only when enabled and holding a sprite; a fill below 1 is added as a
            // percent, so fillAmount 0.25 gives " [name 25%]".
            token += " [" + image.sprite.name + (image.fillAmount < 1f ? " " + Math.Round(image.fillAmount * 100f) + "%" : "") + "]";
        }
        Text text = t.GetComponent<Text>();
        // An enabled Text is quoted even when its text is empty.
        if (text != null && text.enabled) token += " \"" + text.text + "\"";
        return token;
    }

    private void Grid(StringBuilder s)
    {
        // 7 by 7: the 5 by 5 board sits at 1-5 with a ring around it for sources, so cell c r is
        // kept at [c + 1, r + 1].
        string[,] cells = new string[7, 7];
        for (int i = 0; i < board.childCount; i++)
        {
            Transform t = board.GetChild(i);
            Source source = t.GetComponent<Source>();
            PipeAbstract pipe = t.GetComponent<PipeAbstract>();
            int[] cell = CellOf(t);
            if (!t.gameObject.activeInHierarchy) continue;
            // A rotate icon is reported on a line of its own, ahead of the board heading.
            if (t.GetComponent<RotateIconCtr>() != null) s.Append("rotate icon on " + cell[0] + " " + cell[1] + "\n");
            // Sources are placed by their x and y fields, not by position; x -1 lands in ring
            // column 0.
            if (source != null) cells[source.x + 1, source.y + 1] = "(" + Water(t) + ")";
            // Only pipes on the board are drawn. An enabled pipe overwrites what is there, while a
            // disabled one (a hint) fills only an empty slot, so a hint never hides an enabled
            // pipe.
            if (pipe != null && cell[0] >= 0 && cell[0] < 5 && cell[1] >= 0 && cell[1] < 5 && (cells[cell[0] + 1, cell[1] + 1] == null || pipe.enabled))
            {
                cells[cell[0] + 1, cell[1] + 1] = PipeToken(pipe);
            }
        }
        s.Append("board (kind A-E, lower case a hint; turn 0-3; water g y r p, - none; * fixed; sources in brackets):\n          ");
        // Column labels start after 10 spaces: 3 for the row label and 7 for the ring column. This
        // puts them above board columns 0-4.
        for (int c = 0; c < 5; c++) s.Append(c.ToString().PadRight(7));
        s.Append("\n");
        for (int r = 0; r < 7; r++)
        {
            // Rows 0 and 6 are the source ring and get no label; rows 1-5 are labelled 0-4.
            s.Append((r == 0 || r == 6 ? " " : (r - 1).ToString()).PadRight(3));
            // Empty board cells show ".", and empty ring cells show nothing.
            for (int c = 0; c < 7; c++) s.Append((cells[c, r] ?? (r % 6 == 0 || c % 6 == 0 ? "" : ".")).PadRight(7));
            s.Append("\n");
        }
    }

    // Arms as bits: up 1, right 2, down 4, left 8; a turn is a quarter clockwise.
    private static readonly int[] Arms = { 10, 11, 9, 15, 15 };
    /// <summary>
    /// Indexed by the arm bits of the comment above: 10 (right and left) is "─", 11 is "┴", 9 is
    /// "┘" and 15 is "┼".
    /// </summary>
    private const string Glyphs = " ╵╶└╷│┌├╴┘─┴┐┤┬┼";

    private static string PipeToken(PipeAbstract pipe)
    {
        // The number from pipe.GetType() indexes both Arms and the letters A-E.
        int kind = (int)pipe.GetType();
        Transform panel = pipe.transform.GetChild(0);
        // A positive z angle turns counter-clockwise, so it is negated to count clockwise quarters
        // and then brought into 0-3: z 270 gives -3, then 1; z 90 gives 3.
        int turn = ((int)Math.Round(-panel.localEulerAngles.z / 90f) % 4 + 4) % 4;
        // Rotates the four arm bits left by turn within 4 bits: kind C, 9 (up and left), at turn 1
        // gives 18 | 1 = 19, and 19 & 15 = 3, which is up and right, "└".
        int arms = ((Arms[kind] << turn) | (Arms[kind] >> (4 - turn))) & 15;
        string letter = "ABCDE".Substring(kind, 1);
        // Water is the colour of the panel's first child; kind D has two such children and shows
        // both.
        string water = Water(panel.GetChild(0)) + (kind == 3 ? Water(panel.GetChild(1)) : "");
        // A pipe counts as fixed when the sprite of its second child's first child is named
        // "fixed".
        bool isFixed = pipe.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite.name == "fixed";
        // Kind D is drawn as "╋" whatever its arms; a disabled pipe gets a lower-case letter. An
        // enabled C at turn 1 with green water, fixed, reads "└C1g*".
        return (kind == 3 ? "╋" : Glyphs.Substring(arms, 1)) + (pipe.enabled ? letter : letter.ToLower()) + turn + water + (isFixed ? "*" : "");
    }

    private static string Water(Transform t)
    {
        Color c = t.GetComponent<Image>().color;
        Color[] known = { ColorPalette.green, ColorPalette.yellow, ColorPalette.red, ColorPalette.purple, ColorPalette.gray };
        for (int i = 0; i < known.Length; i++)
        {
            // A colour matches when its red, green and blue differences add up to under 0.01, with
            // alpha ignored. The palette order gives g, y, r and p, gray gives "-", and no match
            // gives "w".
            if (Math.Abs(c.r - known[i].r) + Math.Abs(c.g - known[i].g) + Math.Abs(c.b - known[i].b) < 0.01f) return "gyrp-".Substring(i, 1);
        }
        return "w";
    }

    private static string Sound(AudioSource source)
    {
        // A source with no clip reads "none"; otherwise it shows the clip's name and whether it is
        // playing.
        return source.clip == null ? "none" : source.clip.name + (source.isPlaying ? " playing" : " stopped");
    }
}
