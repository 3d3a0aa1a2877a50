using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Talnetec.Video.Tests {
    /// <summary>
    /// One long-lived thread per backend: a GL context and a Windows Forms window answer only on the
    /// thread that made them, and xunit moves tests between threads.
    /// </summary>
    sealed class GuiThread {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action> ();

        public GuiThread () {
            Thread thread = new Thread (() => {
                foreach (Action action in work.GetConsumingEnumerable ())
                    action ();
            });
            thread.IsBackground = true;
            thread.Start ();
        }

        public void Run (Action body) {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim ()) {
                work.Add (() => {
                    try {
                        body ();
                    } catch (Exception e) {
                        error = e;
                    }
                    done.Set ();
                });
                done.Wait ();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture (error).Throw ();
        }
    }
}
