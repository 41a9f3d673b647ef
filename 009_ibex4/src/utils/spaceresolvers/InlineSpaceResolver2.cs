/*
 * Resolves the space between two adjacent inline nodes into one SpaceSpecifier whose range holds a
 * single value. It reads the precedence of word's space-start and of prev's space-end, caching the
 * results in fields on the nodes, and then picks the result: forced sides add their raw spaces,
 * otherwise the side with the higher precedence wins, and equal or absent precedences take the
 * larger of the two raw spaces.
 */
using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.formattingobjects;
using ibex4.utils;
using ibex4.properties.generated;
using System;
using ibex4.logical;
using ibex4.utils.spaceresolvers;
using ibex4.properties;


namespace ibex4.utils.spaceresolvers
{
    internal class InlineSpaceResolver2 : AbstractSpaceResolver
    {
        /// <summary>
        /// Returns a zero range for a null word, or at the start of a line when word does not
        /// retain its start space.
        /// </summary>
        public SpaceSpecifier resolve(FInlineLevelNode prev, FInlineLevelNode word, bool atStartOfLine)
        {
            SpaceSpecifier ss = new SpaceSpecifier();
            if (word == null)
            {
                return ss;
            }

            if (atStartOfLine == true)
            { // ignore space if the flag is NO
                if (word.inline_retain_space_start == false)
                {
                    return ss;
                }
            }
            RangeSpecifier range = ss.getRange();

            bool forcest = false;
            int rawResult = 0;
            // Only a space-start set on the node itself counts, and the forced flag is reset on
            // each call so that a flag from an earlier resolution does not carry over.
            if (word.GetHasPropertyNotInherited(Ids.SPACE_START) == false)
            {
                word.inline_precedence_left = 0;
                word.inline_precedence_left_is_forced = false;
            }
            else
            {
                SpacePrecedenceProperty p = (SpacePrecedenceProperty)word.get(Ids.SPACE_START).get(Ids.PRECEDENCE);
                string sp = p.getSpecifiedWithUnits();
                if ("force".Equals(sp))
                {
                    word.inline_precedence_left_is_forced = true;
                }
                else
                {
                    word.inline_precedence_left_is_forced = false;
                    // this property is guarenteed to be integer due to validation on entry
                    word.inline_precedence_left = p.getInteger(word);
                }
            }

            if (prev != null)
            {
                if (prev.GetHasPropertyNotInherited(Ids.SPACE_END) == false)
                {
                    prev.textarea_precedence_right = 0;
                    prev.textarea_precedence_right_is_forced = false;
                }
                else
                {
                    SpacePrecedenceProperty q = (SpacePrecedenceProperty)prev.get(Ids.SPACE_END).get(Ids.PRECEDENCE);
                    string sq = q.getSpecifiedWithUnits();
                    if ("force".Equals(sq))
                    {
                        prev.textarea_precedence_right_is_forced = true;
                    }
                    else
                    {
                        prev.textarea_precedence_right_is_forced = false;
                        // this property is guarenteed to be integer due to validation on entry
                        prev.textarea_precedence_right = q.getInteger(prev);
                    }
                }
            }

            // A forced side contributes its raw space, and the other side is ignored unless it is
            // also forced: a forced 4000 with an unforced 6000 gives 4000, and both forced give
            // 10000.
            if (word.inline_precedence_left_is_forced)
            {
                forcest = true;
                rawResult += word.inline_raw_space_start;
            }

            if (prev != null && prev.textarea_precedence_right_is_forced)
            {
                forcest = true;
                rawResult += prev.inline_raw_space_end;
            }

            if (forcest)
            {
                range.set(rawResult);
                return ss;
            }

            // An exception in this block returns the specifier with its range still zero.
            try
            {
                int prec_left = 0;
                int prec_right = 0;
                prec_left = word.inline_precedence_left;

                if (prev != null)
                {
                    prec_right = prev.textarea_precedence_right;
                }

                // With precedence 2 on the left and 1 on the right, only word's start space is
                // used; equal non-zero values fall back to the larger space.
                if (prec_left != 0 || prec_right != 0)
                {
                    if (prec_left == prec_right)
                    { // default behaviour
                        // prev is non-null here, since equal precedences with one of them non-zero
                        // need a non-zero prec_right, which only prev supplies.
                        range.set(System.Math.Max(word.inline_raw_space_start, prev.inline_raw_space_end));
                        return ss; // do this as the default
                    }
                    else if (prec_left > prec_right)
                    {
                        range.set(word.inline_raw_space_start);
                        return ss;
                    }
                    else
                    {
                        if (prev != null)
                        {
                            // Without prev the range stays zero.
                            range.set(prev.inline_raw_space_end);
                        }

                        return ss;
                    }
                }
            }
            catch (Exception)
            {
                // do the default behaviour at this point
                return ss;
            }

            // default behaviour
            if (prev == null)
            {
                // With no neighbour, only word's own start space applies.
                range.set(word.inline_raw_space_start);
            }
            else
            {
                range.set(System.Math.Max(word.inline_raw_space_start, prev.inline_raw_space_end));
            }

            return ss;
        }
    }
}
