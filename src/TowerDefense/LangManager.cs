/*
 * Chooses localised resource file names from the user's culture. The two-letter language code is
 * read once, and only French or German gets a language suffix added to file names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TowerDefense
{
    class LangManager
    {
        readonly string CurrentLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        List<string> supportedLanguages = new List<string>();

        static LangManager instance = new LangManager();

        private LangManager()
        {
            supportedLanguages.Add("fr");
            supportedLanguages.Add("de");
            // Set once here, but the public setter lets callers switch the suffix on or off later.
            IsSupportedLanguage=supportedLanguages.Contains(CurrentLanguage);
        }

        public static LangManager Instance
        {
            get { return instance; }
        }

        public bool IsSupportedLanguage
        {
            get; 
            set;
        }

        /// <summary>
        /// Example: ("help", "png") gives "help-fr.png" under a French culture and "help.png" under
        /// an unsupported one.
        /// </summary>
        public string EncodeResFile(string fileName , string extension)
        {
            if (IsSupportedLanguage)
            {
                return fileName + "-" + CurrentLanguage + "." + extension;
            }
            return fileName + "." + extension;
        }




    }
}
