/*
 * Resource describing one picture book for the selector: its id, the covers for the locked and
 * passed states, a title image, and the scene opened when the book is chosen. The empty
 * constructor lets the engine create the resource when loading it.
 */
using Godot;

public class BookInfoData : Resource
{
    [Export]
    public string BookId { get; set; }

    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture CoverLockedTexture { get; set; }

    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture CoverPassTexture { get; set; }

    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture TitleTexture { get; set; }

    [Export(PropertyHint.ResourceType, "PackedScene")]
    public PackedScene BookScene { get; set; }

    public BookInfoData()
    {
    }

    /// <summary>
    /// Builds the data in code and stores all five values as given, nulls included.
    /// </summary>
    public BookInfoData(string bookId, Texture lockedTexture, Texture passTexture, Texture titleTexture,
        PackedScene bookScene)
    {
        BookId = bookId;
        CoverLockedTexture = lockedTexture;
        CoverPassTexture = passTexture;
        TitleTexture = titleTexture;
        BookScene = bookScene;
    }
}
