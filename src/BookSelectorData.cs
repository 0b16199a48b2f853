/*
 * Empty resource type with only a parameterless constructor; it holds no data.
 */
using Godot;

public class BookSelectorData : Resource
{
    public BookSelectorData()
    {
    }
}
