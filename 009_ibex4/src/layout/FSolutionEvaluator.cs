/*
 * Scores and selects among page-break solutions. Coverage is expressed per mille of a region's
 * block-progression dimension, and the footnote helpers add a biased coverage term plus a fixed
 * bonus per footnote to a solution or an attempt. ChooseBest scores the tree through
 * CalculateScores, rescores without keep penalties when IsPageOverConstrained finds no workable
 * option, and picks a root. trim then cuts the chosen tree down to one path, or to one branch per
 * block for side-by-side children.
 */
using ibex4.collections;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.layout {

    internal class FSolutionEvaluator {
        /// <summary>
        /// Penalty per unit of keep strength and per keep-with-next block.
        /// </summary>
        public static int COVERAGE_BREAK_PENALTY_PER_STRENGTH = 10;
        /// <summary>
        /// Multiplier on footnote coverage; it is halved for footnotes counted only by their
        /// rendered anchor.
        /// </summary>
        public static float COVERAGE_PERCENT_MULTIPLER_FOOTNOTE_BIAS = 4.5f;
        public static int FULLY_ACCEPTANCE_OF_EMPTY_ELEMENT_BONUS = 10;
        public static int PER_FOOTNOTE_BONUS_SCORE = 200;

        /// <summary>
        /// Sums the absolute BPD of the blocks and scales the total to per mille of the height, so
        /// 250 in 1000 gives 250. A zero height yields 0 instead of dividing.
        /// </summary>
        public static int CalculateCoverageScore(ExtendedList<ObjectWithAttributes> fully_accepted_blocks_collection, int real_region_height) {
            int total_size = 0;
            if (!fully_accepted_blocks_collection.empty()) {
                foreach (ObjectWithAttributes kid in fully_accepted_blocks_collection) {
                    total_size += Math.Abs(kid.allocation_block_progression_dimension);
                }
            }
            int score = 0;
            if (real_region_height != 0) {
                score = (int)(((float)total_size / (float)real_region_height) * 1000.0f);
            }
            return score;
        }

        public static int calculateCoverageScore(int accumlated_blocks_height, int real_region_height) {
            int score = 0;
            if (real_region_height != 0) {
                score = (int)(((float)accumlated_blocks_height / (float)real_region_height) * 1000.0f);
            }
            return score;
        }

        /// <summary>
        /// Credits the smallest of the three footnote counts, scoring the coverage of the region
        /// left after the footnotes. Example: a region of 1000 with footnotes of 200 and a real
        /// height of 1000 gives 800 × 4.5 = 3600, plus 400 for two footnotes.
        /// </summary>
        public static void increaseScoreOfSolutionWithFootnotes(FSolution sol, FORegion working_region, ExtendedList<int> footnotesIdsOnPage, int nFootnotes, FootnoteReferenceArea formattedFootnotesArea, int real_region_height) {
            sol.footnote_count = Math.Min(footnotesIdsOnPage.size(), Math.Min(nFootnotes, working_region.getCountOfUnpositionedFootnotes()));
            if (sol.footnote_count > 0) {
                int footnote_bpd = working_region.getHeightOfFootnotes(footnotesIdsOnPage, nFootnotes, formattedFootnotesArea);
                int score = (int)((calculateCoverageScore(working_region.allocation_block_progression_dimension - footnote_bpd, real_region_height)) * COVERAGE_PERCENT_MULTIPLER_FOOTNOTE_BIAS);
                sol.ScoreOverall += score;
                sol.ScoreOverall += (sol.footnote_count * PER_FOOTNOTE_BONUS_SCORE);
            }
        }

        /// <summary>
        /// Works per attempt but scores the footnotes' own height: 100 of 1000 gives 100 × 4.5 =
        /// 450, plus 200 per footnote. If none qualify by id, footnotes whose anchors were rendered
        /// are counted at half the bias, which gives 225 here.
        /// </summary>
        public static void increaseFittedCountAndScoreOfSolutionWithFootnotes(Attempt attempt, FORegion region, ExtendedList<int> footnotesIdsOnPage, int nFootnotes, FootnoteReferenceArea formattedFootnotesArea, int real_region_height) {
            attempt.footnotes_which_fitted = Math.Min(footnotesIdsOnPage.size(), Math.Min(nFootnotes, region.getCountOfUnpositionedFootnotes()));

            if (attempt.footnotes_which_fitted > 0) {
                int footnote_bpd = region.getHeightOfFootnotes(footnotesIdsOnPage, nFootnotes, formattedFootnotesArea);
                attempt.additional_score_for_foonotes = (int)(calculateCoverageScore(footnote_bpd, real_region_height) * COVERAGE_PERCENT_MULTIPLER_FOOTNOTE_BIAS);
                attempt.additional_score_for_foonotes += (attempt.footnotes_which_fitted * PER_FOOTNOTE_BONUS_SCORE);
            } else {
                attempt.footnotes_which_fitted = Math.Min(nFootnotes, region.getCountOfUnpositionedFootnotesWithAnchorRendered());
                if (attempt.footnotes_which_fitted > 0) {
                    int footnote_bpd = region.getHeightOfFootnotes(footnotesIdsOnPage, nFootnotes, formattedFootnotesArea);
                    attempt.additional_score_for_foonotes = (int)(calculateCoverageScore(footnote_bpd, real_region_height) * COVERAGE_PERCENT_MULTIPLER_FOOTNOTE_BIAS * 0.5F);
                    attempt.additional_score_for_foonotes += (attempt.footnotes_which_fitted * PER_FOOTNOTE_BONUS_SCORE);
                }
               
            }

        }

        /// <summary>
        /// Returns true unless some root is workable: it does not accept nothing, has no
        /// keep-with-next blocks, and either has no best child or has one whose overall score is
        /// not below its accumulated fully accepted score. An empty set counts as over-constrained.
        /// </summary>
        public static bool IsPageOverConstrained(FSolutionSet Solutions) {
            bool bPageIsOverConstrained = true;
            foreach (FSolution s in Solutions) {
                if (s.AcceptNothing || s.KeepWithNextBlocksCount > 0) { 
                } else if (s.BestChild != null) { 
                    if (s.BestChild.ScoreOverall >= s.BestChild.ScoreFromFullyAcceptedAreasIncludingParent) {
                        bPageIsOverConstrained = false;
                        break;
                    }
                }else {
                    bPageIsOverConstrained = false;
                    break;
                }
            }
            return bPageIsOverConstrained;
        }

        public FSolution ChooseBest(FRenderingContext rc, int real_region_b_p_d, FORegion working_region, FSolutionSet Solutions, bool updateScores) {
            if (Solutions == null || Solutions.Empty()) {
                return null;
            }

            // The first scoring applies keep penalties, and if that leaves no workable option the
            // set is rescored with the penalties dropped. With updateScores false on a workable
            // page, the existing scores are used as they stand.
            bool bPageIsOverConstrained = false;
            if (updateScores) {
                CalculateScores(rc, real_region_b_p_d, working_region, Solutions, bPageIsOverConstrained);
            }
            bPageIsOverConstrained = IsPageOverConstrained(Solutions);
            if (bPageIsOverConstrained) {
                CalculateScores(rc, real_region_b_p_d, working_region, Solutions, bPageIsOverConstrained);
            }
            FSolution? best = null;
            // Because this is true, the keep-strength test in both loops always passes, and keeps
            // affect the choice only through the scores.
            bool bIgnoreKeeps = true;
            // A later candidate replaces the current choice when it is taken whole or scores at
            // least as high, so ties go to the later one.
            foreach (FSolution s in Solutions) {
                if (s.KeepWithNextOrPrevStrength==0 || bIgnoreKeeps) {
                    if (best == null) {
                        best = s;
                    } else if (s.AcceptEntireElement) {
                        best = s;
                    } else if (best.ScoreOverall <= s.ScoreOverall) {
                        best = s;
                    }
                }
            }

            // A best option that accepts nothing at the top of a page is replaced by the best
            // option that accepts something; the result is null if every option accepts nothing.
            if (best!=null && best.AcceptNothing && Solutions.Count>1 && best.at_top_of_page) {
                best = null;
                foreach (FSolution s in Solutions) {
                    if (!s.AcceptNothing && (s.KeepWithNextOrPrevStrength == 0 || bIgnoreKeeps)) {
                        if (best == null) {
                            best = s;
                        } else if (s.AcceptEntireElement) {
                            best = s;
                        } else if (best.ScoreOverall <= s.ScoreOverall) {
                            best = s;
                        }
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Order matters: the top-down accumulation must finish for every root before the bottom-up
        /// best-child pass reads it.
        /// </summary>
        public void CalculateScores(FRenderingContext rc, int real_region_b_p_d, FORegion working_region, FSolutionSet Solutions, bool bPageIsOverConstrained) {
            if (Solutions == null || Solutions.Empty()) {
                return;
            }
            foreach (FSolution s in Solutions) {
                s.SetScoreFromFullyAcceptedBPD(rc, real_region_b_p_d, working_region, 0, bPageIsOverConstrained);
            }
            foreach (FSolution s in Solutions) {
                s.setScoreToBestOfChildSolutions();
            }
        }

        /// <summary>
        /// Walks down from best and cuts each level that has several children down to the chosen
        /// ones; single children are followed as they are.
        /// </summary>
        public void trim(FSolution best) {
            FSolution recur = best;
            while (recur != null) {
                if (recur.getSubSolutionCount() == 0) {
                    break;
                }

                if (recur.getSubSolutionCount() == 1) {
                    recur = recur.SubSolutions.first();
                } else {
                    // For side-by-side children, keeps one subsolution per split block, the
                    // highest-scoring one (the first on ties), and drops those with no block. Each
                    // kept branch is trimmed recursively and the walk ends.
                    if (recur.getChildrenAreHorizontal()) {
                        ExtendedMap<object, object> alloc_to_fSol = new ExtendedMap<object, object>();

                        foreach (FSolution fSol in recur.SubSolutions) {
                            ObjectWithAttributes owa = fSol.getBlockBeingSplit();
                            if (owa != null) {
                                if (!alloc_to_fSol.ContainsKey(owa)) {
                                    alloc_to_fSol.setObject(owa, fSol);
                                } else {
                                    FSolution incumbant = (FSolution)alloc_to_fSol.getObject(owa);
                                    if (fSol.ScoreOverall > incumbant.ScoreOverall) {
                                        alloc_to_fSol.setObject(owa, fSol);
                                    }
                                }
                            }
                        }
                        recur.ClearSubSolutions();
                        foreach (KeyValuePair<object, object> kvp in alloc_to_fSol) {
                            recur.push_back((FSolution)kvp.Value);
                        }
                        foreach (FSolution fSol in recur.SubSolutions) {
                            trim(fSol);
                        }

                        break;
                    } else {
                        // For stacked children, only BestChild survives and the walk continues
                        // into it.
                        recur.ClearSubSolutions();
                        recur.push_back(recur.BestChild);
                        recur = recur.BestChild;
                    }
                }
            }
        }


    }
}
