/*
 * Request body wrapping one Setting, which callers must set when they create the object.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain;
using Fentevo.Domain.Shared;
using PelmeRia;

public class EditPaletteRequest
{
	public required Setting Setting { get; set; }
}
