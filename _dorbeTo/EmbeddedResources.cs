/*
 * Loads a per-language table of key/value strings from embedded resources and serves lookups by
 * key. The static constructor picks a language id from the command line or the UI culture and
 * reads the English resource. It then calls SetLanguage, which replaces the table when the id is
 * known. GetString returns text from the current table, escaping non-ASCII characters when the
 * text is RTF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace _dorbeTo
{
    static class EmbeddedResources
    {
        static string _resourceStr;
        static int _languageId;
        static Dictionary<string, string> _strings;

        static EmbeddedResources()
        {
            _strings = new Dictionary<string, string>();
            // A LangID of -1 means no id was given, so the id is derived from the parent culture.
            // For example, de-AT has the parent de, whose LCID is 7.
            if (CmdLineArgs.LangID == -1)
            {
                switch (Thread.CurrentThread.CurrentUICulture.Parent.LCID) // LCID is 2-char language (ISO 639-1)
                {
                    case 9:                         // 0x0009 "en"      English
                        _languageId = 1033;         // 0x0409 "en-US"	English (United States)
                        break;
                    case 7:                         // 0x0007 "de"      German
                        _languageId = 1031;         // 0x0407 "de-DE"	German (Germany)
                        break;
                    case 12:                        // 0x000C "fr"      French
                        _languageId = 1036;         // 0x040C "fr-FR"	French (France)
                        break;
                    case 17:                        // 0x0011 "ja"      Japanese
                        _languageId = 1041;         // 0x0411 "ja"      Japanese
                        break;
                    case 4:                         // 0x0004 "zh"      Chinese
                        _languageId = 2052;         // 0x0804 "zh-CN"	Chinese (PRC)
                        break;
                    default:
                        _languageId = 1033;         
                        break;
                }
            }
            else
                _languageId = CmdLineArgs.LangID;
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("_dorbeTo.Resources.3dpair_strings.en");
            if (stream != null)
            {
                _resourceStr = new StreamReader(stream).ReadToEnd();
                string[] resourceStrings = _resourceStr.Split(new string[] { "\"\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in resourceStrings)
                {
                    // A line without " = ", or with it at position 0, is skipped. A repeated key
                    // makes Add throw.
                    int index = str.IndexOf(" = ");
                    if (index > 0)
                        _strings.Add(str.Substring(0, index), str.Substring(index + 4));
                }
            }
            // With a recognized id, SetLanguage clears this table and rebuilds it from that
            // language's resource.
            SetLanguage(_languageId);
        }

        public static void SetLanguage(int languageId)
        {
            _languageId = languageId;
            string resource = null;
            // Unknown ids leave resource null. In that case the existing table and _resourceStr
            // are kept unchanged.
            switch (_languageId)
            {
                case 1031:          // 0x0407 "de-DE"	German (Germany)
                    resource = "_dorbeTo.Resources.3dpair_strings.de";
                    break;
                case 1033:          // 0x0409 "en-US"	English (United States)
                    resource = "_dorbeTo.Resources.3dpair_strings.en";
                    break;
                case 1036:          // 0x040C "fr-FR"	French (France)
                    resource = "_dorbeTo.Resources.3dpair_strings.fr";
                    break;
                case 1041:          // 0x0411 "ja"      Japanese
                    resource = "_dorbeTo.Resources.3dpair_strings.jp";
                    break;
                case 2052:          // 0x0804 "zh-CN"	Chinese (PRC)
                    resource = "_dorbeTo.Resources.3dpair_strings.cn";
                    break;
            }
            if (!string.IsNullOrEmpty(resource))
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                        _resourceStr = reader.ReadToEnd();
                    _strings.Clear();
                    // Splitting on both \r and \n with empty entries removed parses each non-blank
                    // line on its own, whatever the line endings.
                    string[] resourceStrings = _resourceStr.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string str in resourceStrings)
                    {
                        int index = str.IndexOf(" = ");
                        // The value starts one character after " = " and drops the line's last
                        // character. For example, `Back = "Back"` has index 4, so the value is 4
                        // characters from position 8, giving Back. Lines too short to hold such a
                        // value are skipped.
                        if (index > 0 && index + 4 < str.Length)
                            _strings.Add(str.Substring(0, index), str.Substring(index + 4, str.Length - (index + 5)));
                    }
                }
            }
        }

        public static string GetString(string key)
        {
            // A missing key yields an empty string rather than an exception.
            string str = _strings.ContainsKey(key) ? _strings[key] : string.Empty;
            if (str.Contains(@"{\rtf1"))
                return GetStringRtf(str);
            return str;
        }

        static string GetStringRtf(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (c <= '\u007f')
                    sb.Append(c);
                else
                    sb.Append("\\u" + (short)c + "?");
            }
            return sb.ToString();
        }
    }
}
