/*
 * Opens a 640x480 window through the Win32 backend when the first argument is "win32", otherwise
 * through Video.GetVideo, and prints every key, mouse move and mouse button event to the console.
 * It then draws a red, green and blue triangle each frame until Quit is set, and finally prints
 * the measured frame rate.
 */
using System;
using Tao.OpenGl;
using Talnetec.Video;

class Program {
    static void Main (string[] args) {
        Video video = args.Length > 0 && args[0] == "win32" ? new VideoWin32 () : Video.GetVideo ();
        video.Width = 640;
        video.Height = 480;
        video.Title = "Talnetec.Video example";
        KeyBoard.KeyDown += (sender, e) => Console.WriteLine ("key " + e.Key + " (" + (int)e.Key + ")");
        Mouse.MouseMovement += (sender, e) => Console.WriteLine ("mouse moved " + e);
        Mouse.MouseButton += (sender, e) => Console.WriteLine ("mouse button " + e);
        video.Init ();
        Console.WriteLine (video);
        while (!video.Quit) {
            Gl.glClearColor (0, 0, 0, 1);
            Gl.glClear (Gl.GL_COLOR_BUFFER_BIT);
            Gl.glBegin (Gl.GL_TRIANGLES);
            Gl.glColor3f (1, 0, 0);
            Gl.glVertex2f (-0.5f, -0.5f);
            Gl.glColor3f (0, 1, 0);
            Gl.glVertex2f (0.5f, -0.5f);
            Gl.glColor3f (0, 0, 1);
            Gl.glVertex2f (0, 0.5f);
            Gl.glEnd ();
            // Display ends each frame; it also handles the queued input that can set Quit.
            video.Display ();
        }
        Console.WriteLine ("fps " + video.Fps);
    }
}
