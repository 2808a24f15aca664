public enum MessageKind
{
    None,
    Notice,
    Error,
    Info,
    Warning,
    Prompt,
    Caption
}
