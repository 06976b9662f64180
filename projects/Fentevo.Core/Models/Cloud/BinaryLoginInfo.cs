/*
 * Packs a 20-character ASCII Id and a Unix-seconds timestamp behind a version byte into a 29-byte
 * array, and parses such an array back. The byte-array constructor delegates to SetFromBytes. The
 * parameterless constructor keeps the creation time and an empty Id, and that Id must be set
 * before GetBytes.
 */
namespace Fentevo.Models.Cloud;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Binary version of Login information used in JWT token.
/// </summary>
public class BinaryLoginInfo
{
	private byte _version = 1;
	private string _id = string.Empty;    // 20 Bytes, ASCII
	private long _timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	// V1 Definitions
	private const byte _lastVersion = 1;
	/// <summary>
	/// The length is 1 version byte, 20 Id bytes and 8 timestamp bytes, totalling 29.
	/// </summary>
	private const int _DataLenV1 = 29;

	public BinaryLoginInfo()
	{ }
	public BinaryLoginInfo(byte[] data)
	{
		SetFromBytes(data);
	}

	public string Id { get => _id; set { if (_version == 1u) { if (value.Length != 20) { throw new ArgumentException("Wrong Id length, expected " + 20); } _id = value; } else throw new ArgumentException("Wrong BinaryLoginInfo V1 data length"); } }
	public long timestamp { get => _timestamp; }

	public byte[] GetBytes()
	{List<byte> res = [_version];
		switch (_version)
		{case 1:
				res.AddRange(Encoding.ASCII.GetBytes(Id));
				res.AddRange(BitConverter.GetBytes(timestamp));
				if (res.Count != _DataLenV1) { throw new System.ArgumentException("Unexpected signdatal length"); }
				return res.ToArray();
		default:
				break;
		}
		throw new System.ArgumentException("Wrong BinaryLoginInfo V1 data length");
	}
	public void SetFromBytes(byte[] data)
	{
		// data[0] is read before any length check, so a null array or an empty one throws from the
		// indexer.
		if (data[0] > 1 || data[0] == 0) { throw new System.ArgumentException("Wrong BinaryLoginInfo version"); }
		_version = data[0];
	switch (_version)
		{case 1:
				if (data.Length != _DataLenV1) { throw new System.ArgumentException("Wrong BinaryLoginInfo V1 data length"); }
				_version = 1;
				byte[] idBytes = new byte[20];
				Array.Copy(data, 1, idBytes, 0, 20);
				_id = Encoding.ASCII.GetString(idBytes);
				byte[] ts = new byte[8];
				// The timestamp starts at offset 21, right after the version byte and the 20 Id
				// bytes, and is read in machine byte order.
				Array.Copy(data, 21, ts, 0, 8);
				_timestamp = BitConverter.ToInt64(ts, 0);
				return;
		}
		throw new System.ArgumentException("Wrong BinaryLoginInfo version");
	}
}
