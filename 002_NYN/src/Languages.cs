/*
 * Holds the running culture's English name and a lookup that, as written, hands back its English
 * input unchanged.
 */
using System;
using System.Globalization;

using SharedCode;

namespace NORBETRO
{
    public static class Languages
    {
        /// <summary>
        /// Set once from CultureInfo.CurrentCulture at type initialization; it is public, so
        /// callers may overwrite it.
        /// </summary>
        public static string currentLanguage = CultureInfo.CurrentCulture.EnglishName;

        // Give the words English equivalents.

        #region Get English equivalents

        //Translate back to system language.
        public static string TranslateText(string english)
        {
            string translatedString = english;
            try
            {
                if (currentLanguage == "French")
                {
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }

            return translatedString;
        }
        #endregion
    }
}
