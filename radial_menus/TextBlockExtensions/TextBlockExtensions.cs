using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace TextBlockExtensions
{
    public static class TextBlockExtensions
    {
        /// <summary>
        /// Reports whether the text no longer fits the block's rendered size, so the caller can
        /// offer the full text elsewhere.
        /// </summary>
        public static bool IsTextTrimmed(this TextBlock textBlock)
        {
            // A block that has not been laid out yet has zero height, and any text would look too
            // tall for it; treat it as not trimmed.
            if (textBlock.ActualHeight == 0.0)
            {
                return false;
            }
            // The measurement must use the block's own font and line height, or the comparison
            // against ActualHeight and ActualWidth is meaningless.
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            var formattedText = new FormattedText(textBlock.Text,
                                                    System.Threading.Thread.CurrentThread.CurrentCulture,
                                                    textBlock.FlowDirection,
                                                    typeface,
                                                    textBlock.FontSize,
                                                    textBlock.Foreground);
            formattedText.LineHeight = textBlock.LineHeight;
            formattedText.MaxTextWidth = textBlock.ActualWidth;
            // When the maximum text width of the FormattedText instance is set to the actual
            // width of the textBlock, if the textBlock is being trimmed to fit then the formatted
            // text will report a larger height than the textBlock. Should work whether the
            // textBlock is single or multi-line.
            // The width check detects when a single line of text has been trimmed horizontally.

            return formattedText.Height > textBlock.ActualHeight || formattedText.MinWidth > formattedText.MaxTextWidth;
        }
    }
}
