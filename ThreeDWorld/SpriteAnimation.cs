/*
 * Plays a sprite-sheet animation: a frame counter steps through grid cells over time, and each
 * cell is drawn as a region of the sheet through the game's Sprite3DBatch. Update advances the
 * cell and Draw renders it. Reset restarts playback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// This class is a sprite sheet animation.
    /// </summary>
    public class SpriteAnimation
    {
        #region Fields

        public Vector3 Position;
        public Vector2 Size;
        public Vector3 Color;
        public float Alpha;
        public BlendState BlendState;
        public bool Visible;

        private Texture2D _Sheet;
        private int _Rows, _Columns;
        private int _CellWidth, _CellHeight;
        private int _Speed;
        private int _Cell;
        private float _Counter;
        private bool _Looping;
        #endregion

        #region Parameter(s)

        public Game Game { get; private set; }
        public Sprite3DBatch Sprite3DBatch { get { return Game.Sprite3DBatch; } }

        public bool Done { get; private set; }
        #endregion

        #region Constructor(s)

        public SpriteAnimation(Game game, Texture2D sheet, int rows, int columns, int cellWidth, int cellHeight, int speed, bool looping)
        {
            this.Game = game;
            Position = Vector3.Zero;
            // Defaults are a 64×64 size, white color, full alpha and additive blending.
            Size = new Vector2(64, 64);
            Color = new Vector3(1.0f, 1.0f, 1.0f);
            Alpha = 1.0f;
            BlendState = BlendState.Additive;
            Visible = true;

            _Sheet = sheet;
            _Rows = rows;
            _Columns = columns;
            _CellWidth = cellWidth;
            _CellHeight = cellHeight;
            _Speed = speed;
            _Looping = looping;
            Reset();
        }
        #endregion

        #region Method(s)
        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            _Cell = 0;
            _Counter = 0.0f;

            // A 1×1 sheet has only one cell, so it counts as done right away.
            Done = _Rows == 1 && _Columns == 1;
        }

        /// <summary>
        /// Update
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (!Visible || Done)
                return;

            // Speed is in cells per unit of elapsed time. With speed 10 and elapsed 0.05, each
            // update adds 0.5, so the cell changes every second update.
            _Counter += _Speed * elapsedTime;

            if (_Counter >= 1.0f)
            {
                if (_Looping)
                {
                    // Wraps to the first cell. On a 4×4 sheet, cell 15 goes to 0.
                    _Cell = (_Cell + 1) % (_Rows * _Columns);
                    _Counter = 0.0f;
                }
                else
                {
                    // A non-looping animation stays on its last cell and sets Done, which stops
                    // any further updates.
                    if (_Cell == _Rows * _Columns - 1)
                    {
                        _Counter = 1.0f;
                        Done = true;
                    }
                    else
                    {
                        _Cell++;
                        _Counter = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw()
        {
            // Done does not hide the sprite. A finished non-looping animation keeps drawing its
            // last cell while Visible.
            if (Visible)
            { 
                // Cells are numbered row by row. With 4 columns, cell 5 is row 1, column 1, so the
                // source rectangle starts at (cellWidth, cellHeight).
                int row = _Cell / _Columns;
                int column = _Cell % _Columns;
                
                this.Sprite3DBatch.Draw(_Sheet, Position, Size, new Rectangle(column * _CellWidth, row * _CellHeight, _CellWidth, _CellHeight), Color, Alpha, BlendState);
            }
        }
        #endregion
    }
}
