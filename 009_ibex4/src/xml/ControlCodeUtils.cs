/*
 * Cleans up and tokenises character text. Each apply method copies input into a caller-supplied
 * output array under one whitespace, linefeed or collapse rule and returns the number of
 * characters written, so passes chain by feeding one pass's output and count into the next.
 * splitIntoStrings cuts text into words and single-character separator strings. It starts a new
 * word when a word grows past the configured limit or when the script group from getLanguage
 * changes between neighbouring characters. The methods are static and the class holds no state;
 * splitIntoStrings works only in the buffer and list it is given.
 */
using ibex4.bidi;
using ibex4.constants;
using ibex4.creation;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.utils.helpers;
using System;
using System.Text;

namespace ibex4.xml
{
    class ControlCodeUtils
    {
        /// <summary>
        /// Clears both buffer and results first, so the caller can reuse them across calls. Each
        /// separator character flushes the current word and is pushed as its own one-character
        /// string, with a tab pushed as a single space. For example, "ab cd" gives "ab", " ", "cd".
        /// </summary>
        public static void splitIntoStrings(FRenderingContext rc, StringBuilder buffer, char[] input, int inputLen, ExtendedList<Object> results)
        {
            BidiTypeResolver resolver = rc.getBidiTypeResolver();
            buffer.Length = (0);

            results.clear();
            for (int t = 0; t < inputLen; t++)
            {
                char ch = input[t];
                if (ch == '\n' || ch == (char)8232)
                {
                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make(ch));
                }
                else if (ch == ' ')
                {
                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make(ch));
                }
                else if (ch == (char)0x200b)
                {
                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make(ch));
                }
                else if (ch == (char)0x2060)
                {
                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make(ch));
                }
                else if (CharacterProcessor.getIsHighSurrogate(ch))
                {
                    // Surrogates are appended before the length and script checks, so a surrogate
                    // pair is never split and never starts a new word.
                    buffer.Append(ch);
                }
                else if (CharacterProcessor.getIsLowSurrogate(ch))
                {
                    buffer.Append(ch);
                }
                else if (ch >= 8234 && ch <= 8238 ||
                   ch == 0x200f || // right-to-left
                   ch == 0x200e)
                {    // left-to-right

                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make(ch));
                }
                else if (ch == '\t')
                {
                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make(' '));

                }
                else if (ch == '\r')
                {
                    if (buffer.Length > 0)
                    {
                        results.push_back(buffer.ToString());
                        buffer.Length = (0);
                    }
                    results.push_back(StringHelper.make('\r'));
                }
                else if (buffer.Length > rc.Settings.LongestPermittedWord)
                {
                    results.push_back(buffer.ToString());
                    buffer.Length = (0);
                    buffer.Append(ch);
                }
                else if (GetCharsAreFromDifferentLanguages(resolver, input, t, ch))
                {
                    results.push_back(buffer.ToString());
                    buffer.Length = (0);
                    buffer.Append(ch);
                }
                else
                {
                    buffer.Append(ch);
                }
            }
            // Flush the last word, which no separator followed.
            if (buffer.Length > 0)
            {
                results.push_back(buffer.ToString());
            }
        }
        /// <summary>
        /// Compares against the previous input character, not the last buffered one. The first
        /// position, and character 847 on either side, never count as a change.
        /// </summary>
        private static bool GetCharsAreFromDifferentLanguages(BidiTypeResolver resolver, char[] input, int pos1, char ch)
        {
            if (pos1 == 0)
                return false;
            if (ch == 847)
                return false;
            char last_char = input[pos1 - 1];
            if (last_char == 847)
                return false;
            return getLanguage(last_char) != getLanguage(ch);
        }
        /// <summary>
        /// Drops characters below 0x20 except tab, which becomes a space, and linefeed, which is
        /// kept; for example, "a\tb\rc" gives "a bc". The output must hold inputLen characters.
        /// </summary>
        public static int removeControlCodes(char[] input, int inputLen, char[] output)
        {
            int output_size = 0, i;
            for (i = 0; i < inputLen; i++)
            {
                char ch = input[i];
                if (ch >= 0x20)
                    output[output_size++] = ch;
                else
                {
                    if (ch == '\t')
                        output[output_size++] = ' ';
                    else if (ch == '\n')
                        output[output_size++] = ch;
                }
            }
            return output_size;
        }

        /// <summary>
        /// Drops every character CharHelper.IsWhiteSpace accepts and returns the shortened length.
        /// </summary>
        public static int applyWhitespaceTreatment_ignore(char[] input, int inputLen, char[] output)
        {
            int output_size = 0, i;
            for (i = 0; i < inputLen; i++)
            {
                char ch = input[i];
                if (CharHelper.IsWhiteSpace(ch) == false)
                    output[output_size++] = ch;
            }
            return output_size;
        }
        /// <summary>
        /// Scans forward and, after a linefeed, drops whitespace until the next linefeed or
        /// non-whitespace character; for example, "a\n  b" gives "a\nb". Every linefeed is written
        /// and starts the skipping again.
        /// </summary>
        public static int applyWhitespaceTreatment_ignore_if_after_linefeed(char[] input, int inputLen, char[] output)
        {
            bool prev_is_lf = false;
            int output_size = 0, i;

            for (i = 0; i < inputLen; i++)
            {
                char ch = input[i];
                if (prev_is_lf == false)
                {
                    output[output_size++] = ch;
                    prev_is_lf = '\n' == ch;
                }
                else
                {
                    if (ch == '\n')
                    {
                        output[output_size++] = ch;
                        prev_is_lf = false;
                    }
                    else if (CharHelper.IsWhiteSpace(ch))
                    {
                        // discard
                    }
                    else
                    {
                        output[output_size++] = ch;
                        prev_is_lf = false;
                    }
                }
            }
            return output_size;
        }
        /// <summary>
        /// Mirror of the after-linefeed pass. It scans backward and writes from the end of output
        /// toward the front, so whitespace just before a linefeed is dropped; for example, "a  \nb"
        /// gives "a\nb". output.Length must be at least inputLen. Writes never fall below the read
        /// position, so input and output may be the same array.
        /// </summary>
        public static int applyWhitespaceTreatment_ignore_if_before_linefeed(char[] input, int inputLen, char[] output)
        {
            bool next_is_lf = false;
            int chars_used_in_output = 0;
            int output_pos = output.Length - 1;
            for (int i = inputLen - 1; i >= 0; i--)
            {
                char ch = input[i];
                if (next_is_lf == false)
                {
                    output[output_pos--] = ch;
                    chars_used_in_output++;
                    next_is_lf = '\n' == ch;
                }
                else
                {
                    if (CharHelper.IsWhiteSpace(ch) == false || ch == '\n')
                    {
                        output[output_pos--] = ch;
                        chars_used_in_output++;
                        next_is_lf = '\n' == ch;
                    }
                    else
                    {
                        // discard
                    }
                }
            }
            if (chars_used_in_output > 0)
            {
                // copy it back up to start of the buffer to make things easier
                Array.Copy(
                  output, output.Length - chars_used_in_output,
                  output, 0, chars_used_in_output);
            }
            return chars_used_in_output;
        }
        /// <summary>
        /// Copies unchanged; output must hold inputLen characters.
        /// </summary>
        public static int applyWhitespaceTreatment_preserve(char[] input, int inputLen, char[] output)
        {
            Array.Copy(input, 0, output, 0, inputLen);
            return inputLen;
        }
        /// <summary>
        /// Dispatches on the whitespace-treatment setting and returns the written length, with the
        /// result at the start of output.
        /// </summary>
        public static int applyWhitespaceTreatment(char[] input, int inputLen, char[] output, EWhitespaceTreatment whitespaceTreatment)
        {
            switch (whitespaceTreatment)
            {
                case EWhitespaceTreatment.ignore: return applyWhitespaceTreatment_ignore(input, inputLen, output);
                case EWhitespaceTreatment.preserve: return applyWhitespaceTreatment_preserve(input, inputLen, output);
                case EWhitespaceTreatment.ignore_if_after_linefeed: return applyWhitespaceTreatment_ignore_if_after_linefeed(input, inputLen, output);
                case EWhitespaceTreatment.ignore_if_before_linefeed: return applyWhitespaceTreatment_ignore_if_before_linefeed(input, inputLen, output);
                // Surrounding and unknown values both use the after-linefeed and then the before-linefeed treatment.
                case EWhitespaceTreatment.ignore_if_surrounding_linefeed:
                default:
                    // The after-linefeed pass writes into output, then the before-linefeed pass
                    // runs in place on output. For example, "a \n b" becomes "a \nb" and then
                    // "a\nb".
                    int s1size = ControlCodeUtils.applyWhitespaceTreatment_ignore_if_after_linefeed(input, inputLen, output);
                    if (s1size == 0)
                        return 0;
                    return ControlCodeUtils.applyWhitespaceTreatment_ignore_if_before_linefeed(output, s1size, output);
            }
        }
        /// <summary>
        /// Removes every linefeed.
        /// </summary>
        public static int applyLinefeedTreatment_ignore(char[] input, int inputLen, char[] output)
        {
            int output_size = 0, i;
            for (i = 0; i < inputLen; i++)
            {
                char ch = input[i];
                if (ch != '\n')
                    output[output_size++] = ch;
            }
            return output_size;
        }
        /// <summary>
        /// Replaces each linefeed with one space, so the length stays equal to inputLen.
        /// </summary>
        public static int applyLinefeedTreatment_treat_as_space(char[] input, int inputLen, char[] output)
        {
            int output_size = 0, i;
            for (i = 0; i < inputLen; i++)
            {
                char ch = input[i];
                if (ch == '\n')
                    output[output_size++] = ' ';
                else
                    output[output_size++] = ch;
            }
            return output_size;
        }
        public static int applyLinefeedTreatment_preserve(char[] input, int inputLen, char[] output)
        {
            Array.Copy(input, 0, output, 0, inputLen);
            return inputLen;
        }
        /// <summary>
        /// Dispatches on the linefeed setting; any value other than ignore and preserve gets the
        /// treat-as-space pass.
        /// </summary>
        public static int applyLinefeedTreatment(char[] input, int inputLen, char[] output, ELinefeedTreatment treatment)
        {
            switch (treatment)
            {
                case ELinefeedTreatment.ignore: return applyLinefeedTreatment_ignore(input, inputLen, output);
                case ELinefeedTreatment.preserve: return applyLinefeedTreatment_preserve(input, inputLen, output);
                case ELinefeedTreatment.treat_as_space:
                default: return applyLinefeedTreatment_treat_as_space(input, inputLen, output);
            }
        }

        /// <summary>
        /// With collapse false, input is copied as is. Otherwise the first of each run of
        /// non-linefeed whitespace is kept and the rest dropped, so "a   b" gives "a b". A linefeed
        /// does not count as space, so "a \n b" passes through unchanged.
        /// </summary>
        public static int applyWhitespaceCollapse(char[] input, int inputLen, char[] output, bool collapse)
        {
            /*
                # For space characters (as defined by the applicable [character properties] rule above) that are not linefeed:
                ## "collapse" considers the space characters to be white-space.
                ## "preserve" considers the space characters to be not white-space.
                # "preserve-breaks" and "preserve-spaces" consider white-space to be different from what is defined in the rule about [character properties]: all space characters except the linefeed character are linefeed treatment "treat-as-space", and any number of space surrounding a linefeed character are linefeed treatment "ignore".
             */
            int output_size = 0;
            if (false == collapse)
            {
                output_size = inputLen;
                Array.Copy(input, 0, output, 0, output_size);
            }
            else
            {
                // Tracks whether the last written character was non-linefeed whitespace; dropped
                // characters do not change it.
                bool last_was_space = false;
                for (int i = 0; i < inputLen; i++)
                {
                    char ch = input[i];
                    if (false == last_was_space)
                    {
                        output[output_size++] = ch;
                        last_was_space = CharHelper.IsWhiteSpace(ch) && ch != '\n';
                    }
                    else
                    {
                        bool curr_is_space = CharHelper.IsWhiteSpace(ch) && ch != '\n';
                        if (false == curr_is_space)
                        {
                            output[output_size++] = ch;
                            last_was_space = curr_is_space;
                        }
                    }

                }
            }
            return output_size;
        }

        /// <summary>
        /// Maps a code point to a script group by ordered range checks, where the first matching
        /// test wins. The open-ended upper bounds near the top depend on that order; for example,
        /// anything up to 0x2fe is latin. Code points in no listed range are reported as latin.
        /// </summary>
        public static ELang getLanguage(int ch)
        {
            if (ch <= 0x2fe)
            {
                return ELang.latin;
            }
            if (ch <= 0x3ff)
            {
                return ELang.greek;
            }
            if (ch <= 0x523)
            {
                return ELang.cyrillic;
            }
            if (ch <= 0x589)
            {
                return ELang.armenian;
            }
            if (ch <= 0x5f4)
            {
                return ELang.hebrew;
            }
            if (ch <= 0x6ff)
            {
                return ELang.arabic;
            }
            if (ch <= 0x74f)
            {
                return ELang.syriac;
            }
            if (ch <= 0x76d)
            {
                return ELang.arabic;
            }
            if (ch <= 0x7b1)
            {
                return ELang.thaana;
            }
            if (ch <= 0x7fa)
            {
                return ELang.nko;
            }
            // From here the tests are closed intervals. Gaps between them, such as values just
            // above 0x7fa, fall through to the latin default at the end.
            if (ch >= 0xf00 && ch <= 0xfff)
            {
                return ELang.tibetan;
            }
            if (ch >= 0x1400 && ch <= 0x167f)
            {
                return ELang.unified_canadian_aboriginal;
            }
            if (ch >= 0x18b0 && ch <= 0x18ff)
            {
                return ELang.unified_canadian_aboriginal;
            }
            if (ch >= 0x1e00 && ch <= 0x1eff)
            {
                return ELang.latin;
            }
            if (ch >= 0x2580 && ch <= 0x2595)
            {
                return ELang.latin;
            }
            if (ch >= 0x25a0 && ch <= 0x25ff)
            {
                return ELang.latin;
            }
            if (ch >= 0x2600 && ch <= 0x26c3)
            {
                return ELang.latin;
            }
            if (ch >= 0x2701 && ch <= 0x27be)
            {
                return ELang.latin;
            }
            if (ch >= 0x27c0 && ch <= 0x27ef)
            {
                return ELang.latin;
            }
            if (ch >= 0x27f0 && ch <= 0x27ff)
            {
                return ELang.latin;
            }
            if (ch >= 0x2c60 && ch <= 0x2c7f)
            {
                return ELang.latin;
            }
            if (ch >= 0x4e00 && ch <= 0x9fff)
            {
                return ELang.cjk;
            }
            if (ch >= 0x3400 && ch <= 0x4dbf)
            {
                return ELang.cjk;
            }
            if (ch >= 0x20000 && ch <= 0x2b81f)
            {
                return ELang.cjk;
            }
            if (ch >= 0x2e80 && ch <= 0x2eff)
            {
                return ELang.cjk;
            }
            if (ch >= 0x2f00 && ch <= 0x2fdf)
            {
                return ELang.cjk;
            }
            if (ch >= 0x2ff0 && ch <= 0x2fff)
            {
                return ELang.cjk;
            }
            if (ch >= 0x3000 && ch <= 0x303f)
            {
                return ELang.cjk;
            }
            if (ch >= 0x31c0 && ch <= 0x31ef)
            {
                return ELang.cjk;
            }
            if (ch >= 0x3200 && ch <= 0x32ff)
            {
                return ELang.cjk;
            }
            if (ch >= 0x3300 && ch <= 0x33ff)
            {
                return ELang.cjk;
            }
            if (ch >= 0xf900 && ch <= 0xfaff)
            {
                return ELang.cjk;
            }
            if (ch >= 0xfe30 && ch <= 0xfe4f)
            {
                return ELang.cjk;
            }
            if (ch >= 0x2f800 && ch <= 0x2fa1f)
            {
                return ELang.cjk;
            }
            if (ch >= 0xa720)
            {
                return ELang.latin;
            }
            return ELang.latin;
        }
    }
}
