using System;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;
using static Brimerel.Tests.Sdk.LoggedOn;

namespace Brimerel.Tests.Sdk.Data
{
    /// <summary>The data vault jobs over the data stand-in's starting content (DataVaults.xml), read afresh for each test.</summary>
    [Collection(SdkScopeCollection.Name)]
    public class DataVaultJobsTests
    {
        [Fact]
        public void ListsDataVaultsAndBrowsesFolders()
        {
            Run("analyst", factory =>
            {
                var server = Get<IDataVaultServer>(factory, "chrom://localhost");
                // Data vaults and folder children come back in stored order, which these sequence
                // comparisons rely on.
                Assert.Equal(new[] { "ChromeleonLocal", "Compliance" }, server.DataVaults.Select(v => v.Name));
                var methods = Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Methods");
                Assert.Equal(new[] { "Caffeine", "Assay" }, methods.Children.Select(c => c.Name));
                Assert.IsAssignableFrom<IWorkflow>(methods.Children[1]);
                // Assert.Same checks identity: the folder's DataVault is the very object the
                // server lists, not an equal copy.
                Assert.Same(server.DataVaults[0], methods.DataVault);
                return 0;
            });
        }

        [Fact]
        public void ReadsASequenceAndItsInjections()
        {
            Run("analyst", factory =>
            {
                var sequence = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Calibration");
                Assert.Equal("Caffeine calibration", sequence.Description);
                Assert.Equal(new[] { "Blank", "Standard 1", "Sample 1", "Sample 2" }, sequence.Injections.Select(i => i.Name));
                var blank = sequence.Injections[0];
                Assert.Equal(InjectionType.Blank, blank.InjectionType);
                Assert.Equal(InjectionStatus.Finished, blank.Status);
                Assert.Equal("RA1", blank.Position.Value);
                // The injection's Parent is the same sequence object it was read from.
                Assert.Same(sequence, blank.Parent);
                return 0;
            });
        }

        [Fact]
        public void CreatesAFolderASequenceAndInjectionsWithCustomFieldValues()
        {
            var read = Run("admin", factory =>
            {
                var data = Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Data");
                var folder = factory.CreateFolder("New");
                // Created items are placed under a parent with Add. These two Adds are what give
                // the sequence the URL .../Data/New/Run that is read below.
                data.Add(folder, AddOperation.Move);
                var sequence = factory.CreateSequence("Run");
                folder.Add(sequence, AddOperation.Move);
                sequence.CustomFields.Add("Batch", "Batch", CmSdk.GetTypeFactory().CreateStringType(20, string.Empty), "B-1");
                // The Dilution field is defined once on the injections collection, so each
                // injection added afterwards has a Dilution field to set.
                sequence.Injections.CustomFieldDefinitions.Add("Dilution", "Dilution", CmSdk.GetTypeFactory().CreateNumericType(1, null, 1.0, 0.0, 100.0));
                for (int i = 1; i <= 3; i++)
                {
                    var injection = factory.CreateInjection("S" + i, sequence);
                    sequence.Injections.Add(injection);
                    ((INumericCustomField)injection.CustomFields["Dilution"]).Value = i;
                }

                // Reading the sequence back by URL checks that the new path resolves. The values
                // are copied into a tuple so they can be checked after Run returns.
                var again = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/New/Run");
                return Tuple.Create(((IStringCustomField)again.CustomFields["Batch"]).Value,
                    again.Injections.Select(i => ((INumericCustomField)i.CustomFields["Dilution"]).Value).ToArray(), again.Creation.User.Name);
            });
            Assert.Equal("B-1", read.Item1);
            // The dilutions come back as 1, 2 and 3, in the order the injections were added.
            Assert.Equal(new double?[] { 1, 2, 3 }, read.Item2);
            // The creation record names the user the function ran as.
            Assert.Equal("admin", read.Item3);
        }

        [Fact]
        public void RenamesCopiesMovesAndDeletes()
        {
            Run("admin", factory =>
            {
                var sequence = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Calibration");
                var methods = Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Methods");
                sequence.Name = "Cal";
                // CopyTo places a copy of the current version in the same parent under a new name.
                // The copy has all four injections and a new Id.
                var copy = (ISequence)sequence.CopyTo(sequence.Parent, "Cal 2", CopyOptions.CurrentVersion);
                Assert.Equal(4, copy.Injections.Count);
                Assert.NotEqual(sequence.Id, copy.Id);
                copy.MoveTo(methods);
                Assert.Same(methods, copy.Parent);
                IDataItem gone;
                // After the move, nothing answers at the old URL in Data, and TryGetItem reports
                // false rather than throwing.
                Assert.False(factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Cal 2"), out gone));
                copy.Delete();
                Assert.True(copy.IsDeleted);
                // The deleted copy is gone from Methods, which again holds only its original two
                // children.
                Assert.Equal(new[] { "Caffeine", "Assay" }, methods.Children.Select(c => c.Name));
                return 0;
            });
        }

        [Fact]
        public void RefusesRenameCopyMoveAndDeleteWithoutThePrivilege()
        {
            Run("analyst", factory =>
            {
                var methods = Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Methods");
                // Single requires exactly one processing method among the children of Methods.
                var method = methods.Children.OfType<IProcessingMethod>().Single();
                var data = Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Data");
                Assert.Throws<MissingPrivilegeException>(() => method.Name = "Other");
                Assert.Throws<MissingPrivilegeException>(() => method.CopyTo(data, CopyOptions.CurrentVersion));
                Assert.Throws<MissingPrivilegeException>(() => method.MoveTo(data));
                Assert.Throws<MissingPrivilegeException>(() => data.Delete());
                // Each refused call leaves the item unchanged: the name is kept and the folder is
                // not deleted.
                Assert.Equal("Caffeine", method.Name);
                Assert.False(data.IsDeleted);
                return 0;
            });
        }

        [Fact]
        public void KeepsTheItemAuditTrail()
        {
            var trail = Run("admin", factory =>
            {
                var sequence = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Calibration");
                sequence.Name = "Cal";
                sequence.MoveTo(Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Methods"));
                // The trail is turned into strings so it can be compared after Run ends. Entries
                // are numbered from 1 in the order the changes were made.
                return sequence.ItemAuditTrail.Select(e => e.Number + " " + e.Operation + " " + e.TransactionLogEntry.User.Name).ToArray();
            });
            Assert.Equal(new[] { "1 Rename admin", "2 Move admin" }, trail);
        }

        [Fact]
        public void RunsAnInjectionQueryOverADataVault()
        {
            var found = Run("analyst", factory =>
            {
                var query = Get<IInjectionQuery>(factory, "chrom://localhost/ChromeleonLocal/Finished injections");
                var sequence = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Calibration");
                // The fourth injection is set to Finished first, so the query returns all four
                // injections in sequence order.
                sequence.Injections[3].Status = InjectionStatus.Finished;
                return query.Execute(query.DataVault).Select(i => i.Name).ToArray();
            });
            Assert.Equal(new[] { "Blank", "Standard 1", "Sample 1", "Sample 2" }, found);
        }

        [Fact]
        public void RefusesAVersionedItemWithoutTheComplianceLicence()
        {
            Run("admin", factory =>
            {
                IFolder vaultFolder;
                // Reaching an item inside the Compliance vault makes TryGetItem throw
                // LicenseViolationException instead of returning false. The vault itself can still
                // be fetched.
                Assert.Throws<LicenseViolationException>(() => factory.TryGetItem(new Uri("chrom://localhost/Compliance/Released"), out vaultFolder));
                Assert.NotNull(Get<IDataVault>(factory, "chrom://localhost/Compliance"));
                return 0;
            });
        }

        /// <summary>
        /// Settable implementation of the creation context. The test fills only the instrument,
        /// sample count, start position, sequence name and location, leaving the rest null or zero.
        /// </summary>
        private class SequenceCreation : ISequenceCreationContext
        {
            public Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument Instrument { get; set; }
            public string InjectDeviceName { get; set; }
            public System.Collections.Generic.IList<Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IRackPosition> RackPositions { get; set; }
            public string StartPosition { get; set; }
            public int NumberOfSamples { get; set; }
            public IInstrumentMethod InstrumentMethod { get; set; }
            public IProcessingMethod ProcessingMethod { get; set; }
            public IReportTemplate ReportTemplate { get; set; }
            public IDataPresentationLayout DataPresentationLayout { get; set; }
            public string SequenceName { get; set; }
            public string SequenceDescription { get; set; }
            public Uri SequenceLocation { get; set; }
        }

        [Fact]
        public void CreatesASequenceFromAWorkflowWhereItsInjectionsFit()
        {
            Run("admin", factory =>
            {
                var workflow = Get<IWorkflow>(factory, "chrom://localhost/ChromeleonLocal/Methods/Assay");
                var instrument = workflow.AssociatedInstruments.Single();
                // The instrument is connected before the workflow is asked to create a sequence.
                instrument.ConnectAsync().Wait();
                var context = new SequenceCreation { Instrument = instrument, NumberOfSamples = 2, StartPosition = "R:B6", SequenceName = "Assay 1", SequenceLocation = new Uri("chrom://localhost/ChromeleonLocal/Data") };
                ISequence sequence;
                // A start position of R:B6 is refused: the result is unsuccessful, no sequence is
                // returned, and CreationInfo holds at least one error entry.
                var refused = workflow.TryCreateSequence(context, out sequence);
                Assert.False(refused.Successful);
                Assert.Null(sequence);
                Assert.Contains(refused.CreationInfo, item => item.Level == LogLevel.Error);

                context.StartPosition = "R:A8";
                Assert.True(workflow.TryCreateSequence(context, out sequence).Successful);
                // With two samples the workflow yields four injections: a blank, a standard and
                // two samples. Starting at R:A8 they take positions R:A8, R:B1, R:B2 and R:B3.
                Assert.Equal(new[] { "Blank R:A8", "Standard 1 R:B1", "Sample 1 R:B2", "Sample 2 R:B3" }, sequence.Injections.Select(i => i.Name + " " + i.Position.Value));
                // The new sequence is stored under SequenceLocation with SequenceName, and looking
                // it up by URL returns that same object.
                Assert.Same(sequence, Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Assay 1"));
                return 0;
            });
        }
    }
}
