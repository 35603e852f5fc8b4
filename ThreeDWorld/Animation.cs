/*
 * Plays a keyframe sequence by holding a current frame and a blend amount from 0 to 1 toward the
 * following frame, where the frame after EndFrame wraps back to StartFrame. Update advances the
 * amount by Speed times elapsed time, steps or stops the frame, and recomputes Bounds by blending
 * the two keyframes' bounds. Draw hands the same frame pair and amount to the mesh. Assigning a
 * different Sequence restarts playback through Reset.
 */
using Microsoft.Xna.Framework;

namespace ThreeDWorld
{
    public class Animation
    {
        #region Fields

        Sequence _Seq;
        int _Frame;
        float _Amount;

        #endregion

        #region Properties

        public bool Done { get; private set; }

        public BoundingBox Bounds { get; private set; }

        public Sequence Sequence
        {
            get { return _Seq; }
            set
            {
                // An equal sequence keeps the current progress; only a different one restarts.
                if (!_Seq.Equals(value))
                {
                    _Seq = value;

                    Reset();
                }
            }
        }

        #endregion

        #region Constructor(s)

        public Animation()
        {
            _Seq = new Sequence(0, 0, 0, false);

            Reset();
        }

        #endregion

        #region Reset Method

        public void Reset()
        {
            _Frame = _Seq.StartFrame;
            _Amount = 0;

            // A sequence whose start and end frames match is finished at once and never advances.
            Done = _Seq.StartFrame == _Seq.EndFrame;
        }

        #endregion

        #region Update Method

        public void Update(KeyFrameMesh mesh, float elapsedTime)
        {
            int nextFrame = _Frame + 1;

            if (_Frame == _Seq.EndFrame)
            {
                nextFrame = _Seq.StartFrame;
            }

            // Bounds are refreshed before the Done check, so a finished animation still reports
            // them.
            Bounds = mesh.KeyFrames[_Frame].LerpBounds(mesh.KeyFrames[nextFrame], _Amount);

            if (Done) return;

            _Amount += _Seq.Speed * elapsedTime;

            // Any excess over 1 is dropped. For example, amount 0.9 plus Speed 2 times 0.1 seconds
            // gives 1.1, and the next frame starts at 0, not 0.1.
            if (_Amount >= 1)
            {
                if (_Seq.Looping)
                {
                    if (_Frame == _Seq.EndFrame)
                    {
                        _Frame = _Seq.StartFrame;
                    }
                    else
                    {
                        _Frame++;
                    }

                    _Amount = 0;
                }
                else
                {
                    // A non-looping sequence stops on EndFrame - 1 with amount 1, so its final
                    // pose equals keyframe EndFrame and it never wraps.
                    if (_Frame == _Seq.EndFrame - 1)
                    {
                        _Amount = 1;

                        Done = true;
                    }
                    else
                    {
                        _Frame++;

                        _Amount = 0;
                    }
                }
            }

            nextFrame = _Frame + 1;

            if (_Frame == _Seq.EndFrame)
            {
                nextFrame = _Seq.StartFrame;
            }

            Bounds = mesh.KeyFrames[_Frame].LerpBounds(mesh.KeyFrames[nextFrame], _Amount);
        }

        #endregion

        #region Draw Method

        public void Draw(KeyFrameMesh mesh)
        {
            int nextFrame = _Frame + 1;

            if (_Frame == _Seq.EndFrame)
            {
                nextFrame = _Seq.StartFrame;
            }

            mesh.Draw(_Frame, nextFrame, _Amount);
        }

        #endregion
    }
}
