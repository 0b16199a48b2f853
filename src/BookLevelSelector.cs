/*
 * Pages through a list of books one at a time with the left and right buttons and opens the chosen
 * book's scene. One BookLeveInfo is created on first show, placed under InfoArea and reused, with
 * its OnBookSelected signal wired back to this node; each page change only feeds it new data. A
 * go-back request returns to the main menu.
 */
using Godot;

public class BookLevelSelector : Control
{
    /// <summary>
    /// 绘本列表
    /// </summary>
    [Export]
    public Godot.Collections.Array<BookInfoData> _bookInfoDataArray;

    /// <summary>
    /// 当前展示位置index
    /// </summary>
    private int _currentShowIndex = 0;

    private BookLeveInfo _infoScene;

    private Control _infoArea;

    public override void _Ready()
    {
        _infoArea = GetNode<Control>("InfoArea");
        // With no exported list, falls back to a one-entry list loaded from the BookInfo1
        // resource, so index 0 is then the only page.
        if (_bookInfoDataArray == null)
        {
            _bookInfoDataArray = new Godot.Collections.Array<BookInfoData>();
            _bookInfoDataArray.Add(GD.Load<BookInfoData>("res://Assets/GameData/BookInfo1.tres"));
        }

        showInfo();

        GetNode<TextureButton>("LeftButton").Connect("pressed", this, "OnLeftClick");
        GetNode<TextureButton>("RightButton").Connect("pressed", this, "OnRightClick");
    }

    public void OnLeftClick()
    {
        // Steps back one page; at index 0 the target -1 fails the range check and nothing changes,
        // so paging stops at the ends instead of wrapping.
        int showIndex = _currentShowIndex - 1;
        if (showIndex >= 0 && showIndex < _bookInfoDataArray.Count)
        {
            _currentShowIndex = showIndex;
            showInfo();
        }
    }

    public void OnRightClick()
    {
        // Same rule going forward: with 3 books, from index 2 the target 3 is out of range and the
        // click is ignored.
        int showIndex = _currentShowIndex + 1;
        if (showIndex >= 0 && showIndex < _bookInfoDataArray.Count)
        {
            _currentShowIndex = showIndex;
            showInfo();
        }
    }

    /// <summary>
    /// 选择绘本进入
    /// </summary>
    /// <param name="bookId"></param>
    public void OnBookSelected(string bookId)
    {
        // Acts only when the id matches the book currently shown, so a signal carrying any other
        // id is ignored; the scene changes only if that book has a scene.
        if (bookId != null && !bookId.Empty())
        {
            if (_currentShowIndex >= 0 && _currentShowIndex < _bookInfoDataArray.Count)
            {
                BookInfoData data = _bookInfoDataArray[_currentShowIndex];
                if (data != null)
                {
                    if (data.BookId == bookId)
                    {
                        if (data.BookScene != null)
                        {
                            GetTree().ChangeSceneTo(data.BookScene);
                        }
                    }
                }
            }
        }
    }

    private void showInfo()
    {
        if (_currentShowIndex >= 0 && _currentShowIndex < _bookInfoDataArray.Count)
        {
            var info = _bookInfoDataArray[_currentShowIndex];
            // An entry without an id or a scene is skipped, and the previous book stays on
            // display.
            if (info != null && info.BookId != null && info.BookScene != null)
            {
                // Created on the first valid page and reused for every later one.
                if (_infoScene == null)
                {
                    PackedScene packedScene = GD.Load<PackedScene>("res://Scenes/Choice/BookLeveInfo.tscn");
                    if (packedScene.CanInstance())
                    {
                        _infoScene = packedScene.Instance<BookLeveInfo>();
                        _infoArea.AddChild(_infoScene);

                        _infoScene.Connect("OnBookSelected", this, "OnBookSelected");
                    }
                }

                _infoScene.UpdateBookInfo(info);
            }
        }
    }

    public override void _Notification(int what)
    {
        // The system go-back request leaves for the main menu scene.
        if (what == MainLoop.NotificationWmGoBackRequest)
        {
            GetTree().ChangeScene("res://MainMenu.tscn");
        }
    }
}
