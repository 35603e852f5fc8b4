/*
 * Holds the four values that describe an animation in read-only fields set once by the
 * constructor. It compares two sequences by value across all four fields.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ThreeDWorld
{
    /// <summary>
    /// A struct that contains values defining an animation
    /// </summary>
    public struct Sequence : IEquatable<Sequence>
    {
        public readonly int StartFrame;
        public readonly int EndFrame;
        public readonly int Speed;
        public readonly bool Looping;
        public Sequence(int startFrame, int endFrame, int speed, bool looping)
        {
            StartFrame = startFrame;
            EndFrame = endFrame;
            Speed = speed;
            Looping = looping;
        }
        /// <summary>
        /// Sequences are equal only when all four fields match. For example, (0, 10, 5, true) and
        /// (0, 10, 5, false) differ only in Looping and are not equal.
        /// </summary>
        public bool Equals(Sequence sequence)
        {
            return this.StartFrame == sequence.StartFrame &&
                this.EndFrame == sequence.EndFrame &&
                this.Speed == sequence.Speed &&
                this.Looping == sequence.Looping;
        }
    }
}
