using System;
using System.Net.Mail;
using System.Text;

namespace Fentevo.FentevoLib.Utils
{
    public static class IcsUtils
    {
        public static class Constants
		{
            public const string MimeType = "text";
            public const string MimeSubtype = "calendar";
            public const string DefaultFileName = "calendar.ics";

            public const int LineLength = 75;

            public const string LineBreak = "\r\n";
            public const string EncodedLineBreak = "\\n";

            public static class Methods
            {
                public const string Publish = "PUBLISH";
                public const string Request = "REQUEST";
                public const string Cancel = "CANCEL";
            }

            public static class EventStatus
            {
                public const string Tentative = "TENTATIVE";
                public const string Confirmed = "CONFIRMED";
                public const string Cancelled = "CANCELLED";
            }

            public static class CalendarScales
            {
                public const string Gregorian = "GREGORIAN";
            }

            public static class TransparencyType
            {
                public const string Opaque = "OPAQUE";
            }

            public static class OutlookBusyStatus
            {
                public const string Busy = "BUSY";
            }
        }

        public static byte[] CreateIcsContent(string method, string guid, int? sequence, string status, DateTime startDate, DateTime endDate, string organizerName, string organizerEmail, string summary, string url, string description, string htmlDescription)
        {
            //StringBuilder se inicijalizira s kapacitet od 1.5KB
            //jer mailovi od priblizno 500byta do cca 1.5kB
            //su cesti, te bi se samim time kapacitet pojavljivao
            //jednom-dvaput umanjuje cpu koristenje jer se jednom zauzme memorija
            StringBuilder ics = new StringBuilder(1536);

            ics.FoldLines("BEGIN:VCALENDAR");
            ics.FoldLines("PRODID:-//Fentevo d.o.o.//Codeks V10//EN");
            ics.FoldLines("VERSION:2.0");
            ics.FoldLines("CALSCALE:GREGORIAN");

            ics.FoldLines("METHOD:" + method); // PUBLISH/REQUEST/CANCEL
            ics.FoldLines("BEGIN:VEVENT");
            ics.FoldLines($"DTSTAMP:{DateTime.UtcNow:yyyyMMddTHHmmssZ}");
            ics.FoldLines("UID:" + guid);
            ics.FoldLines("SUMMARY:" + summary);

            if (url.Length > 0)
            {
                ics.FoldLines("URL:" + url);
            }

            if (organizerEmail.Length > 0)
            {
                if(organizerName.Length > 0)
                {
                    ics.FoldLines("ORGANIZER;CN=" + organizerName + ":mailto:" + organizerEmail);
                }
                else
                {
                    ics.FoldLines("ORGANIZER:mailto:" + organizerEmail);
                }
            }

            if(startDate.Kind == DateTimeKind.Utc)
            {
                ics.FoldLines($"DTSTART:{startDate:yyyyMMddTHHmmssZ}");
                ics.FoldLines($"DTEND:{endDate:yyyyMMddTHHmmssZ}");
            }
            else
            {
                ics.FoldLines($"DTSTART;VALUE=DATE:{startDate:yyyyMMdd}");
                ics.FoldLines($"DTEND;VALUE=DATE:{endDate.AddDays(1):yyyyMMdd}");
            }
            
            ics.FoldLines($"SEQUENCE:{sequence}");
            ics.FoldLines("STATUS:" + status); // TENTATIVE/CONFIRMED/CANCELLED 
            ics.FoldLines("TRANSP:OPAQUE");
            ics.FoldLines("DESCRIPTION:" + description);
            ics.FoldLines("X-ALT-DESC;FMTTYPE=text/html:<!DOCTYPE html><html><head></head><body>" + htmlDescription + "</body></html>");
            ics.FoldLines("X-MICROSOFT-CDO-BUSYSTATUS:" + (status == "TENTATIVE" ? status : "BUSY"));
            ics.FoldLines("X-MICROSOFT-DISALLOW-COUNTER:TRUE");
            ics.FoldLines("X-MOZ-SEND-INVITATIONS:FALSE");
            ics.FoldLines("END:VEVENT");
            ics.FoldLines("END:VCALENDAR");
            return Encoding.UTF8.GetBytes(ics.ToString());
        }

        private static void FoldLines(this StringBuilder result, string input)
        {
            if (Encoding.UTF8.GetByteCount(input) <= 75)
            {
                result.Append(input);
                result.Append("\r\n");
                return;
            }

            Span<char> chunk = stackalloc char[75];
            int currentIndex = 0;
            int currentByteCount = 0;
            foreach (char ch in input)
            {
#if NET
                int stringByteCount = Encoding.UTF8.GetByteCount(new ReadOnlySpan<char>(in ch));
#else
                int stringByteCount = Encoding.UTF8.GetByteCount(new[] { ch });
#endif
                if (currentByteCount + stringByteCount > 75)
                {
                    result.Append(chunk[..currentIndex]);
                    result.Append("\r\n");
                    currentIndex = 0;
                    chunk[currentIndex++] = ' '; // every continuation line must start with a space
                    currentByteCount = 1;
                }
                chunk[currentIndex++] = ch;
                currentByteCount += stringByteCount;
            }
            
            if (currentIndex > 0)
            {
                result.Append(chunk[..currentIndex]);
            }
            result.Append("\r\n");
        }
    }
}
