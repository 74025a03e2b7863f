/*
 * Collects errors and messages in memory as timestamped strings in two static lists; Write_Ex is
 * what the catch blocks elsewhere call. The error list stops growing at 100 entries, and a private
 * helper wraps long text into lines.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    public static class Error
    {
        public static List<string> _XBOXErrorLog = new List<string>();
        public static List<string> _XBOXMessageLog = new List<string>();
        public static string m_strLogFile = "Errors.txt";

        public static void ClearLog()
        {
        }

        public static void Write_Message( string message, string source )
        {
            _XBOXMessageLog.Add( "Time:    " + DateTime.Now.ToString() + " MESSAGE: " + message );
            
        }
        
        public static void Write_Ex(Exception ex)
        {
            // Once 100 entries are stored, later exceptions are dropped, so the log keeps the
            // earliest ones.
            if (_XBOXErrorLog.Count >= 100)
            {
                return;
            }

            string exceptionText = "";
            exceptionText = "Time:    " + DateTime.Now.ToString() + "\n" +
                "Message: " + ex.Message + "\n" +
                "Data:    " + ex.StackTrace.ToString() + "\n" +
                "Exception:" + ex.InnerException + "\n" +
                "----------------------------------------------------------------------\n\n";

            _XBOXErrorLog.Add("ERROR: " + exceptionText);
        }

        /// <summary>
        /// Turns newlines into spaces, then inserts a newline before the first space at or after
        /// charsPerLine characters past each break. Example with charsPerLine 5: aaaa bbbb cccc
        /// gets a newline at index 9 and no later break, giving aaaa bbbb, then a newline, then a
        /// space and cccc. Text no longer than charsPerLine, or any failure, returns the input
        /// unchanged.
        /// </summary>
        private static string FormatParagraph(string paragraph, int charsPerLine)
        {
            try
            {
                if (paragraph.Length > charsPerLine)
                {
                    string tempPara = paragraph.Replace("\n", " ");

                    int i = 0;
                    while (i < tempPara.Length)
                    {
                        if (i > 0)
                        {
                            tempPara = tempPara.Insert(i, "\n");
                        }

                        if (charsPerLine + i >= tempPara.Length) break;
                        i += charsPerLine;

                        if (i < tempPara.Length)
                        {
                            i = tempPara.IndexOf(" ", i);
                        }
                        if (i < 0) break;
                    }

                    paragraph = tempPara;
                }
            }
            catch (Exception)
            {
            }

            return paragraph;
        }
    }
}
