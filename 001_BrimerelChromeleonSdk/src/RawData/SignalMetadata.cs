/*
 * Presents a signal's metadata through the SDK interface. Most properties read the signal's
 * Metadata block on each access, CreationVersion comes from the signal reader instead, the audit
 * level is converted through GetSdkWrapper, and the two axes are wrapped once and cached.
 */
using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Utilities;

#pragma warning disable 1591

namespace Brimerel.Chromeleon.Sdk.RawData
{
  /// <summary>
	/// Adapter class for interface Dionex.Chromeleon.Data.ISignal
	/// </summary>
	internal class SignalMetadata : AdapterItem<Dionex.Chromeleon.Data.ISignal >, ISignalMetadata
	{

		#region Private fields
		/// <summary>
		/// Built on the first read of SignalAxis or TimeAxis and reused afterwards, so later reads
		/// return the same Axis object around the axis seen at first access.
		/// </summary>
		private Axis m_SignalAxisAdapter;
		private Axis m_TimeAxisAdapter;
	
		#endregion
	
		#region Constructors

		/// <summary>
		/// Constructor to create an adapter for Dionex.Chromeleon.Data.ISignal interface
		/// </summary>
		/// <param name="adaptee">the interface to be wrapped</param>
		public SignalMetadata(Dionex.Chromeleon.Data.ISignal  adaptee)
		  : base(adaptee)
		{
		}

		#endregion

		#region Implement ISignalDataMetadata interface
		
		public string ChannelName => Adaptee.Metadata.ChannelName;

	  /// <summary>
	  /// Taken from the signal reader, not from the metadata block that supplies the other
	  /// properties.
	  /// </summary>
	  public Version CreationVersion => Adaptee.SignalReader.CreationVersion;


	  public int DataPointCount => Adaptee.Metadata.DataPointCount;

	  public string DetectorDevice => Adaptee.Metadata.DetectorDevice;

	  public string DriverId => Adaptee.Metadata.DriverId;
	  public bool IsContinuous => Adaptee.Metadata.IsContinuous;

	  public bool IsEvaluated => Adaptee.Metadata.IsEvaluated;

	  public bool IsFinished => Adaptee.Metadata.IsFinished;

	  public bool IsVirtualChannel => Adaptee.Metadata.IsVirtualChannel;

	  public bool IsOnlineExtract => Adaptee.Metadata.IsOnlineExtract;

	  public string Label => Adaptee.Metadata.Label;

	  /// <summary>
	  /// Converted to the SDK enumeration on each read.
	  /// </summary>
	  public AuditLevel Level => Adaptee.Metadata.Level.GetSdkWrapper();

	  public IAxis SignalAxis => m_SignalAxisAdapter ?? (m_SignalAxisAdapter = new Axis(Adaptee.Metadata.SignalAxis));

	  public double StepMax => Adaptee.Metadata.StepMax;

	  public double StepMin => Adaptee.Metadata.StepMin;

	  public IAxis TimeAxis => m_TimeAxisAdapter ?? (m_TimeAxisAdapter = new Axis(Adaptee.Metadata.TimeAxis));

	  public string User => Adaptee.Metadata.User;
	
		#endregion
	}
}
