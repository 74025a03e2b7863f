/*
 * Static error-logging helpers with a log file name and a line-wrapping formatter; Write_Ex
 * assembles a timestamped entry from an exception's message, stack trace and inner exception,
 * ending with a dashed separator line.
 */
using System;
using Microsoft.Xna.Framework;

namespace EZFX.SharedCode
{
    public static class Error
    {
        public static string m_strLogFile = "EZFX2DErrors.txt";

        public static void ClearLog()
        {
        }

        public static void Write_Message(string message, string source)
        {
        }

        public static void Write_Ex(Exception ex)
        {
            string entry = "Time:    " + DateTime.Now.ToString()
                + "\nMessage: " + ex.Message
                + "\nData:    " + ex.StackTrace.ToString()
                + "\nException:" + ex.InnerException
                + "\n----------------------------------------------------------------------\n\n";
        }

        private static string FormatParagraph(string paragraph)
        {
            try
            {
                int m_intMaxWordChars = 50;

                if (paragraph.Length > m_intMaxWordChars)
                {
                    // Existing newlines become spaces and a trailing space is appended, so the
                    // text is a single line ending in a space before any wrapping.
                    string text = paragraph.Replace("\n", " ") + " ";
                    int index = 0;
                    while (index < text.Length && index > 0)
                    {
                        if (index > 0)
                            text = text.Insert(index, "\n");
                        if (m_intMaxWordChars + index >= text.Length)
                            break;
                        index += m_intMaxWordChars;
                        if (index < text.Length)
                            index = text.IndexOf(" ", index);
                    }
                    paragraph = text;
                }
            }
            catch (Exception)
            { }
            // Paragraphs of 50 characters or fewer come back unchanged; a null paragraph throws
            // inside the try, is swallowed, and null is returned.
            return paragraph;
        }
    }
}
