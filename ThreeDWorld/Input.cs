/*
 * Tracks keyboard and mouse-button state, plus the pointer position, in static fields that the
 * event handlers of one UI element update, so game code can poll input instead of handling events.
 * SetSource has to run before IsKeyDown, because the key dictionary is created there.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace ThreeDWorld
{
    public static class Input
    {
        #region Fields

        /// <summary>
        /// Keys are added the first time they go down or up, and then keep their last state.
        /// </summary>
        private static Dictionary<Key, bool> _KeyState;

        #endregion

        #region Parameter(s)

        public static bool LeftMouseDown { get; set; }
        public static bool RightMouseDown { get; set; }
        public static Microsoft.Xna.Framework.Vector2 MousePosition { get; set; }
        #endregion

        #region Method(s)

        public static void SetSource(UIElement element)
        {
            // A new SetSource call clears all state and subscribes the handlers to the element it
            // is given.
            _KeyState = new Dictionary<Key, bool>();
            LeftMouseDown = false;
            RightMouseDown = false;
            MousePosition = Microsoft.Xna.Framework.Vector2.Zero;

            element.KeyDown += OnKeyDown;
            element.KeyUp += OnKeyUp;

            element.MouseLeftButtonDown += OnLeftMouseDown;
            element.MouseLeftButtonUp += OnLeftMouseUp;

            element.MouseRightButtonDown += OnRightMouseDown;
            element.MouseRightButtonUp += OnRightMouseUp;

            element.MouseMove += OnMouseMove;
        }

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            _KeyState[e.Key] = true;
        }
        private static void OnKeyUp(object sender, KeyEventArgs e)
        {
            _KeyState[e.Key] = false;
        }

        private static void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            LeftMouseDown = true;
        }
        private static void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            LeftMouseDown = false;
        }

        private static void OnRightMouseDown(object sender, MouseButtonEventArgs e)
        {
            RightMouseDown = true;
        }
        private static void OnRightMouseUp(object sender, MouseButtonEventArgs e)
        {
            RightMouseDown = false;
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            // GetPosition(null) is called once per coordinate. The WPF/Silverlight Point doubles
            // are narrowed to float.
            MousePosition = new Microsoft.Xna.Framework.Vector2((float)e.GetPosition(null).X, (float)e.GetPosition(null).Y);
        }
        #endregion
         
        #region Method(s)

        public static bool IsKeyDown(Key key)
        {
            var result = false;

            // Keys with no event recorded yet report false.
            if (_KeyState.ContainsKey(key))
                result = _KeyState[key];

            return result;
        }

        #endregion
    }
}
