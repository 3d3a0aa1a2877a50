/*
 * Relays key presses from the video classes to listeners through one static event, with KeyPressed
 * as the only way to raise it. The private constructor keeps the class from being instantiated.
 */
namespace Talnetec.Video {
    public sealed class KeyBoard {
        public class KeyEventArgs {
            public char Key;

            public KeyEventArgs (char Key) {
                this.Key = Key;
            }

        }
        public delegate void KeyEventHandler (object sender,KeyEventArgs e);
        /// <summary>
        /// Static delegate behind KeyDown. Each subscriber, including every Video instance, stays
        /// reachable until it is removed.
        /// </summary>
        static KeyEventHandler KeyDownEvents;

        KeyBoard () {
        }

        public static event KeyEventHandler KeyDown {
            add {
                KeyDownEvents += value;
            }
            remove {
                KeyDownEvents -= value;
            }
        }
        /// <summary>
        /// Raises KeyDown with a null sender; with no subscriber the key is dropped.
        /// </summary>
        public static void KeyPressed (char k) {
            if (KeyDownEvents != null)
                KeyDownEvents (null,new KeyEventArgs (k));
        }
    }
}
