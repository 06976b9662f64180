/*
 * One display row made of left and right text; null arguments leave the part empty.
 */
namespace PelmeRia;

public class FentevoDisplayLine
{
	string	TextLeft	=	string.Empty;
	string	TextRight	=	string.Empty;

	public FentevoDisplayLine(string textLeft, string textRight)
	{
		if (textLeft != null)
		{
			TextLeft = textLeft;
		}
		if (textRight != null)
		{
			TextRight = textRight;
		}
	}

	public string GetText()
	{
		return	(TextLeft+" "+TextRight).TrimEnd();
	}	

	/// <summary>
	/// Right text is kept whole and left text is cut to fit before it. With columns 10, "Temp" and
	/// "21C": left is cut to 10-3-1=6 chars, giving "Temp   21C". Right text of columns length or
	/// longer keeps only its last columns chars.
	/// </summary>
	public string GetText(int columns)
	{
		if (TextRight.Length == 0)
		{
			return TextLeft.PadRight(columns).Substring(0,columns).TrimEnd();
		}
		if (TextRight.Length >= columns)
		{
			return TextRight.Substring( TextRight.Length - columns, columns ).TrimEnd();
		}
		return	(TextLeft.PadRight(columns).Substring(0,columns-TextRight.Length-1)+" "+TextRight).TrimEnd();
	}
}
