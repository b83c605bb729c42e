/*
 * Binary stream helpers that read a length-prefixed UTF-8 string and copy a given number of bytes
 * between streams through a buffer the caller supplies.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class Utils
{
	public static string ReadCustomString(this BinaryReader reader)
	{
		int num = (int)reader.ReadUInt32();

		byte[] bytes = reader.ReadBytes(num);
		return Encoding.UTF8.GetString(bytes);
	}
	public static void CopyToStream(Stream src, Stream dst, byte[] buffer, int numBytes)
	{
		while (numBytes > 0)
		{
			int bytesToRead = Math.Min(buffer.Length, numBytes);
			int bytesRead = src.Read(buffer, 0, bytesToRead);
			// Stops early if the source ends before numBytes have been copied.
			if (bytesRead <= 0)
				break;
			dst.Write(buffer, 0, bytesRead);


			numBytes -= bytesRead;
		}
	}
}
