/*
 * Builds the text for a controller display screen. Rows are kept by index in Lines, either set
 * directly or copied from per-content templates in Data. GetLines lays them onto a grid of columns
 * and rows, cutting each row to width or word-wrapping it into the following rows. GetBytes joins
 * the laid-out rows and encodes them for the target protocol and device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Locale;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia;

public class FentevoDisplayGrid
{
    public readonly int Columns;

    public readonly int Rows;

    /// <param name="columns">number of columns</param>
    /// <param name="rows">number of rows</param>
    public FentevoDisplayGrid(int columns, int rows)
    {
        Columns = columns;
        Rows = rows;
    }
}

/// <summary>
/// One display row: a left text and a right text kept flush to the right edge when a width is
/// given; a null argument leaves that part empty.
/// </summary>
public class FentevoDisplayLine
{
    private string TextLeft = string.Empty;

    private string TextRight = string.Empty;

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

    /// <summary>
    /// Without a width the parts are joined by one space, and trailing spaces, including that
    /// separator when the right part is empty, are trimmed.
    /// </summary>
    public string GetText()
    {
        return (TextLeft + " " + TextRight).TrimEnd();
    }

    /// <summary>
    /// Fits the row into columns characters, then trims trailing spaces. With columns 20, left
    /// "Name" and right "12:30", the left is padded and cut to 20 - 5 - 1 = 14 characters, followed
    /// by a space and 12:30. A right text at least columns long keeps only its last columns
    /// characters and hides the left.
    /// </summary>
    public string GetText(int columns)
    {
        if (TextRight.Length == 0)
        {
            return TextLeft.PadRight(columns).Substring(0, columns).TrimEnd();
        }
        if (TextRight.Length >= columns)
        {
            return TextRight.Substring(TextRight.Length - columns, columns).TrimEnd();
        }
        return (TextLeft.PadRight(columns).Substring(0, columns - TextRight.Length - 1) + " " + TextRight).TrimEnd();
    }
}

public class FentevoDisplayText
{
    public readonly int Duration;

    public readonly int BuzzerPulse;

    public readonly int BuzzerPause;

    public readonly int BuzzerRepeat;

    private readonly FentevoDisplayGrid grid;

    private readonly bool wordWrap;

    /// <summary>
    /// Row index to row; unset indexes come out as empty rows in GetLines.
    /// </summary>
    private Dictionary<int, FentevoDisplayLine> Lines = new Dictionary<int, FentevoDisplayLine>();

    private Dictionary<LcdLineContent, FentevoDisplayLine> Data = new Dictionary<LcdLineContent, FentevoDisplayLine>();

    public LcdLineContentInterval TAInterval { get; set; }

    /// <param name="grid">Grid to display lines</param>
    /// <param name="wordWrap">Enable display text word wrapping into multiple lines</param>
    /// <param name="duration">Screen duration in milliseconds</param>
    /// <param name="sound">Buzzer cadencing within displayed screen</param>
    public FentevoDisplayText(FentevoDisplayGrid grid, bool wordWrap, int duration, ControllerSound sound = ControllerSound.JCP_NO_SOUND)
    {
        this.grid = grid;
        this.wordWrap = wordWrap;
        Duration = duration;
        switch (sound)
        {
        case ControllerSound.JCP_NO_SOUND:
        default:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_BBB:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_LB:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_BL:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_LLB:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_BBL:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_BLLL:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        case ControllerSound.JCP_SOUND_LLLB:
            BuzzerPulse = 0;
            BuzzerPause = 0;
            BuzzerRepeat = 0;
            break;
        }
    }

    public void AddLine(string textLeft = "", string textRight = "")
    {
        int index = 0;
        // Appends after the highest index in use, not after the count: after SetLine(5, ...) the
        // next AddLine goes to row 6, and the rows in between stay empty.
        if (Lines.Keys.Count > 0)
        {
            index = Lines.Keys.Max() + 1;
        }
        Lines.Add(index, new FentevoDisplayLine(textLeft, textRight));
    }

    public void SetData(LcdLineContent row, string textLeft = "", string textRight = "")
    {
        Data[row] = new FentevoDisplayLine(textLeft, textRight);
    }

    public bool HasData(LcdLineContent content)
    {
        return Data.ContainsKey(content);
    }

    public void SetLine(int row, string textLeft = "", string textRight = "")
    {
        Lines[row] = new FentevoDisplayLine(textLeft, textRight);
    }

    public void PrepareLine(int row, LcdLineContent contentType)
    {
        // Only fills a row that is still free, so a row set earlier wins; the Data indexer throws
        // KeyNotFoundException when no template exists for contentType, which HasData can check
        // first.
        if (contentType != LcdLineContent.Empty && !Lines.ContainsKey(row))
        {
            Lines[row] = Data[contentType];
        }
    }

    /// <returns>Array of line bytes; bytes are less than 32 if version 9, V9 controller drops null and unicode bytes and substitute them with space while V7 controller process the line byte by byte.</returns>
    public byte[] GetBytes(DeviceDescriptor descriptor, bool unicode, CommunicationProtocol protocol)
    {
        List<string> lines;
        // V7 always gets a fixed 20 by 4 layout, whatever grid was configured.
        if (protocol == CommunicationProtocol.JCP_PROT7)
        {
            lines = GetLines(new FentevoDisplayGrid(20, 4));
        }
        else
        {
            lines = GetLines();
        }
        // Rows are separated by carriage returns, and the whole text ends with a null character
        // before encoding.
        string text = string.Join("\r", lines) + "\0";
        if (descriptor.v7Legacy)
        {
            return new FentevoUnicodeEncoding().GetBytes(text);
        }
        if (unicode)
        {
            return new FentevoUnicodeEncoding().GetFentevoBytes(text);
        }
        return new FentevoYUAsciiEncoding().GetBytesChangeYU(text);
    }

    /// <returns>Array of strings reflecting the configured grid (rows and columns)</returns>
    public List<string> GetLines()
    {
        return GetLines(grid);
    }

    private List<string> GetLines(FentevoDisplayGrid grid)
    {
        List<string> list = new List<string>();
        for (int i = 0; i < grid.Rows; i++)
        {
            if (Lines.TryGetValue(i, out FentevoDisplayLine value))
            {
                if (!wordWrap)
                {
                    string item = value.GetText(grid.Columns);
                    list.Add(item);
                    continue;
                }
                // With word wrap the list is first cut back to i entries, so overflow from an
                // earlier wrapped row is overwritten by a set row but kept where rows are unset.
                // On 4 rows where row 0 wraps to a, b, c, rows 1 and 2 are unset and row 3 is d,
                // the list grows to a, b, c, "", "" and is cut to three at row 3, giving a, b, c,
                // d.
                list = list.GetRange(0, i);
                foreach (string wrappedLine in WrapText(value.GetText(), grid.Columns))
                {
                    list.Add(wrappedLine);
                }
            }
            else
            {
                list.Add(string.Empty);
            }
        }
        // Each row adds at least one entry and the cut keeps exactly i, so the list holds at least
        // Rows entries here; wrapped lines past the last row are dropped.
        return list.GetRange(0, grid.Rows);
    }

    private static List<string> WrapText(string text, int lineLength)
    {
        List<string> list = new List<string>();
        // Line feeds force a break. Each segment then packs its pieces greedily, joined by single
        // spaces, and yields at least one line, even if it is empty.
        string[] lines = text.Split('\n');
        foreach (string line in lines)
        {
            string partial = string.Empty;
            string[] pieces = SplitLine(line, lineLength).ToArray();
            foreach (string piece in pieces)
            {
                if (partial.Length == 0)
                {
                    partial = piece;
                }
                else if (partial.Length + piece.Length + 1 > lineLength)
                {
                    list.Add(partial);
                    partial = piece;
                }
                else
                {
                    partial = partial + " " + piece;
                }
            }
            list.Add(partial);
        }
        return list;
    }

    private static List<string> SplitLine(string line, int lineLength)
    {
        List<string> list = new List<string>();
        string[] words = line.Split(' ');
        foreach (string word in words)
        {
            List<string> collection = SplitWord(word, lineLength);
            list.AddRange(collection);
        }
        return list;
    }

    private static List<string> SplitWord(string word, int lineLength)
    {
        List<string> list = new List<string>();
        // Cuts a word into chunks of at most lineLength characters; since the loop runs while i <=
        // word.Length, an empty word still yields one empty piece.
        for (int i = 0; i <= word.Length; i += lineLength)
        {
            int length = System.Math.Min(word.Length - i, lineLength);
            string item = word.Substring(i, length);
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// Add new lines starting from line index 0
    /// </summary>
    public void Clear()
    {
        // Only row assignments go; Data templates and the grid and buzzer settings stay, and
        // AddLine starts again at row 0.
        Lines.Clear();
    }

    public string ToLog()
    {
        return ToNotes(-1);
    }

    public string ToNotes(int skipLineIndex)
    {
        IEnumerable<string> source = GetLines();
        if (skipLineIndex >= 0)
        {
            // skipLineIndex counts laid-out grid rows after wrapping, not Lines keys; a negative
            // value, as ToLog passes, keeps every row.
            source = source.Where((string s, int i) => i != skipLineIndex);
        }
        return string.Join(" | ", source);
    }
}
