using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CaldeVan.Tests
{
    /// <summary>The stand-in server that tests/run.sh starts, reached through LAUNCHER_API as the program reaches it.</summary>
    internal static class StandIn
    {
        public static readonly string MirrorOff = Path.Combine(RepoRoot(), "stubs", "cf-mirror.off");

        static string RepoRoot()
        {
            // Walks up from the test output folder to the first folder that holds "stubs"; if
            // there is none, GetDirectoryName ends in null and Path.Combine throws.
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d);
            return d;
        }

        /// <summary>What a person does on the verification page: approve the code for a player name, or deny it.</summary>
        public static void Answer(string userCode, string name, string action)
        {
            Http.PostFormAsync("https://login.live.com/link",
                "code=" + userCode + "&name=" + Uri.EscapeDataString(name) + "&action=" + action).GetAwaiter().GetResult();
        }

        public static MsaAuth.MsaAccount SignIn(string name, string action = "approve")
        {
            MsaAuth.DeviceCode dc = MsaAuth.DeviceCodeStart().GetAwaiter().GetResult();
            // The code is answered before polling starts, so the poll runs against a code that has
            // already been approved or denied.
            Answer(dc.UserCode, name, action);
            return MsaAuth.DeviceCodePoll(dc, () => false, null).GetAwaiter().GetResult();
        }
    }

    /// <summary>One thread for every form of every test, with its message pump.</summary>
    internal static class Ui
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Ui()
        {
            // There is one consumer, so queued bodies run one after another, in order; the thread
            // is a background thread so it never keeps the test process alive.
            var t = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            // WinForms needs a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public static void Run(Action body)
        {
            Exception err = null;
            using (var done = new ManualResetEventSlim())
            {
                // The exception is kept and the event is set even when the body throws, so the
                // caller is always released.
                Work.Add(() => { try { body(); } catch (Exception e) { err = e; } finally { done.Set(); } });
                done.Wait();
            }
            // ExceptionDispatchInfo rethrows with the original stack trace, so the test fails at
            // the real line.
            if (err != null) ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>Pumps messages until the condition holds; fails after 30 seconds.</summary>
        public static void Until(Func<bool> cond)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(30);
            // Pumps the messages of the calling thread, so this is useful only on the Ui thread.
            while (!cond())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Field<T>(object o, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null and
            // the call throw.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
