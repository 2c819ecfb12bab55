using System;
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.InstrumentMethod.Implementation;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;
using Dionex.Chromeleon.InstrumentMethodEditor.DDK;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;
using Brimerel.Chromeleon.Sdk.Properties;
using IMethod = Dionex.Chromeleon.InstrumentMethod.Interfaces.IMethod;
using IPlugInBinaryDataBlock = Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.IPlugInBinaryDataBlock;
using CmPlugInDataBlock = Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.IPlugInDataBlock;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodData
{
	/// <summary> Implementation of the plug-in data </summary>
	internal class PlugInData : AdapterItem<IMethod>, IPlugInData
	{
		#region Fields

		/// <summary>
		/// Caches one adapter per underlying method data block, so repeated enumeration and lookups
		/// return the same adapter instance for the same block.
		/// </summary>
		private CachingObjectMapper<IMethodDataBlock, IPlugInDataBlock> m_ObjectMapper;

		#endregion

		#region ctors

		public PlugInData(IMethod adaptee)
			: base(adaptee)
		{
			m_ObjectMapper = new CachingObjectMapper<IMethodDataBlock, IPlugInDataBlock>(MapCmDataBlock);
			this.DataBlockHandler = new MethodDataBlockHandler();
		}

		#endregion

		#region Properties

		// Data Block Handler classes are performing the work that is requried to create/update plug-in data blocks
		public MethodDataBlockHandler DataBlockHandler { get; private set; }

		#endregion

		#region Methods

		public IEnumerator<IPlugInDataBlock> GetEnumerator()
		{
			// Blocks the mapper cannot adapt (null result) are skipped, so only binary blocks with
			// a known driver id and new-style plug-in blocks are listed.
			return (from cmBlock in Adaptee.MethodData
				   let adapter = m_ObjectMapper.GetAdapter(cmBlock)
				   where adapter != null
				   select adapter).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public IPlugInDataBlock FindData(PlugInDataBlockId blockId)
		{
			if (blockId == null)
				return null;

			// Linear search over the enumerated adapters; the first block whose id equals blockId
			// wins.
			return this.FirstOrDefault(bl => bl.Id.Equals(blockId));
		}

		public IPlugInDataBlock SetData(PlugInDataBlockId blockId, byte[] binaryData)
		{
			if (blockId == null)
				throw new ArgumentNullException("blockId");
			if (binaryData == null)
				throw new ArgumentNullException("binaryData");

			try
			{
				// Converted before the lookup so an invalid id fails inside the try and is wrapped
				// in an SdkException.
				var cmBlockId = blockId.CreateCmId();

				IPlugInDataBlock block = this.FindData(blockId);
				if (block != null)
				{
					// Update the existing block
					if (block is PlugInDataBlock)
					{
						// This block is flagged as 'PlugInBinaryDataBlock' which is previously created
						var blockAdapteeInstance = (block as PlugInDataBlock).Adaptee;
						DataBlockHandler.UpdateCombinedDataBlock(this.Adaptee, blockAdapteeInstance, binaryData);
						return block;
					}
					// For a legacy block the binary instance is kept and only the formattable
					// block is rebuilt, then written back to the method, replacing the existing
					// one.
					if (block is LegacyPlugInDataBlock)
					{
						// This is a legacy plug-in data block, we preserve the binary instance and re-create formattable instance
						// Get access to the underlying data block
						var legacyBlock = block as LegacyPlugInDataBlock;

						var formattableData = DataBlockHandler.CreateLegacyFormattableDataBlock(Adaptee, cmBlockId, binaryData);
						// Override the existing   
						this.Adaptee.MethodData.SetData(formattableData);

						// Set the binary data instance
						legacyBlock.BinaryData = binaryData;
						// Set the new formattable block
						legacyBlock.FormattableMethodDataBlock = formattableData;
						return block;
					}
					// A found block that is neither adapter type cannot be updated.
					throw new InvalidOperationException("Unsupported data block type");
				}

				// No data block with the given id exist
				// Create the data block and set it to the method
				IMethodDataBlock[] methodDataBlocks = DataBlockHandler.CreateNewPlugInDataBlocks(Adaptee, cmBlockId, binaryData);
				// Null entries from the handler are skipped when writing blocks to the method.
				foreach (var newBlock in methodDataBlocks.Where(bl => bl != null))
				{
					this.Adaptee.MethodData.SetData(newBlock);
				}
				// The first created block is the one adapted and returned; if it is null, or not a
				// type the mapper recognises, the result is null.
				return m_ObjectMapper.GetAdapter(methodDataBlocks[0]);
			}
			catch (DDKHostException dEx)
			{
				String.Format("Error while loading the plug-in that is associated with data block with id {0}.", blockId.ToString());
				// Plug-in host failures surface as PlugInLoadException; every other failure is
				// wrapped in SdkException below.
				throw new PlugInLoadException(dEx);
			}
			catch (Exception ex)
			{
				var errorMessage = String.Format("Error while setting data block with id {0}.", blockId.ToString());
				throw new SdkException(errorMessage, ex);
			}
		}

		/// <summary>
		/// Returns false for a null id or when no block matches; true once the block was removed.
		/// </summary>
		public bool RemoveData(PlugInDataBlockId blockId)
		{
			if (blockId == null)
				return false;

			try
			{
				return this.RemoveDataInternal(blockId);
			}
			catch (Exception ex)
			{
				throw new SdkException( String.Format("Error while removing data block with id {0}.", blockId.ToString()),ex);
			}
		}

		/// <summary>
		/// Order matters: the legacy formattable block is looked up through the adapter before the
		/// binary block is removed.
		/// </summary>
		private bool RemoveDataInternal(PlugInDataBlockId blockId)
		{
			var block = this.FindData(blockId);
			if (block == null)
			{
				return false;
			}

			// If this is a legacy data block, we need to remove the formattable block also
			if (block is LegacyPlugInDataBlock)
			{
				var legacyBlock = (block as LegacyPlugInDataBlock);
				var formattableMethodDataBlock = legacyBlock.FormattableMethodDataBlock;

				// Remove the legacy data block
				if (formattableMethodDataBlock != null)
				{
					// A legacy block may have no formattable counterpart, in which case only the
					// binary block is removed.
					this.Adaptee.MethodData.RemoveData(formattableMethodDataBlock);
				}
			}

			IMethodDataBlock adapteeInstanceToBeRemoved = block is PlugInDataBlock ? (block as PlugInDataBlock).Adaptee : (block as AdapterItem<IMethodDataBlock>).Adaptee;
			// Remove the binary datablock
			this.Adaptee.MethodData.RemoveData(adapteeInstanceToBeRemoved);
			// Remove the data block from mapper object
            m_ObjectMapper.RemoveItem(adapteeInstanceToBeRemoved);
			return true;
		}

		/// <summary>
		/// Mapping callback for the object mapper; returning null hides the block from enumeration
		/// and FindData.
		/// </summary>
		private IPlugInDataBlock MapCmDataBlock(IMethodDataBlock cmDataBlock)
		{
			// Legacy data block from Catalyst
			if (cmDataBlock is IPlugInBinaryDataBlock)
			{
				// Check the block type is valid 
				String driverId = BinaryPlugInDataBlockHelper.GetBinaryDataBlockDriverId(cmDataBlock.ID);
				// Binary blocks whose id yields no driver id are not exposed.
				if (driverId == null)
				{
					return null;
				}

				// Check wether a legacy formattable method is available for the current data block as well
				IFormattablePlugInDataBlock formattableBlock = BinaryPlugInDataBlockHelper.FindLegacyFormattableDataBlock(this.Adaptee.MethodData, cmDataBlock.ID);
				return new LegacyPlugInDataBlock(cmDataBlock as IPlugInBinaryDataBlock, formattableBlock, driverId);
			}

			// New Style data block created by DDK that complies with new rules
			if (cmDataBlock is CmPlugInDataBlock)
			{
				return new PlugInDataBlock(cmDataBlock as CmPlugInDataBlock);
			}
			return null;
		}

		#endregion

	}
}
