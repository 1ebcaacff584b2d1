/*
 * Shared audio player. Its single instance opens an hssNET speaker and loads the sound effects
 * into a list indexed by SoundId. It also loads one looping background track into a list indexed
 * by MusicId, and plays or stops these on request. Dispose frees the sounds, then the music, then
 * the speaker.
 */
using System;
using System.Collections.Generic;
using Cocos2d;

namespace TowerDefense
{
    class HSSManager : IDisposable
    {
        private static HSSManager instance = new HSSManager();

        hssNET.Speaker speaker;
        List<hssNET.Sound> sounds = new List<hssNET.Sound>();
        List<hssNET.Music> musics = new List<hssNET.Music>();

        private HSSManager()
        {
            speaker = new hssNET.Speaker();
            speaker.open(44100, 16, true, 1, 5);

            // The order must match the SoundId values, since both loading and Play index by
            // (int)id. SoundId.SoundCount sets how many entries are loaded.
            string[] soundPath = { "Resources\\Sound\\Minigun.wav"
                                     , "Resources\\Sound\\Laser.wav"
                                     , "Resources\\Sound\\Rocket.wav"
                                     , "Resources\\Sound\\Flame.wav"
                                     , "Resources\\Sound\\Lighting.wav"
                                     , "Resources\\Sound\\Radio.wav"
                                     , "Resources\\Sound\\TowerInstall.wav"
                                     , "Resources\\Sound\\TowerSell.wav"
                                     ,"Resources\\Sound\\CarExplore.wav"
                                     ,"Resources\\Sound\\Menu.wav"
                                     ,"Resources\\Sound\\ShowTitle.wav"
                                     ,"Resources\\Sound\\Snap.wav"};
            for (int i = 0; i < (int)SoundId.SoundCount; i++)
            {
                hssNET.Sound sound = new hssNET.Sound();
                // Paths are relative to TextureManager's BasePath, the same root used for
                // textures.
                sound.load(TextureManager.Instance.BasePath+ soundPath[i]);
                sounds.Add(sound);
            }
            hssNET.Music music = new hssNET.Music();
            music.loop(true);
            music.volume(1000);
            music.load(TextureManager.Instance.BasePath+"Resources\\Sound\\bk.mod");
            // Only one track is loaded, so any MusicId whose value is not 0 has no entry.
            musics.Add(music);
        }

        public static HSSManager Instance { get { return instance; } }

        public hssNET.Speaker Speaker { get { return speaker; } }

        #region IDisposable Members

        public void Dispose()
        {
            foreach (hssNET.Sound sound in sounds)
            {
                sound.Dispose();
            }
            foreach (hssNET.Music music in musics)
            {
                music.Dispose();
            }
            speaker.Dispose();
        }

        #endregion


        public void Play(SoundId id)
        {
            speaker.playSound(sounds[(int)id]);
        }

        public void Play(MusicId id)
        {
            speaker.playMusic(musics[(int)id]);
        }

        public void StopAllSounds()
        {
            speaker.stopMusic();
            speaker.stopSound();
        }
    }
}
