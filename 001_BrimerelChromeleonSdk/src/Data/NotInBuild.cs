using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Members of the data items whose own code needs a part of the SDK that a later issue brings into the build
	/// (raw data: RAW_DATA, issue 8; instrument methods: INSTRUMENT_METHODS, issue 9; reports and formulas: REPORTS,
	/// issue 10; instruments: INSTRUMENTS, issue 12). Until the part's symbol is defined in the project file, the
	/// member stands here and says which part it waits for; once it is defined, the item's own code is built and this
	/// file builds nothing of that part.
	/// </summary>
	internal static class NotInBuild
	{
		internal static NotSupportedException Part(int issue)
		{
			return new NotSupportedException(string.Format("This needs the part of the SDK that issue {0} brings into the build.", issue));
		}
	}

#if !INSTRUMENT_METHODS
	internal partial class Injection
	{
		public IInstrumentMethod InstrumentMethod { get { throw NotInBuild.Part(9); } }
	}
#endif

#if !INSTRUMENTS
	internal partial class Sequence
	{
		/// <summary>
		/// Without the instruments part no instrument can be found for the sequence, so its types stay unchanged
		/// (as the sequence's own code answers for an instrument it cannot find).
		/// </summary>
		public TypeUpdateResult UpdateInstrumentTypeDefinition(bool tryConnectInstrument)
		{
			return TypeUpdateResult.Unchanged;
		}
	}

	internal partial class DataVault
	{
		public IEnumerable<IWorkflow> GetWorkflows(IEnumerable<IInstrument> instruments) { throw NotInBuild.Part(12); }
	}

	internal partial class Workflow
	{
		public IEnumerable<IInstrument> AssociatedInstruments { get { throw NotInBuild.Part(12); } }

		public ISequenceCreationResult TryCreateSequence(ISequenceCreationContext creationContext, out ISequence sequence) { throw NotInBuild.Part(12); }

		public IList<string> GetAvailablePositions(IInstrument instrument) { throw NotInBuild.Part(12); }

		public IList<string> GetAvailablePositions(IInstrument instrument, string injectDeviceName) { throw NotInBuild.Part(12); }
	}
#endif
}
