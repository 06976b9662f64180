using System.Runtime.CompilerServices;

using Fentevo.Utils;

namespace Fentevo.CustomCryptoKeys
{
	/// <summary>
	/// These numeric values are explicit and may be stored, so don't renumber them.
	/// </summary>
	enum KeyStatus
	{
		Archived = 0,
		CurrentKey = 1,
		OldKey = 2,
	}

	/// <summary>
	/// Explicit values keep each key type stable. Zero is the enum default, so a KeyTypes that was
	/// never set reads as Undefined.
	/// </summary>
	enum KeyTypes
	{
		Undefined = 0, //Do not use, but define a KeyType! 
		V9CommKey = 1, //Key for GT... tcp comm 
		DistributorValrafenKey = 2, //Distributor Valrafen Key
		ValrafenKey = 3, //Valrafen alarm controller 
		Fentevo3ProKey = 4, //GTrx BLDC 
		ThirdPartyKey =  5, //3rd party reader tcp comm 
		DatabaseKey = 6, //Encrypt database with it
		MobileCardKey = 7,
	}

}
