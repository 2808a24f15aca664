/// <summary>
/// Outcome of an operation as StatusTextExtensions describes it.
/// </summary>
public enum ResultKind
{
    None,
    Success,
    Failure
}
