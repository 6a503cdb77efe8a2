/*
 * Text layout and formatting helpers for tk2d text meshes, plus deep copies of tk2d sprite
 * animations. Every width calculation funnels into the private font-level GetStringLength, which
 * sums per-character advance, spacing and kerning. Kerning lookups go through a lazily built
 * static cache keyed by font data. Centering, scale-to-fit, word wrapping and truncation all build
 * on those widths. After rewrapping text, the wrap helpers call Commit so the mesh picks up the
 * new string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaravel;

using UnityEngine;

namespace EVDAFEN
{
    public static class TextUtility
    {
        public static string FormatInteger(int pValue)
        {
            return pValue.FormatInteger();
        }

        /// <summary>
        /// Picks the coarsest non-zero unit and formats the span with the matching localisation
        /// key. For example, 1h 0m 5s uses "gn.timespan.hms" with 1, 0, 5. Days come from
        /// TotalDays, so a multi-day span is not capped. Spans under one second, and negative
        /// spans, fall through to an empty string.
        /// </summary>
        public static string FormatTimeSpanLong(System.TimeSpan pSpan)
        {
            Quaravel.Localisation.LocalisationManager loc = Quaravel.Localisation.LocalisationManager.Instance;
            if (pSpan.Days > 0)
            {
                return loc.GetTextValue("gn.timespan.dhms", (int)pSpan.TotalDays, pSpan.Hours, pSpan.Minutes, pSpan.Seconds);
            }
            else if (pSpan.Hours > 0)
            {
                return loc.GetTextValue("gn.timespan.hms", pSpan.Hours, pSpan.Minutes, pSpan.Seconds);
            }
            else if (pSpan.Minutes > 0)
            {
                return loc.GetTextValue("gn.timespan.ms", pSpan.Minutes, pSpan.Seconds);
            }
            else if (pSpan.Seconds > 0)
            {
                return loc.GetTextValue("gn.timespan.s", pSpan.Seconds);
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Static helpers whose widths are in the font's units. The public mesh overloads of
    /// GetStringLength multiply by the mesh's x scale.
    /// </summary>
    public static class tk2dExtensions
    {
        const float ScaleSteps = 8.0f; // dont change, not entirely sure why this is needed

        /// <summary>
        /// Per-font kerning lookup built by SetupKerning. Each key packs the first character in the
        /// low 16 bits and the second in the high 16 bits.
        /// </summary>
        static Dictionary<tk2dFontData, Dictionary<int, float>> _fastKernPairs = null;

        /// <summary>
        /// Attempts to center the text and icon rendered together so that visually you're text is centered correctly.
        /// WARNING : This requires the icon be a child of the text mesh
        /// 
        /// Very unpleasant method made to solve problems of centering text and icons (because the string length of the mesh
        /// only considers the spacing of the string letters, not the size of the child icon.
        /// 
        /// So instead we calculate how big the whole string block is and position the text to compensate for the icon size
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pCenter"></param>
        public static void CenterLabelAndIcon(tk2dTextMesh pText, Vector3 pCenter)
        {
            CenterLabelAndIcon(pText, pText.GetComponentInChildren<tk2dSprite>(), pCenter);
        }

        /// <summary>
        /// The icon's localPosition is read as an offset from the text, hence the child
        /// requirement. Example: a text length of 100, an icon width of 20 and an icon x of 110
        /// give a target of 220. The text then moves to center.x + (100 − 110) = center.x − 10.
        /// </summary>
        public static void CenterLabelAndIcon(tk2dTextMesh pText, tk2dSprite pIcon, Vector3 pCenter)
        {
            Bounds iconBounds = pIcon.GetBounds();

            float targetTextWidth = tk2dExtensions.GetStringLength(pText) + (iconBounds.size.x * 0.5f) + pIcon.transform.localPosition.x;

            // start by centering the string as if it was the only thing here
            pText.transform.localPosition = pCenter + new Vector3(tk2dExtensions.GetStringLength(pText) - (targetTextWidth * 0.5f), 0.0f);
        }

        /// <summary>
        /// Scales the FontSize of a mesh so that it hits roughly the width maximum.
        /// 
        /// We do this by adjusting the scale of the mesh, not the textscale
        /// </summary>
        /// <param name="pTargetMesh"></param>
        /// <param name="pMaximumWidth"></param>
        public static void ScaleToFit(tk2dTextMesh pTargetMesh, float pMaximumWidth)
        {
            ScaleToFitUniform(pTargetMesh, pMaximumWidth);
        }

        /// <summary>
        /// Uses the unscaled font width, so the result does not depend on any earlier scaling. A
        /// text 200 wide with a maximum of 150 gets scale 0.75. A zero or negative maximum, or text
        /// that already fits, resets the scale to one.
        /// </summary>
        public static void ScaleToFitUniform(tk2dTextMesh pTargetMesh, float pMaximumWidth)
        {
            if (pMaximumWidth > 0)
            {
                float stringLength = GetStringLength(pTargetMesh.font, pTargetMesh.Spacing, pTargetMesh.text);
                if (stringLength > pMaximumWidth)
                {
                    float targetScale = (pMaximumWidth / stringLength) * ScaleSteps / ScaleSteps;
                    pTargetMesh.scale = new Vector3(targetScale, targetScale, 1.0f);
                }
                else
                {
                    pTargetMesh.scale = Vector3.one;
                }
            }
            else
            {
                pTargetMesh.scale = Vector3.one;
            }
        }

        public static void WordWrap(tk2dTextMesh pTargetMesh, float pMaximumLineWidth)
        {
            pTargetMesh.text = GetWordWrappedString(pTargetMesh.text, pTargetMesh, pMaximumLineWidth, -1);
            pTargetMesh.Commit();
        }

        public static void WordWrapAndTruncate(tk2dTextMesh pTargetMesh, float pMaximumLineWidth, int pMaximumLines)
        {
            pTargetMesh.text = GetWordWrappedString(pTargetMesh.text, pTargetMesh, pMaximumLineWidth, pMaximumLines);
            pTargetMesh.Commit();
        }

        /// <summary>
        /// Each newline-separated block is wrapped on its own. The line counter restarts per block,
        /// so a line limit applies to each block, not to the whole text. Trim strips the final
        /// newline and any trailing spaces left by the wrapper.
        /// </summary>
        public static string GetWordWrappedString(string pText, tk2dTextMesh pTargetMesh, float pMaximumLineWidth, int pMaximumLines)
        {
            string[] blocks = pText.Split(new char[] { '\n' });
            StringBuilder output = new StringBuilder(pText.Length + 10);
            for (int n = 0; n < blocks.Length; n++)
            {
                WordWrapInternal(blocks[n], pTargetMesh, pMaximumLineWidth, pMaximumLines, output);
                output.AppendLine();
            }

            return output.ToString().Trim();
        }

        /// <summary>
        /// Greedy wrapping: each word costs its width plus one space, taken from the remaining
        /// width of the current line. Example with a width of 100, a space of 5 and words 40 wide:
        /// 55 remains after the first word and 10 after the second. The third word starts a new
        /// line with 100 − 45 = 55 left.
        /// </summary>
        private static void WordWrapInternal(string pText, tk2dTextMesh pTargetMesh, float pMaximumLineWidth, int pMaxLines, StringBuilder pBuilder)
        {
            float remLength = pMaximumLineWidth;
            string[] words = pText.Split(new char[] { ' ', '\t', '\n' });
            float spaceLength = GetStringLength(pTargetMesh, " ");
            int CurrentLine = 1;
            foreach (var it in words)
            {
                float len = GetStringLength(pTargetMesh, it);
                if (len + spaceLength > remLength)
                {
                    // On the last allowed line, the overflowing word is cut to the leftover width
                    // with an ellipsis, and everything after it is dropped.
                    if (pMaxLines > 0 && CurrentLine >= pMaxLines)
                    {
                        // Ignore any other words, and force the truncate method
                        string truncated = tk2dExtensions.Truncate(pTargetMesh.font, pTargetMesh.Spacing, remLength, it);
                        // A result of three characters or fewer is only the ellipsis. Dropping the
                        // builder's last character removes the space that followed the previous
                        // word.
                        if (truncated.Length <= 3 && pBuilder.Length > 0)
                        {
                            // We've got nothing for the last line word so have to remove space character
                            pBuilder.Length--;
                        }
                        pBuilder.Append(truncated);
                        break;
                    }
                    else
                    {
                        CurrentLine++;
                        pBuilder.Append('\n');
                        // The new line already holds this word, so its width and a space are
                        // charged up front.
                        remLength = pMaximumLineWidth - len - spaceLength;
                    }
                }
                else
                {
                    remLength -= (len + spaceLength);
                }
                pBuilder.Append(it).Append(" ");
            }
        }

        /// <summary>
        /// Removes one character at a time from the end until the text plus "..." fits within
        /// pWidth. If nothing fits, the result is just "...". Widths here are unscaled font units.
        /// </summary>
        public static string Truncate(tk2dFontData pFont, float pSpacing, float pWidth, string pText)
        {
            float widthOfDotDotDot = GetStringLength(pFont, pSpacing, "...");
            string mutatedString = pText;

            while (mutatedString.Length > 0 && GetStringLength(pFont, pSpacing, mutatedString) > pWidth - widthOfDotDotDot)
            {
                mutatedString = mutatedString.Substring(0, mutatedString.Length - 1);
            }

            return mutatedString + "...";
        }

        public static float GetStringLength(tk2dTextMesh pTextMesh)
        {
            return GetStringLength(pTextMesh.font, pTextMesh.Spacing, pTextMesh.text) * pTextMesh.scale.x;
        }

        public static float GetStringLength(tk2dTextMesh pTextMesh, string pText)
        {
            return GetStringLength(pTextMesh.font, pTextMesh.Spacing, pText) * pTextMesh.scale.x;
        }

        /// <summary>
        /// Characters the font lacks are skipped: either not in the dictionary, or beyond the chars
        /// array. Each found character adds its advance plus spacing, and kerning with the next
        /// character follows. For example, "AB" with advances of 10, spacing 1 and a kerning of −2
        /// measures 20.
        /// </summary>
        private static float GetStringLength(tk2dFontData pFont, float pSpacing, string pText)
        {
            float width = 0;
            for (int i = 0; i < pText.Length; ++i)
            {
                int idx = (int)pText[i];
                tk2dFontChar curChar;
                if (pFont.useDictionary)
                {
                    if (!pFont.charDict.TryGetValue(idx, out curChar))
                    {
                        continue;
                    }
                }
                else
                {
                    if (idx >= pFont.chars.Length)
                    {
                        continue;
                    }
                    curChar = pFont.chars[idx];
                }
                width += curChar.advance + pSpacing;
                if (i < pText.Length - 1)
                {
                    width += pFont.GetKerning(idx, (int)pText[i + 1]);
                }
            }

            return width;
        }

        /// <summary>
        /// Adds a new tk2dSpriteAnimation component to the target object and fills it with
        /// independent copies of every clip. Editing the copy does not touch the source clips
        /// array.
        /// </summary>
        public static tk2dSpriteAnimation Clone(this tk2dSpriteAnimation pAnimation, GameObject pOntoObject)
        {
            if (pAnimation == null)
            {
                throw new ArgumentNullException("pAnimation");
            }

            if (pOntoObject == null)
            {
                throw new ArgumentNullException("pOntoObject");
            }

            var component = pOntoObject.AddComponent<tk2dSpriteAnimation>();

            component.clips = new tk2dSpriteAnimationClip[pAnimation.clips.Length];
            for (int n = 0; n < component.clips.Length; ++n)
            {
                component.clips[n] = pAnimation.clips[n].Clone();
            }

            return component;
        }

        /// <summary>
        /// Copies only name, fps, loopStart, wrapMode and the frames. Each frame is a new object
        /// filled through CopyFrom.
        /// </summary>
        public static tk2dSpriteAnimationClip Clone(this tk2dSpriteAnimationClip pClip)
        {
            if (pClip == null)
            {
                throw new ArgumentNullException("pClip");
            }


            var clip = new tk2dSpriteAnimationClip()
            {
                name = pClip.name,
                fps = pClip.fps,
                loopStart = pClip.loopStart,
                wrapMode = pClip.wrapMode
            };

            clip.frames = new tk2dSpriteAnimationFrame[pClip.frames.Length];
            for (int n = 0; n < clip.frames.Length; ++n)
            {
                clip.frames[n] = new tk2dSpriteAnimationFrame();
                clip.frames[n].CopyFrom(pClip.frames[n]);
            }

            return clip;
        }

        /// <summary>
        /// Builds this font's cache on first use. After that, pairs whose codes both fit in 16 bits
        /// are one dictionary lookup, and a pair with no entry gives zero.
        /// </summary>
        public static float GetKerning(this tk2dFontData pData, int c1, int c2)
        {
            if (_fastKernPairs == null || !_fastKernPairs.ContainsKey(pData))
            {
                SetupKerning(pData);
            }

            // A numeric bitshift is faster than the bitwise ors
            if ((c1 & 0xffff) == c1 && (c2 & 0xffff) == c2)
            {
                float ret = 0.0f;
                _fastKernPairs[pData].TryGetValue(c1 | (c2 << 16), out ret);

                return ret;
            }

            // Codes outside the 16-bit range are not in the cache, so they fall back to a linear
            // scan of the font's kerning table.
            for (int i = 0; i < pData.kerning.Length; ++i)
            {
                if (pData.kerning[i].c0 == c1 && pData.kerning[i].c1 == c2)
                {
                    return pData.kerning[i].amount;
                }

            }

            return 0.0f;
        }

        private static void SetupKerning(tk2dFontData pData)
        {
            if (_fastKernPairs == null)
            {
                _fastKernPairs = new Dictionary<tk2dFontData, Dictionary<int, float>>();
            }

            // Replaces any earlier cache for this font. Because Dictionary.Add is used, two table
            // entries with the same character pair raise an ArgumentException here.
            _fastKernPairs[pData] = new Dictionary<int, float>();

            for (int i = 0; i < pData.kerning.Length; ++i)
            {

                if ((pData.kerning[i].c0 & 0xffff) == pData.kerning[i].c0 && (pData.kerning[i].c1 & 0xffff) == pData.kerning[i].c1)
                {
                    _fastKernPairs[pData].Add(pData.kerning[i].c0 | (pData.kerning[i].c1 << 16), pData.kerning[i].amount);
                }
            }
        }

    }
}
