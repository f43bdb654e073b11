// Stand-in for MvvmCross 5's binding descriptions and the MvxBind text parser (MvvmCross.Binding): reads
// "Text Name; Click Save; Enabled CanSave; Visibility Visibility(Saving); Text Date, Converter=X, ConverterParameter=Y".
using System;
using System.Collections.Generic;
using System.Text;

namespace MvvmCross.Binding
{
    /// <summary>
    /// OneWayToSource, which MvvmCross's MvxBindingMode has, is missing from this stub. Because of
    /// that, the text Mode=OneWayToSource makes Enum.Parse in Parse throw.
    /// </summary>
    public enum MvxBindingMode
    {
        Default,
        OneWay,
        TwoWay,
        OneTime
    }

    /// <summary>One binding: a target property, a source path and an optional converter.</summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        /// <summary>Dotted property path on the data context; empty or "." is the data context itself.</summary>
        public string SourcePath { get; set; }

        public string ConverterName { get; set; }

        public object ConverterParameter { get; set; }

        public MvxBindingMode Mode { get; set; }

        public override string ToString()
        {
            return TargetName + " " + (ConverterName == null ? SourcePath : ConverterName + "(" + SourcePath + ")");
        }
    }

    public static class MvxBindingParser
    {
        public static List<MvxBindingDescription> Parse(string text)
        {
            var list = new List<MvxBindingDescription>();
            if (string.IsNullOrWhiteSpace(text))
                return list;
            foreach (var part in Split(text, ';'))
            {
                var p = part.Trim();
                if (p.Length == 0)
                    continue;
                int space = p.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
                var d = new MvxBindingDescription { TargetName = space < 0 ? p : p.Substring(0, space) };
                var rest = space < 0 ? "" : p.Substring(space + 1).Trim();
                var pieces = Split(rest, ',');
                var source = pieces.Count == 0 ? "" : pieces[0].Trim();
                int open = source.IndexOf('(');
                if (open > 0 && source.EndsWith(")"))
                {
                    d.ConverterName = source.Substring(0, open).Trim();
                    var args = Split(source.Substring(open + 1, source.Length - open - 2), ',');
                    source = args.Count == 0 ? "" : args[0].Trim();
                    if (args.Count > 1)
                        d.ConverterParameter = Literal(args[1].Trim());
                }
                d.SourcePath = source == "." ? "" : source;
                for (int i = 1; i < pieces.Count; i++)
                {
                    var kv = pieces[i].Split(new[] { '=' }, 2);
                    if (kv.Length != 2)
                        continue;
                    var key = kv[0].Trim();
                    var value = kv[1].Trim();
                    // Keys other than Converter, ConverterParameter and Mode are skipped. A
                    // FallbackValue, which MvvmCross's parser reads into the description, has no
                    // effect in this stub.
                    if (key == "Converter")
                        d.ConverterName = value;
                    else if (key == "ConverterParameter")
                        d.ConverterParameter = Literal(value);
                    else if (key == "Mode")
                        d.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
                }
                list.Add(d);
            }
            return list;
        }

        static object Literal(string value)
        {
            if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"'))
                return value.Substring(1, value.Length - 2);
            if (long.TryParse(value, out var l))
                return l;
            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d))
                return d;
            if (bool.TryParse(value, out var b))
                return b;
            return value;
        }

        /// <summary>Splits at the separator outside quotes and brackets.</summary>
        static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            if (current.Length > 0)
                parts.Add(current.ToString());
            return parts;
        }
    }
}
