/*
 * Shows a book one page at a time, creating each page from BookPages and freeing the page before
 * it. It starts at the level index handed over in the global config, or at the first page if none
 * was given. Each page's LevelComplete signal moves the book to the next page. An index past the
 * end, or a go-back request, returns to the level selector. The HUD audio button mirrors the saved
 * audio setting and saves it on each toggle.
 */
using Godot;

public class MagicBook : Node2D
{
    [Signal]
    private delegate void OnBookCompleted();

    [Export()]
    public string BookTitle = null;

    [Export()]
    public Godot.Collections.Array<PackedScene> BookPages = null;

    private TextureButton _audioConfigBtn = null;

    /// <summary>
    /// -1 means no page is shown yet; advancing from -1 gives 0, the first page.
    /// </summary>
    private int _currentLevelIdx = -1;

    private Node2D _currentPage = null;

    private GlobalConfigs _gcfg = null;

    public override void _Ready()
    {
        _gcfg = GetNode<GlobalConfigs>("/root/GCFG");
        if (BookPages == null)
        {
            BookPages = new Godot.Collections.Array<PackedScene>();
        }
        var bookTitle = GetNode<Label>("HUD/BookTitle");
        if (BookTitle != null && BookTitle != "")
        {
            bookTitle.Text = BookTitle;
        }
        _audioConfigBtn = GetNode<TextureButton>("HUD/AudioConfigButton");
        _audioConfigBtn.Pressed = _gcfg.AudioEnabled;
        _audioConfigBtn.Connect("pressed", this, "OnAudioConfigSwitch");
        if (_gcfg.SelectLevelIndex > -1)
        {
            _currentLevelIdx = _gcfg.SelectLevelIndex;
            // Resetting the index uses up the selection, so a later load with no selection starts
            // at the first page.
            _gcfg.SelectLevelIndex = -1;
            OnLevelComplete(false);
        }
        else
        {
            OnLevelComplete();
        }
    }

    public void OnAudioConfigSwitch()
    {
        _gcfg.AudioEnabled = _audioConfigBtn.Pressed;
        _gcfg.SaveConfigFile();
    }

    /// <summary>
    /// inc true moves one page forward; false reloads the current index. For example, with index 2
    /// and three pages, advancing gives 3, which is out of range and returns to the selector.
    /// </summary>
    public void OnLevelComplete(bool inc)
    {
        var curIdx = _currentLevelIdx;
        if (inc)
        {
            curIdx = _currentLevelIdx + 1;
        }
        if (curIdx > -1 && curIdx < BookPages.Count)
        {
            if (_currentPage != null)
            {
                // QueueFree deletes the old page at the end of the frame, not at once.
                _currentPage.QueueFree();
                _currentPage = null;
            }
            var nextPage = BookPages[curIdx].Instance<Node2D>();
            var page = nextPage.GetNodeOrNull<MagicBookPage>("MagicBookPage");
            if (page != null)
            {
                page.Connect("LevelComplete", this, "OnLevelComplete");
            }
            _currentPage = nextPage;
            AddChild(nextPage);
            // The index changes only when a page really loads.
            _currentLevelIdx = curIdx;
        }
        else
        {
            backToChoice();
        }
    }

    public void OnLevelComplete()
    {
        OnLevelComplete(true);
    }

    public override void _Notification(int what)
    {
        if (what == MainLoop.NotificationWmGoBackRequest)
        {
            backToChoice();
        }
    }

    private void backToChoice()
    {
        GetTree().ChangeScene("res://Scenes/LevelSelector.tscn");
    }
}
