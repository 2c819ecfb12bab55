/*
 * Wraps a Chromeleon channel symbol so that SDK callers see SDK interfaces. Command and property
 * children are turned into adapters through the shared ClientSymbols lookup, plain flags are
 * passed straight through, and the evaluation type is translated between the two enum families.
 * Because Channel extends Device, the device-level handling of dynamic properties applies to
 * channels as well.
 */
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Sdk = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
	using Symbols = Dionex.Chromeleon.Common.Symbols.Interfaces;
	using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class Channel : Device, IChannel
	{
        public Channel(ClientSymbols symbols, Symbols.IChannel adaptee)
			: base(symbols, adaptee)
		{
		}

	    public ICommand AcquisitionOffCommand
	    {
            get
            {
                // Each read asks ClientSymbols for the adapter of the adaptee's current command,
                // so nothing is cached in this class.
                return Symbols.GetSymbolAdapter<ICommand>(ChannelAdaptee.AcquisitionOffCommand);
            }
	    }

        public ICommand AcquisitionOnCommand
        {
            get
            {
                return Symbols.GetSymbolAdapter<ICommand>(ChannelAdaptee.AcquisitionOnCommand);
            }
        }

        public IProperty SignalProperty
        {
            get
            {
                return Symbols.GetSymbolAdapter<IProperty>(ChannelAdaptee.SignalProperty);
            }
        }

        public Boolean Is3DChannel
        {
            get
            {
                return ChannelAdaptee.Is3DChannel;
            }
        }

        public Sdk.ChannelEvaluationType EvaluationType
        {
            get
            {
                return MapEvaluationType(ChannelAdaptee.EvaluationType);
            }
        }

        /// <summary>
        /// The as cast gives null rather than throwing if the adaptee is not a Chromeleon channel.
        /// </summary>
        Symbols.IChannel ChannelAdaptee
        {
            get { return Adaptee as Symbols.IChannel; }
        }

        /// <summary>
        /// Translates value by value. Any value without its own case falls to default and becomes
        /// Unknown instead of throwing.
        /// </summary>
        Sdk.ChannelEvaluationType MapEvaluationType(Symbols.ChannelEvaluationType cmEvaluationType)
        {
            switch (cmEvaluationType)
            {
                case CmSymbols.ChannelEvaluationType.Unknown:
                    return Sdk.ChannelEvaluationType.Unknown;

                case CmSymbols.ChannelEvaluationType.Evaluation:
                    return Sdk.ChannelEvaluationType.Evaluation;

                case CmSymbols.ChannelEvaluationType.Diagnostics:
                    return Sdk.ChannelEvaluationType.Diagnostics;

                default:
                    return Sdk.ChannelEvaluationType.Unknown;
            }
        }
	}
}
