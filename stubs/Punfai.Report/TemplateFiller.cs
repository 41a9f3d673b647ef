// Stand-in for the template filling of the outside library Punfai.Report (not served by any registry).
// Its own, plainest template syntax:
//   {{name}}            the value of name (a key of a dictionary/ExpandoObject, or a property), looked up in
//                       the innermost loop item first and then outwards to the data handed in;
//                       {{a.b}} looks b up in a; {{.}} is the loop item itself.
//   {{name:fmt}}        the value formatted with fmt (e.g. {{Amount:0.00}}, {{Date:yyyy-MM-dd}}); for a text
//                       value each '#' of fmt takes its next character (e.g. {{Bsb:###-###}}).
//   {{name,N}}          a fixed-width field of N characters: padded on the left (N > 0) or on the right
//                       (N < 0), and cut to N; {{name,N:fmt}} formats first.
//   {{&name}}           the value written as it is, not escaped (e.g. an SVG drawing inside XSL-FO).
//   {{#each name}}..{{/each}}  the inner part once per item of the list name; a single record (a
//                       dictionary or an object) counts as a list of one.
//   {{#if name}}..{{/if}}      the inner part when name is set: not null, false, 0, "" or an empty list;
//   {{^if name}}..{{/if}}      the inner part when it is not.
// A section tag alone on its line takes its line with it. Each value is escaped by the report type.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Punfai.Report
{
    internal static class TemplateFiller
    {
        private static readonly Regex StandaloneTag = new(@"^[ \t]*(\{\{[#^/][^}]*\}\})[ \t]*\r?\n", RegexOptions.Multiline);
        private static readonly Regex Tag = new(@"\{\{(.*?)\}\}", RegexOptions.Singleline);

        private abstract record Node;
        private sealed record TextNode(string Text) : Node;
        private sealed record ValueNode(string Path, int? Width, string? Format, bool Raw = false) : Node;
        private sealed record SectionNode(string Kind, bool Negated, string Path, List<Node> Body) : Node;

        public static string Fill(string template, IDictionary<string, object?> data, Func<string, string> escape)
        {
            var nodes = Parse(StandaloneTag.Replace(template, "$1"));
            var sb = new StringBuilder();
            Render(nodes, new List<object?> { data }, escape, sb);
            return sb.ToString();
        }

        private static List<Node> Parse(string template)
        {
            var root = new List<Node>();
            var stack = new Stack<(SectionNode node, List<Node> outer)>();
            var current = root;
            int at = 0;
            foreach (Match m in Tag.Matches(template))
            {
                if (m.Index > at) current.Add(new TextNode(template[at..m.Index]));
                at = m.Index + m.Length;
                var body = m.Groups[1].Value.Trim();
                if (body.StartsWith('#') || body.StartsWith('^'))
                {
                    var parts = body[1..].Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2 || (parts[0] != "each" && parts[0] != "if"))
                        throw new FormatException($"template: cannot read the tag {{{{{body}}}}}");
                    var section = new SectionNode(parts[0], body[0] == '^', parts[1].Trim(), new List<Node>());
                    current.Add(section);
                    stack.Push((section, current));
                    current = section.Body;
                }
                else if (body.StartsWith('/'))
                {
                    var kind = body[1..].Trim();
                    if (stack.Count == 0 || stack.Peek().node.Kind != kind)
                        throw new FormatException($"template: {{{{/{kind}}}}} closes no open {kind}");
                    current = stack.Pop().outer;
                }
                else if (body.StartsWith('&'))
                {
                    current.Add(ParseValue(body[1..]) with { Raw = true });
                }
                else
                {
                    current.Add(ParseValue(body));
                }
            }
            if (stack.Count > 0)
                throw new FormatException($"template: {{{{#{stack.Peek().node.Kind} {stack.Peek().node.Path}}}}} is not closed");
            if (at < template.Length) current.Add(new TextNode(template[at..]));
            return root;
        }

        private static ValueNode ParseValue(string body)
        {
            string? format = null;
            int? width = null;
            var colon = body.IndexOf(':');
            if (colon >= 0)
            {
                format = body[(colon + 1)..];
                body = body[..colon];
            }
            var comma = body.IndexOf(',');
            if (comma >= 0)
            {
                width = int.Parse(body[(comma + 1)..].Trim(), CultureInfo.InvariantCulture);
                body = body[..comma];
            }
            return new ValueNode(body.Trim(), width, format);
        }

        private static void Render(List<Node> nodes, List<object?> scopes, Func<string, string> escape, StringBuilder sb)
        {
            foreach (var node in nodes)
            {
                switch (node)
                {
                    case TextNode t:
                        sb.Append(t.Text);
                        break;
                    case ValueNode v:
                        var text = FormatValue(Lookup(scopes, v.Path), v.Width, v.Format);
                        sb.Append(v.Raw ? text : escape(text));
                        break;
                    case SectionNode s when s.Kind == "if":
                        if (IsSet(Lookup(scopes, s.Path)) != s.Negated) Render(s.Body, scopes, escape, sb);
                        break;
                    case SectionNode s:
                        var list = Lookup(scopes, s.Path);
                        if (list is null) break;
                        IEnumerable items = list is IEnumerable e && list is not string && list is not IDictionary<string, object?> && list is not IDictionary
                            ? e : new[] { list };
                        foreach (var item in items)
                        {
                            scopes.Add(item);
                            Render(s.Body, scopes, escape, sb);
                            scopes.RemoveAt(scopes.Count - 1);
                        }
                        break;
                }
            }
        }

        private static string FormatValue(object? value, int? width, string? format)
        {
            var text = value switch
            {
                null => "",
                IFormattable f when format != null => f.ToString(format, CultureInfo.CurrentCulture),
                string s when format != null => Pattern(s, format),
                IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
                _ => value.ToString() ?? ""
            };
            if (width is int w)
            {
                var n = Math.Abs(w);
                if (text.Length > n) text = text[..n];
                text = w > 0 ? text.PadLeft(n) : text.PadRight(n);
            }
            return text;
        }

        private static string Pattern(string value, string format)
        {
            var sb = new StringBuilder();
            int at = 0;
            foreach (var c in format)
            {
                if (c != '#') sb.Append(c);
                else if (at < value.Length) sb.Append(value[at++]);
            }
            return sb.ToString();
        }

        private static bool IsSet(object? value) => value switch
        {
            null => false,
            bool b => b,
            string s => s.Length > 0,
            int i => i != 0,
            long l => l != 0,
            decimal d => d != 0,
            double d => d != 0,
            IEnumerable e => e.GetEnumerator().MoveNext(),
            _ => true
        };

        private static object? Lookup(List<object?> scopes, string path)
        {
            if (path == ".") return scopes[^1];
            var parts = path.Split('.');
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (TryMember(scopes[i], parts[0], out var value))
                {
                    for (int p = 1; p < parts.Length; p++)
                    {
                        if (!TryMember(value, parts[p], out value)) return null;
                    }
                    return value;
                }
            }
            return null;
        }

        private static bool TryMember(object? target, string name, out object? value)
        {
            value = null;
            switch (target)
            {
                case null:
                    return false;
                case IDictionary<string, object?> d:
                    return d.TryGetValue(name, out value);
                case IReadOnlyDictionary<string, object?> r:
                    return r.TryGetValue(name, out value);
                case IDictionary legacy:
                    if (!legacy.Contains(name)) return false;
                    value = legacy[name];
                    return true;
            }
            var prop = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (prop is null || prop.GetIndexParameters().Length > 0) return false;
            value = prop.GetValue(target);
            return true;
        }
    }
}
