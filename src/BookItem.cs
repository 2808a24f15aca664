using System;

/// <summary>
/// One row of the reader's side lists (table of contents, bookmarks). A bookmark row can be
/// deleted and renamed through the callbacks it is given.
/// </summary>
public sealed class BookItem
{
    public BookItem(string title)
        : this(title, false, null, null)
    {
    }

    public BookItem(string title, bool editable, Func<string, bool> delete, Func<string, string, bool> rename)
    {
        Title = title;
        Editable = editable;
        Delete = delete;
        Rename = rename;
    }

    public string Title { get; set; }

    public string Link { get; set; }

    public bool Editable { get; }

    public Func<string, bool> Delete { get; }

    public Func<string, string, bool> Rename { get; }

    public override string ToString()
    {
        return Title;
    }
}
