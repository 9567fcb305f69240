/*
 * Splits a URL or a bare query into name/value pairs. Pairs are split on & and then on =. Values
 * are not URL-decoded, and a repeated name collects several values.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;

namespace Game.Helpers
{
    public static class QueryParser
    {
        public static NameValueCollection ParseQueryString(string s)
        {
            NameValueCollection nvc = new NameValueCollection();

            // remove anything other than query string from url
            if(s.Contains("?"))
            {
                // Everything up to and including the first question mark is dropped, so "page?a=1"
                // becomes "a=1".
                s = s.Substring(s.IndexOf('?') + 1);
            }

            foreach (string vp in Regex.Split(s, "&"))
            {
                string[] singlePair = Regex.Split(vp, "=");
                // "a=b=c" splits into three parts and falls to the else branch, so "a" is stored
                // with an empty value. An empty input yields one pair with an empty name and an
                // empty value.
                if (singlePair.Length == 2)
                {
                    nvc.Add(singlePair[0], singlePair[1]);
                }
                else
                {
                    // only one key with no value specified in query string
                    nvc.Add(singlePair[0], string.Empty);
                }
            }

            return nvc;
        }
    }
}
