/*
 * Logs, at info level, how blocks that request overflow warnings sit in a region's columns and
 * whether they went past their declared height. checkOverflowAndLog walks the main reference
 * area's span areas and hands each one to checkSRA. checkSRA groups flagged blocks by id with
 * their column number and depth. It also maps the ids of blocks carried onto the next page to
 * their allocated depth. Each id is logged once per instance, because _ids_already_reported keeps
 * its ids across calls.
 */
using System;
using System.Collections.Generic;

using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.hyperobjects
{
	internal class HyperObjectsOverflowChecker
	{
		/// <summary>
		/// Holds the ids logged by earlier calls on this instance. A block split across pages is
		/// reported only in the span where its id first appears.
		/// </summary>
		private ExtendedList<object> _ids_already_reported = new ExtendedList<object>();
		
		/// <summary>
		/// Returns true only when the warning flag is "true" and both block-progression-dimension
		/// and id are set on the block itself rather than inherited. The height comparison needs a
		/// declared height.
		/// </summary>
		private bool logOverflowOnThisBlock(BlockLevelNode block)
		{
			if ("true".Equals(block.getSpecified(Ids.IBEX_WARNING_ON_OVERFLOW)) &&
				block.GetHasPropertyNotInherited(Ids.BLOCK_PROGRESSION_DIMENSION) &&
				block.GetHasPropertyNotInherited(Ids.ID))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Divides by 1000 to get points, then scales to centimetres. Math.Round by default rounds
		/// midpoints to even at 2 decimals.
		/// </summary>
		private double roundedCmFromMps(int mps)
		{
			return Math.Round(((double)mps) / 1000.0 * ConverterUtil.PTS_TO_CMf, 2);
		}
		
		private double roundedCmFromPts(float pts)
		{
			// Same conversion as roundedCmFromMps, for a value already in points.
			return Math.Round((double)pts * ConverterUtil.PTS_TO_CMf, 2);
		}
		
		private void logRegionHeight(FORegion region, BlockLevelNode block)
		{
			// A block with no id is logged as "unknown", so the log line always names something.
			String block_id = block.id(); if (block_id == null) { block_id = "unknown"; }
			
			Logger logger = Logger.getLogger();
			logger.info("ibex-warn-on-overflow: formatting object id=\"" + block_id + "\"");
			// With a null region only the id line is logged. The column height in points is
			// divided as an integer, so 100500 mps logs 100pts.
			if (region != null)
			{
				// Convert millipoints to cm:
				// 1 mp = 1/1000 pt
				// 1 pt = 1/72 in
				// 1 in = 25.4 mm
				logger.info("ibex-warn-on-overflow: containing region column height=" + (region.allocation_block_progression_dimension/1000).ToString()
					+ "pts(" + roundedCmFromMps(region.allocation_block_progression_dimension).ToString() + "cm)");
				logger.info("ibex-warn-on-overflow: name of containing region=\"" + region.getName() + "\"");
				ObjectWithAttributes page_sequence = region.getContainingPageSequence();
				// The page master line is skipped when the region reports no containing page
				// sequence.
				if (page_sequence != null)
				{
					logger.info("ibex-warn-on-overflow: name of containing page master=\"" + page_sequence.@get(Ids.MASTER_REFERENCE).getString(page_sequence) + "\"");
				}
			}
		}
		
		/// <summary>
		/// Returns without logging when there is no main reference area or it holds no span areas.
		/// overflow_blocks is passed unchanged to every span.
		/// </summary>
		public void checkOverflowAndLog(FRenderingContext rc, FORegion region, ExtendedList<object> overflow_blocks)
		{
			MainReferenceArea main_reference_area = region.getMainReferenceArea();
			if (main_reference_area == null) { return; }
			if (main_reference_area.empty()) { return; }
			foreach (FSpanReferenceArea sra in main_reference_area)
			{
				checkSRA(rc, region, sra, overflow_blocks);
			}
		}
		
		private void checkSRA(FRenderingContext rc, FORegion region, FSpanReferenceArea sra, ExtendedList<object> overflow_blocks)
		{
			if (sra.empty()) { return; }
			// map takes an id to the list of BlockInColumn entries for that id, in column order.
			ExtendedMap<object, object> map = new ExtendedMap<object,object>();
			// overflow_map takes the ids of blocks that continue past this region to their
			// allocated depth in millipoints.
			ExtendedMap<object, object> overflow_map = new ExtendedMap<object,object>();
			int col_number;
			
			if (!ExtendedList<object>.empty(overflow_blocks))
			{
				foreach (BlockLevelNode ell in overflow_blocks)
				{
					if (ell.GetHasPropertyNotInherited(Ids.ID))
					{
						string id = ell.id();
						if (!utils.helpers.StringHelper.empty(id))
						{
							// If two overflow blocks share an id, the later one's depth replaces
							// the earlier one's.
							overflow_map[id] = ell.allocation_block_progression_dimension;
						}
					}
				}
			}
			
			// Each normal-flow area counts as one column, numbered from 1.
			col_number = 1;
			foreach (NormalFlowReferenceArea nfra in sra)
			{
				foreach (BlockLevelNode block in nfra)
				{
					//if warn-on-overflow is specified
					string warn_on_overflow = block.@get(Ids.IBEX_WARNING_ON_OVERFLOW).getSpecifiedWithUnits();
					string block_id = block.@get(Ids.ID).getSpecifiedWithUnits();
					
					// A block needs a non-empty specified id and the flag text "true". A block
					// with the same id in columns 1 and 2 therefore gives two entries under one
					// key.
					if (!utils.helpers.StringHelper.empty(block_id) && "true".Equals(warn_on_overflow))
					{
						ExtendedList<object> blocks = (ExtendedList<object>)map[block_id];
						// The first block seen for an id creates its list.
						if (blocks == null)
						{
							blocks = new ExtendedList<object>();
							map[block_id] = blocks;
						}
						BlockInColumn bic = new BlockInColumn();
						bic.block = block;
						bic.column_number = col_number;
						bic.depth = block.allocation_block_progression_dimension;
						blocks.push_back(bic);
					}
				}
				col_number += 1;
			}
			
			foreach (KeyValuePair<object, object> pair in map)
			{
				string key = (string)pair.Key;
				// The id is recorded before logging, so later spans and later calls skip it.
				if (!_ids_already_reported.contains(key))
				{
					_ids_already_reported.push_back(key);
					ExtendedList<object> blocks = (ExtendedList<object>)pair.Value;
					//see if this block has overflowed, that is, if this block is in 
					//the list of blocks that will continue on the next node
					int overflow_amount_mps = 0;
					if (overflow_map.ContainsKey(key))
					{
						overflow_amount_mps = (int)overflow_map[key];
					}
					
					bool first = true;
					BlockLevelNode first_block = null;
					int total_depth = 0;
					// The region details are logged once, for the first block only. Depths from
					// all columns are summed in millipoints for the height check.
					foreach (BlockInColumn bic in blocks)
					{
						if (first)
						{
							logRegionHeight(region, bic.block);
							first_block = bic.block;
							first = false;
						}
						double my_depth = roundedCmFromMps(bic.depth);
						total_depth += bic.depth;
						
						Logger.getLogger().info("ibex-warn-on-overflow: depth in column " + bic.column_number.ToString() + " (excluding overflow) " + my_depth.ToString() + "cm");
					}
					
					// The height comes from the optimum component, and from maximum when optimum
					// is auto. If both are auto, or the height is not positive, nothing more is
					// logged.
					if (first_block != null && logOverflowOnThisBlock(first_block))
					{
						Property p = first_block.@get(Ids.BLOCK_PROGRESSION_DIMENSION).@get(Ids.OPTIMUM);
						if (p.getIsAuto(first_block))
						{
							p = first_block.@get(Ids.BLOCK_PROGRESSION_DIMENSION).@get(Ids.MAXIMUM);
						}
						
						if (!p.getIsAuto(first_block))
						{
							//let's test the overflow amount
							int content_height_mps = p.getMps(first_block);
							if (content_height_mps > 0)
							{
								// Overflow onto the next page is checked before overshoot. For
								// example, a block declared as 100000 mps whose column pieces
								// total 120000 mps, and which does not continue, logs an overshoot
								// of 20pts.
								if (overflow_amount_mps > 0)
								{
									float overflow_amount_pts = (float)overflow_amount_mps;
									overflow_amount_pts /= 1000.0f;
									Logger.getLogger().info("ibex-warn-on-overflow: block has overflowed onto next page")
									.info("ibex-warn-on-overflow: block has overflowed by " + overflow_amount_pts.ToString() + "pts(" + roundedCmFromPts(overflow_amount_pts).ToString() + "cm)");
								}
								else if (content_height_mps > 0 && total_depth > content_height_mps)
								{
									float overshoot_amount_pts = (float)(total_depth - content_height_mps);
									overshoot_amount_pts /= 1000.0f;
									Logger.getLogger().info("ibex-warn-on-overflow: block has overflowed specified height ")
									.info("ibex-warn-on-overflow: block has overflowed by " + overshoot_amount_pts.ToString() + "pts(" + roundedCmFromPts(overshoot_amount_pts).ToString() + "cm)");
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks the flag alone, without the id and height conditions of logOverflowOnThisBlock.
		/// </summary>
		public static bool logRegionHeightForThisBlock(BlockLevelNode block)
		{
			if ("true".Equals(block.getSpecified(Ids.IBEX_WARNING_ON_OVERFLOW)))
			{
				return true;
			}
			return false;
		}
	}
}
