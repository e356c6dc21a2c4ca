// Stand-in for the eye tracker SDK, whose engine and device this machine lacks. Once the host is
// started, a background thread reads gaze points from the file that GAZE_POINTS names, one "x y"
// a line, and raises Next for each as its line arrives; without the variable no point comes.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Tobii.EyeX.Framework;

namespace Tobii.EyeX.Framework
{
    public enum GazePointDataMode { LightlyFiltered }
}

namespace EyeXFramework
{
    public class GazePointEventArgs : EventArgs
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class GazePointDataStream : IDisposable
    {
        readonly ManualResetEvent attached = new ManualResetEvent(false);
        EventHandler<GazePointEventArgs> next;

        public event EventHandler<GazePointEventArgs> Next
        {
            add { next += value; attached.Set(); }
            remove { next -= value; }
        }

        internal void Read(string path)
        {
            attached.WaitOne();
            using (var reader = new StreamReader(path))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var xy = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    next?.Invoke(this, new GazePointEventArgs
                    {
                        X = double.Parse(xy[0], CultureInfo.InvariantCulture),
                        Y = double.Parse(xy[1], CultureInfo.InvariantCulture)
                    });
                }
            }
        }

        public void Dispose() { }
    }

    public class EyeXHost : IDisposable
    {
        GazePointDataStream stream;

        public GazePointDataStream CreateGazePointDataStream(GazePointDataMode mode)
        {
            return stream = new GazePointDataStream();
        }

        public void Start()
        {
            var path = Environment.GetEnvironmentVariable("GAZE_POINTS");
            if (path != null)
                new Thread(() => stream.Read(path)) { IsBackground = true }.Start();
        }

        public void Dispose() { }
    }
}
