/*
 * Pairs a required download stream with an optional content type.
 */
using System.IO;

namespace Fentevo.Application.Repositories
{
	public sealed record DownloadResult
	{
		public required Stream Stream { get; init; }
		public string ContentType { get; init; }
	}
}
