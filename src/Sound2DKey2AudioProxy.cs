/*
 * Looks up a SoundTemplate by key and returns its clip path and, in the full variant, its loop
 * flag, delay and volume through out parameters.
 */
using UnityEngine;
using UnityEngine.UI;

/*audio key2path(这个生成的audiore的methods代理类，就是为了减少audiores依赖)*/
public class Sound2DKey2AudioProxy
{
    public static void OnKey2Audio(string key, out string clipResName, out bool isLoop, out float delay, out float volume)
    {
        SoundTemplate template = SoundTemplate.Tem(key);
        clipResName = template.ClipPath;
        isLoop = template.IsLoop;
        delay = template.Delay;
        volume = template.volume;
    }

    public static void OnKey2AudioNoParam(string key, out string clipResName)
    {
        clipResName = SoundTemplate.Tem(key).ClipPath;
    }
}
