/*
 * Adapts an IMSRawItem to the SDK's IMsRawItem. Metadata and FileHeader wrap the adaptee's parts
 * lazily and cache the wrappers. RetrieveFilePathAsync runs on a task: it looks the item up again
 * by Url through the SDK item factory, then reaches the concrete Chromeleon item and its database
 * connection adapter. It then asks the raw file server client where the file is. WriteBinaryDataTo
 * hands serialization to the adaptee.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Data.Common.RawFileService;
using Dionex.Chromeleon.Data.Interfaces;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.RawData;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>
    /// Represents MS Raw data item.
    /// </summary>
    internal class MsRawItem : DataItem<IMSRawItem>, IMsRawItem
    {
        public MsRawItem(IMSRawItem adaptee)
        {
            // The adaptee is handed to the base class through Initialize rather than a base
            // constructor call.
            Initialize(adaptee);
        }
        
        public IMsRawMetadata Metadata
        {
            get
            {
                if (m_MetadataAdapter == null)
                {
                    m_MetadataAdapter = new MsRawMetadata(Adaptee.Metadata);
                }
                return m_MetadataAdapter;
            }
        }

        /// <summary>
        /// Retrieve the file path of the item on local disk.
        /// </summary>
        public Task<string> RetrieveFilePathAsync()
        {
            // Task.Factory.StartNew runs the lookup on a thread-pool thread; any SdkException
            // thrown inside faults the returned task instead of being thrown to the caller
            // directly.
            Task<string> task = Task<string>.Factory.StartNew(() =>
            {
                IItemFactory itemFactory = CmSdk.GetItemFactory();
                IMsRawItem msRawItem;
                // The item is fetched again by this item's Url rather than using this instance; if
                // the factory cannot find it, the task fails with MsRawItemLoadFailed.
                if (!itemFactory.TryGetItem(Url, out msRawItem))
                    throw new SdkException(Resources.MsRawItemLoadFailed);

                // Only this adapter type exposes the Chromeleon adaptee needed below; any other
                // IMsRawItem implementation ends in InternalError.
                MsRawItem msRawDataItemAdapter = msRawItem as MsRawItem;
                if (msRawDataItemAdapter == null)
                    throw new SdkException(Resources.InternalError);

                // The direct cast to Dionex.Chromeleon.Data.DataItem throws InvalidCastException
                // if it does not match; only the following "as" casts are turned into
                // InternalError.
                DbConnectionAdapter dbConnectionAdapter = ((Dionex.Chromeleon.Data.DataItem)msRawDataItemAdapter.Adaptee).ConnectionAdapter as DbConnectionAdapter;
                MSRawItem dataItem = msRawDataItemAdapter.Adaptee as MSRawItem;
                if (dataItem == null || dbConnectionAdapter == null)
                    throw new SdkException(Resources.InternalError);

                string localPath;

                using (RawFileOperationScope fileOperationScope = new RawFileOperationScope())
                {
                    // The file is identified by the data source name, the item's file id and raw
                    // file hash, and the MsDev file type.
                    FileIdentification fileIdentification = new FileIdentification(dbConnectionAdapter.DataSourceInfo.Name, dataItem.FileId, dataItem.RawFileHash, FileIdentification.FileTypeEx.MsDev);
                    Guid guid = dataItem.FileTransactionId;
                    IFileInformation fileInfo = dbConnectionAdapter.RawFileServerClient.GetFileInfo(fileIdentification, guid, true, false);
                    // The location the server reports is what the task returns as the local path.
                    localPath = fileInfo.Location;                    
                }
                return localPath;
            });

            return task;
        }

        public IMsFileHeader FileHeader
        {
            get
            {
                if (m_MsFileHeaderAdapter == null)
                {
                    m_MsFileHeaderAdapter = new MsFileHeader(Adaptee.FileHeader);
                }
                return m_MsFileHeaderAdapter;
            }
        }

        /// <summary>
        /// The adaptee is cast to ISerializableBinaryData; if it does not implement it, the cast
        /// throws InvalidCastException.
        /// </summary>
        public void WriteBinaryDataTo(BinaryWriter writer)
        {
            ((Dionex.Chromeleon.Data.ISerializableBinaryData)Adaptee).WriteBinaryDataTo(writer);
        }

        private MsRawMetadata m_MetadataAdapter;
        private MsFileHeader m_MsFileHeaderAdapter;
    }
}
