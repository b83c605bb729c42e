namespace PRIBEVAN
{
	/// <summary>
	/// Marks a struct that can be sent as a message packet.
	/// </summary>
	public interface IMessagePacketData
	{
	}
}
