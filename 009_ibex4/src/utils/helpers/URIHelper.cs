/*
 * Resolves a file name against the directory of a base path or URL using a UriBuilder. The
 * constructor reduces the base to its directory. combine then sets the scheme, trims the path back
 * to a '/', appends the file name and moves any escaped query into the query part.
 */
using System;

namespace ibex4.utils.helpers;

internal class URIHelper
{
    private readonly UriBuilder m_builder;
    private readonly string m_initial;
    private readonly string m_unchanged;

    /// <summary>
    /// m_unchanged keeps the caller's value, while m_initial becomes rooted and is stripped to its
    /// directory. On a UriFormatException the message is printed and m_builder stays null.
    /// </summary>
    public URIHelper(string value)
    {
        m_initial = value;
        m_unchanged = value;
        if (!IOHelper.isPathRooted(m_initial)) m_initial = IOHelper.makeRooted(m_initial);

        m_initial = IOHelper.stripFileNameLeavingPath(m_initial);
        try
        {
            m_builder = new UriBuilder(m_initial);
        }
        catch (UriFormatException e)
            // The indicated scheme is not valid
            // -or- url is null
            // -or- The parsing routine detected a scheme in an invalid form.
        {
            Console.WriteLine("System.UriFormatException formatting " + m_initial + " " + e.Message);
        }
    }

    public URIHelper(string value, UriBuilder builder)
    {
        m_initial = value;
        m_unchanged = value;
        m_builder = builder;
    }

    public void setSchemeToFileIfNotHTTP()
    {
        if (m_initial != null)
            if (!m_initial.StartsWith("http"))
                m_builder.Scheme = "file";
    }

    /// <summary>
    /// Trims the path until it ends in '/' or is empty. "%252" and "%20" are removed as whole units
    /// and other characters one at a time: "/docs/a%20b" becomes "/docs/a%20", then "/docs/a", then
    /// "/docs/".
    /// </summary>
    public void tidy()
    {
        var path = m_builder.Path;
        while (path != null && path.Length > 0 && !path.EndsWith("/"))
        {
            if (path.EndsWith("%252"))
                m_builder.Path = path.Substring(0, path.Length - "%252".Length);
            else if (path.EndsWith("%20"))
                m_builder.Path = path.Substring(0, path.Length - "%20".Length);
            else
                m_builder.Path = path.Substring(0, path.Length - 1);

            path = m_builder.Path;
        }
    }

    public Uri getUri()
    {
        return m_builder.Uri;
    }

    /// <summary>
    /// The order matters: tidy must run before the name is appended, or it would trim the name away
    /// again.
    /// </summary>
    public Uri combine(string fileName)
    {
        setSchemeToFileIfNotHTTP();
        tidy();
        fileName = fileName.Replace("\\", "/");
        m_builder.Path += fileName;
        removePercentF3();
        return m_builder.Uri;
    }

    /// <summary>
    /// For http and https only, text after the first "%3F" becomes the query and is cut from the
    /// path: "/img/a.png%3Fw=2" gives path "/img/a.png" and query "w=2".
    /// </summary>
    public void removePercentF3()
    {
        if (m_builder != null)
            if (m_builder.Path != null)
                if ("http".Equals(m_builder.Scheme) || "https".Equals(m_builder.Scheme))
                {
                    var bookmark = "%3F";
                    var idx = m_builder.Path.IndexOf(bookmark);
                    if (idx > -1)
                    {
                        var query = m_builder.Path.Substring(idx + bookmark.Length);
                        var path = m_builder.Path.Remove(idx);
                        m_builder.Query = query;
                        m_builder.Path = path;
                    }
                }

        var segments = m_builder.Uri.Segments;
    }
}
