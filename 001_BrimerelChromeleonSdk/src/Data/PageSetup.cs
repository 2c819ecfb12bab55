/*
 * Exposes the six header and footer slots of a report sheet's page setup as plain text. Each
 * stored slot value holds both a font and text. Each getter parses the slot with
 * HeaderFooterParser.ReadFontAndText and returns only the text. Each setter parses the current
 * value first so it can keep the existing font. It writes back FormatFrom(newText, oldFont), sets
 * IsModified on the sheet and calls ForceChanged on the parent data item. For example, setting
 * LeftHeader to "Page" keeps whatever font LeftHeader already had and replaces only its text.
 */
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces;
using System.Drawing;
using Dionex.Common.Controls;
using Dionex.Chromeleon.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class PageSetup : AdapterItem<ISheetDescription>, IPageSetup
    {
        public PageSetup(ISheetDescription adaptee) : base(adaptee)
        {
        }

        public string CenterFooter
        {
            get
            {
                // The parsed font is not used by the getter; only the text part is returned.
                Font font;
                string replaceString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.CenterFooter, out font, out replaceString);
                return replaceString;
            }
            set
            {
                Font font;
                string replacementString;
                // Only the font is used from this parse; the old text is thrown away and replaced
                // by value.
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.CenterFooter, out font, out replacementString);
                Adaptee.Renderer.PageSetup.CenterFooter = HeaderFooterParser.FormatFrom(value, font);
                // Marking the sheet modified and forcing a change on its owning data item records
                // the edit at both levels, so every setter here performs both steps after writing.
                Adaptee.IsModified = true;
                Adaptee.Parent.DataItem.ForceChanged();
            }
        }

        /// <summary>
        /// Same read-then-format pattern as CenterFooter, applied to the center header slot.
        /// </summary>
        public string CenterHeader
        {
            get
            {
                Font font;
                string replaceString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.CenterHeader, out font, out replaceString);
                return replaceString;
            }
            set
            {
                Font font;
                string replacementString;
                // The existing font of the center header is kept for the new text.
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.CenterHeader, out font, out replacementString);
                Adaptee.Renderer.PageSetup.CenterHeader = HeaderFooterParser.FormatFrom(value, font);
                Adaptee.IsModified = true;
                Adaptee.Parent.DataItem.ForceChanged();
            }
        }

        /// <summary>
        /// Same pattern for the left footer slot; the getter returns text only.
        /// </summary>
        public string LeftFooter
        {
            get
            {
                Font font;
                string replaceString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.LeftFooter, out font, out replaceString);
                return replaceString;
            }
            set
            {
                Font font;
                string replacementString;
                // The left footer's current font is read first so that FormatFrom reuses it.
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.LeftFooter, out font, out replacementString);
                Adaptee.Renderer.PageSetup.LeftFooter = HeaderFooterParser.FormatFrom(value, font);
                Adaptee.IsModified = true;
                Adaptee.Parent.DataItem.ForceChanged();
            }
        }

        /// <summary>
        /// Same pattern for the left header slot.
        /// </summary>
        public string LeftHeader
        {
            get
            {
                Font font;
                string replaceString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.LeftHeader, out font, out replaceString);
                return replaceString;
            }
            set
            {
                Font font;
                string replacementString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.LeftHeader, out font, out replacementString);
                // New text is stored with the left header's previous font, then the sheet and data
                // item are flagged as changed.
                Adaptee.Renderer.PageSetup.LeftHeader = HeaderFooterParser.FormatFrom(value, font);
                Adaptee.IsModified = true;
                Adaptee.Parent.DataItem.ForceChanged();
            }
        }

        /// <summary>
        /// Same pattern for the right footer slot.
        /// </summary>
        public string RightFooter
        {
            get
            {
                Font font;
                string replaceString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.RightFooter, out font, out replaceString);
                return replaceString;
            }
            set
            {
                Font font;
                string replacementString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.RightFooter, out font, out replacementString);
                // Keeps the right footer's font and replaces only its text.
                Adaptee.Renderer.PageSetup.RightFooter = HeaderFooterParser.FormatFrom(value, font);
                Adaptee.IsModified = true;
                Adaptee.Parent.DataItem.ForceChanged();
            }
        }

        /// <summary>
        /// Same pattern for the right header slot, the last of the six.
        /// </summary>
        public string RightHeader
        {
            get
            {
                Font font;
                string replaceString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.RightHeader, out font, out replaceString);
                return replaceString;
            }
            set
            {
                Font font;
                string replacementString;
                HeaderFooterParser.ReadFontAndText(Adaptee.Renderer.PageSetup.RightHeader, out font, out replacementString);
                // Keeps the right header's font; the two lines after it flag the sheet and its
                // data item as changed, as in the other setters.
                Adaptee.Renderer.PageSetup.RightHeader = HeaderFooterParser.FormatFrom(value, font);
                Adaptee.IsModified = true;
                Adaptee.Parent.DataItem.ForceChanged();
            }
        }
    }
}
