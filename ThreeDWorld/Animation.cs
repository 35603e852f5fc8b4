using Microsoft.Xna.Framework;

namespace ThreeDWorld
{
    public class Animation
    {
        #region Fields

        Sequence _Seq;
        int _I;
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
            _I = _Seq.StartFrame;
            _Amount = 0;

            Done = _Seq.StartFrame == _Seq.EndFrame;
        }

        #endregion

        #region Update Method

        public void Update(KeyFrameMesh mesh, float elapsedTime)
        {
            int v = _I;
            int v2 = _I + 1;

            if (v == _Seq.EndFrame)
            {
                v2 = _Seq.StartFrame;
            }

            Bounds = mesh.KeyFrames[v].LerpBounds(mesh.KeyFrames[v2], _Amount);

            if (Done) return;

            _Amount += _Seq.Speed * elapsedTime;

            if (_Amount >= 1)
            {
                if (_Seq.Looping)
                {
                    if (_I == _Seq.EndFrame)
                    {
                        _I = _Seq.StartFrame;
                    }
                    else
                    {
                        _I++;
                    }

                    _Amount = 0;
                }
                else
                {
                    if (_I == _Seq.EndFrame - 1)
                    {
                        _Amount = 1;

                        Done = true;
                    }
                    else
                    {
                        _I++;

                        _Amount = 0;
                    }
                }
            }

            v = _I;
            v2 = _I + 1;

            if (v == _Seq.EndFrame)
            {
                v2 = _Seq.StartFrame;
            }

            Bounds = mesh.KeyFrames[v].LerpBounds(mesh.KeyFrames[v2], _Amount);
        }

        #endregion

        #region Draw Method

        public void Draw(KeyFrameMesh mesh)
        {
            int v = _I;
            int v2 = _I + 1;

            if (v == _Seq.EndFrame)
            {
                v2 = _Seq.StartFrame;
            }

            mesh.Draw(v, v2, _Amount);
        }

        #endregion
    }
}
