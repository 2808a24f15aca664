/// <summary>
/// Base of Packet.
/// </summary>
internal abstract class PacketBase
{
}
