// Stand-in for the host's method data blocks (Dionex.Chromeleon.InstrumentMethod.Implementation) and the
// device plug-in host that makes them (Dionex.Chromeleon.InstrumentMethodEditor.DDK): plug-in data
// kept per device of the method's instrument, as bytes and in a formatted (XML) form.
namespace Dionex.Chromeleon.InstrumentMethod.Implementation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;

    internal sealed class MethodDataCollection : IMethodDataCollection
    {
        private readonly List<IMethodDataBlock> m_Blocks = new List<IMethodDataBlock>();

        public void SetData(IMethodDataBlock block)
        {
            if (block == null) throw new ArgumentNullException("block");
            var index = m_Blocks.FindIndex(other => other.ID == block.ID);
            if (index >= 0) m_Blocks[index] = block;
            else m_Blocks.Add(block);
        }

        public bool RemoveData(IMethodDataBlock block)
        {
            return m_Blocks.Remove(block);
        }

        public IEnumerator<IMethodDataBlock> GetEnumerator() { return m_Blocks.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A block of a device plug-in of the current kind.</summary>
    public sealed class PlugInDataBlock : IPlugInDataBlock
    {
        public PlugInDataBlock(DataBlockId id, byte[] data)
        {
            DataBlockId = id;
            BinaryData = data;
        }

        public DataBlockId DataBlockId { get; private set; }
        public byte[] BinaryData { get; internal set; }
        public string ID { get { return "PlugIn:" + DataBlockId; } }
        public string TypeLongDisplayName { get { return DataBlockId.DriverId + " " + DataBlockId.DataTypeId + " data"; } }
        public string TypeShortDisplayName { get { return DataBlockId.DataTypeId; } }
        public string FormattedXmlData { get { return FormattedBlock.Format(DataBlockId.DriverId, DataBlockId.DataTypeId, BinaryData); } }
    }

    /// <summary>A block of an older device plug-in: bytes under "driver.item".</summary>
    public sealed class BinaryDataBlock : IPlugInBinaryDataBlock
    {
        public BinaryDataBlock(string id, byte[] data)
        {
            ID = id;
            Data = data;
        }

        public string ID { get; private set; }
        public byte[] Data { get; set; }
    }

    /// <summary>The formatted text of an older plug-in's binary block, stored beside it.</summary>
    public sealed class FormattablePlugInDataBlock : IFormattablePlugInDataBlock
    {
        public FormattablePlugInDataBlock(string binaryBlockId, string formattedXmlData)
        {
            BinaryBlockID = binaryBlockId;
            FormattedXmlData = formattedXmlData;
        }

        public string BinaryBlockID { get; private set; }
        public string ID { get { return BinaryBlockID + ".Formatted"; } }
        public string TypeLongDisplayName { get { return BinaryBlockID + " data"; } }
        public string TypeShortDisplayName { get { return BinaryBlockID.Substring(BinaryBlockID.IndexOf('.') + 1); } }
        public string FormattedXmlData { get; private set; }
    }

    internal static class FormattedBlock
    {
        /// <summary>The data as a plug-in shows it: its size, its bytes, and its text where the bytes are text.</summary>
        public static string Format(string driverId, string dataTypeId, byte[] data)
        {
            var element = new XElement("PlugInData", new XAttribute("Driver", driverId), new XAttribute("DataType", dataTypeId),
                new XAttribute("Length", data.Length), new XElement("Bytes", BitConverter.ToString(data)));
            var text = Encoding.UTF8.GetString(data);
            if (text.All(c => !char.IsControl(c) || char.IsWhiteSpace(c)) && !text.Contains('\uFFFD'))
            {
                element.Add(new XElement("Text", text));
            }
            return element.ToString(SaveOptions.DisableFormatting);
        }
    }
}

namespace Dionex.Chromeleon.InstrumentMethodEditor.DDK
{
    using System;
    using System.Linq;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;

    /// <summary>The plug-in of a driver could not be reached or loaded.</summary>
    public class DDKHostException : Exception
    {
        public DDKHostException(string message) : base(message) { }
    }

    public static class BinaryPlugInDataBlockHelper
    {
        /// <summary>The driver part of "driver.item"; null when the id has no driver part.</summary>
        public static string GetBinaryDataBlockDriverId(string dataBlockId)
        {
            var dot = dataBlockId == null ? -1 : dataBlockId.IndexOf('.');
            return dot > 0 ? dataBlockId.Substring(0, dot) : null;
        }

        public static IFormattablePlugInDataBlock FindLegacyFormattableDataBlock(IMethodDataCollection methodData, string binaryDataBlockId)
        {
            return methodData.OfType<IFormattablePlugInDataBlock>().FirstOrDefault(block => block.BinaryBlockID == binaryDataBlockId);
        }
    }

    /// <summary>Makes and updates plug-in data blocks; the plug-in of a driver is there when the instrument has the device.</summary>
    public class MethodDataBlockHandler
    {
        public IMethodDataBlock[] CreateNewPlugInDataBlocks(IMethod method, DataBlockId id, byte[] data)
        {
            CheckPlugIn(method, id);
            return new IMethodDataBlock[] { new PlugInDataBlock(id, data) };
        }

        public void UpdateCombinedDataBlock(IMethod method, IPlugInDataBlock block, byte[] data)
        {
            CheckPlugIn(method, block.DataBlockId);
            ((PlugInDataBlock)block).BinaryData = data;
        }

        public IFormattablePlugInDataBlock CreateLegacyFormattableDataBlock(IMethod method, DataBlockId id, byte[] data)
        {
            CheckPlugIn(method, id);
            return new FormattablePlugInDataBlock(id.DriverId + "." + id.DataTypeId, FormattedBlock.Format(id.DriverId, id.DataTypeId, data));
        }

        private static void CheckPlugIn(IMethod method, DataBlockId id)
        {
            if (method.SymbolTable.Child(id.DriverId) == null)
            {
                throw new DDKHostException("No plug-in for the driver '" + id.DriverId + "': the instrument has no such device.");
            }
            if (!string.IsNullOrEmpty(id.SymbolName) && method.SymbolTable.Child(id.SymbolName) == null)
            {
                throw new DDKHostException("The plug-in of '" + id.DriverId + "' knows no symbol '" + id.SymbolName + "'.");
            }
        }
    }
}
