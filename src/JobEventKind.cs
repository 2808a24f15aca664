internal enum JobEventKind
{
}
