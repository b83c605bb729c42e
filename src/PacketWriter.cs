/*
 * Builds framed binary messages: BeginMessage records the message type and clears an in-memory
 * payload, the Write overloads append to it through a BinaryWriter, and EndMessage emits the frame
 * to a stream. Calls must follow the order Begin, Writes, End, because End resets the type to
 * Invalid.
 */
using System.IO;
using System.Text;

public class PacketWriter
{
	public PacketWriter()
	{
		packet = new MemoryStream();
		writer = new BinaryWriter(packet);
        message = RemoteMessage.Invalid;
	}

	public void BeginMessage(RemoteMessage message)
    {
        this.message = message;
		packet.Position = 0;
		packet.SetLength(0);
    }
	
	/// <summary>
	/// The frame is one type byte, a four-byte little-endian payload length, then the payload. For
	/// example, a length of 300 (0x12C) is written as 2C 01 00 00. The payload is rewound to
	/// position 0 and passed to Utils.CopyToStream together with the 128 KB scratch buffer.
	/// </summary>
	public void EndMessage(Stream stream)
	{
        stream.WriteByte((byte)message);
		uint length = (uint)packet.Length;
        stream.WriteByte((byte)((length & 0x000000FF)));
        stream.WriteByte((byte)((length & 0x0000FF00) >> 8));
        stream.WriteByte((byte)((length & 0x00FF0000) >> 16));
        stream.WriteByte((byte)((length & 0xFF000000) >> 24));
		packet.Position = 0;
		Utils.CopyToStream(packet, stream, buffer, (int)packet.Length);
        message = RemoteMessage.Invalid;
	}

	public void Write(bool value) { writer.Write(value); }
	public void Write(int value) { writer.Write(value); }
    public void Write(uint value) { writer.Write(value); }
    public void Write(long value) { writer.Write(value); }
    public void Write(ulong value) { writer.Write(value); }
    public void Write(float value) { writer.Write(value); }
    public void Write(double value) { writer.Write(value); }
	public void Write(byte[] value) { writer.Write(value); }
	/// <summary>
	/// Strings carry an explicit uint byte count followed by the UTF-8 bytes, rather than
	/// BinaryWriter's own length prefix.
	/// </summary>
	public void Write(string value) { var bytes = Encoding.UTF8.GetBytes(value); writer.Write((uint)bytes.Length); writer.Write(bytes); }

	byte[] buffer = new byte[128 * 1024];
	MemoryStream packet;
	BinaryWriter writer;
	RemoteMessage message;
}
