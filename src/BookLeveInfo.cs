/*
 * Shows one book's cover and title, and a cover press emits OnBookSelected with that book's id.
 * The selector calls UpdateBookInfo to swap the shown book. A null argument keeps the current book
 * and just reapplies its textures, which is how _Ready does the first draw.
 */
using Godot;

public class BookLeveInfo : Control
{
    /// <summary>
    /// 选择书籍的信号
    /// </summary>
    [Signal]
    private delegate void OnBookSelected(string bookId);

    public BookInfoData BookInfo { get; set; }

    /// <summary>
    /// Ids already reported by this instance; once an id is recorded, further presses on that book
    /// emit nothing.
    /// </summary>
    Godot.Collections.Dictionary<string, bool> _clickRecords;

    private TextureButton _cover;

    private TextureRect _title;

    public override void _Ready()
    {
        _clickRecords = new Godot.Collections.Dictionary<string, bool>();
        _cover = GetNode<TextureButton>("Cover");
        _cover.Connect("pressed", this, "OnCoverClick");

        _title = GetNode<TextureRect>("Title");

        UpdateBookInfo(null);
    }

    /// <summary>
    /// 绘本封面被点击
    /// </summary>
    public void OnCoverClick()
    {
        onBookClick();
    }

    public void UpdateBookInfo(BookInfoData info)
    {
        if (info != null)
        {
            BookInfo = info;
        }

        if (BookInfo != null)
        {
            // The passed cover is the normal face and the locked cover the disabled face, so the
            // button's Disabled state picks which one shows.
            _cover.TextureNormal = BookInfo.CoverPassTexture;
            _cover.TextureDisabled = BookInfo.CoverLockedTexture;
            _title.Texture = BookInfo.TitleTexture;
        }
    }

    private void onBookClick()
    {
        if (BookInfo != null)
        {
            if (!_clickRecords.ContainsKey(BookInfo.BookId))
            {
                _clickRecords[BookInfo.BookId] = true;
                EmitSignal("OnBookSelected", BookInfo.BookId);
            }
        }
    }
}
