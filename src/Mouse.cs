/*
 * Gives code outside the video window static events for pointer motion and button changes. The
 * video classes build the argument objects from their own window events and pass them to
 * MouseMovementEvent or MouseButtonEvent. Those methods invoke whatever handlers are attached to
 * the private delegates at that moment.
 */
namespace Talnetec.Video {
    /** class that wraps mouse events from within
    the video window
    **/
    public static class Mouse {
        public class MouseMovementEventArgs {
            /// <summary>
            /// X and Y are window positions with Y counted from the bottom. For example, y = 0 at
            /// the top of a 600-high window arrives as Y = 600. The sign of DX and DY differs
            /// between the SDL and Win32 sources.
            /// </summary>
            public float X, Y, DX, DY;

            public MouseMovementEventArgs (float x,
                                           float y,
                                           float dx,
                                           float dy) {
                DX = dx;
                DY = dy;
                X = x;
                Y = y;
            }
            public override string ToString(){
              return "(dx = "+DX+",dy = "+DY+",x = "+X+",y = "+Y+")";
            }
        }

        public delegate void MouseMovementEventHandler (object sender,MouseMovementEventArgs e);

        static MouseMovementEventHandler MouseMovementEvents;

        public static event MouseMovementEventHandler MouseMovement {
            add {
                MouseMovementEvents += value;
            }
            remove {
                MouseMovementEvents -= value;
            }
        }
        public class MouseButtonEventArgs {
            /// <summary>
            /// Win32 sends a mask (1 left, 2 middle, 4 right) for both press and release. SDL sends
            /// -1 on press and 1 on release.
            /// </summary>
            public int Buttons;

            public MouseButtonEventArgs (int buttons) {
                Buttons = buttons;
            }
            public override string ToString(){
              return "(buttons = "+Buttons+")";
            }
        }

        public delegate void MouseButtonEventHandler (object sender,MouseButtonEventArgs e);

        static MouseButtonEventHandler MouseButtonEvents;

        public static event MouseButtonEventHandler MouseButton {
            add {
                MouseButtonEvents += value;

            }

            remove {
                MouseButtonEvents -= value;

            }
        }

        /// <summary>
        /// If no handler is attached, the event is dropped.
        /// </summary>
        public static void MouseMovementEvent (object sender,MouseMovementEventArgs args) {
            if (MouseMovementEvents != null)
                MouseMovementEvents (sender,args);
        }

        public static void MouseButtonEvent (object sender,MouseButtonEventArgs args) {
            if (MouseButtonEvents != null)
                MouseButtonEvents (sender,args);
        }
    }
}
