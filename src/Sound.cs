using System;
using System.Runtime.InteropServices;

namespace ResidentEvilWindowsMobile
{
    public class Sound
    {
        IntPtr hSound = IntPtr.Zero;
        const int SND_SCOPE_PROCESS = 0x00000001;
        
        [DllImport("aygshell.dll")]
        private static extern uint SndOpen(string pszSoundFile, ref IntPtr phSound);
        [DllImport("aygshell.dll")]
        private static extern uint SndPlayAsync(IntPtr hSound, uint dwFlags);
        [DllImport("aygshell.dll")]
        private static extern uint SndClose(IntPtr hSound);
        [DllImport("aygshell.dll")]
        private static extern uint SndStop(int SoundScope, IntPtr hSound);
        [DllImport("aygshell.dll")]
        private static extern uint SndGetWaitHandle(IntPtr hSound, ref IntPtr phDoneEvent);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int WaitForSingleObject(IntPtr Handle, int Wait);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int waveOutSetVolume(IntPtr device, uint volume);

        public Sound()
        {
        }

        /// <summary>
        /// Opens and starts asynchronously; the handle stays open while the sound plays, until
        /// Stop. Return codes are ignored, so a missing file fails silently.
        /// </summary>
        public void Play(String soundFileName)
        {
            SndOpen(soundFileName, ref hSound);
            SndPlayAsync(hSound, 0);
        }
        public void Stop()
        {

            // A zero handle with process scope stops every sound this process started, not one
            // file. Then the handle of the last sound played is closed.
            SndStop(SND_SCOPE_PROCESS, IntPtr.Zero);
            if (hSound != IntPtr.Zero)
            {
                SndClose(hSound);
                hSound = IntPtr.Zero;
            }
        }
        public void setVolume(uint volume)
        {
            // Device zero is the default wave output; the volume is passed unchanged as a packed
            // uint.
            waveOutSetVolume(IntPtr.Zero, volume);  //Volume for the .wav waves played with SndPlay       
        }
    }
}
