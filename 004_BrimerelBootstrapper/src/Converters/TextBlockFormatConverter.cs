using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;


namespace Brimerel.Bootstrapper.Converters
{
    /// <summary>
    /// Attached property. Setting Value on a TextBlock rebuilds its Inlines from localizable markup
    /// text.
    /// </summary>
    public static class TextBlockFormatConverter
    {
        #region Properties
        /// <summary>
        /// The callback fires only on change, so the empty default alone never formats anything.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value", typeof(string), typeof(TextBlockFormatConverter), new UIPropertyMetadata(string.Empty, FormattedTextChanged));
        #endregion


        #region Internals
        public static string GetValue(DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(ValueProperty) as string;
        }


        public static void SetValue(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(ValueProperty, value);
        }
        #endregion


        #region Helpers
        private static void FormattedTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            try
            {
                // Targets that are not a TextBlock are ignored.
                FormatText(dependencyObject as TextBlock, eventArgs.NewValue as string);
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Failed to format text", exception);
            }
        }

        private static void FormatText(TextBlock textBlock, string value)
        {
            if (textBlock == null)
            {
                return;
            }

            try
            {
                // Cleared first, so old content never remains. An empty value leaves the block
                // blank.
                textBlock.Inlines.Clear();

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Substitute new lines with XAML code. Note: We use the SaveString XAML method in Util_Support.wxs to obtain localizable markup.
                // Text elements may contain an amprrsand character, which needs to be wrapped in an CDATA element. However, the string received here already
                // unwrapped them. When we rewrap, internal line endings are changed. (Actually only newline characters are replaced, carriage return has to be removed.)
                string entitySubstitutedText = value.Replace("&", "&amp;").Replace("\r", string.Empty).Replace("\n", "<LineBreak/>");
                // Example: "A & B\r\nC" becomes "A &amp; B<LineBreak/>C". Only "&" is escaped, so
                // any other markup in the value is parsed as XAML.
                var inline = XamlReader.Parse($"{XamlSpanPrefix}{entitySubstitutedText}{XamlSpanPostfix}") as Inline;

                // A parse result that is not an Inline is dropped.
                if (inline != null)
                {
                    textBlock.Inlines.Add(inline);
                }
            }
            catch (Exception exception)
            {
                textBlock.Text = value; // otherwise we don't see text at all

                ChromeleonBa.Logger.LogError($"Failed to inline text: {exception.Message}");
            }
        }
        #endregion


        #region Constants
        /// <summary>
        /// The WPF namespace lets LineBreak and other tags resolve. xml:space='preserve' keeps runs
        /// of spaces.
        /// </summary>
        private const string XamlSpanPrefix = @"<Span xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xml:space='preserve'>";
        private const string XamlSpanPostfix = @"</Span>";
        #endregion
    }
}
