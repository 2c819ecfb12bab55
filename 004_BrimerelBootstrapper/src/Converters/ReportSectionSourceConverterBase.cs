/*
 * Shared base for converters that classify a report section as error, warning or information. The
 * protected Convert(object) reduces a ReportSectionViewModel to a stock icon identifier.
 * Subclasses turn that identifier into an image or a localized name, so both agree. Converting
 * back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Utilities;
using Brimerel.Bootstrapper.ViewModels.CustomControls;
using Brimerel.Bootstrapper.WpfHelper.StockIcons;


namespace Brimerel.Bootstrapper.Converters
{
    public abstract class ReportSectionSourceConverterBase : IValueConverter
    {
        #region Overrides
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        #endregion


        #region Internals
        /// <summary>
        /// Returns null for anything that is not a ReportSectionViewModel, and for any exception
        /// after logging it. Callers treat null as nothing to show.
        /// </summary>
        protected static StockIconIdentifier? Convert(object value)
        {
            try
            {
                ReportSectionViewModel reportSection = value as ReportSectionViewModel;

                if (reportSection == null)
                {
                    return null;
                }

                IBurnResult burnResult = reportSection.Result;

                // Cancel, skip and incomplete are checked first, so each of them maps to Warning
                // whatever IsSuccess says.
                if (burnResult.IsCanceledByUser || burnResult.IsSkipped || burnResult.IsIncomplete)
                {
                    return StockIconIdentifier.Warning; // Warning instead of cancel/skip - no assertion there was an issue, but "cancel"/"skip" is misleading.
                }
                else if (!burnResult.IsSuccess)
                {
                    return StockIconIdentifier.Error;
                }
                else
                {
                    // Only successful installation qualification sections are examined further,
                    // and their static error and warning counts decide. For example, 0 errors and
                    // 2 warnings gives Warning, while 0 and 0 gives Info.
                    if (reportSection is InstallationQualificationReportSectionViewModel)
                    {
                        return InstallationQualificationReportSectionViewModel.NumberOfErrors > 0 ? StockIconIdentifier.Error :
                            InstallationQualificationReportSectionViewModel.NumberOfWarnings > 0 ? StockIconIdentifier.Warning : StockIconIdentifier.Info;
                    }
                    else
                    {
                        return StockIconIdentifier.Info;
                    }
                }
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting BaResult", exception);

                return null;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
