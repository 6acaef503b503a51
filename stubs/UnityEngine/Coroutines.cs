// Stand-in for Unity's coroutine yield types: Coroutine, WaitForSeconds(Realtime), AsyncOperation, WWW (file:// reads only).
using System;
using System.Collections;
using System.IO;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> ready;
        internal int frame;
        internal bool finished, stopped;
        internal Coroutine waitingOn;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            // Reads the file at once and throws if it is missing; Unity's WWW downloads in the
            // background and reports failure through error.
            text = File.ReadAllText(url.StartsWith("file://") ? url.Substring(7) : url);
        }

        public string text { get; }

        public void Dispose()
        {
        }
    }
}
