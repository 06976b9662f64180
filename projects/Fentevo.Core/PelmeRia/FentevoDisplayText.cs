/*
 * Builds the text for a controller screen and encodes it. Rows are held in Lines by row number;
 * Data holds lines by content type, which PrepareLine copies into empty rows. GetLines renders the
 * rows to the grid, either cut to width or word-wrapped so that long text spills into following
 * rows. GetBytes joins the rendered rows and encodes them in one of three ways.
 */
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Locale;

namespace PelmeRia;

public class FentevoDisplayText
{
	public	readonly	int	Duration;
	public	readonly	int	BuzzerPulse;
	public	readonly	int	BuzzerPause;
	public	readonly	int	BuzzerRepeat;
	readonly	FentevoDisplayGrid	grid;
	readonly	bool				wordWrap;

	Dictionary<int,FentevoDisplayLine>				Lines	=	new Dictionary<int, FentevoDisplayLine>();
	Dictionary<LcdLineContent,FentevoDisplayLine>	Data	=	new Dictionary<LcdLineContent,FentevoDisplayLine>();
	public LcdLineContentInterval TAInterval{get;set;}

	public FentevoDisplayText(FentevoDisplayGrid grid,bool wordWrap, int duration, ControllerSound sound = ControllerSound.BUZZER_NONE)
	{
		this.grid		=	grid;
		this.wordWrap	=	wordWrap;
		Duration=duration;

		// Every branch, the default included, sets all three buzzer fields to 0, so the sound
		// argument does not change them.
		switch(sound)
		{
			case ControllerSound.BUZZER_2_60_SHORT:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_3_60_LONG:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_5_60_SHORT:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_10_60_LONG:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_30x1200_Pulse300:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_16_300_PULSE4_SHORT:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_2_300_PULSE9_SHORT:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_32_300_LONG:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			case ControllerSound.BUZZER_64_1000_LONG:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;

			default:
				BuzzerPulse=0;
				BuzzerPause=0;
				BuzzerRepeat=0;
				break;
		}
	}

	public void AddLine(string textLeft="",string textRight="")
	{
		int	lineNum	=	0;
		if(Lines.Keys.Count > 0)
		{	
			// New lines go after the highest key, not into gaps; with rows 0 and 2 set, the next
			// line becomes row 3.
			lineNum	= Lines.Keys.Max()+1;
		}
		Lines.Add(lineNum,new FentevoDisplayLine(textLeft,textRight));
	}

	public void SetData(LcdLineContent row,string textLeft="", string textRight="")
	{
		Data[row]	=	new FentevoDisplayLine(textLeft,textRight);
	}

	public bool HasData(LcdLineContent content)
	{
		return	Data.ContainsKey(content);
	}

	public void SetLine(int row,string textLeft="", string textRight="")
	{
		Lines[row]	=	new FentevoDisplayLine(textLeft,textRight);
	}

	/// <summary>
	/// Rows already set win over data lines. Data[contentType] throws KeyNotFoundException if
	/// SetData was never called for that type, and the row then shares the same line object with
	/// Data.
	/// </summary>
	public void PrepareLine(int row,LcdLineContent contentType)
	{
		if(contentType==LcdLineContent.Empty)
			return;

		if(Lines.ContainsKey(row))
			return;

		Lines[row]	=	Data[contentType];
	}

	public byte[] GetBytes(DeviceDescriptor descriptor, bool unicode, CommunicationProtocol protocol)
	{
		List<string>	lines;
		// This protocol always renders a 20 by 4 grid, whatever grid the instance was built with.
		if(protocol == CommunicationProtocol.V1_4_0_SLOVAK)
		{
			lines	=	GetLines(new FentevoDisplayGrid(20,4));
		}
		else
		{
			lines	=	GetLines();
		}

		// Rows are joined with carriage returns and the text ends with a NUL character.
		string	tmp	=	string.Join("\r",lines)+"\0";

		// Legacy descriptors use the plain Encoding.GetBytes of FentevoUnicodeEncoding. Others use
		// its Fentevo-specific bytes when unicode is set, and the YU ASCII encoding otherwise.
		if (descriptor.v7Legacy==true)
		{
			return	((System.Text.Encoding)new FentevoUnicodeEncoding()).GetBytes(tmp);
		}
		if(unicode)
		{
			// UNICODE verzija
            return (new FentevoUnicodeEncoding()).GetFentevoBytes(tmp);
		}
		// Old type encoding
		return (new FentevoYUAsciiEncoding()).GetBytesChangeYU(tmp);
	}

	public List<string> GetLines()
	{
		return	GetLines(grid);
	}

	private List<string> GetLines (FentevoDisplayGrid grid)
	{
		List<string>	result	=	new List<string>();
		for (int i=0;i<grid.Rows;i++)
		{
			if(!Lines.TryGetValue(i,out FentevoDisplayLine? line))
			{
				result.Add(string.Empty);
				continue;
			}

			// Without wrapping, each row is cut or padded to the grid width on its own.
			if(wordWrap==false)
			{
				string	textLine	=	line.GetText(grid.Columns);
				result.Add(textLine);
				continue;
			}

			// Text wrapping
			result	=	result.GetRange(0,i);
			foreach (string jline in WrapText(line.GetText(), grid.Columns))
			{
				result.Add(jline);
			}
		}
		// Each row adds at least one entry, so at least Rows entries exist here; the cut drops
		// overflow past the last row.
		return result.GetRange(0,grid.Rows);
	}

	/// <summary>
	/// Packs pieces greedily onto lines of at most lineLength, joined by single spaces; each '\n'
	/// starts a new line, and an empty paragraph yields an empty line.
	/// </summary>
	private static List<string> WrapText(string text,int lineLength)
	{
		List<string>	result	=	new List<string>();

		foreach(string line in text.Split('\n'))
		{
			string	partial	=	string.Empty;
			foreach (string jline in SplitLine(line,lineLength))
			{
				if (partial.Length == 0)
				{
					partial	=	jline;
					continue;
				}

				if((partial.Length+jline.Length+1) > lineLength)
				{
					result.Add(partial);
					partial	=	jline;
					continue;
				}

				partial += " "+jline;
			}
			result.Add(partial);
		}
		return result;
	}

	private static List<string>	SplitLine(string line, int lineLength)
	{
		List<string> result	= new List<string>();

		foreach (string word in line.Split(' '))
		{ 
			List<string> partial = SplitWord(word,lineLength);

			result.AddRange(partial);
		}

		return result;
	}

	private static List<string>	SplitWord(string word, int lineLength)
	{
		List<string> result	= new List<string>();

		// Cuts a word into pieces of at most lineLength; for example a 12-char word with length 5
		// gives 5, 5 and 2 chars, and an empty word gives one empty piece.
		for(int j=0;j <= word.Length; j+=lineLength)
		{
			int length	= Math.Min(word.Length - j, lineLength);
			string tmp = word.Substring(j,length);

			result.Add(tmp);
		}

		return	result;
	}

	/// <summary>
	/// Only rows are removed; data lines set through SetData stay.
	/// </summary>
	public void Clear()
	{
		Lines.Clear();
	}

	public string ToLog()
	{
		return ToNotes(-1);
	}

	/// <summary>
	/// Renders with the instance's grid, drops the row at skipLineIndex if it is not negative, and
	/// joins the rest with " | ".
	/// </summary>
	public string ToNotes(int skipLineIndex)
	{
		IEnumerable<string> lines = GetLines();
		if (skipLineIndex >= 0)
			lines = lines.Where((s, i) => (i != skipLineIndex));

		return string.Join(" | ", lines);
	}
}
