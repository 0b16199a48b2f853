using Godot;
using Godot.Collections;

/// <summary>
/// The scenes that the scripts load, built as bare node trees with the nodes that the scripts look
/// up and the exported values that a scene would set. Art and sounds are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Game opens MainMenuPath when no other scene path is given.
    /// </summary>
    public const string MainMenuPath = "res://MainMenu.tscn";
    public const string LevelSelectorPath = "res://Scenes/LevelSelector.tscn";
    public const string MagicBook1Path = "res://Scenes/MagicBook1.tscn";
    public const string BookLevelSelectorPath = "res://Scenes/Choice/BookLevelSelector.tscn";

    /// <summary>
    /// Registers the scenes and the book list's entries under their res:// paths.
    /// </summary>
    public static void Register()
    {
        // Order matters only where a step calls GD.Load. The book entries in the loop below load
        // MagicBook1 and MagicBook2 at once, so both books must be registered before that loop.
        new PackedScene(MainMenu).TakeOverPath(MainMenuPath);
        new PackedScene(LevelSelector).TakeOverPath(LevelSelectorPath);
        new PackedScene(LevelNum).TakeOverPath("res://Scenes/LevelNum.tscn");
        // Both books use the same builder and differ only in the title passed in.
        new PackedScene(() => MagicBook("Book 1")).TakeOverPath(MagicBook1Path);
        new PackedScene(() => MagicBook("Book 2")).TakeOverPath("res://Scenes/MagicBook2.tscn");
        new PackedScene(BookLeveInfo).TakeOverPath("res://Scenes/Choice/BookLeveInfo.tscn");
        new PackedScene(BookLevelSelector).TakeOverPath(BookLevelSelectorPath);
        for (int book = 1; book <= 2; book++)
        {
            new BookInfoData(book.ToString(), Placeholder<Texture>($"res://Assets/Choice/cover{book}_locked.png"),
                Placeholder<Texture>($"res://Assets/Choice/cover{book}.png"),
                Placeholder<Texture>($"res://Assets/Choice/title{book}.png"),
                GD.Load<PackedScene>($"res://Scenes/MagicBook{book}.tscn"))
                .TakeOverPath($"res://Assets/GameData/BookInfo{book}.tres");
        }
    }

    /// <summary>
    /// A blank resource of its own at the path, registered there once.
    /// </summary>
    public static T Placeholder<T>(string path) where T : Resource, new()
    {
        // The first call with a path finds nothing, then creates and registers the resource. Later
        // calls with that path get the same object. The renderer prints this path in brackets
        // after the node.
        var resource = GD.Load<T>(path);
        if (resource == null)
        {
            resource = new T();
            resource.TakeOverPath(path);
        }
        return resource;
    }

    public static Node MainMenu()
    {
        return Make(new MainMenu(), "MainMenu",
            Dialog("BaseDialog", Placeholder<Texture>("res://Assets/UI/exit_message.png")),
            Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/start.png") }, "StartButton"),
            Make(new AnimationPlayer(), "AnimationPlayer"));
    }

    public static Node LevelSelector()
    {
        // Both levels name the same book scene by path string, so that scene need not be
        // registered when this list is built.
        var levels = new Array<LevelInfo>
        {
            new LevelInfo("1", false, MagicBook1Path),
            new LevelInfo("2", true, MagicBook1Path)
        };
        return Make(new LevelSelector { Levels = levels }, "LevelSelector",
            Make(new Control(), "ScrollContainer", Make(new GridContainer(), "GridContainer")));
    }

    public static Node LevelNum()
    {
        return Make(new LevelNum(), "LevelNum",
            Make(new Label(), "LevelTitle"),
            Make(new TextureRect { Texture = Placeholder<Texture>("res://Assets/UI/lock.png") }, "Lock"),
            Make(new TextureRect { Texture = Placeholder<Texture>("res://Assets/UI/level_bg.png") }, "BG"),
            Make(new TextureRect { Texture = Placeholder<Texture>("res://Assets/UI/complete.png") }, "Complete"));
    }

    public static Node MagicBook(string title)
    {
        // These page scenes are not registered under any path, so they are reachable only through
        // BookPages. Each instance of a book builds new ones. Page 1 is a triangle with all three
        // sides as lines. Page 2 is a square with its four sides and no hint texture.
        var pages = new Array<PackedScene>
        {
            new PackedScene(() => Page(1, Placeholder<Texture>("res://Assets/Hints/page1.png"),
                new[] { new Vector2(100, 100), new Vector2(300, 100), new Vector2(200, 260) },
                "P1->P2", "P2->P3", "P1->P3")),
            new PackedScene(() => Page(2, null,
                new[] { new Vector2(100, 100), new Vector2(300, 100), new Vector2(300, 300), new Vector2(100, 300) },
                "P1->P2", "P2->P3", "P3->P4", "P4->P1"))
        };
        // With ToggleMode, a click flips Pressed before "pressed" is emitted, and the renderer
        // then shows the button as pressed.
        var soundButton = new TextureButton
        {
            ToggleMode = true,
            TextureNormal = Placeholder<Texture>("res://Assets/UI/sound.png")
        };
        return Make(new MagicBook { BookTitle = title, BookPages = pages }, "MagicBook",
            Make(new Control(), "HUD", Make(new Label(), "BookTitle"), Make(soundButton, "AudioConfigButton")));
    }

    /// <summary>
    /// A page with points P1, P2... at the positions, and a line Line1, Line2... for each pair
    /// "Pa->Pb" that the board must show.
    /// </summary>
    public static Node Page(int pageNum, Texture hint, Vector2[] points, params string[] pairs)
    {
        var lineMap = new Dictionary<string, string>();
        var lines = Make(new MagicLines { GoodLineMap = lineMap }, "MagicLines");
        for (int i = 0; i < pairs.Length; i++)
        {
            // Pair i maps to the line named Line(i+1); on page 1, "P2->P3" becomes Line2. A
            // repeated pair would overwrite its earlier map entry but still add another line.
            lineMap[pairs[i]] = "Line" + (i + 1);
            var line = new MagicLine();
            // Each end drops its leading letter and becomes a 1-based index into points. On page
            // 1, "P2->P3" adds (300, 100) and then (200, 260). A number past the last point throws
            // ArgumentOutOfRangeException or IndexOutOfRangeException, and text that is not a
            // number after the letter throws FormatException.
            foreach (string point in pairs[i].Split("->"))
            {
                line.AddPoint(points[int.Parse(point.Substring(1)) - 1]);
            }
            lines.AddChild(Make(line, "Line" + (i + 1)));
        }

        var drawPad = Make(new MagicDrawPad { EffectWinAudio = Placeholder<AudioStream>("res://Assets/Sounds/win.wav") },
            "MagicDrawPad", Make(new Line2D(), "draw_indicator"));
        // Point i is named P(i+1), the same numbering the pairs above use.
        for (int i = 0; i < points.Length; i++)
        {
            var point = new MagicPoint
            {
                Position = points[i],
                NormalTexture = Placeholder<Texture>("res://Assets/Points/point.png"),
                ConnectedTexture = Placeholder<Texture>("res://Assets/Points/point_connected.png"),
                ConnectEffectAudio = Placeholder<AudioStream>("res://Assets/Sounds/connect.wav")
            };
            drawPad.AddChild(Make(point, "P" + (i + 1), Make(new Sprite(), "PointSprite"),
                Make(new Area2D(), "EventDetector", Make(new CollisionShape2D(), "CollisionShape2D"))));
        }

        var bookPage = new MagicBookPage
        {
            PageNum = pageNum,
            HintTexture = hint,
            NextClickAudio = Placeholder<AudioStream>("res://Assets/Sounds/next.wav")
        };
        // HintDialog gets a null message texture, while ConfirmDialog gets its own texture.
        return Make(new MagicPage(), "Page" + pageNum,
            Make(new AnimationPlayer(), "AnimationPlayer"),
            Make(bookPage, "MagicBookPage",
                Make(new MagicBoard(), "MagicBoard",
                    Make(new BoardFrames(), "BoardFrames", Make(new AnimationPlayer(), "AnimationPlayer")),
                    lines, drawPad),
                Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/hint.png") }, "AlertButton"),
                Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/next.png") }, "NextLevelButton"),
                Make(new Label(), "PageNum"),
                Dialog("HintDialog", null),
                Dialog("ConfirmDialog", Placeholder<Texture>("res://Assets/UI/hint_confirm.png"))));
    }

    public static Node BookLeveInfo()
    {
        return Make(new BookLeveInfo(), "BookLeveInfo", Make(new TextureButton(), "Cover"), Make(new TextureRect(), "Title"));
    }

    public static Node BookLevelSelector()
    {
        // These entries are loaded when this scene is instanced, not when it is registered, so
        // they are null if Register has not run.
        var books = new Array<BookInfoData>
        {
            GD.Load<BookInfoData>("res://Assets/GameData/BookInfo1.tres"),
            GD.Load<BookInfoData>("res://Assets/GameData/BookInfo2.tres")
        };
        return Make(new BookLevelSelector { _bookInfoDataArray = books }, "BookLevelSelector",
            Make(new Control(), "InfoArea"),
            Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/left.png") }, "LeftButton"),
            Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/right.png") }, "RightButton"));
    }

    public static BaseDialog Dialog(string name, Texture message)
    {
        // Every dialog has the same BGs subtree with Message, BtnCancel and BtnOK. Dialogs differ
        // only in name and message texture.
        return Make(new BaseDialog { MessageTexture = message }, name,
            Make(new Control(), "BGs",
                Make(new TextureRect(), "Message"),
                Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/cancel.png") }, "BtnCancel"),
                Make(new TextureButton { TextureNormal = Placeholder<Texture>("res://Assets/UI/ok.png") }, "BtnOK")));
    }

    /// <summary>
    /// Names the node and adds the children under it.
    /// </summary>
    public static T Make<T>(T node, string name, params Node[] children) where T : Node
    {
        // The name is set first because siblings are told apart by it when this node is later
        // added to its parent. The nodes are not in a tree yet, so AddChild only links them. When
        // the finished scene goes under the root, each node gets _Ready once, children before
        // parent. A child whose name a sibling already has gets a number appended: a second
        // "Line1" would become "Line12".
        node.Name = name;
        foreach (var child in children)
        {
            node.AddChild(child);
        }
        return node;
    }
}
