/*
 * Turns a report section into the localized label for its classification. It reuses the identifier
 * from the base class, so the text always matches the icon converter.
 */
using System;
using System.Globalization;
using Brimerel.Bootstrapper.WpfHelper.StockIcons;

using Brimerel.Bootstrapper.Properties;


namespace Brimerel.Bootstrapper.Converters
{
    internal sealed class ReportSectionToReportNameSourceConverter : ReportSectionSourceConverterBase
    {
        #region Overrides
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                StockIconIdentifier? stockIdentifier = Convert(value);

                if (stockIdentifier == null)
                {
                    return null;
                }

                // The cases cover the three identifiers that the base Convert can return. Anything
                // else, and any logged exception, falls through to the null return below.
                switch (stockIdentifier)
                {
                case StockIconIdentifier.Error:
                    return Resources.ReportSectionError;

                case StockIconIdentifier.Info:
                    return Resources.ReportSectionInformation;

                case StockIconIdentifier.Warning:
                    return Resources.ReportSectionWarning;
                }
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting BaResult", exception);
            }

            return null;
        }
        #endregion
    }
}
