/*
 * Loads the embedded asset bundle and sound bank from the assembly's manifest resources. The
 * bundle is loaded only while MainAssetBundle is still null, so later calls reuse it. The sound
 * bank bytes are read and handed to SoundAPI on every call. Achievements.RegisterUnlockables loads
 * its icon from MainAssetBundle, so this must run first.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using R2API;

namespace Escanor
{
    class Assets
    {
        public static AssetBundle MainAssetBundle;

        public static void PopulateAssets()
        {
            if (MainAssetBundle == null)
            {
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Escanor.escanorassets"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }
            
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Escanor.Escanor.bnk"))
            {
                byte[] audioBytes = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(audioBytes, 0, audioBytes.Length);
                SoundAPI.SoundBanks.Add(audioBytes);
            }
        }
    }
}
