namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// The mass spectrometry raw data of an injection.
    /// </summary>
    public interface IMsRawItem : IDataItem
    {
        IMsRawMetadata Metadata { get; }
        IMsFileHeader FileHeader { get; }
        Task<string> RetrieveFilePathAsync();
        void WriteBinaryDataTo(BinaryWriter writer);
    }
}
