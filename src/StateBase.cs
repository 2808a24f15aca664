/// <summary>
/// Base of the interpreter's operand entries; EntryType tells the kind of entry.
/// </summary>
internal abstract class StateBase
{
    public virtual byte EntryType
    {
        get { return 0; }
    }
}
