// Stand-in for the host's side-by-side COM activation context (Dionex.Common.Utilities.ComActivationContext),
// which the export components are loaded in on Windows. There is no activation context on this machine: a
// context made from a manifest path keeps the path and counts its activations, so that every activation is
// deactivated once, in the order it was made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Dionex.Common.Utilities
{
	public class ComActivationContext
	{
		private readonly Stack<Activation> m_Active = new Stack<Activation>();

		public ComActivationContext(string manifestPath)
		{
			ManifestPath = manifestPath;
		}

		public string ManifestPath { get; }

		/// <summary>Whether the running program's application manifest (the .manifest file beside it) names the COM interface.</summary>
		public static bool IsReferencedInApplicationManifest(Guid interfaceId)
		{
			string program = Assembly.GetEntryAssembly()?.Location;
			string manifest = program == null ? null : program + ".manifest";
			return manifest != null && File.Exists(manifest) &&
				File.ReadAllText(manifest).IndexOf(interfaceId.ToString("B"), StringComparison.OrdinalIgnoreCase) >= 0;
		}

		public Activation Activate()
		{
			var activation = new Activation();
			m_Active.Push(activation);
			return activation;
		}

		public void Deactivate(Activation activation)
		{
			if (m_Active.Count == 0 || m_Active.Peek() != activation)
			{
				throw new InvalidOperationException("Activation contexts are deactivated in the reverse order of their activation.");
			}

			m_Active.Pop();
		}

		public class Activation
		{
		}
	}
}
