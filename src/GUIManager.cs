using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{
    public static GUIManager Instance;

    // the fonts of each language, by font name
    public Dictionary<string, FontData> FontDataBase = new Dictionary<string, FontData>();

    private Dictionary<int, AudioSource> seChannels = new Dictionary<int, AudioSource>();

    private void Awake()
    {
        GUIManager.Instance = this;
    }

    // plays a sound effect from Resources on its channel: a new sound on a channel stops the one before
    public void PlaySe(string path, int channel)
    {
        AudioSource source;
        if (!seChannels.TryGetValue(channel, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            seChannels.Add(channel, source);
        }
        source.Stop();
        source.clip = Resources.Load<AudioClip>(path);
        source.volume = DateFile.instance.SEVolume;
        source.mute = DateFile.instance.SEOff;
        source.Play();
    }

    public class FontData
    {
        public Font font;
        public int fontSize;

        public void SetFontText(Text text)
        {
            text.font = font;
            if (fontSize > 0)
            {
                text.fontSize = fontSize;
            }
        }
    }
}
