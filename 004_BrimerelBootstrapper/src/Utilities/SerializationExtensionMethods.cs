namespace Brimerel.Bootstrapper.Utilities
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// Defines extension methods for serialization and deserialization.
    /// </summary>
    internal static class SerializationExtensionMethods
    {
        /// <summary>
        /// Serialize the instance to string.
        /// </summary>
        /// <typeparam name="T">Type of the instance.</typeparam>
        /// <param name="toSerialize">This instance.</param>
        /// <returns>Returns a string with all properties.</returns>
        internal static string SerializeToString<T>(this T toSerialize)
        {
            using (var sw = new StringWriter())
            {
                using (var writer = new XmlTextWriter(sw))
                {
                    // Uses the runtime type, not T, so a derived instance is written under its own
                    // contract. A null instance throws here.
                    var type = toSerialize.GetType();
                    var ser = new DataContractSerializer(type);
                    ser.WriteObject(writer, toSerialize);

                    return sw.ToString();
                }
            }
        }

        /// <summary>
        /// Deserialize the given string to the passed instance <code>T</code>.
        /// </summary>
        /// <typeparam name="T">TYpe of the instance.</typeparam>
        /// <param name="toDeserialize">String to be deserialized..</param>
        /// <returns>Returns the a instance of the given type containing all properties based on the string properties.</returns>
        internal static T DeserializeFromString<T>(this string toDeserialize)
        {
            using (var sr = new StringReader(toDeserialize))
            {
                using (var reader = new XmlTextReader(sr))
                {
                    // DTDs are refused and no resolver is set, so the input can neither pull in
                    // external entities nor expand declared ones.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;

                    // Reads with the contract of T, while SerializeToString writes with the
                    // runtime type. Round trips therefore work when the XML was written for T
                    // itself.
                    var ser = new DataContractSerializer(typeof(T));

                    return (T)ser.ReadObject(reader);
                }
            }
        }
    }
}
