using System;
using System.Diagnostics.CodeAnalysis;
using chromPort = Dionex.Chromeleon.Instruments.Client;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
  /// <summary>
  /// The internally implemented <see cref="IAuditTrailMessage"/> adapter class.
  /// </summary>
  /// <seealso cref="Dionex.Chromeleon.Instruments.Client.IInstrumentLogItem" />
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IAuditTrailMessage"/>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Common.AdapterItem{T}"/>
  [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Implementation is synchronized, SuppressReason: OSMetric(12)")]
  internal class AuditTrailMessage : AdapterItem<chromPort.IInstrumentLogItem>, IAuditTrailMessage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AuditTrailMessage"/> class.
    /// </summary>
    /// <param name="adaptee">The adaptee.</param>
    public AuditTrailMessage(chromPort.IInstrumentLogItem adaptee)
      : base(adaptee)
    {
    }

    #region Implementation of IAuditTrailMessage

    /// <summary>
    /// Gets the name of the property that has been changed, if present.
    /// </summary>
    /// <value>
    /// The name of the property, if present, or <see cref="string.Empty"/>, if not.
    /// </value>
    public string PropertyName
    {
      // Always empty here, whatever the log item holds.
      get { return string.Empty; }
    }

    /// <summary>
    /// Gets the updated value of the property, if present.
    /// </summary>
    /// <value>
    /// The value of the property, if present, or <see cref="string.Empty"/>, if not.
    /// </value>
    public string PropertyValue
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Gets the unit of the value of the property, if present.
    /// </summary>
    /// <value>
    /// The unit of the property, if present, or <see cref="string.Empty"/>, if not.
    /// </value>
    public string PropertyUnit
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Gets the end value of the gradient, if <see cref="IAuditTrailMessage.Category"/> is <see cref="AuditTrailMessageCategory.FlowProgram"/>.
    /// </summary>
    /// <value>
    /// The end value of the gradient, if available, or <see cref="string.Empty"/>, if not.
    /// </value>
    public string GradientEndValue
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Gets the duration of the gradient (in minutes), if <see cref="IAuditTrailMessage.Category"/> is <see cref="AuditTrailMessageCategory.FlowProgram"/>.
    /// </summary>
    /// <value>
    /// The duration of the gradient, if <see cref="IAuditTrailMessage.Category"/> is <see cref="AuditTrailMessageCategory.FlowProgram"/>, <see langword="null"/>, if not.
    /// </value>
    public Nullable<double> GradientDuration
    {
      // Always null, even when Category is FlowProgram.
      get { return null; }
    }

    /// <summary>
    /// Gets the DateTimeOffset of the occurrence.
    /// </summary>
    /// <value>
    /// The time.
    /// </value>
    public DateTimeOffset Time
    {
      get { return Adaptee.Time; }
    }

    /// <summary>
    /// Gets the retention time, relative to the start of the run, when this message has been logged.
    /// </summary>
    /// <value>
    /// The retention time.
    /// </value>
    public Nullable<double> RetentionTime
    {
      get { return Adaptee.RetentionTime; }
    }

    /// <summary>
    /// Gets the information level of the message.
    /// </summary>
    /// <value>
    /// The audit level.
    /// </value>
    public AuditLevel Level
    {
      // The adaptee's level is converted to the SDK value by GetSdkWrapper.
      get { return Adaptee.Level.GetSdkWrapper(); }
    }

    /// <summary>
    /// Gets the actual message text.
    /// </summary>
    /// <value>
    /// The message.
    /// </value>
    public string Message
    {
      get { return Adaptee.Message; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is overlapped with another message of similar type.
    /// </summary>
    /// <value>
    /// <see langword="true" /> if overlapet item; otherwise, <see langword="false" />.
    /// </value>
    public bool IsOverlapped
    {
      // Maps the adaptee's OverlappedItem flag directly.
      get { return Adaptee.OverlappedItem; }
    }

    /// <summary>
    /// Gets the category of the message.
    /// </summary>
    /// <value>
    /// The category.
    /// </value>
    public AuditTrailMessageCategory Category
    {
      // The adaptee's ItemType is converted to the SDK category by GetSdkWrapper.
      get { return Adaptee.ItemType.GetSdkWrapper(); }
    }

    /// <summary>
    /// Gets the name of the device that has created the message.
    /// </summary>
    /// <value>
    /// The device.
    /// </value>
    public string Device
    {
      get { return Adaptee.Device; }
    }

    /// <summary>
    /// Gets the message identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public string Id
    {
      // UpdateCache matches cached adapters to log items by this Id.
      get { return Adaptee.Id; }
    }

    #endregion
  }
}
