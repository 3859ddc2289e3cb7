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
        /// Opens, starts asynchronously, then closes the handle at once; return codes are ignored,
        /// so a missing file fails silently.
        /// </summary>
        public void Play(String soundFileName)
        {
            // The handle field is overwritten on every call, so it never refers to a sound still
            // playing.
            SndOpen(soundFileName, ref hSound);
            SndPlayAsync(hSound, 0);
            SndClose(hSound);
        }
        public void Stop()
        {

            // A zero handle with process scope stops every sound this process started, not one
            // file.
            SndStop(SND_SCOPE_PROCESS, IntPtr.Zero);
        }
        public void setVolume(uint volume)
        {
            // Device zero is the default wave output; the volume is passed unchanged as a packed
            // uint.
            waveOutSetVolume(IntPtr.Zero, volume);  //Volume for the .wav waves played with SndPlay       
        }
    }
}
