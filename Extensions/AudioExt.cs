using System.Media;

namespace QRAndBarcode.Extensions
{
    /// <summary>
    /// Plays the sounds embedded in this assembly.
    /// </summary>
    public static class AudioExt
    {
        /// <summary>
        /// Plays the embedded wav of that resource name and returns when it has played.
        /// </summary>
        public static void PlayAudio(string resourceName)
        {
            using (var stream = typeof(AudioExt).Assembly.GetManifestResourceStream(resourceName))
            using (var player = new SoundPlayer(stream))
            {
                player.PlaySync();
            }
        }
    }
}
