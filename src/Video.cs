/*
 * Opens an OpenGL window, processes its input once per frame and forwards that input to the static
 * KeyBoard and Mouse events. Video holds the shared settings, a ring buffer of frame rates and the
 * GL helpers. VideoSdl and VideoWin32 each subscribe their Resize to ResizeEvent, so setting Width
 * or Height once both are nonzero re-creates the video mode or viewport. A caller configures size,
 * title and fullscreen, then calls Init, then calls Display after each drawn frame. Display checks
 * GL errors, samples the frame rate, optionally overlays the graph and dispatches window events,
 * raising Quit when the user closes or escapes.
 */
using Tao.OpenGl;
using Tao.Sdl;
using System;
using System.Collections.Generic;
using Tao.Platform.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Talnetec.Video {
    /// <summary>
    /// The surface callers drive: configure it, call Init once, then call Display per frame.
    /// </summary>
    public interface IVideo {
        int Width {get; set;}
        int Height {get; set;}
        String Title {get; set;}
        bool FullScreen {get; set;}
        float Fps {get;}

        void Display ();
                void Init ();
                void Resize (object sender,int width,int height);
                void ResizeEventWrapper (object sender,int width,int height);
    }
    public class Video :IVideo {
        /// <summary>
        /// Init loads these in order and throws on the first one the driver lacks; extensions
        /// loaded before it stay loaded.
        /// </summary>
        public static readonly string[] ExtensionsToInit = new string[] {
            "GL_ARB_shader_objects",
            "GL_ARB_vertex_shader",
            "GL_ARB_fragment_shader",
            "GL_ARB_vertex_program",
            "GL_ARB_fragment_program",
            "GL_EXT_framebuffer_object",
            "GL_ARB_multitexture",
            "GL_ARB_shading_language_100"
};

        /// <summary>
        /// Maps glGetError codes to their names for CheckOpenGlErrors. It is static, so each new
        /// Video rebuilds it.
        /// </summary>
        public static Dictionary<int,string> GlErrors;

        /// <summary>
        /// Set when the window closes or Escape is pressed. Nothing here clears it, so it is a
        /// one-way signal to the caller.
        /// </summary>
        public bool Quit;

        public delegate void ResizeEventHandler (object sender,int width,int height);
        public event ResizeEventHandler ResizeEvent;

        /// <summary>
        /// Raises ResizeEvent directly, with no zero-size check, so SDL resize notifications reach
        /// the subclass Resize.
        /// </summary>
        public void ResizeEventWrapper (object sender,int width,int height){
	  ResizeEvent(sender, width, height);
        }

        protected int width;

        public int Width {
            get {
                return width;
            }
            // Raises ResizeEvent only once both sides are nonzero. Setting Width = 800 while
            // height is 0 does nothing; setting Height = 600 afterwards fires one resize to
            // 800x600.
            set {
                width = value;
                if (height != 0 && width != 0)
                    this.ResizeEvent (this,width,height);
            }
        }

        protected int height;

        public int Height {
            get {
                return height;
            }
            set {
                height = value;
                if (height != 0 && width != 0)
                    this.ResizeEvent (this,width,height);
            }
        }

        protected String title;
        public String Title {
            get {
                return title;
            }
            set {
                title = value;
                setTitle (value);
            }
        }
        /// <summary>
        /// Rate from the last single frame, not an average: 1000 divided by that frame's
        /// milliseconds.
        /// </summary>
        public float fps;

        public float Fps {
            get {
                return fps;
            }
        }

        /// <summary>
        /// Hook that pushes the title to the window. The base does nothing, so there the value is
        /// only stored.
        /// </summary>
        virtual protected void setTitle (String title) {
        }
        bool fullScreen;

        public bool FullScreen {
            get {
                return fullScreen;
            }
            // Applies the change at once through setFullscreen. VideoSdl keeps the base version,
            // so it honours the flag only on its next Init or Resize.
            set {
                fullScreen = value;
                setFullscreen();
            }
        }
        bool motionBlur;

        public bool MotionBlur {
            get {
                return motionBlur;
            }
            set {
                motionBlur = value;
            }
        }

        public int Counter = 10;
        /// <summary>
        /// Ring buffer of fps samples, written by updateTimes and plotted by drawGraph.
        /// </summary>
        float[] times = new float[samplereso];
        int timeUpdateNr;

        /// <summary>
        /// Measures the time between successive updateTimes calls and is restarted on each call.
        /// </summary>
        Stopwatch lastTime = Stopwatch.StartNew ();

        public DateTime lastDrawn = DateTime.Now;
        float updateTime;

        /// <summary>
        /// Every instance subscribes to the static KeyBoard.KeyDown, so a 'p' key press toggles its
        /// graph.
        /// </summary>
        public Video () {
            GlErrors = new Dictionary<int,string>();
            GlErrors.Add(Gl.GL_INVALID_ENUM , "GL_INVALID_ENUM" );
            GlErrors.Add(Gl.GL_INVALID_VALUE, "GL_INVALID_VALUE"  );
            GlErrors.Add(Gl.GL_INVALID_OPERATION , "GL_INVALID_OPERATION"  );
            GlErrors.Add(Gl.GL_STACK_OVERFLOW , "GL_STACK_OVERFLOW"  );
            GlErrors.Add(Gl.GL_STACK_UNDERFLOW , "GL_STACK_UNDERFLOW"  );
            GlErrors.Add(Gl.GL_OUT_OF_MEMORY , "GL_OUT_OF_MEMORY"  );
	    KeyBoard.KeyDown += new KeyBoard.KeyEventHandler(KeyDownEventHandler);
                }

        /// <summary>
        /// Windows and Unix both get VideoSdl, and VideoWin32 is not chosen here. Any other
        /// platform id throws.
        /// </summary>
        public static Video GetVideo () {
            PlatformID pid = Environment.OSVersion.Platform;
            switch (pid) {
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.Win32NT:
                    return new VideoSdl();
                case PlatformID.Unix:
                    return new VideoSdl();
                default:
                    throw new Exception ("so suitable video driver found for : " + pid);
            }
        }
        private static readonly int samplereso = 1000;

        /// <summary>
        /// Needs a current GL context, because extension queries go through the active context. The
        /// subclasses create the context before calling this.
        /// </summary>
        virtual public void Init () {
            foreach (string extension in ExtensionsToInit) {
                if (GlExtensionLoader.IsExtensionSupported(extension)) {
                    GlExtensionLoader.LoadExtension (null,extension,false);
                }else {
                    throw new Exception ("OpenGL extension not supported: " + extension);
                }
            }
        }
/// <summary>
/// Call once per frame. t is the milliseconds since the last call; a 20 ms frame gives fps = 50. A
/// sample is stored only after more than 25 ms have accumulated, so the graph is not flooded at
/// high frame rates.
/// </summary>
protected void updateTimes(){
    // ElapsedTicks / Frequency gives seconds, and multiplying by 1000 gives ms. For example,
    // 200,000 ticks at 10 MHz is 20 ms.
    float t = (float)lastTime.ElapsedTicks / Stopwatch.Frequency * 1000f;
    updateTime += t;
    // A zero interval keeps the previous fps rather than dividing by zero.
    if (t != 0)
        fps = 1000f/t;
    if (updateTime > 25f)
    {
        // The slot wraps with the sample count, so sample 1003 overwrites slot 3. drawGraph plots
        // in slot order, not time order.
        times[timeUpdateNr % samplereso] = fps;
        timeUpdateNr ++;
        updateTime = 0;
    }
    // Restarts the stopwatch so the next call measures only the following frame.
    lastTime.Reset ();
    lastTime.Start ();
}

        protected void toggleFullscreen()
        {
          FullScreen = !FullScreen;
        }

        protected bool showFpsGraph;
    	/// <summary>
    	/// Toggles the overlay on each 'p'. VideoWin32 lowercases letters before raising the event,
    	/// so an unshifted P key matches.
    	/// </summary>
    	public void KeyDownEventHandler(object sender, KeyBoard.KeyEventArgs kea)
    	{
	  if( kea.Key == 'p' )
	  {
	    showFpsGraph = !showFpsGraph;
	  }
	}
        public void drawGraph () {

            // Saves all attributes and both matrices so the scene's state returns unchanged after
            // the overlay. The pops at the end must stay matched with these pushes.
            Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);

            Gl.glMatrixMode (Gl.GL_PROJECTION);
            Gl.glPushMatrix ();
            Gl.glLoadIdentity ();
            Glu.gluPerspective (60, (double)Width / Height, 1, 1000);
            Gl.glMatrixMode (Gl.GL_MODELVIEW);
            Gl.glPushMatrix ();
            Gl.glLoadIdentity ();

            // Places the 10x10 graph area at -5..5 on both axes, 10 units in front of the
            // 60-degree camera.
            Gl.glTranslatef(-5,-5,-10f);

    double maxFps = 200.0;
            Gl.glBegin (Gl.GL_LINES);
            // Draws 21 grid lines at y = j/2 from 0 to 10, one every 10 fps up to maxFps 200.
            // Lines j = 0, 10 and 20 (0, 100 and 200 fps) are brighter.
            for (int j = 0; j < 21; ++j) {
                double line = 100*(j/maxFps);
                if( j % 10 == 0 )
                  Gl.glColor3d (0.5f,0.5f,0.5f);
                else
                  Gl.glColor3d (0.2,0.2,0.2);
                Gl.glVertex3d (0,line,0);
                Gl.glVertex3d (10,line,0);
            }
            Gl.glEnd ();

            double offx = 0;
            // 1000 samples across 10 units gives 0.01 per sample.
            double dx = 10.0 / samplereso;
            Gl.glBegin (Gl.GL_LINE_STRIP);

            Gl.glColor3d (0.3,0.3,1.0);
            foreach (float f in times) {
                // Uses the same scale as the grid, so 60 fps lands at y = 3.
                double y = 10*(f/maxFps);
                Gl.glVertex3d(offx,y,0);
                offx += dx;
            }
            Gl.glEnd ();

            Gl.glColor3d (1,1,1);

            Gl.glMatrixMode (Gl.GL_PROJECTION);
            Gl.glPopMatrix ();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPopMatrix();
            Gl.glPopAttrib();
        }
        public void CheckOpenGlErrors () {
            // glGetError returns and clears one error flag per call, so each call reports at most
            // one error.
            int error = Gl.glGetError ();
            if (error != Gl.GL_NO_ERROR) {
              Console.WriteLine ("---------------------");
              Console.WriteLine ("OPENGL STATE ERROR");
              // Codes missing from GlErrors print only the number.
              if(GlErrors.ContainsKey(error ))
                      Console.WriteLine ("human readable error\t: "+GlErrors [error ]);
              Console.WriteLine ("error code \t: "+ error);
              Console.WriteLine ("---------------------");
            }
        }
        virtual public void Display () {
        }

        /// <summary>
        /// Resets both matrices and sets the viewport to the new size. Any projection the caller
        /// set up must be rebuilt afterwards.
        /// </summary>
        virtual public void Resize (object sender,int width,int height) {
            Console.WriteLine ("resizing to "+width+"x"+height);
            //revert projection and world matrix in case the user did something terrible
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Gl.glViewport(
                0,        /* x position of viewport */
                0,        /* y position of viewport */
                width,        /* width of viewport */
                height       /* height of viewport */
            );
        }
        /// <summary>
        /// The base cannot switch display modes; VideoWin32 overrides this.
        /// </summary>
        virtual protected void setFullscreen () {
            Console.WriteLine ("toggle fullscreen not supported");
        }
        public override string ToString () {
            return "width\t: " + Width + "\nheight\t: " + Height + "\nfullscreen\t: "+ FullScreen + "\nMotionBlur\t: "+ MotionBlur+ "\ntitle\t: "+Title +"\n";
        }

    }

    public class VideoSdl :Video {
        public VideoSdl () {
            // SDL video starts here so the SDL calls in Resize already work once setting Width and
            // Height triggers ResizeEvent.
            Sdl.SDL_Init (Sdl.SDL_INIT_VIDEO);

            // Makes Width and Height changes re-create the SDL video mode.
            this.ResizeEvent+= new ResizeEventHandler (Resize);
        }
        ~VideoSdl () {
            Sdl.SDL_Quit();
            Console.WriteLine ("video destructor called");
        }
        public override void Init () {
            Console.WriteLine ("video init called");
            // Uses the same flags as Resize; fullscreen takes effect only here or on a resize.
            int flags = Sdl.SDL_OPENGL | Sdl.SDL_DOUBLEBUF;
            if (FullScreen)
                flags |= Sdl.SDL_FULLSCREEN;

            Sdl.SDL_SetVideoMode (Width,Height,0,flags );

            Sdl.SDL_ShowCursor (Sdl.SDL_DISABLE);
            base.Init();
        }
        protected override void setTitle (String title) {
            Sdl.SDL_WM_SetCaption (title,null);
        }

        public override void Resize (object sender,int width,int height) {
            int flags = Sdl.SDL_OPENGL | Sdl.SDL_DOUBLEBUF;
            if (FullScreen)
                flags |= Sdl.SDL_FULLSCREEN;

            // Requests an 8-bit alpha channel before setting the mode, which Init does not
            // request.
            Sdl.SDL_GL_SetAttribute (Sdl.SDL_GL_ALPHA_SIZE, 8);
            // Uses the width and height parameters, not the fields.
            Sdl.SDL_SetVideoMode (width,height,0,flags );

            Sdl.SDL_ShowCursor (Sdl.SDL_DISABLE);

            base.Resize (this,width,height);
        }

        public override void Display () {
            // Runs after the caller's drawing. Errors are checked, timing is sampled and the graph
            // is overlaid, then events are handled and the frame is swapped.
            CheckOpenGlErrors ();
            updateTimes();

            if( showFpsGraph )
              drawGraph();

            Sdl.SDL_Event sEvent;

            // Drains every pending event, so input handlers run here on the thread calling
            // Display.
            while (Sdl.SDL_PollEvent (out sEvent) != 0)
                switch (sEvent.type) {
                    case Sdl.SDL_QUIT:
                        Console.WriteLine ("user wants to escape");
                        Quit = true;
                        break;
                    case Sdl.SDL_VIDEORESIZE:
                        Console.WriteLine ("user wants to resize");
                        // Goes through ResizeEventWrapper rather than the setters, so the Width
                        // and Height fields keep their old values while the mode and viewport
                        // change.
                        ResizeEventWrapper (null, sEvent.resize.w, sEvent.resize.h);
                        break;
                    case Sdl.SDL_KEYDOWN:
                        // Escape sets Quit and is still forwarded as a key.
                        if (sEvent.key.keysym.sym == Sdl.SDLK_ESCAPE) {
                            Quit = true;
                        }
                        // Casts the SDL key symbol straight to char.
                        KeyBoard.KeyPressed((char)sEvent.key.keysym.sym);
                        break;
                    case Sdl.SDL_MOUSEMOTION:
                        // Flips Y with Height so it counts from the bottom, as in GL. DX and DY
                        // are SDL's relative motion.
                        Mouse.MouseMovementEvent(this, new Mouse.MouseMovementEventArgs(sEvent.motion.x, Height - sEvent.motion.y, sEvent.motion.xrel, sEvent.motion.yrel));
                        break;
                    case Sdl.SDL_MOUSEBUTTONDOWN:
                        // Press sends -1 and release sends 1, without saying which button.
                        Mouse.MouseButtonEvent(this, new Mouse.MouseButtonEventArgs(-1));
                        break;
                    case Sdl.SDL_MOUSEBUTTONUP:
                        Mouse.MouseButtonEvent(this, new Mouse.MouseButtonEventArgs(1));
                        break;
                }

            Gl.glFlush ();

            Sdl.SDL_GL_SwapBuffers ();
        }
    }
    public class VideoWin32:Video {
        /// <summary>
        /// Sequential ANSI layout of the Win32 display-mode record, passed by reference to the two
        /// user32 calls. Field order and sizes must stay as they are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	    public struct DEVMODE
	    {
		    public  const int CCHDEVICENAME = 32;
		    public const int CCHFORMNAME = 32;

		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
		    public string dmDeviceName;
		    public short dmSpecVersion;
		    public short dmDriverVersion;
		    public short dmSize;
		    public short dmDriverExtra;
		    public int dmFields;
		    public short dmOrientation;
		    public short dmPaperSize;
		    public short dmPaperLength;
		    public short dmPaperWidth;
		    public short dmScale;
		    public short dmCopies;
		    public short dmDefaultSource;
		    public short dmPrintQuality;
		    public short dmColor;
		    public short dmDuplex;
		    public short dmYResolution;
		    public short dmTTOption;
		    public short dmCollate;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
		    public string dmFormName;
		    public short dmLogPixels;
		    public short dmBitsPerPel;
		    public int dmPelsWidth;
		    public int dmPelsHeight;
		    public int dmDisplayFlags;
		    public int dmDisplayFrequency;
		    public int dmICMMethod;
		    public int dmICMIntent;
		    public int dmMediaType;
		    public int dmDitherType;
		    public int dmReserved1;
		    public int dmReserved2;
		    public int dmPanningWidth;
		    public int dmPanningHeight;
	    }
	    [DllImport("user32.dll")]
        public static extern int EnumDisplaySettings (string deviceName,int modeNum,ref DEVMODE devMode);
	    [DllImport("user32.dll")]
        public static extern int ChangeDisplaySettings (ref DEVMODE devMode,int flags);
        public const int ENUM_CURRENT_SETTINGS = -1;
        public const int CDS_UPDATEREGISTRY = 0x01;
        public const int CDS_TEST = 0x02;
        public const int CDS_FULLSCREEN = 0x04;

        public const int DISP_CHANGE_SUCCESSFUL = 0;
        public const int DISP_CHANGE_RESTART = 1;
        public const int DISP_CHANGE_FAILED = -1;

        /// <summary>
        /// Previous pointer position used for relative motion. It starts at 0, so the first delta
        /// is measured from the corner.
        /// </summary>
        int lastx = 0;
        int lasty = 0;
        Form form;
        SimpleOpenGlControl glc;
        /// <summary>
        /// Desktop resolution at construction, restored when leaving fullscreen.
        /// </summary>
        int oldWidth;
        int oldHeight;

        DEVMODE devmode;

        public VideoWin32 () {
            form = new Form ();
            glc = new SimpleOpenGlControl ();

            this.ResizeEvent+= new ResizeEventHandler (Resize);


            devmode = new DEVMODE();

            devmode.dmDeviceName = new String (new char[DEVMODE.CCHDEVICENAME]);
            devmode.dmFormName = new String (new char[DEVMODE.CCHFORMNAME]);
            // Win32 requires dmSize to hold the struct size before the record is filled.
            devmode.dmSize = (short)Marshal.SizeOf (devmode);

            EnumDisplaySettings (null, ENUM_CURRENT_SETTINGS, ref devmode);

            oldWidth = devmode.dmPelsWidth;
            oldHeight = devmode.dmPelsHeight;
        }
        ~VideoWin32 () {
            Console.WriteLine("videowin32 destructor called. Restoring to "+oldWidth+"x"+oldHeight);
            FullScreen = false;
            setFullscreen ();
        }

        override protected void setFullscreen () {

            // Entering fullscreen makes the window borderless and topmost at the origin and
            // switches the display to the width and height fields, for example 800x600.
            // CDS_FULLSCREEN marks the change as temporary.
            if (FullScreen) {
                form.Location = new System.Drawing.Point (0,0);
                form.TopMost = true;
                form.FormBorderStyle = FormBorderStyle.None;

                devmode.dmPelsWidth = width;
                devmode.dmPelsHeight = height;

                ChangeDisplaySettings (ref devmode, CDS_FULLSCREEN);
            } else {

                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.TopMost = false;

                // Leaving fullscreen re-reads the current mode and switches back only if it
                // differs from the saved desktop size.
                EnumDisplaySettings (null, ENUM_CURRENT_SETTINGS, ref devmode);

                if (devmode.dmPelsWidth != oldWidth || devmode.dmPelsHeight != oldHeight) {
                    devmode.dmPelsWidth = oldWidth;
                    devmode.dmPelsHeight = oldHeight;

                    ChangeDisplaySettings (ref devmode, 0);
                }
            }
        }

        void onkeydown (object obj,KeyEventArgs args) {
            int key = args.KeyValue;

            // KeyValue for letters is the upper-case code, so 32 is added without Shift. For
            // example, A = 65 becomes 97, 'a'.
            if (!args.Shift && args.KeyCode >= Keys.A &&
                    args.KeyCode <= Keys.Z) {
                key += 32;
            }

            if (args.KeyCode == Keys.Escape) {
                Quit = true;
            }
            // F1 toggles fullscreen and is not forwarded, whereas Escape sets Quit and is
            // forwarded.
            if (args.KeyCode == Keys.F1) {
                toggleFullscreen();
                return;
            }
	    KeyBoard.KeyPressed((char)key);
        }

        /// <summary>
        /// Uses the control size rather than the form size and stores it as Width and Height
        /// without going through ResizeEvent.
        /// </summary>
        void onresize (object obj,EventArgs args) {
            width = glc.Width;
            height = glc.Height;
            Resize (null,width,height);
        }

        /// <summary>
        /// Builds a mask of 1 left, 2 middle, 4 right, so releasing the right button sends 4. Any
        /// other button sends 0.
        /// </summary>
        void onmouseup (object obj,System.Windows.Forms.MouseEventArgs args) {
            int buttons = 0;
            if (args.Button == MouseButtons.Left)
                buttons = 1;
            if (args.Button == MouseButtons.Middle)
                buttons |= 2;
            if (args.Button == MouseButtons.Right)
                buttons |= 4;
            Mouse.MouseButtonEvent(this,
			new Mouse.MouseButtonEventArgs(buttons));
        }

        /// <summary>
        /// Uses the same mask as release, so Buttons does not tell press from release.
        /// </summary>
        void onmousedown (object obj,System.Windows.Forms.MouseEventArgs args) {
            int buttons = 0;
            if (args.Button == MouseButtons.Left)
                buttons = 1;
            if (args.Button == MouseButtons.Middle)
                buttons |= 2;
            if (args.Button == MouseButtons.Right)
                buttons |= 4;
            Mouse.MouseButtonEvent(this,
			new Mouse.MouseButtonEventArgs(buttons));
        }

       void onmousemove (object obj,MouseEventArgs args) {
            // Flips Y to count from the bottom. Deltas are previous minus current, so moving right
            // from x 10 to 13 gives DX = -3.
            Mouse.MouseMovementEvent(this, new Mouse.MouseMovementEventArgs(args.X,Height - args.Y,lastx - args.X,lasty - args.Y));
            lastx = args.X;
            lasty = args.Y;
       }

        override public void Init () {
            Console.WriteLine ("videowin32 init called");
            // Suspends layout while the control is docked to fill the form and the client area is
            // sized to Width x Height.
            form.SuspendLayout();
            //
            // glc
            //
            glc.Location = new System.Drawing.Point (0,0);
            glc.Dock = DockStyle.Fill;
            glc.Visible = true;

            form.Controls.Add (glc);

//
// form
//
            form.AutoScaleBaseSize = new System.Drawing.Size (5,13);
            form.ClientSize = new System.Drawing.Size (Width,Height);
            form.Name = "Talnetec";
            form.Text = Title;

            form.ResumeLayout(false);

            // Hooks input and resize on the GL control, so these handlers fire for events on it.
            glc.KeyDown += new KeyEventHandler (onkeydown);
            glc.MouseUp += new System.Windows.Forms.MouseEventHandler (onmouseup);
            glc.MouseDown += new System.Windows.Forms.MouseEventHandler (onmousedown);
            glc.MouseMove += new System.Windows.Forms.MouseEventHandler (onmousemove);

            glc.Resize += new System.EventHandler (onresize);

	    // because we create the context here
	    glc.InitializeContexts();

            // Extensions load only once the context exists; the form is shown and fullscreen
            // applied afterwards.
            base.Init();
            form.Show ();
            setFullscreen();
        }
        override protected void setTitle (String title) {
            form.Text = title;
        }

        /// <summary>
        /// The control already follows the form, so only the viewport and matrices are reset.
        /// </summary>
        public override void Resize (object sender,int width,int height) {
            base.Resize (this,width,height);
        }

        public override void Display () {

            CheckOpenGlErrors ();
            updateTimes();

            if( showFpsGraph )
              drawGraph();
            // Invalidate repaints the form and its control. DoEvents then processes pending
            // messages, which runs the key, mouse and resize handlers inside Display.
            form.Invalidate (true);
            Application.DoEvents ();
            // A closed form is no longer Created, and that sets Quit.
            if( !form.Created)
              Quit = true;
        }
    }
}
