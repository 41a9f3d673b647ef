/*
 * Turns an FOColour into PDF colour-setting operators written to the rendering context. The
 * operand numbers come first, then the operator bytes the caller passes in (rg, RG, k or K). The
 * RGB path accepts a hex code, the rgb(...) or rgb-icc(...) functional forms, or any other string
 * looked up in PDFColorFactory.cachedRGBColors. The CMYK path accepts rgb-icc(...) with an rgb or
 * cmyk kind, or a value looked up in PDFColorFactory.cachedCMYKColors. The colour's modifier
 * brightens (positive) or darkens (negative) RGB components by a fixed factor. Unparseable input
 * is logged and either skipped or written with a fallback component.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.color;
    using ibex4.collections;
    using ibex4.utils.helpers;
    using ibex4.renderer;
    using ibex4.logging;
    using System;


    /// <summary>
    /// Stateless helper shared by the FOp_Set*Color* operator classes, which write a leading space
    /// and then delegate here with their own operator bytes.
    /// </summary>
    internal static class Colors
    {
        /// <summary>
        /// Writes " r g b " followed by instruction, each component divided by 255. Exactly one
        /// format is tried per call, chosen by the first character and prefix of the expanded
        /// value.
        /// </summary>
        public static void insertColorInstructionRGB(
            FRenderingContext rc,
            FOColour color,
            byte[] instruction)
        {
            // A null colour or a null value writes nothing, so the caller's output ends with only
            // its leading space.
            if (color == null) return;
            string strValue = color.getValue();
            short modifier = color.getModifier();
            if (strValue == null) return;
            // Expansion runs before the '#' test, so it is the expanded string that must have the
            // seven characters of #RRGGBB.
            strValue = PDFColorFactory.ExpandHashColor(strValue);

            // If a color starts with "#", it contains RGB color code.
            // Otherwise, it maybe contains color name strings
            // such as "red", "blue", and "black" and so on.
            // If a color starts with "rgb", it contains RGB value.
            if ((strValue[0] == '#') && (strValue.Length >= 7))
            {
                // Two hex digits per channel: "#FF8000" gives red 255, green 128 and blue 0, which
                // are written below as 1, about 0.502 and 0.
                float red = 0;
                float green = 0;
                float blue = 0;
                try
                {
                    red = System.Convert.ToInt32(strValue.Substring(1, 2), 16);
                    green = System.Convert.ToInt32(strValue.Substring(3, 2), 16);
                    blue = System.Convert.ToInt32(strValue.Substring(5, 2), 16);
                }
                catch (System.Exception e)
                {
                    Logger.getLogger().warning("Cannot convert " + strValue + " to a color, using red", e);
                    // On a parse failure red becomes 256, which is written as 256/255. Green and
                    // blue keep whatever parsed before the exception, or 0 if nothing did.
                    red = 256;
                }

                // Retain same Hue/Saturation apply tint/shade to Brightness
                if (modifier > 0)
                {
                    // A tint divides each channel by 0.35 and caps it at 256: 128 becomes about
                    // 365.7, is capped to 256, and is written as 256/255. A shade multiplies by
                    // 0.35: 128 becomes 44.8, written as about 0.176.
                    red = System.Math.Min(256, red / (1.0f - 0.65f));
                    green = System.Math.Min(256, green / (1.0f - 0.65f));
                    blue = System.Math.Min(256, blue / (1.0f - 0.65f));
                }
                else if (modifier < 0)
                {
                    red = System.Math.Max(0, red * (1.0f - 0.65f));
                    green = System.Math.Max(0, green * (1.0f - 0.65f));
                    blue = System.Math.Max(0, blue * (1.0f - 0.65f));
                }
                rc.space();
                // Components are scaled from 0–255 to 0–1 and written with the number of decimals
                // set in rc.Settings.DecimalsOnRGBColor.
                PDFReal.getBytes(rc, red / 255f, rc.Settings.DecimalsOnRGBColor);
                rc.space();
                PDFReal.getBytes(rc, green / 255f, rc.Settings.DecimalsOnRGBColor);
                rc.space();
                PDFReal.getBytes(rc, blue / 255f, rc.Settings.DecimalsOnRGBColor);
                rc.space();
                rc.write(instruction);
                return;
            }
            else if (strValue.StartsWith("rgb(") || strValue.StartsWith("rgb-icc("))
            {
                // "rgb(255,0,0)"
                // "rgb-icc(255,0,0,MyColorSpace)"
                int len = strValue.Length;
                // The heading length decides how much prefix is stripped, so "rgb-icc(" must be
                // tested for explicitly; it is not covered by the "rgb(" default.
                string strHeading = "rgb(";
                if (strValue.StartsWith("rgb-icc("))
                {
                    strHeading = "rgb-icc(";
                }
                // the start index of RGB value
                int start = strHeading.Length;
                // The closing parenthesis stays in the value but is itself a separator: "rgb(255,
                // 0, 0)" leaves "255, 0, 0)", which splits into tokens for 255, 0 and 0.
                string value = strValue.Substring(start, len - strHeading.Length);
                char[] separators = { ',', ')' };
                if (value != null)
                {
                    value = value.ToLower();
                }
                string[] tokenArray = ibex4.utils.helpers.StringHelper.Split(value, separators);
                // With fewer than three tokens nothing is written. Only tokens 0 to 2 are read, so
                // anything after them, such as a colour-space name in rgb-icc(...), is ignored.
                if (tokenArray.Length < 3)
                {
                    Logger.getLogger().warning("failed to parse color '" + color.getValue());
                    return;
                }
                else
                {
                    try
                    {
                        // trim for allowing spaces behind numerals.
                        for (int i = 0; i < tokenArray.Length; i++)
                        {
                            // Tokens are trimmed so that "rgb(255, 0, 0)" parses the same as
                            // "rgb(255,0,0)".
                            if (tokenArray[i] != null) tokenArray[i] = tokenArray[i].Trim();
                        }

                        float red = 0;
                        float green = 0;
                        float blue = 0;
                        try
                        {
                            // Values are parsed as integers with ByteHelper.NZFormat; any value
                            // that fails to parse takes the red fallback below.
                            red = System.Convert.ToInt32(tokenArray[0],
                                ByteHelper.NZFormat);
                            green = System.Convert.ToInt32(tokenArray[1],
                                ByteHelper.NZFormat);
                            blue = System.Convert.ToInt32(tokenArray[2],
                                ByteHelper.NZFormat);
                        }
                        catch (System.Exception)
                        {
                            Logger.getLogger().warning("Cannot convert " + strValue + " to a color, using red");
                            red = 256;
                        }

                        // Retain same Hue/Saturation apply tint/shade to Brightness
                        if (modifier > 0)
                        {
                            red = System.Math.Min(256, red / (1.0f - 0.65f));
                            green = System.Math.Min(256, green / (1.0f - 0.65f));
                            blue = System.Math.Min(256, blue / (1.0f - 0.65f));
                        }
                        else if (modifier < 0)
                        {
                            red = System.Math.Max(0, red * (1.0f - 0.65f));
                            green = System.Math.Max(0, green * (1.0f - 0.65f));
                            blue = System.Math.Max(0, blue * (1.0f - 0.65f));
                        }

                        rc.space();
                        PDFReal.getBytes(rc, red / 255f, rc.Settings.DecimalsOnRGBColor);
                        rc.space();
                        PDFReal.getBytes(rc, green / 255f, rc.Settings.DecimalsOnRGBColor);
                        rc.space();
                        PDFReal.getBytes(rc, blue / 255f, rc.Settings.DecimalsOnRGBColor);
                        rc.space();
                        rc.write(instruction);
                    }
                    catch (System.Exception)
                    {
                        // Any other exception in this branch drops the colour without a warning.
                        return;
                    }
                }
            }
            else
            {
                // The lookup uses the original value rather than the expanded one. Every value
                // that is neither hex nor functional arrives here, for example a colour name.
                PreCalculatedColor preCalculatedColor = PDFColorFactory.cachedRGBColors[color.getValue()];
                if (preCalculatedColor != null)
                {
                    if (modifier == 0)
                    {
                        // With no modifier, the cached operand string, already formatted, is
                        // written as it is, so no numbers are formatted.
                        rc.write(preCalculatedColor.value).write(" ").write(instruction);
                    }
                    else
                    {
                        // Retain same Hue/Saturation apply tint/shade to Brightness
                        float red = preCalculatedColor.red;
                        // The cached components go through the same tint and shade arithmetic as
                        // the hex and functional forms.
                        float green = preCalculatedColor.green;
                        float blue = preCalculatedColor.blue;
                        if (modifier > 0)
                        {
                            red = System.Math.Min(256, red / (1.0f - 0.65f));
                            green = System.Math.Min(256, green / (1.0f - 0.65f));
                            blue = System.Math.Min(256, blue / (1.0f - 0.65f));
                        }
                        else if (modifier < 0)
                        {
                            red = System.Math.Max(0, red * (1.0f - 0.65f));
                            green = System.Math.Max(0, green * (1.0f - 0.65f));
                            blue = System.Math.Max(0, blue * (1.0f - 0.65f));
                        }
                        rc.space();
                        // Unlike the other branches, these operands use WriteBytesToStream and not
                        // the DecimalsOnRGBColor precision.
                        PDFReal.WriteBytesToStream(rc, red / 255f);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, green / 255f);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, blue / 255f);
                        rc.space();
                        rc.write(instruction);
                    }
                }
                else
                {
                    // Without a cache entry, only a warning is logged and no operator is written.
                    Logger.getLogger().warning("the color '"
                           + color.getValue() + "' is not a valid RGB color ");
                }
            }
        }

        /// <summary>
        /// Writes the operands and then instruction. When an rgb-icc(...) value has too few tokens
        /// or a kind other than rgb or cmyk, nothing is written and no warning is logged.
        /// </summary>
        public static void insertColorInstructionCMYK(
            FRenderingContext rc,
            FOColour color,
            byte[] instruction)
        {
            string strValue = color.getValue();
            short modifier = color.getModifier();

            // case: "rgb(255,0,0)" .
            // or    "rgb-icc(profile,255,0,0)" 
            //       "rgb-icc(profile, 255, 0, 0)"
            // or    "rgb-icc(profile,255,0,0,srgb,0.5,0.4,0.3,cmyk)"
            if (strValue.StartsWith("rgb-icc("))
            {
                // Parentheses are separators too, so token 0 is the keyword.
                // "rgb-icc(0,0,0,cmyk,0.1,0.2,0.3,0.4)" splits into rgb-icc, three RGB numbers,
                // the kind at index 4, and the four CMYK values at indices 5 to 8.
                char[] separators = { ',',  '(', ')' };
                string[] tokenArray = ibex4.utils.helpers.StringHelper.Split(strValue, separators);
                // At least five tokens are needed to reach the kind at index 4, and the first
                // token must be exactly "rgb-icc", which is checked before trimming.
                if ((tokenArray != null) && (tokenArray.Length >= 5) && ("rgb-icc".Equals(tokenArray[0])))
                {
                    // trim for allowing spaces behind numerals.
                    for (int i = 0; i < tokenArray.Length; i++)
                    {
                        tokenArray[i] = tokenArray[i].Trim();
                    }
                    string kind = tokenArray[4];
                    if ("rgb".Equals(kind))
                    {
                        float red = 0;
                        float green = 0;
                        float blue = 0;
                        try
                        {
                            red = (float)System.Convert.ToSingle(tokenArray[1],
                                ByteHelper.NZFormat);
                            green = (float)System.Convert.ToSingle(tokenArray[2],
                                ByteHelper.NZFormat);
                            blue = (float)System.Convert.ToSingle(tokenArray[3],
                                ByteHelper.NZFormat);
                        }
                        catch (System.Exception e)
                        {
                            Logger.getLogger().warning("Cannot convert " + strValue + " to a color CMYK, using red", e);
                            red = 256;
                        }

                        rc.space();
                        PDFReal.WriteBytesToStream(rc, red / 255f);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, green / 255f);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, blue / 255f);
                        rc.space();
                        rc.write(instruction);
                        return;
                    }
                    // keyword: cmyk .
                    else if ("cmyk".Equals(kind) && (tokenArray.Length >= 9))
                    {
                        // The cmyk kind reads indices 5 to 8, so it needs at least nine tokens.
                        // These values are written as parsed, without the /255 scaling the RGB
                        // paths apply.
                        float cyan = 0;
                        float magenta = 0;
                        float yellow = 0;
                        float key = 0;
                        try
                        {
                            cyan = (float)System.Convert.ToSingle(tokenArray[5],
                                ByteHelper.NZFormat);
                            magenta = (float)System.Convert.ToSingle(tokenArray[6],
                                ByteHelper.NZFormat);
                            yellow = (float)System.Convert.ToSingle(tokenArray[7],
                                ByteHelper.NZFormat);
                            key = (float)System.Convert.ToSingle(tokenArray[8],
                                ByteHelper.NZFormat);
                        }
                        catch (System.Exception e)
                        {
                            Logger.getLogger().warning("Cannot convert " + strValue + " to a color CMYK, using red", e);
                            // On a parse failure magenta becomes 256 and is written as 256. The
                            // other components keep whatever parsed before the exception.
                            magenta = 256;
                        }

                        rc.space();
                        PDFReal.WriteBytesToStream(rc, cyan);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, magenta);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, yellow);
                        rc.space();
                        PDFReal.WriteBytesToStream(rc, key);
                        rc.space();
                        rc.write(instruction);
                        return;
                    }
                }
            }
            else
            {
                // Get precalculated color, from full match or wildcard user colors eg. "cmyk*"
                string cmykValue = PDFColorFactory.cachedCMYKColors.getString(color.getValue());
                // A null result means there was neither a full match nor a wildcard match, so the
                // colour is only logged.
                if (cmykValue != null)
                {
                    // The cached string already holds the formatted CMYK operands.
                    rc.write(cmykValue).write(" ").write(instruction);
                }
                else
                {
                    Logger.getLogger().warning("the color '"
                           + color.getValue() + "' is not a valid CMYK color ");
                }
            }
        }
    }
}
