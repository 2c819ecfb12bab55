// Example of the SDK: opens the scope, checks values against a numeric type, converts between units,
// logs on (with --logon-form through the logon form, under Xvfb), checks privileges, uses a token and asks for a licence,
// works on the data vaults; the other sections are in the files beside this one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.SdkExample
{
    /// <summary>
    /// Runs the sections one after another inside one SDK scope. LogOn, DataVaults and the raw data
    /// and reports sections each log on as the user they need, so none of them depends on a session
    /// that another section left open.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Returns 0 once every section has run. An exception that no section catches leaves Main
        /// through the using block, which still disposes the scope, and "Scope closed" is then not
        /// printed.
        /// </summary>
        private static int Main(string[] args)
        {
            using (new CmSdkScope())
            {
                Console.WriteLine("Scope open, host bin folder: " + CmSdkScope.GetChromeleonBinPath());
                try
                {
                    // Opens a nested scope while the outer one is still open. If that raises
                    // SdkException, the message is printed and the run goes on; if it does not,
                    // the empty block disposes the inner scope at once.
                    using (new CmSdkScope()) { }
                }
                catch (SdkException ex)
                {
                    Console.WriteLine("Second scope refused: " + ex.Message);
                }

                // The type is created with 2 digits, the unit ml/min and the numbers 1.0, 0.05 and
                // 10.0, passed as given; the next line prints what the type itself reports as its
                // range.
                var flow = CmSdk.GetTypeFactory().CreateNumericType(2, "ml/min", 1.0, 0.05, 10.0);
                Console.WriteLine("Type: digits {0}, unit {1}, range {2} .. {3}", flow.Digits, flow.Unit, flow.Range.Minimum, flow.Range.Maximum);
                // The four inputs cover a plain value, 12.0 (above 10.0, the largest number the
                // type was given), 1.234 (three decimals against the type's 2 digits) and null for
                // a missing value.
                foreach (var value in new double?[] { 1.5, 12.0, 1.234, null })
                {
                    var result = flow.Validate(value);
                    // Success chooses between "valid" and the name of the Error value, and
                    // ErrorMessage follows in both cases. The format {0,-6} pads the input to six
                    // characters so that the arrows line up.
                    Console.WriteLine("  {0,-6} -> {1} {2}", value.HasValue ? value.ToString() : "null", result.Success ? "valid" : result.Error.ToString(), result.ErrorMessage);
                }

                var converter = CmSdk.GetUnitConverter();
                // Each call prints through the Convert helper below, either the converted value or
                // a refusal. The pair bar to ml puts a pressure against a volume, which is the
                // case that takes the refusal line.
                Convert(converter, "ml/min", "µl/min", 1.5);
                Convert(converter, "°C", "°F", 40.0);
                Convert(converter, "bar", "psi", 100.0);
                Convert(converter, "bar", "ml", 1.0);
                double seconds;
                // This overload takes Unit values instead of unit names. 1.5 hours is 1.5 × 3600 =
                // 5400 seconds; when TryConvert returns false, nothing is printed for this case.
                if (converter.TryConvert(Unit.Hour, Unit.Second, 1.5, out seconds))
                {
                    Console.WriteLine("  1.5 Hour = {0} Second", seconds);
                }

                // Contains is the LINQ check over the argument array, so only an exact,
                // case-sensitive --logon-form switches LogOn to the form; any other input gives
                // the silent logon.
                LogOn(CmSdk.Logon, args.Contains("--logon-form"));
                // LogOn has logged off by this point, and DataVaults logs on as admin by itself.
                DataVaults(CmSdk.Logon);

                InstrumentsExample.Run();
                RawDataExample.Run();
                InstrumentMethodExample.Run();
                ReportsExample.Run();
                ImportExportExample.Run();
                // The dialogs run only when --dialogs is among the arguments; the sections above
                // run on every start, in this order.
                if (args.Contains("--dialogs")) DialogsExample.Run();
            }
            Console.WriteLine("Scope closed");
            return 0;
        }

        /// <summary>
        /// Lists the users, roles and org units, shows a refused password, logs on as analyst, then
        /// tries privileges, a reviewer token and the Compliance licence before logging off. Each
        /// expected refusal is an exception that is caught and printed, so the method reaches
        /// DoLogoff unless some other exception escapes.
        /// </summary>
        private static void LogOn(ILogon logon, bool withForm)
        {
            Console.WriteLine("Users: " + string.Join(", ", logon.AvailableUsers.Select(u => u.Name + (u.IsRetired ? " (retired)" : ""))));
            Console.WriteLine("Roles: " + string.Join(", ", logon.AvailableRoles.Select(r => r.Name)));
            Console.WriteLine("Org units: " + string.Join(", ", logon.AvailableOrgUnits.Select(o => o.Name)));
            Console.WriteLine("Roles of analyst: " + string.Join(", ", logon.GetRoles("analyst").Select(r => r.Name)));
            // Single throws InvalidOperationException unless exactly one role is named Analyst,
            // with this exact case. The role found is reused by both logon attempts below.
            var analyst = logon.AvailableRoles.Single(r => r.Name == "Analyst");
            try
            {
                // The password is wrong on purpose. A UserManagementException is printed; if the
                // call succeeds instead, nothing is printed and the real logon below follows.
                logon.DoSilentLogon("analyst", "wrong", analyst);
            }
            catch (UserManagementException ex)
            {
                Console.WriteLine("Wrong password refused: " + ex.Message);
            }

            if (withForm)
            {
                // Plays the user at the logon form: fills in user and password, then presses OK.
                var timer = new Timer { Interval = 500 };
                // A Windows Forms timer raises Tick only while this thread pumps messages, so the
                // handler runs during DoLogon while its form is up. Every 500 ms it looks for a
                // visible open form, and it stops itself on the first one it finds, so the form is
                // filled in and submitted only once.
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    // Controls[name] looks up a direct child of the form by its Name, so the form
                    // needs controls named User, Password and OK at its top level.
                    form.Controls["User"].Text = "analyst";
                    form.Controls["Password"].Text = "analyst";
                    ((Button)form.Controls["OK"]).PerformClick();
                };
                // The timer is started before DoLogon because its ticks have to come while DoLogon
                // is running.
                timer.Start();
                logon.DoLogon();
                timer.Dispose();
            }
            else
            {
                logon.DoSilentLogon("analyst", "analyst", analyst);
            }
            Console.WriteLine("Logged on: {0} {1}", logon.IsLoggedOn, logon.LoggedOnUserName);
            // HasPrivilege answers with a bool. CheckPrivilege below signals a missing right by
            // throwing MissingPrivilegeException, which is caught and printed.
            Console.WriteLine("  may create folders: {0}, delete folders: {1}", logon.HasPrivilege("CreateFolder"), logon.HasPrivilege("DeleteFolder"));
            foreach (var orgUnit in logon.AvailableOrgUnits)
            {
                Console.WriteLine("  may create folders for {0}: {1}", orgUnit.Name, logon.HasPrivilegeForOrgUnit("CreateFolder", orgUnit.Id));
            }
            try
            {
                logon.CheckPrivilege("DeleteFolder");
            }
            catch (MissingPrivilegeException ex)
            {
                Console.WriteLine("  refused: " + ex.Message);
            }

            // The token is built from the reviewer's name, password and role, and Single again
            // needs exactly one role named Reviewer. The analyst stays logged on while the token
            // exists.
            var token = logon.CreateToken("reviewer", "reviewer", logon.AvailableRoles.Single(r => r.Name == "Reviewer"));
            logon.PerformAuthenticatedAction(() => Console.WriteLine("With the token: {0}, may review: {1}", logon.LoggedOnUserName, logon.HasPrivilege("ReviewResults")), token);
            logon.DestroyToken(token);
            try
            {
                // The destroyed token is passed once more, with an empty action, to show the
                // refusal; the TokenNotFoundException is printed.
                logon.PerformAuthenticatedAction(() => { }, token);
            }
            catch (TokenNotFoundException ex)
            {
                Console.WriteLine("Destroyed token refused: " + ex.Message);
            }

            try
            {
                CmSdk.GetLicenseClient().ConsumeLicense(new[] { "Compliance" });
            }
            catch (LicenseViolationException ex)
            {
                Console.WriteLine("Licence refused: " + ex.Message);
            }

            // DoLogoff takes a reason text. IsLoggedOn is negated, so the line prints True when
            // the logoff took effect.
            logon.DoLogoff("example done");
            Console.WriteLine("Logged off: {0}", !logon.IsLoggedOn);
        }

        /// <summary>
        /// The data section: browses the data vault server, creates, reads, changes, copies, moves and deletes
        /// items, reads an item audit trail, runs an injection query and creates a sequence from a workflow
        /// (as admin; the analyst is refused a delete).
        /// </summary>
        private static void DataVaults(ILogon logon)
        {
            // The roles are read into a list once, and all three role lookups below search that
            // same list.
            var roles = logon.AvailableRoles.ToList();
            logon.DoSilentLogon("admin", "admin", roles.Single(r => r.Name == "Administrator"));
            var factory = CmSdk.GetItemFactory();
            IDataVaultServer server;
            // Only this lookup's result is tested. Without a server, the section prints a message
            // and returns before any item is created.
            if (!factory.TryGetItem(new Uri("chrom://localhost"), out server))
            {
                Console.WriteLine("No data vault server");
                return;
            }
            Console.WriteLine("Data vault server {0}: {1}", server.Name, string.Join(", ", server.DataVaults.Select(v => v.Name)));
            // First throws InvalidOperationException when no vault is named ChromeleonLocal. Every
            // later item path is built on this vault's Url.
            var vault = server.DataVaults.First(v => v.Name == "ChromeleonLocal");
            Browse(vault, "  ");

            IParentItem dataFolder;
            // vault.Url with /Data appended addresses the Data folder. It is asked for as
            // IParentItem and cast to IFolder for the Add. It is also the copy target and the
            // sequence location for the workflow below.
            factory.TryGetItem(new Uri(vault.Url + "/Data"), out dataFolder);
            // Items from the factory are created outside the tree. The Add calls with
            // AddOperation.Move put the folder into Data and the sequence into the folder.
            var folder = factory.CreateFolder("Example");
            ((IFolder)dataFolder).Add(folder, AddOperation.Move);
            var sequence = factory.CreateSequence("Run 1");
            sequence.Description = "Three samples";
            folder.Add(sequence, AddOperation.Move);
            var types = CmSdk.GetTypeFactory();
            sequence.CustomFields.Add("Batch", "Batch number", types.CreateStringType(20, string.Empty), "B-17");
            // Dilution is defined once on the injection list, so every injection added below has a
            // Dilution field to set.
            sequence.Injections.CustomFieldDefinitions.Add("Dilution", "Dilution step", types.CreateNumericType(1, null, 1.0, 0.0, 100.0));
            // i runs from 1 to 3, which gives Sample 1, Sample 2 and Sample 3 with dilutions of 2,
            // 4 and 6.
            for (int i = 1; i <= 3; i++)
            {
                var injection = factory.CreateInjection("Sample " + i, sequence);
                sequence.Injections.Add(injection);
                ((INumericCustomField)injection.CustomFields["Dilution"]).Value = i * 2;
            }
            Console.WriteLine("Created {0}: {1}, batch {2}", sequence.Url, sequence.Description, ((IStringCustomField)sequence.CustomFields["Batch"]).Value);
            foreach (var injection in sequence.Injections)
            {
                Console.WriteLine("  {0}: {1}, dilution {2}", injection.Name, injection.Status, ((INumericCustomField)injection.CustomFields["Dilution"]).Value);
            }

            // The rename comes before the copy, so the copy is taken from the renamed sequence.
            // The copy still gets its own name, Run 1 copy, and lands in Data, not in Example.
            sequence.Name = "Run 1 renamed";
            var copy = (ISequence)sequence.CopyTo(dataFolder, "Run 1 copy", CopyOptions.CurrentVersion);
            Console.WriteLine("Renamed to {0}; copied to {1} with {2} injections", sequence.Name, copy.Url, copy.Injections.Count);
            // Moves the copy from Data into Example, next to the original. This copy is the item
            // the analyst later tries to delete.
            copy.MoveTo(folder);
            Console.WriteLine("Moved the copy to {0}", copy.Parent.Name);
            Console.WriteLine("Audit trail of {0}:", sequence.Name);
            foreach (var entry in sequence.ItemAuditTrail)
            {
                Console.WriteLine("  {0} {1} by {2}: {3}", entry.Number, entry.Operation, entry.TransactionLogEntry.User.Name, entry.Description);
            }

            IInjectionQuery query;
            // %20 encodes the space in the query's name. Execute runs the query against this
            // vault, and each injection it finds is printed as parent/name.
            factory.TryGetItem(new Uri(vault.Url + "/Finished%20injections"), out query);
            Console.WriteLine("Query {0}: {1}", query.Name, string.Join(", ", query.Execute(vault).Select(i => i.Parent.Name + "/" + i.Name)));

            // A sequence from the workflow, for the instrument it names, three samples from R:A3 on, with its processing method.
            IWorkflow workflow;
            factory.TryGetItem(new Uri(vault.Url + "/Methods/Assay"), out workflow);
            IProcessingMethod caffeine;
            factory.TryGetItem(new Uri(vault.Url + "/Methods/Caffeine"), out caffeine);
            // The sequence is made for the first instrument the workflow names.
            // ConnectAsync().Wait() blocks until the connection task ends and wraps any failure in
            // an AggregateException.
            var hplc = workflow.AssociatedInstruments.First();
            hplc.ConnectAsync().Wait();
            Console.WriteLine("Workflow {0} for {1}, start positions: {2}", workflow.Name, hplc.Name, string.Join(" ", workflow.GetAvailablePositions(hplc)));
            ISequence assay;
            // Only the six answers set here are given. creation.Successful decides whether assay's
            // Url is printed, and the level and message of each CreationInfo entry are printed
            // either way.
            var creation = workflow.TryCreateSequence(new SequenceCreation { Instrument = hplc, NumberOfSamples = 3, StartPosition = "R:A3", ProcessingMethod = caffeine,
                SequenceName = "Assay 1", SequenceDescription = "From the Assay workflow", SequenceLocation = dataFolder.Url }, out assay);
            Console.WriteLine("Sequence from the workflow: {0}", creation.Successful ? assay.Url.ToString() : "refused");
            foreach (var item in creation.CreationInfo)
            {
                Console.WriteLine("  {0} {1}", item.Level, item.Message);
            }

            // Switches to the analyst only for the delete attempt. The MissingPrivilegeException
            // is printed, and admin then logs on again to delete the folder.
            logon.DoSilentLogon("analyst", "analyst", roles.Single(r => r.Name == "Analyst"));
            try
            {
                copy.Delete();
            }
            catch (MissingPrivilegeException ex)
            {
                Console.WriteLine("Analyst's delete refused: " + ex.Message);
            }
            logon.DoSilentLogon("admin", "admin", roles.Single(r => r.Name == "Administrator"));
            folder.Delete();
            Console.WriteLine("Deleted {0}: {1}", folder.Name, folder.IsDeleted);

            try
            {
                ISequence released;
                // Batch%2042 encodes the name Batch 42. Asking for this item in the Compliance
                // vault is the step whose LicenseViolationException is printed; the item itself is
                // not used.
                factory.TryGetItem(new Uri("chrom://localhost/Compliance/Released/Batch%2042"), out released);
            }
            catch (LicenseViolationException ex)
            {
                Console.WriteLine("Versioned item refused: " + ex.Message);
            }
            logon.DoLogoff("data section done");
        }

        /// <summary>The example's answers to a workflow's questions.</summary>
        private class SequenceCreation : ISequenceCreationContext
        {
            public Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument Instrument { get; set; }
            /// <summary>
            /// Properties that the example leaves unset keep their defaults: null for the inject
            /// device name, rack positions, instrument method, report template and data
            /// presentation layout.
            /// </summary>
            public string InjectDeviceName { get; set; }
            public IList<Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IRackPosition> RackPositions { get; set; }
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

        /// <summary>
        /// Prints every child with the class name of the object behind it and descends only into
        /// children that are IFolder. Each level adds two spaces, so with the starting two, a child
        /// of a child of the vault is printed four spaces in.
        /// </summary>
        private static void Browse(IParentItem parent, string indent)
        {
            foreach (var child in parent.Children)
            {
                Console.WriteLine("{0}{1} ({2})", indent, child.Name, child.GetType().Name);
                if (child is IFolder)
                {
                    Browse((IParentItem)child, indent + "  ");
                }
            }
        }

        /// <summary>
        /// Unit names go in as strings. TryConvert's bool picks either the result line or the
        /// refusal line, and result is not printed on a refusal.
        /// </summary>
        private static void Convert(IUnitConverter converter, string from, string to, double value)
        {
            double result;
            Console.WriteLine(converter.TryConvert(from, to, value, out result)
                ? string.Format("  {0} {1} = {2} {3}", value, from, result, to)
                : string.Format("  {0} cannot be converted to {1}", from, to));
        }
    }
}
