/*
 * Names four trigger choices: none, or after an injection, sequence or queue.
 */
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue
{
    public enum TriggerOption
    {
        /// <summary>
        /// Value zero, so default-initialized fields read as None.
        /// </summary>
        None,
        AfterInjection,
        AfterSequence,
        AfterQueue
    }
}
