// Stand-in for the host data layer's instrument method (Dionex.Chromeleon.Data.IInstrumentMethod,
// InstrumentMethod): an item of the data vault stand-in (stubs/Host/Data) that holds a method of the
// instrument-method model with its title and instrument, and writes itself for the data serialization.
namespace Dionex.Chromeleon.Data
{
    using System;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Common.Serialization;

    public interface IInstrumentMethod : IDataItem
    {
        IMethod Method { get; }
        string Title { get; set; }
        string Instrument { get; set; }
        string Server { get; set; }
        Uri InstrumentUri { get; set; }
        /// <summary>A method of the older program generation: it has no script here.</summary>
        bool IsCm6Method { get; }
    }

    public class InstrumentMethod : DataItem, IInstrumentMethod, ICmDataSerializable
    {
        private string m_Title, m_Instrument, m_Server;
        private Uri m_InstrumentUri;

        /// <summary>A method for the instrument at <paramref name="instrumentUri"/> (ci://server/instrument).</summary>
        public InstrumentMethod(string name, string title, Uri instrumentUri, IMethod method) : base(name)
        {
            if (method == null) throw new ArgumentNullException("method");
            m_Title = title;
            m_InstrumentUri = instrumentUri;
            m_Server = instrumentUri == null ? null : instrumentUri.Host;
            m_Instrument = instrumentUri == null ? null : instrumentUri.AbsolutePath.Trim('/');
            Method = method;
        }

        public IMethod Method { get; private set; }
        public bool IsCm6Method { get { return false; } }
        public string Title { get { return m_Title; } set { Change(() => m_Title = value); } }
        public string Instrument { get { return m_Instrument; } set { Change(() => m_Instrument = value); } }
        public string Server { get { return m_Server; } set { Change(() => m_Server = value); } }
        public Uri InstrumentUri { get { return m_InstrumentUri; } set { Change(() => m_InstrumentUri = value); } }

        /// <summary>A copy gets its own method tree, read back from the method's text form.</summary>
        protected override void CopyState(DataItem original)
        {
            var method = ((InstrumentMethod)original).Method;
            Method = MethodFactory.ReadMethod(MethodFactory.WriteMethod(method), method.SymbolTable);
        }

        public void WriteData(CmDataTarget target)
        {
            target.WriteObject("Name", Name);
            target.WriteObject("Title", Title);
            target.WriteObject("Server", Server);
            target.WriteObject("Instrument", Instrument);
            target.WriteObject("InstrumentUri", InstrumentUri);
            target.WriteObject("Method", MethodFactory.WriteMethod(Method));
        }
    }
}
