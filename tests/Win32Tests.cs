/*
 * Drives VideoWin32 through its Windows Forms window. It covers the GL control shown by Init,
 * clearing and reading back pixels, closing the form and switching to full screen and back. It
 * also checks that keyboard and mouse input reaches the KeyBoard and Mouse events. Each test
 * builds its own 320x240 VideoWin32 on one shared GUI thread, raises input by invoking the
 * control's protected handlers through reflection, and calls Display so the results take effect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Tao.OpenGl;
using Tao.Platform.Windows;
using Xunit;

namespace Talnetec.Video.Tests {
    /// <summary>
    /// VideoWin32 runs on the stand-in for the Windows calls, stubs/win32stub.c.
    /// </summary>
    public class Win32Tests {
        static readonly GuiThread thread = new GuiThread ();

        /// <summary>
        /// Opens a fresh 320x240 VideoWin32, hands it, its form and its GL control to the body and
        /// disposes the form afterwards.
        /// </summary>
        static void Run (Action<VideoWin32,Form,Control> body) {
            thread.Run (() => {
                VideoWin32 video = new VideoWin32 ();
                video.Width = 320;
                video.Height = 240;
                video.Init ();
                // Init gives no handle to its form, so the most recently opened form is taken as
                // the one it created; its first control is the GL control.
                Form form = Application.OpenForms[Application.OpenForms.Count - 1];
                try {
                    body (video,form,form.Controls[0]);
                } finally {
                    // The window is closed after each test, whether the body passed or threw.
                    form.Dispose ();
                }
            });
        }

        /// <summary>
        /// Raises a control's input event the way Windows Forms does for a message from the window
        /// system, then lets Display pump the queue.
        /// </summary>
        static void Raise (VideoWin32 video,Control glc,string method,EventArgs args) {
            // OnKeyDown, OnMouseDown and OnMouseMove are protected members of Control, hence the
            // non-public lookup; invoking one fires the same handlers a window message would.
            typeof (Control).GetMethod (method,BindingFlags.Instance | BindingFlags.NonPublic).Invoke (glc,new object[] { args });
            video.Display ();
        }

        static List<char> TypeKeys (VideoWin32 video,Control glc,params Keys[] keys) {
            List<char> seen = new List<char> ();
            KeyBoard.KeyEventHandler handler = (s, e) => seen.Add (e.Key);
            KeyBoard.KeyDown += handler;
            try {
                // Each key goes through Raise, so Display runs once per key and any Quit or
                // FullScreen change happens before the next key.
                foreach (Keys key in keys)
                    Raise (video,glc,"OnKeyDown",new KeyEventArgs (key));
            } finally {
                KeyBoard.KeyDown -= handler;
            }
            return seen;
        }

        static int[] DisplaySize () {
            VideoWin32.DEVMODE mode = new VideoWin32.DEVMODE ();
            // ENUM_CURRENT_SETTINGS asks for the mode now in use, so the pair is the current
            // screen resolution.
            VideoWin32.EnumDisplaySettings (null,VideoWin32.ENUM_CURRENT_SETTINGS,ref mode);
            return new int[] { mode.dmPelsWidth, mode.dmPelsHeight };
        }

        [Fact]
        public void InitShowsTheGlControlThatDisplayDrawsAndClosingTheFormQuits () {
            Run ((video, form, glc) => {
                Assert.IsType<SimpleOpenGlControl> (glc);
                Assert.True (form.Visible);
                // The first frame lets the form lay the control out over its client area.
                video.Display ();
                int[] viewport = new int[4];
                Gl.glGetIntegerv (Gl.GL_VIEWPORT,viewport);
                // After layout, the viewport covers the whole control.
                Assert.Equal (new int[] { 0, 0, glc.Width, glc.Height }, viewport);

                Gl.glClearColor (1,0,0,1);
                Gl.glClear (Gl.GL_COLOR_BUFFER_BIT);
                video.Display ();
                byte[] pixel = new byte[3];
                // Reading the centre pixel after Display checks that the red clear reached the
                // control: 255, 0, 0.
                Gl.glReadPixels (glc.Width / 2,glc.Height / 2,1,1,Gl.GL_RGB,Gl.GL_UNSIGNED_BYTE,pixel);
                Assert.Equal (new byte[] { 255, 0, 0 },pixel);
                Assert.False (video.Quit);

                // The next Display sees the closed form and sets Quit.
                form.Close ();
                video.Display ();
                Assert.True (video.Quit);
            });
        }

        [Fact]
        public void FullScreenSwitchesTheDisplayModeToTheWindowAndBack () {
            Run ((video, form, glc) => {
                int[] desktop = DisplaySize ();
                video.FullScreen = true;
                // In full screen the display mode takes the control's size, and the form loses its
                // border and moves to the origin.
                Assert.Equal (new int[] { glc.Width, glc.Height },DisplaySize ());
                Assert.Equal (FormBorderStyle.None,form.FormBorderStyle);
                Assert.Equal (new Point (0,0),form.Location);
                video.FullScreen = false;
                // Leaving full screen restores the resolution read before and a sizable border.
                Assert.Equal (desktop,DisplaySize ());
                Assert.Equal (FormBorderStyle.Sizable,form.FormBorderStyle);
            });
        }

        [Fact]
        public void TypedKeysReachKeyBoardAndEscapeQuits () {
            Run ((video, form, glc) => {
                // Keys.A alone arrives as 'a', and with Shift as 'A'.
                Assert.Equal (new char[] { 'a', 'A' },TypeKeys (video,glc,Keys.A,Keys.A | Keys.Shift));
                Assert.False (video.Quit);
                TypeKeys (video,glc,Keys.Escape);
                Assert.True (video.Quit);

                // With no subscriber the key is dropped.
                FieldInfo subscribers = typeof (KeyBoard).GetField ("KeyDownEvents",BindingFlags.Static | BindingFlags.NonPublic);
                object saved = subscribers.GetValue (null);
                // Clearing the private backing field of KeyDown leaves no subscriber, and raising
                // B must then not throw; the saved list is put back for later tests.
                subscribers.SetValue (null,null);
                try {
                    Raise (video,glc,"OnKeyDown",new KeyEventArgs (Keys.B));
                } finally {
                    subscribers.SetValue (null,saved);
                }
            });
        }

        [Fact]
        public void F1OnlyTogglesFullScreen () {
            Run ((video, form, glc) => {
                // F1 raises no KeyDown at all, and each press flips FullScreen, first on and then
                // off.
                Assert.Empty (TypeKeys (video,glc,Keys.F1));
                Assert.True (video.FullScreen);
                Assert.Empty (TypeKeys (video,glc,Keys.F1));
                Assert.False (video.FullScreen);
            });
        }

        [Fact]
        public void MouseButtonsArriveAsTheirBitmaskAndMovesCountYUpInTheResizedWindow () {
            Run ((video, form, glc) => {
                List<string> seen = new List<string> ();
                Mouse.MouseButtonEventHandler handler = (s, e) => seen.Add ("button " + e.Buttons);
                Mouse.MouseMovementEventHandler moves = (s, e) => seen.Add ("move " + e.X + "," + e.Y);
                Mouse.MouseButton += handler;
                Mouse.MouseMovement += moves;
                try {
                    // Left, middle and right presses arrive as the bits 1, 2 and 4.
                    foreach (MouseButtons button in new MouseButtons[] { MouseButtons.Left, MouseButtons.Middle, MouseButtons.Right })
                        Raise (video,glc,"OnMouseDown",new MouseEventArgs (button,1,5,5,0));
                    // The next Display lets the video pick up the control's new size, which the
                    // last assertion checks.
                    form.ClientSize = new Size (200,100);
                    video.Display ();
                    // Windows counts y = 10 from the top, and the event counts from the bottom as
                    // glc.Height - 10; for a 100-pixel-high control that is 90.
                    Raise (video,glc,"OnMouseMove",new MouseEventArgs (MouseButtons.None,0,5,10,0));
                } finally {
                    Mouse.MouseButton -= handler;
                    Mouse.MouseMovement -= moves;
                }
                Assert.Equal (new string[] { "button 1", "button 2", "button 4", "move 5," + (glc.Height - 10) },seen);
                // Width and Height follow the resized control.
                Assert.Equal (new int[] { glc.Width, glc.Height },new int[] { video.Width, video.Height });
            });
        }
    }
}
