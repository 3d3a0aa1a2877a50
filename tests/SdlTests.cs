/*
 * Exercises the SDL backend returned by Video.GetVideo: the window's viewport, extension loading
 * in Init, and polled keyboard, mouse and quit events dispatched through Display. It also covers
 * the frame-rate graph toggle, GL error reporting and Fps. Every test runs on one shared GUI
 * thread and reuses a single 320x240 window opened by whichever test comes first. Events are
 * queued with SDL_PushEvent and take effect on the next Display call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Tao.OpenGl;
using Tao.Sdl;
using Xunit;

namespace Talnetec.Video.Tests {
    public class SdlTests {
        const int width = 320, height = 240;
        static readonly GuiThread thread = new GuiThread ();
        /// <summary>
        /// Opened once and kept for the rest of the process; touched only from thread.
        /// </summary>
        static Video video;

        /// <summary>
        /// Every test shares one SDL window: SDL 1.2 has a single video surface per process.
        /// </summary>
        static void Run (Action body) {
            thread.Run (() => {
                if (video == null) {
                    video = Video.GetVideo ();
                    video.Width = width;
                    video.Height = height;
                    video.Init ();
                }
                // An earlier test may leave Quit set by escape or SDL_QUIT, so each test starts
                // from false.
                video.Quit = false;
                body ();
            });
        }

        static void Push (Sdl.SDL_Event sEvent) {
            // The Tao binding declares this parameter out, so the filled-in event travels through
            // this local.
            Sdl.SDL_PushEvent (out sEvent);
        }

        static Sdl.SDL_Event Key (int sym) {
            Sdl.SDL_Event sEvent = new Sdl.SDL_Event ();
            // Both the union's shared type tag and the key member's own type are set, so the event
            // reads as a key press whichever field is checked.
            sEvent.type = sEvent.key.type = Sdl.SDL_KEYDOWN;
            sEvent.key.keysym.sym = sym;
            return sEvent;
        }

        static Sdl.SDL_Event Button (byte type) {
            Sdl.SDL_Event sEvent = new Sdl.SDL_Event ();
            // type is SDL_MOUSEBUTTONDOWN or SDL_MOUSEBUTTONUP; the button is always the left one.
            sEvent.type = sEvent.button.type = type;
            sEvent.button.button = Sdl.SDL_BUTTON_LEFT;
            return sEvent;
        }

        /// <summary>
        /// Draws a black frame, lets Display show it and tells whether the shown frame holds any
        /// pixel that is not black. Mesa's swap leaves the shown frame in the back buffer.
        /// </summary>
        static bool DisplayedFrameHasPixels () {
            Gl.glClearColor (0,0,0,1);
            Gl.glClear (Gl.GL_COLOR_BUFFER_BIT);
            video.Display ();
            // Three bytes per pixel for GL_RGB: 320 * 240 * 3 = 230400 bytes.
            byte[] pixels = new byte[width * height * 3];
            Gl.glReadPixels (0,0,width,height,Gl.GL_RGB,Gl.GL_UNSIGNED_BYTE,pixels);
            return Array.Exists (pixels, b => b != 0);
        }

        [Fact]
        public void GetVideoOpensTheSdlWindowAtItsSizeAndInitLoadsTheExtensions () {
            Run (() => {
                Assert.IsType<VideoSdl> (video);
                int[] viewport = new int[4];
                Gl.glGetIntegerv (Gl.GL_VIEWPORT,viewport);
                Assert.Equal (new int[] { 0, 0, width, height }, viewport);
                // A nonzero handle shows the ARB shader-object entry points were loaded by Init.
                Assert.NotEqual (0,Gl.glCreateShaderObjectARB (Gl.GL_VERTEX_SHADER_ARB));
            });
        }

        [Fact]
        public void InitRefusesAnUnsupportedExtension () {
            Run (() => {
                // ExtensionsToInit is a shared static array, so its first entry is swapped for a
                // name no driver reports and restored in finally for later tests.
                string first = Video.ExtensionsToInit[0];
                Video.ExtensionsToInit[0] = "GL_TALNETEC_missing";
                try {
                    // A fresh Video is used so the shared instance stays initialised; Init throws
                    // a plain Exception naming the missing extension.
                    Exception e = Assert.Throws<Exception> (() => new Video ().Init ());
                    Assert.Equal ("OpenGL extension not supported: GL_TALNETEC_missing",e.Message);
                } finally {
                    Video.ExtensionsToInit[0] = first;
                }
            });
        }

        [Fact]
        public void DisplayDispatchesThePolledEvents () {
            Run (() => {
                // Drains what the window system has queued, such as the pointer entering.
                video.Display ();
                List<string> seen = new List<string> ();
                KeyBoard.KeyEventHandler keys = (s, e) => seen.Add ("key " + e.Key);
                Mouse.MouseMovementEventHandler moves = (s, e) => seen.Add ("move " + e.X + "," + e.Y + "," + e.DX + "," + e.DY);
                Mouse.MouseButtonEventHandler buttons = (s, e) => seen.Add ("button " + e.Buttons);
                KeyBoard.KeyDown += keys;
                Mouse.MouseMovement += moves;
                Mouse.MouseButton += buttons;
                try {
                    Push (Key ('a'));
                    Sdl.SDL_Event motion = new Sdl.SDL_Event ();
                    motion.type = motion.motion.type = Sdl.SDL_MOUSEMOTION;
                    motion.motion.x = 10;
                    motion.motion.y = 40;
                    motion.motion.xrel = 3;
                    motion.motion.yrel = 4;
                    Push (motion);
                    Push (Button (Sdl.SDL_MOUSEBUTTONDOWN));
                    Push (Button (Sdl.SDL_MOUSEBUTTONUP));
                    video.Display ();
                    // SDL counts y down from the top and the event counts it up: 240 - 40 = 200.
                    // The relative motion 3,4 passes through unchanged, the press arrives as -1
                    // and the release as 1.
                    Assert.Equal (new string[] { "key a", "move 10,200,3,4", "button -1", "button 1" },seen);
                    Assert.False (video.Quit);

                    // Escape sets Quit, just as the SDL_QUIT event below does.
                    Push (Key (Sdl.SDLK_ESCAPE));
                    video.Display ();
                    Assert.True (video.Quit);

                    // Reset so that the SDL_QUIT check cannot pass on the escape key's result.
                    video.Quit = false;
                    Sdl.SDL_Event quit = new Sdl.SDL_Event ();
                    quit.type = quit.quit.type = Sdl.SDL_QUIT;
                    Push (quit);
                    video.Display ();
                    Assert.True (video.Quit);
                } finally {
                    KeyBoard.KeyDown -= keys;
                    Mouse.MouseMovement -= moves;
                    Mouse.MouseButton -= buttons;
                }
            });
        }

        [Fact]
        public void PTurnsTheFrameRateGraphOnAndOff () {
            Run (() => {
                // With the graph off, the cleared black frame stays black.
                Assert.False (DisplayedFrameHasPixels ());
                Push (Key ('p'));
                // The key press is handled in this frame's Display; only the frame after it is
                // asserted.
                DisplayedFrameHasPixels ();
                Assert.True (DisplayedFrameHasPixels ());
                Push (Key ('p'));
                DisplayedFrameHasPixels ();
                Assert.False (DisplayedFrameHasPixels ());
            });
        }

        [Fact]
        public void CheckOpenGlErrorsNamesThePendingError () {
            Run (() => {
                // CheckOpenGlErrors writes to Console.Out, so the output is captured and the
                // original writer is restored even if the call throws.
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter ();
                Console.SetOut (output);
                try {
                    // glEnable rejects this value, leaving GL_INVALID_ENUM pending for
                    // CheckOpenGlErrors to report.
                    Gl.glEnable (0x7fff);
                    video.CheckOpenGlErrors ();
                } finally {
                    Console.SetOut (console);
                }
                Assert.Contains ("human readable error\t: GL_INVALID_ENUM",output.ToString ());
            });
        }

        [Fact]
        public void FpsReportsTheMeasuredFrameRate () {
            Run (() => {
                for (int i = 0; i < 5; i++) {
                    // Each frame takes at least 20 ms, so the rate must be positive and at most
                    // 1000 / 20 = 50 fps.
                    Thread.Sleep (20);
                    video.Display ();
                }
                Assert.InRange (video.Fps,float.Epsilon,1000f / 20);
            });
        }
    }
}
