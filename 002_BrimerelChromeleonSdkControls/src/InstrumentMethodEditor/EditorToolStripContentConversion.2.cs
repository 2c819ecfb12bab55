/*
 * Converts tool-strip flag sets between the SDK enum and the Chromeleon editor's enum, and wraps a
 * page validation exception as a validation result. ConvertFlags walks every defined value of the
 * input enum and ORs in the converted value of each one whose bits are all present in the input.
 * The two public conversions pass the private one-value switch maps to ConvertFlags and cast the
 * resulting int back to the target enum. The validation result treats a null exception as success.
 */
using System;

using Brimerel.Chromeleon.Sdk.Common;

using CmEditorToolStripContent = Dionex.Chromeleon.InstrumentMethodEditor.Editor.EditorToolStripContent;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
    internal static class FlaggedEnumConversionHelper
    {
        public static int ConvertFlags<TIn, TOut>(
            TIn inFlags, Func<TIn, TOut> converter )
                where TIn: struct, IConvertible
                where TOut: struct, IConvertible
        {
            // The generic constraints cannot require an enum, so that is checked at run time
            // before any value is converted.
            if(!typeof(TIn).IsEnum)
                throw new ArgumentException("TIn is not an enum");
            if(!typeof(TOut).IsEnum)
                throw new ArgumentException("TOut is not an enum");

            var outFlags = 0;
            foreach(TIn flag in Enum.GetValues(typeof(TIn)))
            {
                var flagInt = flag.ToInt32(System.Globalization.NumberFormatInfo.InvariantInfo);
                var inFlagsInt = inFlags.ToInt32(System.Globalization.NumberFormatInfo.InvariantInfo);
                // A member passes only if all its bits are set in the input. For example, input
                // 0b0101 with members 0b0001, 0b0010 and 0b0100 passes 0b0001 and 0b0100 and skips
                // 0b0010. A defined value of 0 always passes this test, so its converted value is
                // ORed in too.
                if((flagInt & inFlagsInt) == flagInt)
                    outFlags |= converter(flag).ToInt32(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            return outFlags;
        }
    }

    internal static class EditorToolStripContentConversion
    {
        public static CmEditorToolStripContent CmToolStripContentFlags(
            EditorToolStripContent sdkFlags)
        {
            // Bits with no defined SDK member are never visited, so they are dropped from the
            // result.
            int cmFlags = FlaggedEnumConversionHelper.ConvertFlags<EditorToolStripContent, CmEditorToolStripContent>(
                sdkFlags, CmToolStripContent );

            return (CmEditorToolStripContent)cmFlags;
        }

        public static EditorToolStripContent SdkToolStripContentFlags(
            CmEditorToolStripContent cmFlags)
        {
            int sdkFlags = FlaggedEnumConversionHelper.ConvertFlags<CmEditorToolStripContent, EditorToolStripContent>(
                cmFlags, SdkToolStripContent );

            return (EditorToolStripContent)sdkFlags;
        }

        #region Implementation

        private static CmEditorToolStripContent CmToolStripContent(
            EditorToolStripContent sdkContent)
        {
            switch(sdkContent)
            {
            case EditorToolStripContent.InstrumentSelector:
                return CmEditorToolStripContent.InstrumentSelector;
            case EditorToolStripContent.ReadyCheck:
                return CmEditorToolStripContent.ReadyCheck;
            case EditorToolStripContent.ScriptEditorCommands:
                // The names differ here: ScriptEditorCommands on the SDK side maps to
                // ScriptCommands on the Chromeleon side.
                return CmEditorToolStripContent.ScriptCommands;
            case EditorToolStripContent.ViewCommands:
                return CmEditorToolStripContent.ViewCommands;
            }
            // Any value not listed above falls through to None.
            return CmEditorToolStripContent.None;
        }

        private static EditorToolStripContent SdkToolStripContent(
            CmEditorToolStripContent cmContent)
        {
            switch(cmContent)
            {
            case Dionex.Chromeleon.InstrumentMethodEditor.Editor.EditorToolStripContent.InstrumentSelector:
                return EditorToolStripContent.InstrumentSelector;
            case Dionex.Chromeleon.InstrumentMethodEditor.Editor.EditorToolStripContent.ReadyCheck:
                return EditorToolStripContent.ReadyCheck;
            case Dionex.Chromeleon.InstrumentMethodEditor.Editor.EditorToolStripContent.ScriptCommands:
                return EditorToolStripContent.ScriptEditorCommands;
            case Dionex.Chromeleon.InstrumentMethodEditor.Editor.EditorToolStripContent.ViewCommands:
                return EditorToolStripContent.ViewCommands;
            }
            // Any value not listed above falls through to None, mirroring CmToolStripContent.
            return EditorToolStripContent.None;
        }

        #endregion
    }

    internal class InstrumentMethodValidationResult: IInstrumentMethodValidationResult
    {
        public InstrumentMethodValidationResult(Dionex.Chromeleon.InstrumentMethod.Interfaces.PageValidationException adaptee)
        {
            Adaptee = adaptee;
        }

        private Dionex.Chromeleon.InstrumentMethod.Interfaces.PageValidationException Adaptee { get; set; }

        public bool Success
        {
            get
            {
                // A null exception means validation passed.
                return Adaptee == null;
            }
        }

        public string ErrorMessage
        {
            get
            {
                // On success the message is empty rather than null.
                if (Adaptee == null)
                    return string.Empty;

                return Adaptee.Message;
            }
        }

        public void ShowErrorMessage(System.Windows.Forms.IWin32Window parentWindow)
        {
            // When validation passed there is nothing to show, so no dialog opens.
            if (Adaptee != null)
                Adaptee.ShowErrorMessage(parentWindow);
        }
    }
}
