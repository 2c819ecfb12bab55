using System;
using System.ComponentModel;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
    /// <summary>
    ///   Holds parameters for interactive instrument connection.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     Interactive connection are used when the editor requests exclusive
    ///     access to an instrument and optionally automatically connects (download)
    ///     an instrument method.
    ///   </para>
    /// </remarks>
    public class InteractiveInstrumentConnectionOptions: ICloneable
    {
        /// <summary>
        ///   Creates <see cref='InteractiveInstrumentConnectionOptions'/> with
        ///   <see langword='true'/> for all boolean options.
        /// </summary>
        public static InteractiveInstrumentConnectionOptions FullInteractive
        {
            // Builds a new instance on every read, so a caller can modify the result without
            // affecting other callers. InstrumentToConnect keeps its default.
            get
            {
                var result = new InteractiveInstrumentConnectionOptions();
                result.AllowWorkOffline = true;
                result.AllowUserInstrumentSelection = true;
                result.AllowRetry = true;
                return result;
            }
        }

        /// <summary>
        ///   Creates new <see cref='InteractiveInstrumentConnectionOptions'/> with
        ///   default settings.
        /// </summary>
        public InteractiveInstrumentConnectionOptions()
        {
            // Every property delegates to the adaptee, so defaults are whatever the CM options
            // type starts with, and the wrapper holds no state of its own.
            Adaptee = new Dionex.Chromeleon.InstrumentMethodEditor.Editor.InteractiveInstrumentConnectionOptions();
        }

        /// <summary>
        /// Wraps an existing adaptee without copying it. Clone uses this constructor.
        /// </summary>
        private InteractiveInstrumentConnectionOptions(Dionex.Chromeleon.InstrumentMethodEditor.Editor.InteractiveInstrumentConnectionOptions adaptee)
        {
            Adaptee = adaptee;
        }

        /// <summary>
        ///   Gets or sets the instrument that the editor will connect to.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     If not <see langword='null'/> the editor will not ask for an instrument
        ///     and also not offer the ability to switch instruments, even if
        ///     <see cref='AllowUserInstrumentSelection'/> is <see langword='true'/>.
        ///   </para>
        ///   <para>
        ///     If <see langword='null'/> the editor will ask for an instrument or
        ///     connect to the instrument given by a URI, if the URI is passed to an editor
        ///     control.
        ///   </para>
        /// </remarks>
        public Uri InstrumentToConnect
        {
            get
            {
                return Adaptee.InstrumentToConnect;
            }
            set
            {
                Adaptee.InstrumentToConnect = value;
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether the user may switch to another
        ///   instrument.
        /// </summary>
        public bool AllowUserInstrumentSelection
        {
            get
            {
                return Adaptee.AllowUserInstrumentSelection;
            }
            set
            {
                Adaptee.AllowUserInstrumentSelection = value;
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether the user as the choice to work
        ///   offline, i.e., within the editor environment without actual instrument connection.
        /// </summary>
        public bool AllowWorkOffline
        {
            get
            {
                return Adaptee.AllowWorkOffline;
            }
            set
            {
                Adaptee.AllowWorkOffline = value;
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating that the user may repeat the connection
        ///   if the connection failed.
        /// </summary>
        public bool AllowRetry
        {
            get
            {
                return Adaptee.AllowRetry;
            }
            set
            {
                Adaptee.AllowRetry = value;
            }
        }

        /// <summary>
        ///   Specifies the instrument to connect using a typical Chromeleon URL.
        /// </summary>
        /// <param name='serverName'> The server name, e.g., "Server1" or "NameOrIP:22222". </param>
        /// <param name='instrumentName'> The instrument name, e.g., "DX-100 1". </param>
        public void SetInstrumentToConnect(string serverName, string instrumentName)
        {
            Adaptee.SetInstrumentToConnect(serverName, instrumentName);
        }

        #region ICloneable Members

        /// <summary>
        ///   Creates a copy of these options.
        /// </summary>
        public object Clone()
        {
            // How deep the copy goes depends on the CM Clone. Only the wrapper around the adaptee
            // is newly created here.
            var adaptee = Adaptee.Clone() as Dionex.Chromeleon.InstrumentMethodEditor.Editor.InteractiveInstrumentConnectionOptions;
            return new InteractiveInstrumentConnectionOptions(adaptee);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Internal so that SetInstrumentMethod can hand the CM options directly to the CM editor.
        /// It is set only by the constructors.
        /// </summary>
        internal Dionex.Chromeleon.InstrumentMethodEditor.Editor.InteractiveInstrumentConnectionOptions Adaptee
        {
            get;
            private set;
        }

        #endregion
    }
}
