/*
 * Packs session data for a JWT claim into a fixed 53-byte version-1 array and reads it back from
 * one. GetBytes writes the version byte, the Id as 20 ASCII bytes, the 8-byte Unix-seconds
 * timestamp, the 16-byte session Guid and eight role bytes. SetFromBytes reads the same offsets
 * back into the fields and the Roles list. A new instance starts with the current time and a fresh
 * Guid, and only SetFromBytes replaces the timestamp.
 */
namespace Fentevo.Models.Cloud;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Fentevo.Domain.AdminRight;

/// <summary>
/// Binary version of data stored in JWT Session claim
/// </summary>
public class BinaryJwtSessionDataClaim
{
	private byte _version = 1;
	/// <summary>
	/// Encoding.ASCII writes one byte per character, so a 20-character Id always fills offsets 1 to
	/// 20.
	/// </summary>
	private string _id = string.Empty;    // 20 Bytes, ASCII
	private long _timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	private Guid _sessionGuid = Guid.NewGuid();

	public List<ObjectTypeEnum> Roles { get; set; } = [];

	// V1 Positions
	private const byte _lastVersion = 1;
	private const int _versionStartPos = 0;
	private const int _idStartPos = 1;
	private const int _timestampStartPos = 21;
	private const int _sessionStartPos = 29;
	private const int _rolesStartPos = 45;
	private const int _maxRolesCount = 8;
	private const int _dataLenV1 = 53;

	/// <summary>
	/// Any length other than 20 is rejected. Id must be set before GetBytes is called, because with
	/// the default empty Id the buffer falls short of 53 bytes and GetBytes throws.
	/// </summary>
	public string Id { get => _id; set { if (_version == 1u) { if (value.Length != 20) { throw new ArgumentException("Wrong Id length, expected " + 20); } _id = value; } else throw new ArgumentException("Unknown login info version"); } }
	public long timestamp { get => _timestamp; }
	public Guid SessionGuid { get => _sessionGuid; set { if (_version == 1u) { _sessionGuid = value; } else throw new ArgumentException("Unknown login info version"); } }

	public byte[] GetBytes()
	{List<byte> res = [_version];
		switch (_version)
		{case 1:	res.AddRange(Encoding.ASCII.GetBytes(Id));	res.AddRange(BitConverter.GetBytes(timestamp));	res.AddRange(_sessionGuid.ToByteArray());
				// Appends eight zero bytes at offsets 45 to 52 and then overwrites them with the
				// roles in list order. Roles past the eighth are dropped and unused slots stay 0;
				// for example, a two-role list fills bytes 45 and 46.
				res.AddRange(new byte[_maxRolesCount]);	for (int i = 0; i < Roles.Count && i < _maxRolesCount; i++) { res[_rolesStartPos + i] = (byte)Roles[i]; }
				// The total is 1 + 20 + 8 + 16 + 8 = 53.
				if (res.Count != _dataLenV1) { throw new System.ArgumentException("Unexpected signdata length"); }
				return res.ToArray();
			default:
				break;
		}
		throw new System.ArgumentException("Unknown login info version");
	}

	public void SetFromBytes(byte[] data)
	{
		if (data == null) { throw new ArgumentNullException(nameof(data)); }
		if (data.Length == 0) { throw new ArgumentException("Missing data"); }
		_version = data[0];
		// Only version 1 is accepted, so a first byte of 0 or of 2 and above is rejected before
		// the length check.
		if (_version > 1 || _version == 0) { throw new ArgumentException("Wrong BinaryJwtSessionDataClaim version"); }
		switch (_version)
		{
			case 1:
				if (data.Length != _dataLenV1) { throw new ArgumentException("Wrong BinaryJwtSessionDataClaim V1 data length"); }
				_version = 1;
				byte[] idBytes = new byte[20];
				Array.Copy(data, _idStartPos, idBytes, 0, 20);
				_id = Encoding.ASCII.GetString(idBytes);
				byte[] ts = new byte[8];
				Array.Copy(data, _timestampStartPos, ts, 0, 8);
				// BitConverter uses the machine's byte order, so the bytes only decode correctly
				// when GetBytes ran with the same order.
				_timestamp = BitConverter.ToInt64(ts, 0);
				byte[] sg = new byte[16];
				Array.Copy(data, _sessionStartPos, sg, 0, 16);
				_sessionGuid = new Guid(sg);

				// Clears the roles already held so the list reflects only the parsed bytes.
				Roles.Clear();
				for (int t = _rolesStartPos; t < _dataLenV1; t++)
				{
					int r = System.Convert.ToInt32(data[t]);
					// The defined-value check runs before the zero test, so a zero padding byte is
					// skipped only if 0 is a defined ObjectTypeEnum member.
					if (!Enum.IsDefined(typeof(ObjectTypeEnum), r)) { throw new ArgumentOutOfRangeException("Invalid value for ObjectTypeEnum"); }
					if (r > 0)
					{
						Roles.Add((ObjectTypeEnum)r);
					}
				}
				return;
		}
		throw new ArgumentException("Unknown BinaryJwtSessionDataClaim version");
	}

}
