using System;
using System.Collections.Generic;
using ibex4.constants;

namespace ibex4.bidi
{
    /// <summary>
    /// The Unicode bidirectional algorithm (UAX #9, explicit embeddings and overrides, without
    /// isolates) over the bidi types of one paragraph: resolves an embedding level for each
    /// character, then reorders each line into visual order.
    /// </summary>
    internal class FBidiReferenceAlgorithm
    {
        /// <summary>
        /// This is the deepest explicit level allowed. Pushes beyond it are counted in overflow
        /// instead.
        /// </summary>
        private const int MAX_DEPTH = 61;

        private readonly EBidiType[] _initialTypes;
        private EBidiType[] _resultTypes;
        private int[] _resultLevels;
        private int _paragraphLevel;

        /// <summary>
        /// paragraphEmbeddingLevel is 0 (left to right) or 1 (right to left); a negative value
        /// takes it from the first strong type (rules P2, P3).
        /// </summary>
        public FBidiReferenceAlgorithm(EBidiType[] types, int paragraphEmbeddingLevel)
        {
            // The types are copied so the caller's array can change afterwards without affecting
            // the result.
            _initialTypes = (EBidiType[])types.Clone();
            _paragraphLevel = paragraphEmbeddingLevel;
        }

        /// <summary>
        /// This must run before getLevels, getReordering or mirror, which read the results it fills
        /// in.
        /// </summary>
        public void RunAlgorithm()
        {
            int n = _initialTypes.Length;
            _resultTypes = (EBidiType[])_initialTypes.Clone();
            _resultLevels = new int[n];
            // Under P2 and P3, the first L gives 0 and the first R or AL gives 1. With no strong
            // type at all the level is 0.
            if (_paragraphLevel < 0)
            {
                _paragraphLevel = 0;
                foreach (EBidiType t in _initialTypes)
                {
                    if (t == EBidiType.L) { break; }
                    if (t == EBidiType.R || t == EBidiType.AL) { _paragraphLevel = 1; break; }
                }
            }
            determineExplicitLevels();

            // X9: the embedding codes and boundary neutrals take no part in the later rules.
            List<int> kept = new List<int>();
            for (int i = 0; i < n; i++)
            {
                if (!isRemovedByX9(_initialTypes[i]))
                {
                    kept.Add(i);
                }
            }
            EBidiType[] types = new EBidiType[kept.Count];
            int[] levels = new int[kept.Count];
            for (int i = 0; i < kept.Count; i++)
            {
                types[i] = _resultTypes[kept[i]];
                levels[i] = _resultLevels[kept[i]];
            }

            // X10: each run of one level is resolved on its own, bounded by sos and eos.
            int start = 0;
            while (start < types.Length)
            {
                int end = start;
                while (end < types.Length && levels[end] == levels[start])
                {
                    end++;
                }
                // sos and eos take the higher of the run's level and its neighbour's, with the
                // paragraph level at either edge. E.g. a level 1 run after level 0 text starts
                // with R.
                int before = start == 0 ? _paragraphLevel : levels[start - 1];
                int after = end == types.Length ? _paragraphLevel : levels[end];
                EBidiType sos = typeForLevel(Math.Max(before, levels[start]));
                EBidiType eos = typeForLevel(Math.Max(after, levels[start]));
                resolveWeakTypes(types, start, end, sos, eos);
                resolveNeutralTypes(types, start, end, sos, eos, levels[start]);
                resolveImplicitLevels(types, levels, start, end);
                start = end;
            }

            for (int i = 0; i < kept.Count; i++)
            {
                _resultTypes[kept[i]] = types[i];
                _resultLevels[kept[i]] = levels[i];
            }
            // Removed characters take the level of the character before them.
            for (int i = 0; i < n; i++)
            {
                if (isRemovedByX9(_initialTypes[i]))
                {
                    _resultTypes[i] = _initialTypes[i];
                    // At index 0 this is the paragraph level.
                    _resultLevels[i] = i == 0 ? _paragraphLevel : _resultLevels[i - 1];
                }
            }
        }

        private static bool isRemovedByX9(EBidiType t)
        {
            return t == EBidiType.RLE || t == EBidiType.LRE || t == EBidiType.RLO || t == EBidiType.LRO || t == EBidiType.PDF || t == EBidiType.BN;
        }

        private static EBidiType typeForLevel(int level)
        {
            return (level & 1) == 0 ? EBidiType.L : EBidiType.R;
        }

        /// <summary>
        /// Rules X1 to X8: the embedding level of each character, and the override types.
        /// </summary>
        private void determineExplicitLevels()
        {
            Stack<int> levelStack = new Stack<int>();
            Stack<EBidiType> overrideStack = new Stack<EBidiType>();
            int level = _paragraphLevel;
            EBidiType overrideType = EBidiType.ON; // ON: no override
            int overflow = 0;
            for (int i = 0; i < _initialTypes.Length; i++)
            {
                EBidiType t = _initialTypes[i];
                switch (t)
                {
                    case EBidiType.RLE:
                    case EBidiType.LRE:
                    case EBidiType.RLO:
                    case EBidiType.LRO:
                        bool rtl = t == EBidiType.RLE || t == EBidiType.RLO;
                        // RLE and RLO move to the next odd level, LRE and LRO to the next even
                        // one. E.g. from 0, an RLE gives 1 and an LRE gives 2; from 1, an RLE
                        // gives 3 and an LRE gives 2.
                        int next = rtl ? ((level + 1) | 1) : ((level + 2) & ~1);
                        // Once one push overflows, every later push also overflows until PDFs have
                        // matched them, so pushes and pops stay paired.
                        if (next <= MAX_DEPTH && overflow == 0)
                        {
                            levelStack.Push(level);
                            overrideStack.Push(overrideType);
                            level = next;
                            overrideType = t == EBidiType.RLO ? EBidiType.R : t == EBidiType.LRO ? EBidiType.L : EBidiType.ON;
                        }
                        else
                        {
                            overflow++;
                        }
                        _resultLevels[i] = level;
                        break;
                    case EBidiType.PDF:
                        // A PDF first cancels an overflowed push; a PDF with nothing to match
                        // leaves the level as it is.
                        if (overflow > 0)
                        {
                            overflow--;
                        }
                        else if (levelStack.Count > 0)
                        {
                            level = levelStack.Pop();
                            overrideType = overrideStack.Pop();
                        }
                        _resultLevels[i] = level;
                        break;
                    case EBidiType.B:
                        // B ends all of the paragraph's embeddings and overrides.
                        levelStack.Clear();
                        overrideStack.Clear();
                        overflow = 0;
                        level = _paragraphLevel;
                        overrideType = EBidiType.ON;
                        _resultLevels[i] = level;
                        break;
                    default:
                        _resultLevels[i] = level;
                        // Under an override, every non-explicit character takes the override's
                        // type, neutrals and numbers included.
                        if (overrideType != EBidiType.ON)
                        {
                            _resultTypes[i] = overrideType;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Rules W1 to W7.
        /// </summary>
        private static void resolveWeakTypes(EBidiType[] types, int start, int end, EBidiType sos, EBidiType eos)
        {
            // W1
            EBidiType prev = sos;
            for (int i = start; i < end; i++)
            {
                if (types[i] == EBidiType.NSM)
                {
                    // An NSM takes the type before it, or sos at the run's start.
                    types[i] = prev;
                }
                prev = types[i];
            }
            // W2
            EBidiType lastStrong = sos;
            for (int i = start; i < end; i++)
            {
                EBidiType t = types[i];
                if (t == EBidiType.L || t == EBidiType.R || t == EBidiType.AL)
                {
                    lastStrong = t;
                }
                else if (t == EBidiType.EN && lastStrong == EBidiType.AL)
                {
                    // An EN whose last strong type is AL becomes an Arabic number.
                    types[i] = EBidiType.AN;
                }
            }
            // W3
            for (int i = start; i < end; i++)
            {
                if (types[i] == EBidiType.AL)
                {
                    types[i] = EBidiType.R;
                }
            }
            // W4
            for (int i = start + 1; i < end - 1; i++)
            {
                EBidiType before = types[i - 1];
                EBidiType after = types[i + 1];
                if (types[i] == EBidiType.ES && before == EBidiType.EN && after == EBidiType.EN)
                {
                    types[i] = EBidiType.EN;
                }
                else if (types[i] == EBidiType.CS && before == after && (before == EBidiType.EN || before == EBidiType.AN))
                {
                    // A single CS joins only two numbers of the same kind: EN,CS,EN or AN,CS,AN.
                    types[i] = before;
                }
            }
            // W5
            for (int i = start; i < end; i++)
            {
                if (types[i] == EBidiType.ET)
                {
                    int runEnd = i;
                    while (runEnd < end && types[runEnd] == EBidiType.ET)
                    {
                        runEnd++;
                    }
                    // A whole run of ETs becomes EN if it touches an EN on either side, e.g. a
                    // currency sign before digits.
                    bool nextToEN = (i > start && types[i - 1] == EBidiType.EN) || (runEnd < end && types[runEnd] == EBidiType.EN);
                    if (nextToEN)
                    {
                        for (int j = i; j < runEnd; j++)
                        {
                            types[j] = EBidiType.EN;
                        }
                    }
                    // This skips past the run; the loop's increment lands on runEnd.
                    i = runEnd - 1;
                }
            }
            // W6
            for (int i = start; i < end; i++)
            {
                if (types[i] == EBidiType.ES || types[i] == EBidiType.ET || types[i] == EBidiType.CS)
                {
                    // Separators and terminators still left at this point become neutral.
                    types[i] = EBidiType.ON;
                }
            }
            // W7
            lastStrong = sos;
            // AL was turned into R by W3, so only L and R count as strong here.
            for (int i = start; i < end; i++)
            {
                EBidiType t = types[i];
                if (t == EBidiType.L || t == EBidiType.R)
                {
                    lastStrong = t;
                }
                else if (t == EBidiType.EN && lastStrong == EBidiType.L)
                {
                    types[i] = EBidiType.L;
                }
            }
        }

        private static bool isNeutral(EBidiType t)
        {
            return t == EBidiType.B || t == EBidiType.S || t == EBidiType.WS || t == EBidiType.ON;
        }

        /// <summary>
        /// Numbers count as right to left when resolving neutrals.
        /// </summary>
        private static EBidiType strongDirection(EBidiType t)
        {
            return t == EBidiType.EN || t == EBidiType.AN ? EBidiType.R : t;
        }

        /// <summary>
        /// Rules N1 and N2.
        /// </summary>
        private static void resolveNeutralTypes(EBidiType[] types, int start, int end, EBidiType sos, EBidiType eos, int level)
        {
            for (int i = start; i < end; i++)
            {
                if (!isNeutral(types[i]))
                {
                    continue;
                }
                int runEnd = i;
                while (runEnd < end && isNeutral(types[runEnd]))
                {
                    runEnd++;
                }
                // At the run's edges, sos and eos take the place of the missing neighbour.
                EBidiType leading = i == start ? sos : strongDirection(types[i - 1]);
                EBidiType trailing = runEnd == end ? eos : strongDirection(types[runEnd]);
                // Neutrals between the same direction take it (N1); otherwise they take the
                // embedding direction (N2). E.g. L, WS, R at level 0 turns the WS into L.
                EBidiType resolved = leading == trailing ? leading : typeForLevel(level);
                for (int j = i; j < runEnd; j++)
                {
                    types[j] = resolved;
                }
                i = runEnd - 1;
            }
        }

        /// <summary>
        /// Rules I1 and I2.
        /// </summary>
        private static void resolveImplicitLevels(EBidiType[] types, int[] levels, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                EBidiType t = types[i];
                // E.g. an EN at level 0 goes to 2, an R at level 0 goes to 1, and an L at level 1
                // goes to 2.
                if ((levels[i] & 1) == 0)
                {
                    if (t == EBidiType.R)
                    {
                        levels[i] += 1;
                    }
                    else if (t == EBidiType.AN || t == EBidiType.EN)
                    {
                        levels[i] += 2;
                    }
                }
                else if (t == EBidiType.L || t == EBidiType.EN || t == EBidiType.AN)
                {
                    levels[i] += 1;
                }
            }
        }

        public EBidiType[] GetResultTypes()
        {
            return (EBidiType[])_resultTypes.Clone();
        }

        /// <summary>
        /// Levels after rule L1 for the lines ending at each offset in linebreaks.
        /// </summary>
        public int[] getLevels(int[] linebreaks)
        {
            // The levels are copied, so _resultLevels is never changed here and each call starts
            // from the resolved levels.
            int[] levels = (int[])_resultLevels.Clone();
            int lineStart = 0;
            foreach (int lineEnd in linebreaks)
            {
                // L1: segment and paragraph separators, and whitespace before them or at the end
                // of the line, return to the paragraph level.
                bool trailing = true;
                // The line is walked backward so whitespace counts as trailing until the first
                // other character. Each B or S restarts the trailing state for what precedes it.
                for (int i = Math.Min(lineEnd, levels.Length) - 1; i >= lineStart; i--)
                {
                    EBidiType t = _initialTypes[i];
                    if (t == EBidiType.B || t == EBidiType.S)
                    {
                        levels[i] = _paragraphLevel;
                        trailing = true;
                    }
                    else if (trailing && (t == EBidiType.WS || isRemovedByX9(t)))
                    {
                        levels[i] = _paragraphLevel;
                    }
                    else
                    {
                        trailing = false;
                    }
                }
                lineStart = lineEnd;
            }
            return levels;
        }

        /// <summary>
        /// The logical index of each character in visual order, line by line. linebreaks holds the
        /// cumulative offset at which each line ends; the last is the text length.
        /// </summary>
        public int[] getReordering(int[] linebreaks)
        {
            int[] levels = getLevels(linebreaks);
            int[] result = new int[levels.Length];
            int lineStart = 0;
            foreach (int lineEndRaw in linebreaks)
            {
                int lineEnd = Math.Min(lineEndRaw, levels.Length);
                for (int i = lineStart; i < lineEnd; i++)
                {
                    result[i] = i;
                }
                // L2: from the highest level down to the lowest odd level, reverse each run at
                // that level or higher.
                int highest = 0;
                // 63 lies above any level reachable here (at most 62, from 61 plus one under I2),
                // so a line with no odd level is never reversed.
                int lowestOdd = MAX_DEPTH + 2;
                for (int i = lineStart; i < lineEnd; i++)
                {
                    highest = Math.Max(highest, levels[i]);
                    if ((levels[i] & 1) != 0)
                    {
                        lowestOdd = Math.Min(lowestOdd, levels[i]);
                    }
                }
                // E.g. levels 0,1,1,2: level 2 reverses index 3 alone, then level 1 reverses
                // indexes 1 to 3, giving 0,3,2,1.
                for (int level = highest; level >= lowestOdd; level--)
                {
                    for (int i = lineStart; i < lineEnd; i++)
                    {
                        // result may already be partly reversed, so each level is looked up
                        // through it.
                        if (levels[result[i]] >= level)
                        {
                            int runEnd = i;
                            while (runEnd < lineEnd && levels[result[runEnd]] >= level)
                            {
                                runEnd++;
                            }
                            Array.Reverse(result, i, runEnd - i);
                            i = runEnd;
                        }
                    }
                }
                lineStart = lineEnd;
                // Line ends past the text are clipped, and break offsets after the end are
                // ignored.
                if (lineStart >= levels.Length)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The mirrored form of ch where the character at index is laid right to left (rule L4);
        /// ch itself otherwise or when it has no mirror.
        /// </summary>
        public char mirror(EBidiType[] types, int index, char ch)
        {
            // Only characters at an odd resolved level are mirrored.
            if ((_resultLevels[index] & 1) == 0)
            {
                return ch;
            }
            char m = BidiMirroring.get(ch);
            // A '\0' from the table is treated as no mirror.
            return m == '\0' ? ch : m;
        }
    }
}
