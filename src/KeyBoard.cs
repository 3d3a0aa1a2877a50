namespace Talnetec.Video {
    public sealed class KeyBoard {
        public class KeyEventArgs {
            public char Key;

            public KeyEventArgs (char Key) {
                this.Key = Key;
            }

        }
        public delegate void KeyEventHandler (object sender,KeyEventArgs e);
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
        /// Raises KeyDown with a null sender. The delegate is not null-checked, so a key press with
        /// no subscriber throws.
        /// </summary>
        public static void KeyPressed (char k) {
            KeyDownEvents (null,new KeyEventArgs (k));
        }
    }
}
