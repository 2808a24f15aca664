using valtara.Business;

/// <summary>
/// Failure with code lbx whose message is formatted from that code and the name of the type that
/// failed.
/// </summary>
internal sealed class UnexpectedResponseFailure : Failure
{
    public UnexpectedResponseFailure(string typeName)
        : base(FailureCode.lbx, string.Format(CallerCheck.anw(1061137889), FailureCode.lbx, typeName))
    {
    }
}
