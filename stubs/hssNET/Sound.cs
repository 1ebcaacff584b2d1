// Stand-in for the hssNET sound library: a sound is the loaded bytes of its file.
using System;
using System.IO;

namespace hssNET
{
    public class Sound : IDisposable
    {
        public string FileName { get; private set; }

        public byte[] Data { get; private set; }

        public int load(string fileName)
        {
            FileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            Data = File.ReadAllBytes(FileName);
            return 0;
        }

        public void Dispose()
        {
            Data = null;
        }
    }

    public class Music : Sound
    {
        public bool Looping { get; private set; }

        public int Volume { get; private set; }

        public void loop(bool bLoop)
        {
            Looping = bLoop;
        }

        public void volume(int nVolume)
        {
            Volume = nVolume;
        }
    }
}
