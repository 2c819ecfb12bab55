/*
 * Compares IType instances by reference, hashing with the runtime identity hash, so any overridden
 * Equals or GetHashCode on the types is ignored.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dionex.Chromeleon.Common.DataTypes;

namespace Brimerel.Chromeleon.Sdk.Types
{
	internal class IdentityComparer : IEqualityComparer<IType>
	{
		#region Public Methods

		public bool Equals(IType x, IType y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(IType obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}

		#endregion
	}
}
