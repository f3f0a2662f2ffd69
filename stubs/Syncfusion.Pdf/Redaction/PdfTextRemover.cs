// Part of the Syncfusion.Pdf stand-in, no Syncfusion type of its own: removes glyphs from a page's content. PdfPig gives
// each glyph with the number of the text-showing operator that drew it (counting those of the forms the page draws);
// the content is read here into the same operators, and each one that shows a glyph to remove is written again as a TJ
// without it: the glyph's code is replaced by a move of its width, so that the text left keeps its place. All other
// bytes of the content stay as they are.
using System.Globalization;
using System.Text;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;

namespace Syncfusion.Pdf.Redaction
{
    /// <summary>
    /// Rewrites a content stream so that the letters in the removed set are no longer shown.
    /// Rewrite reads the stream into operators, and Visit follows q/Q, Tf, Tc, Tw and Tz while
    /// numbering each Tj, TJ, ' and " from 1, also counting, but never changing, those inside form
    /// XObjects reached through Do. That number keys the letters grouped by TextSequence. An
    /// operator of the page's own stream that shows a removed letter is replaced, from its first
    /// operand to its end, by a TJ. In it the kept codes are hex strings and the removed ones
    /// become negative moves, so later text keeps its position. All other bytes are copied
    /// unchanged.
    /// </summary>
    internal sealed class PdfTextRemover
    {
        private readonly Dictionary<int, List<UglyToad.PdfPig.Content.Letter>> m_glyphs;

        private readonly HashSet<UglyToad.PdfPig.Content.Letter> m_removed;

        private readonly Stack<TextState> m_states = new Stack<TextState>();

        private TextState m_state = new TextState();

        private int m_number;

        internal PdfTextRemover(Dictionary<int, List<UglyToad.PdfPig.Content.Letter>> glyphs, HashSet<UglyToad.PdfPig.Content.Letter> removed)
        {
            this.m_glyphs = glyphs;
            this.m_removed = removed;
        }

        /// <summary>
        /// The text state the text-showing operators depend on: the font and its size, spacing and scaling.
        /// </summary>
        private sealed record TextState(string Font = "", double Size = 0, double CharacterSpacing = 0, double WordSpacing = 0, double Scaling = 1);

        /// <summary>
        /// An operand or operator of a content stream, where it is, and what it holds.
        /// </summary>
        private sealed record Token(int Start, int End, char Kind, string Text, byte[]? Bytes = null, List<Token>? Items = null);

        /// <summary>
        /// The content with the glyphs to remove taken out of the operators that show them.
        /// </summary>
        internal byte[] Rewrite(byte[] content, PdfSharpDictionary? resources)
        {
            var output = new List<byte>(content.Length);
            int copied = 0;
            foreach (var (operands, op) in ReadOperators(content))
            {
                string? replacement = this.Visit(op.Text, operands, resources, own: true);
                if (replacement != null)
                {
                    int start = operands.Count > 0 ? operands[0].Start : op.Start;
                    output.AddRange(content.AsSpan(copied, start - copied).ToArray());
                    output.AddRange(Encoding.Latin1.GetBytes(replacement));
                    copied = op.End;
                }
            }

            output.AddRange(content.AsSpan(copied).ToArray());
            return output.ToArray();
        }

        /// <summary>
        /// Follows the text state and counts the text-showing operators; returns what replaces one of the page's own
        /// that shows a glyph to remove, else null.
        /// </summary>
        private string? Visit(string op, List<Token> operands, PdfSharpDictionary? resources, bool own)
        {
            switch (op)
            {
                case "q":
                    this.m_states.Push(this.m_state);
                    break;
                case "Q":
                    this.m_state = this.m_states.Count > 0 ? this.m_states.Pop() : new TextState();
                    break;
                case "Tf" when operands.Count == 2:
                    this.m_state = this.m_state with { Font = operands[0].Text, Size = ToNumber(operands[1]) };
                    break;
                case "Tc" when operands.Count == 1:
                    this.m_state = this.m_state with { CharacterSpacing = ToNumber(operands[0]) };
                    break;
                case "Tw" when operands.Count == 1:
                    this.m_state = this.m_state with { WordSpacing = ToNumber(operands[0]) };
                    break;
                case "Tz" when operands.Count == 1:
                    this.m_state = this.m_state with { Scaling = ToNumber(operands[0]) / 100 };
                    break;
                case "Tj" or "TJ" or "'" or "\"":
                    this.m_number++;
                    if (op == "\"" && operands.Count == 3)
                    {
                        this.m_state = this.m_state with { WordSpacing = ToNumber(operands[0]), CharacterSpacing = ToNumber(operands[1]) };
                    }

                    if (own && this.m_glyphs.TryGetValue(this.m_number, out var letters) && letters.Any(this.m_removed.Contains))
                    {
                        return this.Replace(op, operands, letters, resources);
                    }

                    break;
                case "Do" when operands.Count == 1:
                    if (resources?.Elements.GetDictionary("/XObject")?.Elements.GetDictionary(operands[0].Text) is PdfSharpDictionary form && form.Elements.GetName("/Subtype") == "/Form" && form.Stream != null)
                    {
                        var saved = this.m_state;
                        var inner = form.Elements.GetDictionary("/Resources") ?? resources;
                        foreach (var (formOperands, formOp) in ReadOperators(form.Stream.UnfilteredValue))
                        {
                            this.Visit(formOp.Text, formOperands, inner, own: false);
                        }

                        this.m_state = saved;
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// The operators that show the glyphs of a text-showing operator but the ones to remove.
        /// </summary>
        private string Replace(string op, List<Token> operands, List<UglyToad.PdfPig.Content.Letter> letters, PdfSharpDictionary? resources)
        {
            var elements = op == "TJ" && operands.Count == 1 && operands[0].Items != null ? operands[0].Items! : operands.Where(operand => operand.Bytes != null).TakeLast(1).ToList();
            int bytesPerCode = resources?.Elements.GetDictionary("/Font")?.Elements.GetDictionary(this.m_state.Font)?.Elements.GetName("/Subtype") == "/Type0" ? 2 : 1;
            // When the count of codes differs from the number of letters the operator drew,
            // matched is false and every code becomes a move, blanking the whole operator. For
            // example, five bytes in a one-byte font against four letters gives false.
            bool matched = elements.Where(element => element.Bytes != null).Sum(element => element.Bytes!.Length) / bytesPerCode == letters.Count;
            var shown = new StringBuilder("[");
            int glyph = 0;
            foreach (Token element in elements)
            {
                if (element.Bytes == null)
                {
                    shown.Append(element.Text).Append(' ');
                    continue;
                }

                var run = new StringBuilder();
                for (int at = 0; at + bytesPerCode <= element.Bytes.Length; at += bytesPerCode, glyph++)
                {
                    var letter = letters[Math.Min(glyph, letters.Count - 1)];
                    if (matched && !this.m_removed.Contains(letter))
                    {
                        run.Append(Convert.ToHexString(element.Bytes, at, bytesPerCode));
                        continue;
                    }

                    Flush(shown, run);
                    // A glyph of width 6 at point size 12 with scaling 1, Tc 0 and font size 12
                    // gives an advance of 500, written as -500, since a negative TJ number moves
                    // the text forward. A one-byte code 32 also adds the word spacing.
                    shown.Append(Number(-this.GetAdvance(letter, bytesPerCode == 1 && element.Bytes[at] == 32))).Append(' ');
                }

                Flush(shown, run);
            }

            // ' and " move to the next line before showing, so their replacement begins with T*; "
            // also sets again the Tw and Tc it carried.
            string prefix = op switch
            {
                "\"" when operands.Count == 3 => $"{operands[0].Text} Tw {operands[1].Text} Tc T* ",
                "'" or "\"" => "T* ",
                _ => string.Empty,
            };
            return prefix + shown.ToString().TrimEnd() + "] TJ";
        }

        /// <summary>
        /// The move, in thousandths of text space units, that a glyph's width and spacing make.
        /// </summary>
        private double GetAdvance(UglyToad.PdfPig.Content.Letter letter, bool isSpace)
        {
            double size = this.m_state.Size != 0 ? this.m_state.Size : 1;
            double width = letter.PointSize != 0 ? letter.Width / (letter.PointSize * this.m_state.Scaling) : 0;
            return (width * 1000) + ((this.m_state.CharacterSpacing + (isSpace ? this.m_state.WordSpacing : 0)) * 1000 / size);
        }

        private static void Flush(StringBuilder shown, StringBuilder run)
        {
            if (run.Length > 0)
            {
                shown.Append('<').Append(run).Append("> ");
                run.Clear();
            }
        }

        private static string Number(double value) => Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);

        private static double ToNumber(Token token)
        {
            return double.TryParse(token.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
        }

        /// <summary>
        /// The operators of a content stream with their operands; an inline image's data is passed over.
        /// </summary>
        private static IEnumerable<(List<Token> Operands, Token Operator)> ReadOperators(byte[] content)
        {
            var operands = new List<Token>();
            int at = 0;
            while (ReadToken(content, ref at) is Token token)
            {
                if (token.Kind != 'o')
                {
                    operands.Add(token);
                    continue;
                }

                if (token.Text == "ID")
                {
                    int end = at + 1;
                    while (end + 2 < content.Length && !(IsWhite(content[end - 1]) && content[end] == 'E' && content[end + 1] == 'I' && (end + 2 == content.Length || IsWhite(content[end + 2]) || IsDelimiter(content[end + 2]))))
                    {
                        end++;
                    }

                    at = end + 2;
                }

                yield return (operands, token);
                operands = new List<Token>();
            }
        }

        /// <summary>
        /// The next token: an operator ('o'), a number ('n'), a name ('/'), a string ('s', its bytes), an array ('[', its items)
        /// or a dictionary ('d'); null at the end.
        /// </summary>
        private static Token? ReadToken(byte[] content, ref int at)
        {
            while (at < content.Length && (IsWhite(content[at]) || content[at] == '%'))
            {
                if (content[at] == '%')
                {
                    while (at < content.Length && content[at] != '\n' && content[at] != '\r')
                    {
                        at++;
                    }
                }
                else
                {
                    at++;
                }
            }

            if (at >= content.Length)
            {
                return null;
            }

            int start = at;
            byte first = content[at];
            if (first == '(')
            {
                var bytes = new List<byte>();
                int depth = 0;
                for (at++; at < content.Length; at++)
                {
                    byte c = content[at];
                    if (c == '\\' && at + 1 < content.Length)
                    {
                        byte next = content[++at];
                        if (next >= '0' && next <= '7')
                        {
                            int code = 0, digits = 0;
                            for (; digits < 3 && at < content.Length && content[at] >= '0' && content[at] <= '7'; digits++, at++)
                            {
                                code = (code * 8) + (content[at] - '0');
                            }

                            at--;
                            bytes.Add((byte)code);
                        }
                        else if (next != '\n' && next != '\r')
                        {
                            bytes.Add(next switch { (byte)'n' => (byte)'\n', (byte)'r' => (byte)'\r', (byte)'t' => (byte)'\t', (byte)'b' => (byte)'\b', (byte)'f' => (byte)'\f', _ => next });
                        }

                        continue;
                    }

                    if (c == ')' && depth-- == 0)
                    {
                        break;
                    }

                    depth += c == '(' ? 1 : 0;
                    bytes.Add(c);
                }

                at++;
                return new Token(start, at, 's', Encoding.Latin1.GetString(content, start, at - start), bytes.ToArray());
            }

            if (first == '<' && at + 1 < content.Length && content[at + 1] == '<')
            {
                int depth = 0;
                for (; at + 1 < content.Length; at++)
                {
                    if (content[at] == '<' && content[at + 1] == '<')
                    {
                        depth++;
                        at++;
                    }
                    else if (content[at] == '>' && content[at + 1] == '>' && --depth == 0)
                    {
                        at += 2;
                        break;
                    }
                }

                return new Token(start, at, 'd', Encoding.Latin1.GetString(content, start, at - start));
            }

            if (first == '<')
            {
                int end = Array.IndexOf(content, (byte)'>', at);
                end = end < 0 ? content.Length : end;
                string hex = new string(Encoding.Latin1.GetString(content, at + 1, end - at - 1).Where(Uri.IsHexDigit).ToArray());
                at = Math.Min(content.Length, end + 1);
                return new Token(start, at, 's', Encoding.Latin1.GetString(content, start, at - start), Convert.FromHexString(hex.Length % 2 == 0 ? hex : hex + "0"));
            }

            if (first == '[')
            {
                at++;
                var items = new List<Token>();
                while (at < content.Length)
                {
                    int before = at;
                    while (at < content.Length && IsWhite(content[at]))
                    {
                        at++;
                    }

                    if (at < content.Length && content[at] == ']')
                    {
                        at++;
                        break;
                    }

                    at = before;
                    if (ReadToken(content, ref at) is not Token item)
                    {
                        break;
                    }

                    items.Add(item);
                }

                return new Token(start, at, '[', Encoding.Latin1.GetString(content, start, at - start), null, items);
            }

            at++;
            if (first != ')' && first != '>' && first != ']' && first != '{' && first != '}')
            {
                while (at < content.Length && !IsWhite(content[at]) && !IsDelimiter(content[at]))
                {
                    at++;
                }
            }

            string text = Encoding.Latin1.GetString(content, start, at - start);
            return new Token(start, at, first == '/' ? '/' : char.IsAsciiDigit((char)first) || first is (byte)'+' or (byte)'-' or (byte)'.' ? 'n' : 'o', text);
        }

        private static bool IsWhite(byte c) => c is (byte)' ' or (byte)'\n' or (byte)'\r' or (byte)'\t' or (byte)'\f' or 0;

        private static bool IsDelimiter(byte c) => c is (byte)'(' or (byte)')' or (byte)'<' or (byte)'>' or (byte)'[' or (byte)']' or (byte)'{' or (byte)'}' or (byte)'/' or (byte)'%';
    }
}
