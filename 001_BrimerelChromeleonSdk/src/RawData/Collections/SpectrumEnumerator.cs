/*
 * Forwards enumeration of raw spectra to an inner enumerator, converting each spectrum to its SDK
 * wrapper only when Current is read. MoveNext, Reset and Dispose go straight to the inner
 * enumerator, so its position rules and exceptions apply unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.RawData.Collections
{
  /// <summary>
	/// Decapsulates a SpectrumEnumerator
	/// </summary>
	internal class SpectrumEnumerator : IEnumerator<ISpectrum>
	{
    #region Private fields

    readonly IEnumerator<Dionex.Chromeleon.RawData.ISpectrum> m_Adaptee;

    #endregion

    public SpectrumEnumerator(IEnumerator<Dionex.Chromeleon.RawData.ISpectrum> adaptee)
    {
      m_Adaptee = adaptee;
    }


		#region IEnumerator<ISpectrum> Members

		public ISpectrum Current
		{
			// Wraps on every read, so reading Current twice at one position calls GetSdkWrapper
			// twice.
			get { return m_Adaptee.Current.GetSdkWrapper(); }
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			m_Adaptee.Dispose();
		}

		#endregion

		#region IEnumerator Members

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			return m_Adaptee.MoveNext();
		}

		public void Reset()
		{
			m_Adaptee.Reset();
		}

		#endregion
	}
}
