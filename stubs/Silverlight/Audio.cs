/*
 * Stand-in for Silverlight 5's audio (Microsoft.Xna.Framework.Audio), which can't play here: only the
 * members that the project calls. A sound is a PCM WAV; it makes no noise, but an instance plays for the
 * sound's length in real time. Started tells a host of each sound that starts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Stopped }

    public class SoundEffect
    {
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Reads a RIFF/WAVE stream's byte rate and data length, and refuses any other stream.
        /// </summary>
        public static SoundEffect FromStream(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] header = reader.ReadBytes(12);
            if (header.Length < 12 || Encoding.ASCII.GetString(header, 0, 4) != "RIFF" || Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
                throw new ArgumentException("The stream is no RIFF/WAVE file.");
            int byteRate = 0;
            while (true)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "data")
                    return new SoundEffect { Duration = TimeSpan.FromSeconds((double)size / byteRate) };
                byte[] data = reader.ReadBytes(size + (size & 1));
                if (chunk == "fmt ")
                    byteRate = BitConverter.ToInt32(data, 8);
            }
        }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(this); }
    }

    public class SoundEffectInstance
    {
        public static event Action<SoundEffectInstance> Started;

        readonly Stopwatch _Clock = new Stopwatch();

        public SoundEffect SoundEffect { get; private set; }

        internal SoundEffectInstance(SoundEffect soundEffect) { SoundEffect = soundEffect; }

        public SoundState State
        {
            get { return _Clock.IsRunning && _Clock.Elapsed < SoundEffect.Duration ? SoundState.Playing : SoundState.Stopped; }
        }

        public void Play()
        {
            _Clock.Restart();
            if (Started != null)
                Started(this);
        }
    }
}
