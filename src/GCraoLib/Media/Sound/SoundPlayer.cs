using System.IO;

namespace GCraoLib.Media.Sound
{
    /// <summary>
    /// Plays WAV sounds given as bytes or streams, one at a time, through System.Media.SoundPlayer.
    /// </summary>
    public class SoundPlayer
    {
        private System.Media.SoundPlayer _player;

        /// <summary>
        /// Every sound comes as bytes, so nothing is read from the folder.
        /// </summary>
        public SoundPlayer(string folder)
        {
        }

        public void PlaySFX(Stream wav)
        {
            Play(wav, false);
        }

        public void PlaySFX(byte[] wav)
        {
            PlaySFX(wav, false);
        }

        /// <summary>
        /// With waitEnd the call returns only when the sound has ended.
        /// </summary>
        public void PlaySFX(byte[] wav, bool waitEnd)
        {
            Play(new MemoryStream(wav), waitEnd);
        }

        public void Stop()
        {
            if (_player != null) _player.Stop();
        }

        private void Play(Stream wav, bool waitEnd)
        {
            Stop();
            _player = new System.Media.SoundPlayer(wav);
            if (waitEnd)
                _player.PlaySync();
            else
                _player.Play();
        }
    }
}
