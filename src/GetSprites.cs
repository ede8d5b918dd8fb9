/*
 * Loads comma-separated tables into nested dictionaries keyed by integers, reading each one from
 * the Data folder under the application data path when that file exists and otherwise from a
 * TextAsset of the same name. Awake stores the component in a static instance, fills the
 * name-to-text fallback map and loads the text colour table. GetDate depends on that colour table,
 * so Awake must run before any GetDate call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GetSprites: MonoBehaviour
{
    //获取图片，储存到下列变量
    public static GetSprites instance;
    public TextAsset[] baseGameDateAsset;
    /// <summary>
    /// Maps each TextAsset's name to its text. It is the fallback when no file exists on disk, so a
    /// missing name makes the indexer throw.
    /// </summary>
    public Dictionary<string, string> baseGameDate;
    public Sprite[] homeMapBack;
    public Texture2D[] cursorTexture;
    public Sprite[] goodnessIcon;
    public Sprite[] makeResourceIcon;
    public Sprite[] timeWorkImage;
    public Sprite[] timePaseSprite;
    public Sprite[] battleUseImage;
    public Sprite[] battlerDangerIcon;
    public Sprite[] poisonSprites;
    public Sprite[] trunChangeImage;
    public Sprite[] worldMapPlayerIcon;
    public Sprite[] skillImage;
    public Sprite[] bigSkillImage;
    public Sprite[] gongFaImage;
    public Sprite[] bigGongFaImage;
    public Sprite[] eventSprites;
    public Sprite[] partIcon;
    public Sprite[] gangPowerIcon;
    public Sprite[] trunEventImage;
    public Sprite[] readStateIcon;
    public Sprite[] studyStateImage;
    public Sprite[] bookPageIcon;
    public Sprite[] attSprites;
    public Sprite[] storyPlaceIcon;
    public Sprite[] itemSprites;
    public Sprite[] itemBackSprites;
    public Sprite[] gongFaSprites;
    public Sprite[] gongFaCostSprites;
    public Sprite[] homeMapSprites;
    public Sprite[] storyMapTerrain;
    public Sprite[] storyMapBase;
    public Sprite[] storyMapArrow;
    public Sprite[] injuryIcon;
    public Sprite[] featureStarIcon;
    public Sprite[] mapPlaceIcon;
    public Sprite[] baseSkillIcon;
    public Sprite[] homeTypIcon;
    public Sprite[] cricketPlaceImage;
    public Sprite[] cricketBox;
    public Sprite[] battleTypSprite;
    public Sprite[] battleFristSprite;
    public Sprite[] battleTeamActionIcon;
    public Sprite[] battleEndTypImage;
    public List<Sprite> buildingSprites;
    public Dictionary<int, Sprite[]> placeBack;
    public Dictionary<int, Dictionary<int, string>> actorFaceDate;
    public Dictionary<int, Dictionary<int, List<Sprite[]>>> actorFace;
    public Dictionary<int, Dictionary<int, List<Sprite[]>>> actorFaceSmall;
    public Dictionary<int, Dictionary<int, Sprite[]>> childFace;
    public Dictionary<int, Dictionary<int, Sprite[]>> childFaceSmall;
    public Dictionary<int, Sprite[]> cricketImage;
    public GameObject createActionIcon;
    public Sprite[] partIconSprites;
    public Sprite[] actorSmallSprites;
    public Sprite[] actorSmallBackSprites;
    // the text language: names are shown in English or Romanji, with the fonts named in FontNameList
    public bool showEnglish = false;
    public bool showRomanji = false;
    public string language = "";
    public string systemLanguage = "";
    public List<string> FontNameList = new List<string>();

    /// <summary>
    /// Outer key is the row id from the first cell, inner key is the integer column header; GetDate
    /// only reads column 0.
    /// </summary>
    public Dictionary<int, Dictionary<int, string>> textColor;
    /// <summary>
    /// Snapshot of textColor's keys, kept so GetDate can loop over them while rewriting markers.
    /// </summary>
    List<int> textColorKeys;

    string dataPath;

    void GetTextColor(string dateName)
    {
        textColor = new Dictionary<int, Dictionary<int, string>>();
        string text = string.Format("{0}/Data/{1}.txt", dataPath, dateName);
        string str = null;
        if (File.Exists(text))
        {
            str = File.OpenText(text).ReadToEnd();
        }
        else
        {
            str = baseGameDate[dateName];
        }
        str = str.Replace("\r", "");
        // Trailing blank lines give an empty first cell and are skipped below.
        string[] dateArray = str.Split("\n"[0]);
        // The first row supplies the integer column keys; cells in "#" or empty header columns are
        // dropped.
        string[] keyArray = dateArray[0].Split(',');
        for (int i = 0; i < dateArray.Length; i++)
        {
            string[] singleDate = dateArray[i].Split(',');
            // The header row is also parsed here unless its first cell is "#" or empty, and every
            // kept row must have at least as many cells as the header.
            if (singleDate[0] != "#" && singleDate[0] != "")
            {
                Dictionary<int, string> value = new Dictionary<int, string>();
                for (int j = 0; j < keyArray.Length; j++)
                {
                    if (keyArray[j] != "#" && keyArray[j] != "")
                    {
                        // int.Parse throws on a non-numeric header, and Add throws on a repeated
                        // one.
                        value.Add(int.Parse(keyArray[j]), Regex.Unescape(singleDate[j]));
                    }
                }
                textColor.Add(int.Parse(singleDate[0]), value);
            }
        }
        textColorKeys = new List<int>(textColor.Keys);
    }

    /// <summary>
    /// Clears dateList and refills it with one inner dictionary per data row; passDateIndex names a
    /// column index to leave out, and -1 keeps all columns.
    /// </summary>
    public void GetDate(string dateName, Dictionary<int, Dictionary<int, string>> dateList, int passDateIndex = -1)
    {
        dateList.Clear();
        string text = string.Format("{0}/Data/{1}.txt", dataPath, dateName);
        string str = null;
        if (File.Exists(text))
        {
            str = File.OpenText(text).ReadToEnd();
        }
        else
        {
            str = baseGameDate[dateName];
        }
        str = str.Replace("\r", "");
        string[] dateArray = str.Split("\n"[0]);
        string[] keyArray = dateArray[0].Split(',');

        for (int i = 0; i < dateArray.Length; i++)
        {
            string[] singleDate = dateArray[i].Split(',');
            if (singleDate[0] != "#" && singleDate[0] != "")
            {
                Dictionary<int, string> value = new Dictionary<int, string>();
                for (int j = 0; j < keyArray.Length; j++)
                {
                    if (keyArray[j] != "#" && keyArray[j] != "" && j != passDateIndex)
                    {
                        // Example: if textColor holds row 5 with column 0 set to
                        // "<color=#ff0000>", the cell "C_5hot C_D" becomes "<color=#ff0000>hot
                        // </color>".
                        if (singleDate[j].Contains("C_")){
                            for(int k=0;k< textColorKeys.Count;k++)
                            {
                                singleDate[j] = singleDate[j].Replace("C_" + textColorKeys[k], textColor[textColorKeys[k]][0]);
                            }
                            // This runs after the numeric markers, so "C_D" is left as the
                            // colour-closing tag.
                            singleDate[j] = singleDate[j].Replace("C_D", "</color>");
                        }
                        // Regex.Unescape turns escape sequences written in the file, such as \n,
                        // into real characters.
                        value.Add(int.Parse(keyArray[j]), Regex.Unescape(singleDate[j]));
                    }
                }
                // Only the Add is made under a lock on dateList; a repeated row id still throws
                // here.
                lock (dateList)
                {
                    dateList.Add(int.Parse(singleDate[0]), value);
                }
            }
        }
    }

	// Use this for initialization
	void Awake () {
        instance = this;
        // Stored in a field so GetDate and GetTextColor build paths from it instead of reading
        // Application.dataPath each time.
        dataPath = Application.dataPath;

        baseGameDate = new Dictionary<string, string>();
        for (int i= 0;i < baseGameDateAsset.Length;i++)
        {
            // Add throws if two assets share a name.
            baseGameDate.Add(baseGameDateAsset[i].name, baseGameDateAsset[i].text);
        }
        // This must come after baseGameDate is filled, because the colour table may fall back to
        // it.
        GetTextColor("TextColor_Date");
    }

   
}
