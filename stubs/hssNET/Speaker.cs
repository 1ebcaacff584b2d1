// Stand-in for the hssNET sound library: there is no sound device here, so the speaker writes one
// line to standard output naming the file it would play, and one when it stops.
using System;

namespace hssNET
{
    public class Speaker : IDisposable
    {
        Music myMusic;

        public int open(int frequency, int bits, bool stereo, int musicChannels, int soundChannels)
        {
            return 0;
        }

        public void playSound(Sound sound)
        {
            Console.WriteLine("hssNET: play sound " + sound.FileName);
        }

        public void playMusic(Music music)
        {
            myMusic = music;
            Console.WriteLine("hssNET: play music " + music.FileName + (music.Looping ? " (loop)" : ""));
        }

        public void stopMusic()
        {
            if (myMusic != null)
            {
                Console.WriteLine("hssNET: stop music " + myMusic.FileName);
                myMusic = null;
            }
        }

        public void stopSound()
        {
            Console.WriteLine("hssNET: stop sounds");
        }

        public void Dispose()
        {
            stopMusic();
        }
    }
}
