/*
 * Loads a translation file of numbered entries and answers lookups by number. Each entry is either
 * a quoted text, possibly spread over several lines joined with +, or the number of another entry
 * to follow. LoadLanguage reads the file line by line: FindComment masks '=' inside quotes and
 * cuts '#' comments, ParseString collects the quoted pieces, and AddTranslation stores each entry
 * after rejecting duplicates. TranslationElement then restores the masked characters and turns
 * backslash-t and backslash-n escapes into tabs and newlines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace MetadataPlugIn
{
    class LanguageData
    {
        /// <summary>
        /// One entry: RefID is -1 for a quoted text, and Translation is null for an entry that
        /// refers to RefID.
        /// </summary>
        protected class TranslationElement
        {
            public int ID;
            public int RefID;
            public string Translation;

            public TranslationElement( int id, int refid, string trans )
            {
                ID = id;
                RefID = refid;
                if (trans != null)
                {
                    Translation = trans.Replace(EqualReplacer, '=').Replace('\uE001', '"').Replace("\\t", "\t").Replace("\\T", "\t").Replace("\\n", "\n").Replace("\\N", "\n");
                }
                else
                {
                    Translation = null; 
                }
            }
        }

        const char EqualReplacer = '\uE002';
        List<TranslationElement> m_languagedata = new List<TranslationElement>();
        /// <summary>
        /// IDs already stored, checked before m_languagedata is scanned.
        /// </summary>
        List<int> m_ids = new List<int>();
        string m_filename;

        public LanguageData(string folder, string filename)
        {
            LoadLanguage(folder, filename);
        }

        public int LanguageCode
        {
            get
            {
                int retval = -1;
                // For example, an entry of 409 parses to 1033.
                string langstr = GetTranslation(3);
                // Entry 3 holds the language code as hex; if missing or unparsable the code is -1.
                if (int.TryParse(langstr, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out retval))
                    return retval;
                return -1;
            }
        }

        public string LanguageIdentifier
        {
            get
            {
                return GetTranslation(4);
            }
        }

        public string LanguageName
        {
            get
            {
                return GetTranslation(2);
            }
        }

        public string GetTranslation(int id)
        {
            return GetTranslation(id, new List<int>());
        }

        /// <summary>
        /// Visits each ID once per lookup, so a chain of references that loops back gives null, as
        /// a reference to a missing ID does.
        /// </summary>
        private string GetTranslation(int id, List<int> visited)
        {
            if (m_ids.Contains(id) && !visited.Contains(id))
            {
                visited.Add(id);
                foreach (TranslationElement element in m_languagedata)
                {
                    if (element.ID == id)
                    {
                        if (element.Translation == null)
                        {
                            // A null text follows RefID; where that gives no text, a later entry
                            // with the same ID may still answer.
                            string referred = GetTranslation(element.RefID, visited);
                            if (referred != null)
                            {
                                return referred;
                            }
                        }
                        else
                        {
                            return element.Translation;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects an ID only when its existing entry resolves to text; an ID whose entry resolves
        /// to null can be stored again, which is why lookups keep scanning past such entries.
        /// </summary>
        private void AddTranslation(int linenr, int id, int refid, string text)
        {
            if (GetTranslation(id) == null)
            {
                m_ids.Add(id);
                m_languagedata.Add(new TranslationElement(id, refid, text));
            }
            else
            {
                throw (new Exception("Element with ID " + id + " already exists in file \"" + m_filename + "\", line number " + linenr));
            }
        }

        /// <summary>
        /// Walks the line once, toggling state at each quote; '=' inside quotes is replaced in
        /// place through ref, and the index of the first '#' outside quotes is returned, or -1 if
        /// there is none.
        /// </summary>
        private int FindComment(ref string line)
        {
            int n;
            bool in_string = false;
            int len = line.Length;
            for (n = 0; n < len; ++n)
            {
                if (line[n] == '\"')
                {
                    in_string = !in_string;
                }
                else if ((line[n] == '=') &
                    (in_string == true))
                {
                    line = line.Remove(n, 1).Insert(n, EqualReplacer.ToString());
                }
                else if ((line[n] == '#') &
                   (in_string == false))
                {
                    return n;
                }
            }
            return -1;
        }

        /// <summary>
        /// Splitting on quotes puts quoted text at odd indices and the gaps at even ones, and each
        /// gap must be empty or a single +. For example, "Hello" + yields Hello with plus_found
        /// set, so false is returned and the next line continues the entry; a following "World"
        /// completes "HelloWorld", stores it and returns true.
        /// </summary>
        private bool ParseString(int linenr, string str, int current_number, ref string current_string)
        {
            bool result = false;
            string trimmed = str.Trim();
            string[] strings = trimmed.Split("\"".ToCharArray());
            // Fewer than three parts means fewer than two quotes on the line.
            if (strings.Length > 2)
            {
                if (strings[0].Length > 0)
                {
                    throw ( new Exception( "There is some text before the quoted translation in file \"" + m_filename + "\", line number " + linenr ) );
                }
                bool plus_found = false;
                for (int n = 1; n < strings.Length; n += 2)
                {
                    current_string += strings[n];
                    if (n + 1 < strings.Length)
                    {
                        if (strings[n + 1].Trim() == "+")
                        {
                            plus_found = true;
                        }
                        else if (strings[n + 1].Trim().Length <= 0)
                        {
                            plus_found = false;
                        }
                        else
                        {
                            throw (new Exception("String does not end correctly in file \"" + m_filename + "\", line number " + linenr));
                        }
                    }
                    else
                    {
                        plus_found = false;
                    }
                }
                if (plus_found == false)
                {
                    //
                    // Add the translation
                    //
                    AddTranslation(linenr, current_number, -1, current_string);
                    result = true;
                    current_string = "";
                }
            }
            else
            {
                throw ( new Exception( "Each string must be quoted by two quotation marks in file \"" + m_filename + "\", line number " + linenr ) );
            }
            return result;
        }

        /// <summary>
        /// Reads the whole file from the folder joined with a backslash, drops carriage returns and
        /// handles each line in turn, counting every physical line so error messages match the
        /// file.
        /// </summary>
        private void LoadLanguage(string folder, string filename)
        {
            int linenr = 1;
            m_filename = filename;
            string quotereplacer = '\uE001'.ToString();
            using (System.IO.StreamReader MyFile = new System.IO.StreamReader(folder + "\\" + filename))
            {
                string myString = MyFile.ReadToEnd();
                MyFile.Close();
                string[] myLines = myString.Replace("\r", "").Split("\n".ToCharArray());
                // True when the next non-empty line must start a new entry with a number and '=';
                // ParseString sets it to false while a + continuation is pending.
                bool expectNumber = true;
                int current_number = -1;
                string current_string = "";
                foreach (string oline in myLines)
                {
                    string line = oline.Trim();
                    // Escaped quotes are masked before comments and quotes are scanned, so they
                    // neither end a string nor toggle FindComment's state.
                    line = line.Replace("\\\"", quotereplacer);
                    int commentstart = FindComment( ref line );
                    if (commentstart >= 0)
                    {
                        line = line.Substring(0, commentstart);
                    }
                    if (line.Length > 0)
                    {
                        string[] row = line.Split("=".ToCharArray());
                        // Because '=' inside quotes is already masked, a separator here outside a
                        // pending continuation starts a new entry; during a continuation it is an
                        // error.
                        if (expectNumber | (row.Length > 1))
                        {
                            if (!expectNumber)
                            {
                                throw (new Exception("Text without ID in file \"" + m_filename + "\", line number " + linenr));
                            }
                            string numberstr = row[0].Trim();
                            int new_number = -1;
                            if (int.TryParse(numberstr, out new_number))
                            {
                                current_number = new_number;
                                int id_to_refer = -1;
                                // A right side that parses as a number makes a reference entry
                                // with no text; for example, 7 = 2 makes entry 7 answer with entry
                                // 2's text.
                                if (int.TryParse(row[1].Trim(), out id_to_refer))
                                {
                                    if (row.Length > 2)
                                    {
                                        throw (new Exception("Too many elements specified in file \"" + m_filename + "\", line number " + linenr));
                                    }
                                    AddTranslation(linenr, current_number, id_to_refer, null);
                                    expectNumber = true;
                                    current_string = "";
                                }
                                else
                                {
                                    // Otherwise the right side is quoted text that may continue on
                                    // later lines.
                                    expectNumber = ParseString(linenr, row[1].Trim(), current_number, ref current_string);
                                }
                            }
                            else
                            {
                                throw ( new Exception( "Syntax error in file \"" + m_filename + "\", line number " + linenr ) );
                            }
                        }
                        else
                        {
                            // A line without '=' while text is pending continues the current
                            // entry.
                            expectNumber = ParseString( linenr, line, current_number, ref current_string );
                        }
                    }
                    ++linenr;
                }
            }
        }
    }
}
