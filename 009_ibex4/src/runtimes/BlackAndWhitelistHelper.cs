/*
 * Tests a file path against lists of wildcard patterns. It compares only the file name, using
 * FileSystemName.MatchesSimpleExpression, and takes case sensitivity from
 * IbexSettings.FontWildcardsIgnoreCase.
 */
using System.Collections.Generic;
using ibex4.layout;
using ibex4.logical;

namespace ibex4.runtimes
{
    internal class BlackAndWhitelistHelper
    {
        /// <summary>
        /// A null whitelist admits every file, while an empty list admits none, since the loop then
        /// finds no match. Example: the pattern '*.ttf' matches '/fonts/a.ttf' because only 'a.ttf'
        /// is compared.
        /// </summary>
        internal static bool MatchesWhitelist(List<string> Whitelist, string File)
        {
            if (Whitelist == null)
            {
                return true;
            }
            var fileName = new System.IO.FileInfo(File).Name;
            foreach (string Whitevalue in Whitelist)
            {
                if (System.IO.Enumeration.FileSystemName.MatchesSimpleExpression(Whitevalue, fileName, IbexSettings.FontWildcardsIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Mirror of MatchesWhitelist with the opposite defaults: a null or empty blacklist rejects
        /// nothing, and a single matching pattern rejects the file.
        /// </summary>
        internal static bool RejectedByBlacklist(List<string> Blacklist, string File)
        {
            if (Blacklist == null)
            {
                return false;
            }
            var fileName = new System.IO.FileInfo(File).Name;
            foreach (string blackvalue in Blacklist)
            {
                if (System.IO.Enumeration.FileSystemName.MatchesSimpleExpression(blackvalue, fileName, IbexSettings.FontWildcardsIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
