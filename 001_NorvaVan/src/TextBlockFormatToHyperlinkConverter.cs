/*
 * Fills a TextBlock with mixed text and hyperlinks for a multi-binding. values[0] is the target
 * TextBlock, values[1] is a format string with numbered placeholders such as "~0~", and each later
 * value replaces one placeholder in order. FormatParser splits the format string into text and
 * placeholder elements. Convert then swaps placeholder values for the bound objects and rebuilds
 * the TextBlock's Inlines, adding Hyperlinks as they are and everything else as Runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace NorvaVan
{
    public class TextBlockFormatToHyperlinkConverter : IMultiValueConverter
    {
        private class FormatElement
        {
            public object Value { get; set; }

            public FormatElement(object value)
            {
                Value = value;
            }
        }

        private class HyperLinkFormatElement : FormatElement
        {
            public HyperLinkFormatElement(object value)
                : base(value)
            {
            }
        }

        private static class FormatParser
        {
            public static List<FormatElement> getFormatList(string input)
            {
                string pattern = @"(~[0-9]+~)";
                List<FormatElement> formatList = new List<FormatElement>();
                // The pattern is a capture group, so Regex.Split keeps each matched placeholder in
                // the results: "Click ~0~ now" splits into "Click ", "~0~" and " now". A
                // placeholder at either end also adds an empty string, which becomes an empty Run.
                String[] results = Regex.Split(input, pattern);
                foreach (string subString in results)
                {
                    if (Regex.IsMatch(subString, pattern))
                    {
                        formatList.Add(new HyperLinkFormatElement(subString));
                    }
                    else
                    {
                        formatList.Add(new FormatElement(subString));
                    }
                }

                return formatList;
            }
        }

        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than three values, or the wrong types in the first two slots, gives null and
            // leaves the TextBlock untouched.
            if (values.Length >= 3 && values[0] is TextBlock && values[1] is string)
            {
                TextBlock sourceTextBlock = values[0] as TextBlock;

                string sourceText = values[1] as string;

                List<FormatElement> elementsList = FormatParser.getFormatList(sourceText);

                int hyperLinkIndex = 0;
                // values[2] pairs with "~0~", values[3] with "~1~", and so on. Only the first
                // element with that exact text is replaced, so a repeated "~0~" or a form like
                // "~00~" stays as literal text. An extra value with no matching placeholder is
                // skipped.
                for (int i = 2; i < values.Length; i++)
                {
                    FormatElement element = elementsList.FirstOrDefault(
                        formatElement => String.Equals(
                                                formatElement.Value as string,
                                                "~" + hyperLinkIndex + "~"));
                    if (element != null)
                    {
                        element.Value = values[i];
                    }
                    hyperLinkIndex++;
                }

                // Clearing first makes each conversion replace the previous inlines rather than
                // append to them.
                sourceTextBlock.Inlines.Clear();
                foreach (FormatElement element in elementsList)
                {
                    if (element.Value is Hyperlink)
                    {
                        sourceTextBlock.Inlines.Add((Hyperlink)element.Value);
                    }
                    else
                    {
                        // A value that is not a Hyperlink carries text into the Run only if it is
                        // a string.
                        sourceTextBlock.Inlines.Add(new Run(element.Value as string));
                    }
                }

                // The same TextBlock that was just rebuilt is handed back as the binding result.
                return sourceTextBlock;
            }

            return null;
        }

        /// <summary>
        /// The converter works one way only: converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
