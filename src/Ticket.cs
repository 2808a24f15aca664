/// <summary>
/// Immutable value carrying one integer, set once by the constructor.
/// </summary>
[Marker]
struct Ticket
{
	public readonly int Value;

	public Ticket(int sourceType)
	{
		this.Value = sourceType;
	}
}
