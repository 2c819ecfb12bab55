// Example of the SDK: opens the scope, checks values against a numeric type and converts between units.
using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class Program
    {
        private static int Main()
        {
            using (new CmSdkScope())
            {
                Console.WriteLine("Scope open, host bin folder: " + CmSdkScope.GetChromeleonBinPath());
                try
                {
                    using (new CmSdkScope()) { }
                }
                catch (SdkException ex)
                {
                    Console.WriteLine("Second scope refused: " + ex.Message);
                }

                var flow = CmSdk.GetTypeFactory().CreateNumericType(2, "ml/min", 1.0, 0.05, 10.0);
                Console.WriteLine("Type: digits {0}, unit {1}, range {2} .. {3}", flow.Digits, flow.Unit, flow.Range.Minimum, flow.Range.Maximum);
                foreach (var value in new double?[] { 1.5, 12.0, 1.234, null })
                {
                    var result = flow.Validate(value);
                    Console.WriteLine("  {0,-6} -> {1} {2}", value.HasValue ? value.ToString() : "null", result.Success ? "valid" : result.Error.ToString(), result.ErrorMessage);
                }

                var converter = CmSdk.GetUnitConverter();
                Convert(converter, "ml/min", "µl/min", 1.5);
                Convert(converter, "°C", "°F", 40.0);
                Convert(converter, "bar", "psi", 100.0);
                Convert(converter, "bar", "ml", 1.0);
                double result2;
                if (converter.TryConvert(Unit.Hour, Unit.Second, 1.5, out result2))
                {
                    Console.WriteLine("  1.5 Hour = {0} Second", result2);
                }

                InstrumentsExample.Run();
            }
            Console.WriteLine("Scope closed");
            return 0;
        }

        private static void Convert(IUnitConverter converter, string from, string to, double value)
        {
            double result;
            Console.WriteLine(converter.TryConvert(from, to, value, out result)
                ? string.Format("  {0} {1} = {2} {3}", value, from, result, to)
                : string.Format("  {0} cannot be converted to {1}", from, to));
        }
    }
}
