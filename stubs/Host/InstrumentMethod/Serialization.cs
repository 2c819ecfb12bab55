// Stand-in for the host's data serialization (Dionex.Common.Serialization): writes objects that can
// write themselves, and plain values, as XML elements of one document.
namespace Dionex.Common.Serialization
{
    using System;
    using System.Globalization;
    using System.Xml;

    public class CmSerializationException : Exception
    {
        public CmSerializationException(string message) : base(message) { }
    }

    /// <summary>An object that the writer can serialize: it writes its members into its element.</summary>
    public interface ICmDataSerializable
    {
        void WriteData(CmDataTarget target);
    }

    public class CmDataWriter
    {
        public CmDataWriter()
        {
            XmlDocument = new XmlDocument();
            Target = new CmDataTarget(XmlDocument);
        }

        public XmlDocument XmlDocument { get; private set; }
        public CmDataTarget Target { get; private set; }
    }

    public class CmDataTarget
    {
        private readonly XmlNode m_Node;

        internal CmDataTarget(XmlNode node) { m_Node = node; }

        public void WriteObject(string name, object value)
        {
            var serializable = value as ICmDataSerializable;
            if (value != null && serializable == null && !(value is string || value is Uri || value is Guid || value.GetType().IsPrimitive || value is DateTime))
            {
                throw new CmSerializationException("Objects of type " + value.GetType().FullName + " cannot be serialized.");
            }
            if (m_Node is XmlDocument && ((XmlDocument)m_Node).DocumentElement != null)
            {
                throw new CmSerializationException("The document already holds an object.");
            }
            var document = m_Node as XmlDocument ?? m_Node.OwnerDocument;
            var element = document.CreateElement(XmlConvert.EncodeLocalName(name));
            m_Node.AppendChild(element);
            if (value == null)
            {
                element.SetAttribute("Null", "true");
            }
            else if (serializable != null)
            {
                element.SetAttribute("Type", value.GetType().Name);
                serializable.WriteData(new CmDataTarget(element));
            }
            else
            {
                element.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
