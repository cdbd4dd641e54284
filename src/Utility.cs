/*
 * Plays packaged sound files through XNA using one lazily created instance. Each call loads the
 * effect anew, and any error is swallowed, leaving silence.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BubbleBreaker
{
    public class Utility
    {
        static Utility s_instance = null;

        Utility()
        {

        }

        public static Utility Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new Utility();

                return s_instance;
            }
        }

        public void PlaySound(string path)
        {
            try
            {
                using (Stream stream = TitleContainer.OpenStream(path))
                {
                    SoundEffect effect = SoundEffect.FromStream(stream);
                    // XNA audio outside an XNA game loop needs FrameworkDispatcher.Update before
                    // playing.
                    FrameworkDispatcher.Update();

                    effect.Play();
                }
            }
            catch
            {

            }
        }
    }
}
