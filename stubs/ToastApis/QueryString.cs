// Stand-in for the QueryString.NET package (not served here): a query string of name=value
// pairs joined with '&', URL-encoded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Microsoft.QueryStringDotNET
{
    public class QueryString
    {
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        /// <summary>Splits on '&amp;' and URL-decodes names and values ('+' is a space).</summary>
        public static QueryString Parse(string str)
        {
            var result = new QueryString();
            foreach (string pair in str.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? null : pair.Substring(equals + 1);
                result.Add(WebUtility.UrlDecode(name), value == null ? null : WebUtility.UrlDecode(value));
            }
            return result;
        }

        /// <summary>The first value of the name; throws KeyNotFoundException when there is none.</summary>
        public string this[string name]
        {
            get
            {
                string value;
                if (!TryGetValue(name, out value))
                    throw new KeyNotFoundException("The query string has no parameter " + name);
                return value;
            }
        }

        public bool TryGetValue(string name, out string value)
        {
            foreach (var pair in parameters)
            {
                if (pair.Key == name)
                {
                    value = pair.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        public void Add(string name, string value)
        {
            parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public override string ToString()
        {
            return string.Join("&", parameters.Select(p => WebUtility.UrlEncode(p.Key) + (p.Value == null ? "" : "=" + WebUtility.UrlEncode(p.Value))));
        }
    }
}
