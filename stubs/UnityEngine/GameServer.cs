// Stand-in for the network between the game and its server: the setting HAWK_SERVER (e.g. http://127.0.0.1:8000)
// sends the requests to the code's server hosts (*.puzzle-server.example) to the game server stand-in (the static files
// of stubs/server/, served by `python3 -m http.server`); without it they go to those hosts, which can't be reached here.
// A request takes real time: while one is waited for, a frame does not run ahead of the clock (at most 1/60 s real a frame).
using System;
using System.Threading;

namespace UnityEngine
{
    internal partial class HttpCall
    {
        const string ServerHost = "puzzle-server.example";
        static int pacedFrame = -1;
        readonly ManualResetEventSlim finishedEvent = new ManualResetEventSlim();

        static string ToServer(string url)
        {
            string server = Environment.GetEnvironmentVariable("HAWK_SERVER");
            Uri uri;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.Host.EndsWith(ServerHost))
                return url;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        void Finish()
        {
            finished = true;
            finishedEvent.Set();
        }

        // called while the request is not finished: waits once a frame, until the frame's time has passed or it finishes
        void Pace()
        {
            if (pacedFrame == Time.frameCount) return;
            pacedFrame = Time.frameCount;
            finishedEvent.Wait(TimeSpan.FromSeconds(StandIn.Engine.FrameTime));
        }
    }
}
