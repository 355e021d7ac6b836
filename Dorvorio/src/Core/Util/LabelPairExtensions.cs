/*
 * Counts and aligns nested label rows. NormalizeCommas gathers every non-empty content row, at any
 * depth of groups, into a shared static list and finds the largest decimal count among them. It
 * then pads shorter values with zeros placed after a zero-alpha tag so that columns of numbers
 * line up. Rows are replaced inside the caller's arrays, including the arrays held by groups.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Core.Util
{
    public static class LabelPairExtensions
    {
        /// <summary>
        /// Scratch list reused by every NormalizeCommas call and cleared at the start of each run.
        /// </summary>
        private static readonly List<LabelContentPair> _contentCache = new();

        private const string AlphaHtml = "<alpha=#00>";

        /// <summary>
        /// Groups add the count of their own rows but are not counted themselves. Separators and
        /// other rows count one each, so [a, group[b, c], separator] gives 4.
        /// </summary>
        public static int GetRowCount(this ILabelPair[] labelRows)
        {
            var count = 0;

            void CountRows(ILabelPair[] rows)
            {
                foreach (var row in rows)
                {
                    switch (row)
                    {
                        case LabelGroup group:
                            CountRows(group.Items);
                            break;
                        default:
                            count++;
                            break;
                    }
                }
            }

            CountRows(labelRows);
            return count;
        }

        public static void NormalizeCommas(ILabelPair[] labelRows)
        {
            void TryAdd(ILabelPair[] rows)
            {
                foreach (var row in rows)
                {
                    if (row is LabelContentPair contentPair && !IgnoreContentPair(contentPair))
                    {
                        _contentCache.Add(contentPair);
                    }

                    if (row is LabelGroup group)
                    {
                        TryAdd(group.Items);
                    }
                }
            }

            // Rows whose content IsNullOrEmpty reports as empty are skipped both when measuring
            // and when padding.
            bool IgnoreContentPair(LabelContentPair contentPair) => contentPair.Content.IsNullOrEmpty();

            // Caches all LabelContentPair rows at any nested level.
            _contentCache.Clear();
            TryAdd(labelRows);

            var maxDecimals = 0;

            void TryFormat(ILabelPair[] rows)
            {
                for (var i = 0; i < rows.Length; i++)
                {
                    var row = rows[i];
                    if (row is LabelContentPair contentPair)
                    {
                        if (!IgnoreContentPair(contentPair))
                        {
                            var contentString = contentPair.Content;

                            // Remove alpha HTML tag before counting decimals.
                            if (contentString.Contains(AlphaHtml))
                            {
                                contentString = contentString.Substring(0, contentString.IndexOf(AlphaHtml, StringComparison.Ordinal));
                            }

                            var numberOfDecimals = contentString.GetNumberOfDecimals();
                            var diff = maxDecimals - numberOfDecimals;

                            // A value without decimals needs one extra padding character to stand
                            // in for the separator. With a maximum of 2, a row reported with 0
                            // decimals gets three zeros and a row with 1 decimal gets one.
                            if (numberOfDecimals == 0)
                            {
                                diff++;
                            }

                            if (diff != 0)
                            {
                                var newContentString = contentString + AlphaHtml;
                                for (var j = 0; j < diff; j++)
                                {
                                    newContentString += "0";
                                }

                                // Builds a new pair that keeps the original LabelElement and
                                // stores it back into the same array slot.
                                rows[i] = new LabelContentPair(contentPair.LabelElement, newContentString);
                            }
                        }
                    }
                    else if (row is LabelGroup labelGroup)
                    {
                        TryFormat(labelGroup.Items);
                    }
                }
            }


            // Every cached row is measured before TryFormat rewrites any of them, so all padding
            // targets one maximum for the whole tree.
            foreach (var contentPair in _contentCache)
            {
                var numberOfDecimals = contentPair.Content.GetNumberOfDecimals();
                if (numberOfDecimals > maxDecimals)
                {
                    maxDecimals = numberOfDecimals;
                }
            }

            // When no row has decimals, nothing is padded and every row stays unchanged.
            if (maxDecimals == 0) return;

            TryFormat(labelRows);
        }
    }
}
