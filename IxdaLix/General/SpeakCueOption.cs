/*
 * How Speech.Speak cues a text against the texts already queued: exactly one of the modes
 * Overlap, Override or Enqueue, optionally combined with the MainThreadOnly flag.
 */
using System;

namespace IxdaLix.General
{
    [Flags]
    public enum SpeakCueOption
    {
        /// <summary>
        /// Cancels this speech's queued texts and speaks at once, over other speeches.
        /// </summary>
        Overlap = 1,
        /// <summary>
        /// Cancels the queued texts of every speech and speaks at once.
        /// </summary>
        Override = 2,
        /// <summary>
        /// Cancels this speech's queued texts and waits at the end of the queue until no speech
        /// is speaking.
        /// </summary>
        Enqueue = 4,
        /// <summary>
        /// Speaks when the texts spoken before it have ended; the same as Enqueue.
        /// </summary>
        AtSpeakCueEnd = Enqueue,
        /// <summary>
        /// Speaks on the calling thread instead of a pool thread.
        /// </summary>
        MainThreadOnly = 0x100
    }
}
