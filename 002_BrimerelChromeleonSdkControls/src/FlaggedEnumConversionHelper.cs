/*
 * Translates a flags value from one enum type into another. It tests each declared member of the
 * source enum against the input and ORs together the converted counterparts of the members that
 * match, returning the result as an int for the caller to cast.
 */
using System;
using System.Globalization;

namespace Brimerel.Chromeleon.SdkControls
{
  internal static class FlaggedEnumConversionHelper
  {
    public static int ConvertFlags<TIn, TOut>(TIn inFlags, Func<TIn, TOut> converter)
      where TIn : struct, IConvertible
      where TOut : struct, IConvertible
    {
      if (!typeof(TIn).IsEnum)
      {
        throw new ArgumentException("TIn is not an enum");
      }

      if (!typeof(TOut).IsEnum)
      {
        throw new ArgumentException("TOut is not an enum");
      }

      int convertedFlags = 0;
      foreach (TIn value in Enum.GetValues(typeof(TIn)))
      {
        int iOrdValue = value.ToInt32(NumberFormatInfo.InvariantInfo);
        int iOrdOrg = inFlags.ToInt32(NumberFormatInfo.InvariantInfo);

        // A member matches only when every one of its bits is set in inFlags, so a zero-valued
        // member always matches and adds converter(value) to the result.
        if ((iOrdValue & iOrdOrg) == iOrdValue)
        {
          convertedFlags |= converter(value).ToInt32(NumberFormatInfo.InvariantInfo);
        }
      }
      return convertedFlags;
    }
  }
}
