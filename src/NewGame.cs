/*
 * Runs the new-character screen and then builds the starting world and the main character from the
 * choices made there. Start copies the pending choices stored on DateFile.instance into the UI
 * controls. UI callbacks write every change back to those DateFile fields and refresh the derived
 * displays: goodness band, face preview, ability points and setting level. Update keeps the names
 * and the start button in step each frame. The coroutines SetNewGameDate and MakeNewGameMianActor
 * turn the stored choices and the chooseAbility list into world and actor data, and each clears
 * Loading.instance.newGameDate when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NewGame : MonoBehaviour
{
    /// <summary>
    /// Static handle to the live screen, assigned in Awake. Unity runs Awake on scene objects
    /// before any Start, so it is set before other components' Start methods run.
    /// </summary>
    public static NewGame instance;

    public Text[] toggleNameText;
    public Button newGameButton;
    public GameObject closeButton;

    public GameObject[] views;

    public Text[] nameText;

    public Text[] goodnessNameText;

    public InputField inputSurname;
    public InputField inputName;
    public Text showSurnameText;
    public Text showNameText;

    public Slider goodnessSlider;
    public Toggle[] goodnessToggle;
    public Text goodnessMassage;
    public Image goodnessIcon;
    /// <summary>
    /// Goodness band index 0..4 picked by UpdateGoodnessSlider. It indexes goodnessToggle, the '|'
    /// segments of the goodness message and GetSprites.instance.goodnessIcon, so each of those
    /// needs at least five entries.
    /// </summary>
    private int newGoodness = 0;
    /// <summary>
    /// Set only while UpdateGoodnessSlider switches a goodness toggle on, so that SetGoodness
    /// ignores any call that arrives during that switch and does not push a value back into the
    /// slider.
    /// </summary>
    private bool goodnessToggleOn = false;

    public Toggle[] faceColorToggle1;
    public Toggle[] faceColorToggle2;
    public Toggle[] faceColorToggle3;
    public Toggle[] faceColorToggle4;
    public Toggle[] faceColorToggle5;
    public Toggle[] faceColorToggle6;
    public Toggle[] faceColorToggle7;
    public Toggle[] faceColorToggle8;
    /// <summary>
    /// Built in Start from the eight arrays in order. Row i matches newActorFaceColorDate[i] and
    /// DateFile.instance.faceColor[i]; rows 1, 4 and 6 are the ones tied to the eyebrow, beard and
    /// hair colour locks.
    /// </summary>
    private List<Toggle[]> faceColorToggles;
    /// <summary>
    /// Re-entry guard for SetFaceColorTyp. While true, calls made by toggle changes inside that
    /// method return at once.
    /// </summary>
    private bool faceColorToggleOn = false;
    public Text[] faceDateIdText;
    /// <summary>
    /// Maps face slot i (1..7) to sprite group faceImageIndex[i - 1] inside
    /// GetSprites.instance.actorFace[gender][bodyType]. For example, slot 4 reads group 6. Slot 0
    /// holds the body type and clothes use group 10, so neither appears here.
    /// </summary>
    private readonly int[] faceImageIndex = { 2, 3, 4, 6, 7, 8, 9 };

    public GameObject beardSetting;
    public Toggle[] actorGenderToggle;
    public Toggle hairColorLock;
    public Toggle eyebrowsColorLock;
    public Toggle beardColorLock;
    public Slider ageSlider;
    public Text ageText;
    public Text birthdayText;
    public Slider birthdaySlider;
    public Text genderChangeText;
    public Toggle genderChangeToggle;
    public Text toggleShowGenderText;
    public Text toggleShowAgeText;
    public ActorFace baseActorFace;
    public ActorFace toggleActorFace;

    public Toggle[] bodyTypToggles;

    /// <summary>
    /// Total ability points. GetAbilityP subtracts the costs of chosen abilities from it, and it is
    /// also the divisor for the three bar fills.
    /// </summary>
    private const int maxAbilityP = 10;
    /// <summary>
    /// Ids (keys of DateFile.instance.abilityDate) the player has picked. UpdateAbility reads this
    /// list for the UI, and MakeNewGameMianActor reads it to grant the bonuses.
    /// </summary>
    private List<int> chooseAbility = new List<int>();
    public Text abilityP;
    public Image familyBar;
    public Image wealthBar;
    public Image skillBar;
    public Text familyPText;
    public Text wealthPText;
    public Text skillPText;
    public Text familyPBaseText;
    public Text wealthPBaseText;
    public Text skillPBaseText;
    public GameObject ability;
    public Transform[] abilityHolder;
    public Transform chooseHolder;

    public Text birthPlaceNameText;
    public Text homeTypText;
    public Text[] allHomeTypText;
    public Text placeNameText;
    public Text placeMassageText;
    public Text gongNameText;
    public Text gongMassageText;
    public Toggle[] homeTypToggles;
    public GameObject placeMassageHolder;
    public Text[] mapPlaceText;
    public Text[] mapGongText;
    public Image placeMassageIcon;
    public Image placeTypImage;
    public Toggle[] placeToggles;
    public GameObject[] placeImage;
    public GameObject[] placeChoseImage;
    public GameObject[] placeGongImage;

    public Text settingLevelText;
    public Toggle[] setAgeTimeToggles;
    public Toggle[] setEnemyBornToggles;
    public Toggle[] setHomeAttackToggles;
    public Toggle[] setHeirWeakenToggles;
    public Toggle[] setRandomHeirToggles;
    public Toggle[] setWorldResourceToggles;
    public GameObject settingView;
    /// <summary>
    /// Makes ShowMassage do its file check at most once per screen instance.
    /// </summary>
    private bool showSettingMassage = false;

    public RectTransform[] scrollMid;
    /// <summary>
    /// Holds the two scroll panels in the order chosen in Awake. Index 0 is placed first and index
    /// 1 starts 4320 units behind it.
    /// </summary>
    private RectTransform[] newScrollMid;

    void Awake()
    {
        instance = this;
        // A 50/50 roll decides which of the two scroll panels is treated as the first one.
        newScrollMid = UnityEngine.Random.Range(0, 100) < 50 ? new RectTransform[] { scrollMid[0], scrollMid[1] } : new RectTransform[] { scrollMid[1], scrollMid[0] };
    }

    void Start()
    {
        DateFile.instance.SystemAudioPlay(3, 0, 3);
        // Random start offset in -1160..1159, because int Range excludes the max. The second panel
        // is placed exactly one panel span (4320) to the left, so the two form a continuous strip.
        float ranPosition = UnityEngine.Random.Range(-1160, 1160);
        newScrollMid[0].localPosition = new Vector3(ranPosition, 0, 0);
        newScrollMid[1].localPosition = new Vector3(ranPosition - 4320, 0, 0);

        // Restores the previous choices kept on DateFile.instance, so reopening the screen shows
        // what was picked before.
        inputSurname.text = DateFile.instance.newActorSurname;
        inputName.text = DateFile.instance.newActorName;
        hairColorLock.isOn = DateFile.instance.newActorHairColorLock;
        eyebrowsColorLock.isOn = DateFile.instance.newActorEyebrowsColorLock;
        beardColorLock.isOn = DateFile.instance.newActorBeardColorLock;

        bool ranNewActorFace = false;
        // If either face array is missing, both are created with 8 slots and a random face is
        // rolled below. The 8 must match the eight colour rows and the eight-field format used in
        // MakeNewGameMianActor.
        if (DateFile.instance.newActorFaceDate == null || DateFile.instance.newActorFaceColorDate == null)
        {
            ranNewActorFace = true;
            DateFile.instance.newActorFaceDate = new int[8];
            DateFile.instance.newActorFaceColorDate = new int[8];
        }
        // newActorGender is used 1-based here: gender 1 selects toggle 0 and the first '|' segment
        // of the label text.
        actorGenderToggle[DateFile.instance.newActorGender - 1].isOn = true;
        toggleShowGenderText.text = DateFile.instance.massageDate[7003][1].Split('|')[DateFile.instance.newActorGender - 1];
        if (DateFile.instance.newActorGenderChange == 1)
        {
            genderChangeToggle.isOn = true;
            genderChangeText.color = new Color(1, 1, 1);
        }
        else
        {
            genderChangeToggle.isOn = false;
            genderChangeText.color = new Color(0.5882353f, 0.5882353f, 0.5882353f);
        }
        genderChangeText.text = DateFile.instance.massageDate[7003][0].Split('|')[DateFile.instance.newActorGender - 1];
        // The stored goodness is the slider value times 1000, so 620 becomes 0.62.
        // UpdateGoodnessSlider performs the reverse conversion.
        goodnessSlider.value = DateFile.instance.newActorGoodnessVaule / 1000f;
        // Called directly because setting Slider.value raises onValueChanged only when the value
        // actually changes. Without this call an unchanged value would leave the label, icon and
        // DateFile field unrefreshed. The same reasoning applies to SetAge and SetBirthday below.
        UpdateGoodnessSlider();
        ageSlider.value = DateFile.instance.newActorAge;
        SetAge();
        birthdaySlider.value = DateFile.instance.newActorBirthday;
        SetBirthday();
        faceColorToggles = new List<Toggle[]>
        {
            faceColorToggle1,faceColorToggle2,faceColorToggle3,faceColorToggle4,
            faceColorToggle5,faceColorToggle6,faceColorToggle7,faceColorToggle8
        };
        // Tints each colour toggle's Image with the matching DateFile.instance.faceColor entry.
        // faceColor needs at least as many rows and entries as the toggle arrays.
        for (int i = 0; i < faceColorToggles.Count; i++)
        {
            for (int ii = 0; ii < faceColorToggles[i].Length; ii++)
            {
                faceColorToggles[i][ii].GetComponent<Image>().color = DateFile.instance.faceColor[i][ii];
            }
        }
        bodyTypToggles[DateFile.instance.newActorBodyTyp].isOn = true;
        // A new face gets random parts and colours. Otherwise the stored colour index of each row
        // turns that row's toggle on.
        if (ranNewActorFace)
        {
            RandFace();
        }
        else
        {
            for (int i = 0; i < DateFile.instance.newActorFaceColorDate.Length; i++)
            {
                faceColorToggles[i][DateFile.instance.newActorFaceColorDate[i]].isOn = true;
            }
        }
        // Birth place ids are 1-based and the place toggle and image arrays are 0-based, hence the
        // -1. For example, place 3 selects index 2.
        SetFristPlace(DateFile.instance.newActorBirthPlaceId - 1);
        homeTypToggles[DateFile.instance.newActorHomeTypId].isOn = true;
        closeButton.SetActive(true);
        // Each stored world setting is used directly as the index of its toggle.
        // UpdateSettingLevel is then called explicitly so the label is correct even if no toggle
        // callback fires.
        setAgeTimeToggles[DateFile.instance.newActorAgeTime].isOn = true;
        setEnemyBornToggles[DateFile.instance.newActorEnemyBorn].isOn = true;
        setHomeAttackToggles[DateFile.instance.newActorEnemySize].isOn = true;
        setHeirWeakenToggles[DateFile.instance.newActorXXLevel].isOn = true;
        setWorldResourceToggles[DateFile.instance.newActorWorldResource].isOn = true;
        setRandomHeirToggles[DateFile.instance.newActorRandomHeir].isOn = true;
        UpdateSettingLevel();
        SetAbilityView();

        // Moves every view panel to x = -530 at startup, whatever its position in the scene.
        for (int i = 0; i < views.Length; i++)
        {
            views[i].transform.localPosition = new Vector3(-530, 0, 0);
        }
        // Labels are filled from '|'-separated text entries. Element i takes segment i, so each
        // entry needs at least as many segments as its label array has elements.
        for (int i = 0; i < toggleNameText.Length; i++)
        {
            toggleNameText[i].text = DateFile.instance.massageDate[7001][0].Split('|')[i];
        }
        for (int i = 0; i < nameText.Length; i++)
        {
            nameText[i].text = DateFile.instance.massageDate[7001][1].Split('|')[i];
        }
        for (int i = 0; i < goodnessNameText.Length; i++)
        {
            goodnessNameText[i].text = DateFile.instance.massageDate[9][0].Split('|')[i];
        }
        for (int i = 0; i < mapPlaceText.Length; i++)
        {
            // Place labels join the world's name, a separator text and the name from
            // placeWorldDate row i + 1. The second set of labels below uses rows from i + 101, so
            // placeWorldDate keeps two parallel blocks 100 apart.
            mapPlaceText[i].text = DateFile.instance.allWorldDate[i][0] + DateFile.instance.massageDate[10][2]+ DateFile.instance.placeWorldDate[i+1][98];
        }
        for (int i = 0; i < mapGongText.Length; i++)
        {
            mapGongText[i].text = DateFile.instance.placeWorldDate[i+101][98];
        }
        for (int i = 0; i < allHomeTypText.Length; i++)
        {
            allHomeTypText[i].text = DateFile.instance.homeTypDate[i][0];
        }
    }

    void Update()
    {
        // UpdateShowName copies the input fields into DateFile before UpdateNewGameButton tests
        // those same fields, so the button reacts in the same frame as the typing.
        SetScrollAnimation();
        UpdateShowName();
        UpdateNewGameButton();
    }

    void LateUpdate()
    {
        // Runs after all Update calls, so the scroll wrap-around sees this frame's movement and
        // the holder resize sees this frame's text sizes.
        UpdateScrollAnimation();
        UpdateMassageHolderSize();
    }

    private void SetScrollAnimation()
    {
        // Only the panel further right moves, by 1.2 × deltaTime per frame. UpdateScrollAnimation
        // then snaps the other panel 4320 units behind it, so the two never drift apart.
        if (newScrollMid[0].localPosition.x > newScrollMid[1].localPosition.x)
        {
            newScrollMid[0].Translate(Vector3.right * Time.deltaTime * 1.2f);
        }
        else
        {
            newScrollMid[1].Translate(Vector3.right * Time.deltaTime * 1.2f);
        }
    }

    private void UpdateScrollAnimation()
    {
        // The trailing panel is pinned to leader.x - 4320. When a panel reaches x >= 3160 it jumps
        // to -5480, which is 3160 - 2 × 4320. Trace: the leader at 3160 with the trailer at -1160
        // jumps to -5480; the old trailer now has the larger x, becomes the leader, and the jumped
        // panel is pinned back to about -5480 behind it.
        if (newScrollMid[0].localPosition.x > newScrollMid[1].localPosition.x)
        {
            newScrollMid[1].localPosition = new Vector3(newScrollMid[0].localPosition.x - 4320, 0, 0);
        }
        else
        {
            newScrollMid[0].localPosition = new Vector3(newScrollMid[1].localPosition.x - 4320, 0, 0);
        }
        if (newScrollMid[0].localPosition.x >= 3160)
        {
            newScrollMid[0].localPosition = new Vector3(-5480, 0, 0);
        }
        if (newScrollMid[1].localPosition.x >= 3160)
        {
            newScrollMid[1].localPosition = new Vector3(-5480, 0, 0);
        }
    }

    //UI各种方法
    public void RandName()
    {

        // MakeActorName returns a string array. Element 0 is parsed as a key into actorSurnameDate
        // and element 1 is used directly as the given name.
        string[] ranName = DateFile.instance.MakeActorName(DateFile.instance.newActorGender, 0, "", false);
        inputSurname.text = DateFile.instance.actorSurnameDate[int.Parse(ranName[0])][0];
        inputName.text = ranName[1];
        // These calls store the names at once. Without them, UpdateShowName would store them on
        // the next frame anyway.
        SetSurname();
        SetName();
    }
    private void SetSurname()
    {
        DateFile.instance.newActorSurname = inputSurname.text;
    }

    private void SetName()
    {
        DateFile.instance.newActorName = inputName.text;
    }

    /// <summary>
    /// Runs every frame. It copies both input fields into DateFile and shows a placeholder entry
    /// wherever a name is empty. Appending "" turns a null name into an empty string, so the Length
    /// test is safe.
    /// </summary>
    private void UpdateShowName()
    {
        SetSurname();
        if ((DateFile.instance.newActorSurname + "").Length == 0)
        {
            showSurnameText.text = DateFile.instance.massageDate[7001][2];
        }
        else
        {
            showSurnameText.text = DateFile.instance.newActorSurname;
        }

        SetName();
        if ((DateFile.instance.newActorName + "").Length == 0)
        {
            showNameText.text = DateFile.instance.massageDate[7001][2];
        }
        else
        {
            showNameText.text = DateFile.instance.newActorName;
        }
    }

    /// <summary>
    /// Moves the slider to the given value unless UpdateGoodnessSlider is the one currently
    /// switching a goodness toggle, in which case the slider is left alone.
    /// </summary>
    public void SetGoodness(float goodnessVaule)
    {
        if (!this.goodnessToggleOn)
        {
            this.goodnessSlider.value = goodnessVaule;
        }
    }

    public void UpdateGoodnessSlider()
    {
        // Convert.ToInt32 rounds to the nearest integer instead of truncating. For example, slider
        // 0.6249 becomes 625, which already falls in band 3.
        DateFile.instance.newActorGoodnessVaule = Convert.ToInt32(goodnessSlider.value * 1000);
        // Bands: 875 and up gives 4, 625..874 gives 3, 375..624 gives 0, 125..374 gives 1, and
        // anything below gives 2. For example, 700 gives 3 and 100 gives 2. The middle range maps
        // to index 0, so the band index does not follow the slider order.
        if (DateFile.instance.newActorGoodnessVaule >= 875)
        {
            newGoodness = 4;
        }
        else if (DateFile.instance.newActorGoodnessVaule >= 625)
        {
            newGoodness = 3;
        }
        else if (DateFile.instance.newActorGoodnessVaule >= 375)
        {
            newGoodness = 0;
        }
        else if (DateFile.instance.newActorGoodnessVaule >= 125)
        {
            newGoodness = 1;
        }
        else
        {
            newGoodness = 2;
        }
        // The guard is raised only around the toggle change, so any SetGoodness call that arrives
        // during it leaves the slider alone.
        goodnessToggleOn = true;
        goodnessToggle[newGoodness].isOn = true;
        goodnessToggleOn = false;
        this.goodnessMassage.text = DateFile.instance.massageDate[7002][0].Split('|')[newGoodness];
        this.goodnessIcon.sprite = GetSprites.instance.goodnessIcon[newGoodness];
    }

    public void SetClothesIndex(int value)
    {
        // Sprite gender group: with no gender change it is gender - 1. With gender change on,
        // gender 1 uses group 1 and any other gender uses group 0, i.e. the opposite set.
        int genderId = DateFile.instance.newActorGenderChange == 0 ? DateFile.instance.newActorGender - 1 : (DateFile.instance.newActorGender == 1 ? 1 : 0);
        // Clothes count is taken from sprite group 10 for the current gender group and body type.
        int maxIndex = GetSprites.instance.actorFace[genderId][DateFile.instance.newActorBodyTyp][10].Length - 1;
        DateFile.instance.newActorClothesIndex += value;
        // Wraps only past the ends, not by modulo. With maxIndex 4, index 4 + 1 gives 0 and index
        // 0 - 1 gives 4, but index 3 + 3 also gives 0.
        if (DateFile.instance.newActorClothesIndex > maxIndex)
        {
            DateFile.instance.newActorClothesIndex = 0;
        }
        else if (DateFile.instance.newActorClothesIndex < 0)
        {
            DateFile.instance.newActorClothesIndex = maxIndex;
        }
        UpdateFace();
    }

    public void SetBodyTyp(int typ)
    {
        DateFile.instance.newActorBodyTyp = typ;
        // Face slot 0 always mirrors the body type, so the preview and the saved face string carry
        // it.
        DateFile.instance.newActorFaceDate[0] = DateFile.instance.newActorBodyTyp;
        UpdateFace();
    }

    public void SetGender(int gender)
    {
        DateFile.instance.newActorGender = gender;
        genderChangeText.text = DateFile.instance.massageDate[7003][0].Split('|')[DateFile.instance.newActorGender - 1];
        toggleShowGenderText.text = DateFile.instance.massageDate[7003][1].Split('|')[DateFile.instance.newActorGender - 1];
        // Gender changes the sprite group, so the face counters and preview have to be rebuilt.
        UpdateFace();
    }

    public void SetAge()
    {
        DateFile.instance.newActorAge = Convert.ToInt32(ageSlider.value);
        this.ageText.text = DateFile.instance.newActorAge + DateFile.instance.massageDate[7004][2];
        this.toggleShowAgeText.text = DateFile.instance.newActorAge + DateFile.instance.massageDate[7004][2];
        // UpdateFace runs here because the beard settings depend on age 20 and over.
        UpdateFace();
    }

    public void SetBirthday()
    {
        DateFile.instance.newActorBirthday = Convert.ToInt32(birthdaySlider.value);
        // The label shows a fixed prefix followed by column 102 of the solarTermsDate row whose
        // key is the birthday value.
        this.birthdayText.text = DateFile.instance.massageDate[8010][0] + DateFile.instance.solarTermsDate[DateFile.instance.newActorBirthday][102];
    }

    public void SetGenderChange()
    {
        // Stores the toggle as 0 or 1 and dims the label when the toggle is off. The face is
        // redrawn because the flag changes which sprite gender group is used.
        if (genderChangeToggle.isOn)
        {
            DateFile.instance.newActorGenderChange = 1;
            genderChangeText.color = new Color(1, 1, 1);
        }
        else
        {
            DateFile.instance.newActorGenderChange = 0;
            genderChangeText.color = new Color(0.39215687f, 0.39215687f, 0.39215687f);
        }
        UpdateFace();
    }

    public void SetFaceIdUp(string setValue)
    {
        // The argument is "slot,spriteGroup". For example, "3,4" steps face slot 3 and bounds it
        // by the size of sprite group 4. Both parts must parse as integers.
        int genderId = DateFile.instance.newActorGenderChange == 0 ? DateFile.instance.newActorGender - 1 : (DateFile.instance.newActorGender == 1 ? 1 : 0);
        int setId = int.Parse(setValue.Split(',')[0]);
        int imageIndex = int.Parse(setValue.Split(',')[1]);
        int maxIndex = GetSprites.instance.actorFace[genderId][DateFile.instance.newActorBodyTyp][imageIndex].Length - 1;
        DateFile.instance.newActorFaceDate[setId] = DateFile.instance.newActorFaceDate[setId] + 1;
        // Stepping past the last sprite wraps to 0, so with 6 sprites, index 5 + 1 gives 0.
        if (DateFile.instance.newActorFaceDate[setId] > maxIndex)
        {
            DateFile.instance.newActorFaceDate[setId] = 0;
        }
        else if (DateFile.instance.newActorFaceDate[setId] < 0)
        {
            DateFile.instance.newActorFaceDate[setId] = maxIndex;
        }
        UpdateFace();
    }

    public void SetFaceIdDown(string setValue)
    {
        // Mirror of SetFaceIdUp with a step of -1. Index 0 - 1 wraps to maxIndex.
        int genderId = DateFile.instance.newActorGenderChange == 0 ? DateFile.instance.newActorGender - 1 : (DateFile.instance.newActorGender == 1 ? 1 : 0);
        int setId = int.Parse(setValue.Split(',')[0]);
        int imageIndex = int.Parse(setValue.Split(',')[1]);
        int maxIndex = GetSprites.instance.actorFace[genderId][DateFile.instance.newActorBodyTyp][imageIndex].Length - 1;
        DateFile.instance.newActorFaceDate[setId] = DateFile.instance.newActorFaceDate[setId] - 1;
        if (DateFile.instance.newActorFaceDate[setId] > maxIndex)
        {
            DateFile.instance.newActorFaceDate[setId] = 0;
        }
        else if (DateFile.instance.newActorFaceDate[setId] < 0)
        {
            DateFile.instance.newActorFaceDate[setId] = maxIndex;
        }
        UpdateFace();
    }

    public void SetFaceColorTyp(string typ)
    {
        // Nested calls caused by toggle changes inside this method stop here, so each colour pick
        // is processed once.
        if (faceColorToggleOn)
        {
            return;
        }
        // The argument is "row,colourIndex". The row's other toggles are turned off before the
        // chosen one is turned on, so the row shows a single selection.
        int setId = int.Parse(typ.Split(',')[0]);
        int setValue = int.Parse(typ.Split(',')[1]);
        DateFile.instance.newActorFaceColorDate[setId] = setValue;
        faceColorToggleOn = true;
        for (int i = 0; i < faceColorToggles[setId].Length; i++)
        {
            faceColorToggles[setId][i].isOn = false;
        }
        faceColorToggles[setId][setValue].isOn = true;
        // Lock propagation runs only when the changed row itself is locked: 1 for eyebrows, 4 for
        // beard, 6 for hair. Every other locked row then takes the same colour. For example, with
        // hair and eyebrow locks on, picking "6,3" also sets row 1 to 3 and turns its toggle 3 on.
        if ((setId == 1 && eyebrowsColorLock.isOn) || (setId == 4 && beardColorLock.isOn) || (setId == 6 && hairColorLock.isOn))
        {
            if (setId != 1 && eyebrowsColorLock.isOn && !faceColorToggles[1][setValue].isOn)
            {
                DateFile.instance.newActorFaceColorDate[1] = setValue;
                faceColorToggles[1][setValue].isOn = true;
            }
            if (setId != 6 && hairColorLock.isOn && !faceColorToggles[6][setValue].isOn)
            {
                DateFile.instance.newActorFaceColorDate[6] = setValue;
                faceColorToggles[6][setValue].isOn = true;
            }
            // For the beard row, every other beard toggle is switched off before the new one is
            // turned on.
            if (setId != 4 && beardColorLock.isOn && !faceColorToggles[4][setValue].isOn)
            {
                DateFile.instance.newActorFaceColorDate[4] = setValue;
                for (int i = 0; i < faceColorToggles[4].Length; i++)
                {
                    faceColorToggles[4][i].isOn = false;
                }
                faceColorToggles[4][setValue].isOn = true;
            }
        }
        faceColorToggleOn = false;
        UpdateFace();
    }

    public void RandFace()
    {
        // Body type is kept as it is, and its toggle and slot 0 are re-synced before the other
        // slots are rolled.
        bodyTypToggles[DateFile.instance.newActorBodyTyp].isOn = true;
        DateFile.instance.newActorFaceDate[0] = DateFile.instance.newActorBodyTyp;
        int genderId = DateFile.instance.newActorGenderChange == 0 ? DateFile.instance.newActorGender - 1 : (DateFile.instance.newActorGender == 1 ? 1 : 0);
        for (int i = 1; i < DateFile.instance.newActorFaceDate.Length; i++)
        {
            // Each slot from 1 to 7 gets a random index within its sprite group. Slot 6 always
            // draws from gender group 0, whatever the current gender.
            DateFile.instance.newActorFaceDate[i] = UnityEngine.Random.Range(0, GetSprites.instance.actorFace[i == 6 ? 0 : genderId][DateFile.instance.newActorBodyTyp][faceImageIndex[i - 1]].Length);
        }
        DateFile.instance.newActorClothesIndex = UnityEngine.Random.Range(0, GetSprites.instance.actorFace[genderId][DateFile.instance.newActorBodyTyp][10].Length);
        for (int i = 0; i < DateFile.instance.newActorFaceColorDate.Length; i++)
        {
            // Colour indices are drawn from 0..9, so every colour row needs at least 10 toggles.
            int ranColor = UnityEngine.Random.Range(0, 10);
            // Row 4 is skipped while the eyebrow lock is on, and row 6 while the eyebrow or beard
            // lock is on. Those rows keep their value unless lock propagation from an earlier
            // row's SetFaceColorTyp call sets them.
            if ((i == 4 && eyebrowsColorLock.isOn) || (i == 6 && (eyebrowsColorLock.isOn || beardColorLock.isOn)))
            {
                continue;
            }
            SetFaceColorTyp(i+","+ ranColor);
        }
    }

    private void UpdateFace()
    {
        int genderId = DateFile.instance.newActorGenderChange == 0 ? DateFile.instance.newActorGender - 1 : (DateFile.instance.newActorGender == 1 ? 1 : 0);
        // The beard panel is shown only for sprite group 0 with gender 1 and age 20 or more.
        beardSetting.SetActive(genderId == 0 && DateFile.instance.newActorGender == 1 && DateFile.instance.newActorAge >= 20);
        for (int i = 1; i < DateFile.instance.newActorFaceDate.Length; i++)
        {
            // Counters are shown 1-based: slot value 0 of 5 sprites reads "1 / 5". faceDateIdText
            // needs 8 entries, with 0..6 for slots 1..7 and 7 for clothes.
            faceDateIdText[i - 1].text = DateFile.instance.newActorFaceDate[i] + 1 + " / " + GetSprites.instance.actorFace[genderId][DateFile.instance.newActorBodyTyp][faceImageIndex[i - 1]].Length;
        }
        faceDateIdText[7].text = DateFile.instance.newActorClothesIndex + 1 + " / " + GetSprites.instance.actorFace[genderId][DateFile.instance.newActorBodyTyp][10].Length;
        // Both previews get identical data. The leading -1 is passed to ActorFace.UpdateFace for
        // each of them.
        baseActorFace.UpdateFace(-1, DateFile.instance.newActorAge, DateFile.instance.newActorGender, DateFile.instance.newActorGenderChange, DateFile.instance.newActorFaceDate, DateFile.instance.newActorFaceColorDate, DateFile.instance.newActorClothesIndex, false);
        toggleActorFace.UpdateFace(-1, DateFile.instance.newActorAge, DateFile.instance.newActorGender, DateFile.instance.newActorGenderChange, DateFile.instance.newActorFaceDate, DateFile.instance.newActorFaceColorDate, DateFile.instance.newActorClothesIndex, false);
    }

    private void SetAbilityView()
    {
        // Clears old entries first, so calling this again does not add duplicates once the
        // destroyed objects are gone.
        RemoveAbility();
        List<int> abilityList = new List<int>(DateFile.instance.abilityDate.Keys);
        for (int i = 0; i < abilityList.Count; i++)
        {
            int setId = abilityList[i];
            GameObject newAbility = Instantiate(ability, Vector3.zero, Quaternion.identity);
            // Each ability gets two copies, named "0,id" for the pool and "1,id" for the chosen
            // list. UpdateAbility and AbilityIsOk parse these names back into kind and id, so the
            // format must not change.
            newAbility.name = "0,"+ setId;
            // Field 1 of the ability is its type (0..2), and it picks the pool holder. Field 2 is
            // the point cost and field 3 the required level.
            newAbility.transform.SetParent(abilityHolder[int.Parse(DateFile.instance.abilityDate[setId][1])], false);
            newAbility.transform.Find("AbilityName").GetComponent<Text>().text = DateFile.instance.abilityDate[setId][0];
            Text abilityLevelText = newAbility.transform.Find("AbilityPLevelText").GetComponent<Text>();
            abilityLevelText.text = "";
            newAbility.transform.Find("AbilityPText").GetComponent<Text>().text = "-" + DateFile.instance.abilityDate[setId][2];

            GameObject newAbility2 = Instantiate(ability, Vector3.zero, Quaternion.identity);
            newAbility2.name = "1," + setId;
            newAbility2.transform.SetParent(chooseHolder, false);
            newAbility2.transform.Find("AbilityName").GetComponent<Text>().text = DateFile.instance.abilityDate[setId][0];
            Text abilityLevelText2 = newAbility2.transform.Find("AbilityPLevelText").GetComponent<Text>();
            abilityLevelText2.text = "";
            int abilityMaxLevel = int.Parse(DateFile.instance.abilityDate[setId][3]);
            // A required level of 0 shows a single text entry. Otherwise one symbol is repeated
            // once per level, with a line break before the third. For example, level 4 shows two
            // symbols, a new line, then two more.
            if (abilityMaxLevel == 0)
            {
                abilityLevelText.text = DateFile.instance.massageDate[12][5];
                abilityLevelText2.text = DateFile.instance.massageDate[12][5];
            }
            else
            {
                for (int ii = 0; ii < abilityMaxLevel; ii++)
                {
                    abilityLevelText.text += ii == 2 ? ("\n"+DateFile.instance.massageDate[12][3]) : DateFile.instance.massageDate[12][3];
                    abilityLevelText2.text += ii == 2 ? ("\n" + DateFile.instance.massageDate[12][3]) : DateFile.instance.massageDate[12][3];
                }
            }
            // Level symbols are tinted by ability type. Types outside 0..2 keep the prefab's
            // colour.
            switch(int.Parse(DateFile.instance.abilityDate[setId][1]))
            {
                case 0:
                    abilityLevelText.color = DateFile.instance.levelColor[3];
                    abilityLevelText2.color = DateFile.instance.levelColor[3];
                    break;
                case 1:
                    abilityLevelText.color = DateFile.instance.levelColor[6];
                    abilityLevelText2.color = DateFile.instance.levelColor[6];
                    break;
                case 2:
                    abilityLevelText.color = DateFile.instance.levelColor[5];
                    abilityLevelText2.color = DateFile.instance.levelColor[5];
                    break;
            }
            newAbility2.transform.Find("AbilityPText").GetComponent<Text>().text = "-" + DateFile.instance.abilityDate[setId][2];
        }
        UpdateAbility();
    }

    /// <summary>
    /// Unity's Destroy takes effect later in the frame, so childCount stays the same during these
    /// loops and every child is reached.
    /// </summary>
    private void RemoveAbility()
    {
        for (int i = 0; i < abilityHolder.Length; i++)
        {
            for (int ii = 0; ii < abilityHolder[i].childCount; ii++)
            {
                Destroy(abilityHolder[i].GetChild(ii).gameObject);
            }
        }
        for (int i = 0; i < chooseHolder.childCount; i++)
        {
            Destroy(chooseHolder.GetChild(i).gameObject);
        }
    }

    private void UpdateAbility()
    {
        // Points left and per-type spending are computed once here, then reused for the labels,
        // the bar fills and every button state.
        int abilityNewP = GetAbilityP();
        int familyNewLevel = GetAbilityLevel(0);
        int wealthNewLevel = GetAbilityLevel(1);
        int skillNewLevel = GetAbilityLevel(2);
        abilityP.text = DateFile.instance.massageDate[7001][4].Split('|')[1] + abilityNewP;
        familyPText.text = familyNewLevel.ToString();
        wealthPText.text = wealthNewLevel.ToString();
        skillPText.text = skillNewLevel.ToString();
        familyPBaseText.text = familyNewLevel.ToString();
        wealthPBaseText.text = wealthNewLevel.ToString();
        skillPBaseText.text = skillNewLevel.ToString();
        // Fill is spending out of 10. For example, family abilities costing 3 in total give 0.3.
        familyBar.fillAmount = (float)familyNewLevel / maxAbilityP;
        wealthBar.fillAmount = (float)wealthNewLevel / maxAbilityP;
        skillBar.fillAmount = (float)skillNewLevel / maxAbilityP;

        for (int i = 0; i < abilityHolder.Length; i++)
        {
            for (int ii = 0; ii < abilityHolder[i].childCount; ii++)
            {
                GameObject abilityGameObject = abilityHolder[i].GetChild(ii).gameObject;
                int setId = int.Parse(abilityGameObject.name.Split(',')[1]);
                int objectId = int.Parse(abilityGameObject.name.Split(',')[0]);
                // Pool objects are all named "0,id". The cost text turns white when the cost fits
                // in the points left and otherwise takes levelColor[8].
                bool addColor = (objectId == 0 && abilityNewP >= int.Parse(DateFile.instance.abilityDate[setId][2])) || objectId == 1;
                // A chosen ability disappears from the pool and appears in the chosen list below.
                abilityGameObject.SetActive(!chooseAbility.Contains(setId));
                // Clickable only when the cost fits in the points left and the required level
                // (field 3) does not exceed the points already spent on that type. For example, a
                // type 0 ability needing level 4 stays disabled while family spending is 3.
                abilityGameObject.GetComponent<Button>().interactable = int.Parse(DateFile.instance.abilityDate[setId][2]) <= abilityNewP && !(int.Parse(DateFile.instance.abilityDate[setId][3]) > GetAbilityLevel(int.Parse(DateFile.instance.abilityDate[setId][1])));
                abilityGameObject.transform.Find("AbilityPText").GetComponent<Text>().color = addColor ? new Color(1, 1, 1) : DateFile.instance.levelColor[8];
            }
        }
        for (int i = 0; i < chooseHolder.childCount; i++)
        {
            GameObject abilityGameObject = chooseHolder.GetChild(i).gameObject;
            abilityGameObject.SetActive(chooseAbility.Contains(int.Parse(abilityGameObject.name.Split(',')[1])));
        }
    }

    public int GetAbilityP()
    {
        // Ten minus the sum of chosen costs. For example, picks costing 3 and 4 leave 3 points.
        int newValue = maxAbilityP;
        for (int i = 0; i < chooseAbility.Count; i++)
        {
            newValue -= int.Parse(DateFile.instance.abilityDate[chooseAbility[i]][2]);
        }
        return newValue;
    }

    public int GetAbilityLevel(int typ)
    {
        // An ability type's "level" is the total cost of the chosen abilities of that type.
        int newValue = 0;
        for (int i = 0; i < chooseAbility.Count; i++)
        {
            int abilityId = chooseAbility[i];
            if (int.Parse(DateFile.instance.abilityDate[abilityId][1]) == typ)
            {
                newValue += int.Parse(DateFile.instance.abilityDate[abilityId][2]);
            }
        }
        return newValue;
    }

    public void SetAbilityIcon(int id)
    {
        // Clicking a chosen ability removes it. Other chosen abilities of the same type whose
        // non-zero requirement is higher than the removed one's requirement are removed with it.
        // For example, removing an ability with requirement 0 also removes one with requirement 2.
        // The second list exists because chooseAbility cannot be changed while the foreach runs
        // over it.
        if (this.chooseAbility.Contains(id))
        {
            int abilityTyp = int.Parse(DateFile.instance.abilityDate[id][1]);
            int abilityMaxLevel = int.Parse(DateFile.instance.abilityDate[id][3]);
            chooseAbility.Remove(id);
            List<int> lowLevelId = new List<int>();
            foreach(int i in chooseAbility)
            {
                int abilityLevel = int.Parse(DateFile.instance.abilityDate[i][3]);
                if (int.Parse(DateFile.instance.abilityDate[i][1]) == abilityTyp && abilityLevel != 0&& abilityLevel > abilityMaxLevel)
                {
                    lowLevelId.Add(i);
                }
            }
            if (lowLevelId.Count > 0)
            {
                for (int i = 0; i < lowLevelId.Count; i++)
                {
                    chooseAbility.Remove(lowLevelId[i]);
                }
            }
        }
        else
        {
            // Adding does not check for duplicates. Callers reach this branch only when Contains
            // returned false.
            chooseAbility.Add(id);
        }
        UpdateAbility();
    }

    private bool AbilityIsOk()
    {
        // Fails if any shown chosen ability needs more points in its type than are now spent
        // there. activeInHierarchy is also false while an ancestor is inactive, and such entries
        // are skipped as well.
        for (int i = 0; i < chooseHolder.childCount; i++)
        {
            GameObject abilityGameObject = chooseHolder.GetChild(i).gameObject;
            if (!abilityGameObject.activeInHierarchy)
            {
                continue;
            }
            int id = int.Parse(abilityGameObject.name.Split(',')[1]);
            if (int.Parse(DateFile.instance.abilityDate[id][3]) > GetAbilityLevel(int.Parse(DateFile.instance.abilityDate[id][1])))
            {
                return false;
            }
        }
        return true;
    }

    public void SetBirthPlaceId(int placeId)
    {
        DateFile.instance.newActorBirthPlaceId = placeId;
        int[] homeTyp = new int[6];
        // Field 97 of the place lists its allowed home types as '|'-separated indices, which must
        // be within 0..5. For example, "0|2|3" enables toggles 0, 2 and 3 and disables the rest.
        string[] placeHomeInt = DateFile.instance.placeWorldDate[placeId][97].Split('|');
        for (int i = 0; i < placeHomeInt.Length; i++)
        {
            homeTyp[int.Parse(placeHomeInt[i])] = 1;
        }
        bool needChangeHome = false;
        for (int i = 0; i < homeTyp.Length; i++)
        {
            homeTypToggles[i].interactable = homeTyp[i] == 1;
            if (homeTypToggles[i].isOn && !homeTypToggles[i].interactable)
            {
                needChangeHome = true;
            }
        }
        // If the selected home type is no longer allowed, the selection falls back to type 0.
        if (needChangeHome)
        {
            DateFile.instance.newActorHomeTypId = 0;
            homeTypToggles[0].isOn = true;
        }
        UpdatePlaceMassage();
    }

    private void SetFristPlace(int placeId)
    {
        // Takes a 0-based index. It turns on the place toggle and shows its three image objects.
        placeToggles[placeId].isOn = true;
        placeImage[placeId].SetActive(true);
        placeChoseImage[placeId].SetActive(true);
        placeGongImage[placeId].SetActive(true);
    }


    public void SetHomeTypId(int typ)
    {
        // Returning early on an unchanged type avoids refreshing the place texts again.
        if (DateFile.instance.newActorHomeTypId == typ)
        {
            return;
        }
        DateFile.instance.newActorHomeTypId = typ;
        UpdatePlaceMassage();
    }

    private void UpdatePlaceMassage()
    {
        // placeWorldDate uses the 1-based place id, while allWorldDate and mapPlaceIcon use id -
        // 1. The second description block is read from id + 100.
        birthPlaceNameText.text = DateFile.instance.placeWorldDate[DateFile.instance.newActorBirthPlaceId][98];
        homeTypText.text = DateFile.instance.homeTypDate[DateFile.instance.newActorHomeTypId][0];
        placeTypImage.sprite = GetSprites.instance.homeTypIcon[DateFile.instance.newActorHomeTypId];
        placeMassageIcon.sprite = GetSprites.instance.mapPlaceIcon[DateFile.instance.newActorBirthPlaceId - 1];
        placeNameText.text = DateFile.instance.allWorldDate[DateFile.instance.newActorBirthPlaceId-1][0] + DateFile.instance.massageDate[7001][5].Split('|')[0] + (DateFile.instance.SetColoer(20008,DateFile.instance.placeWorldDate[DateFile.instance.newActorBirthPlaceId][0], false));
        gongNameText.text = DateFile.instance.allWorldDate[DateFile.instance.newActorBirthPlaceId - 1][0] + DateFile.instance.massageDate[7001][5].Split('|')[1] + (DateFile.instance.SetColoer(20008, DateFile.instance.placeWorldDate[DateFile.instance.newActorBirthPlaceId+100][0], false));
        placeMassageText.text = DateFile.instance.placeWorldDate[DateFile.instance.newActorBirthPlaceId][99];
        gongMassageText.text = DateFile.instance.placeWorldDate[DateFile.instance.newActorBirthPlaceId + 100][99];
    }
    
    private void UpdateMassageHolderSize()
    {
        // Height is 140 plus both text heights, and the width is fixed at 300. For example, text
        // heights of 60 and 80 give 300 × 280.
        float maxValue = 140 + this.placeMassageText.rectTransform.sizeDelta.y + gongMassageText.rectTransform.sizeDelta.y;
        placeMassageHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(300, maxValue);
    }

    /// <summary>
    /// Each world-setting setter stores the toggle's index on DateFile and recomputes the
    /// difficulty label. MakeNewGameMianActor copies these values to the live settings.
    /// </summary>
    public void SetAgetTime(int vaule)
    {
        DateFile.instance.newActorAgeTime = vaule;
        UpdateSettingLevel();
    }

    public void SetEnemyBorn(int vaule)
    {
        DateFile.instance.newActorEnemyBorn = vaule;
        UpdateSettingLevel();
    }

    public void SetHomeAttack(int vaule)
    {
        DateFile.instance.newActorEnemySize = vaule;
        UpdateSettingLevel();
    }

    public void SetHeirWeaken(int vaule)
    {
        DateFile.instance.newActorXXLevel = vaule;
        UpdateSettingLevel();
    }

    public void SetRandomHeir(int vaule)
    {
        DateFile.instance.newActorRandomHeir = vaule;
        UpdateSettingLevel();
    }

    public void SetWorldResource(int vaule)
    {
        DateFile.instance.newActorWorldResource = vaule;
        UpdateSettingLevel();
    }

    private void UpdateSettingLevel()
    {
        // Age time is not part of the sum, and random heir counts three times. Bands: under 4 is
        // 0, 4..6 is 1, 7..14 is 2, and 15 or more is 3. For example, 2 + 1 + 1 + 1×3 + 0 = 7
        // gives band 2.
        int level = DateFile.instance.newActorEnemyBorn + DateFile.instance.newActorEnemySize + DateFile.instance.newActorXXLevel + (DateFile.instance.newActorRandomHeir * 3) + DateFile.instance.newActorWorldResource;
        settingLevelText.text = DateFile.instance.massageDate[7002][3].Split('|')[level < 4 ? 0 : (level < 7 ? 1 : (level < 15 ? 2 : 3))];
    }

    public void ShowMassage()
    {
        // Runs at most once, and only while the setting view is active. The flag is set even when
        // the file exists, so the check is never repeated.
        if (this.showSettingMassage || !this.settingView.activeSelf)
        {
            return;
        }
        this.showSettingMassage = true;
        // Builds "<dataPath>/SaveFiles<suffix>/New_Setting.twV0". The prompt is shown only when
        // that file is absent.
        string file = string.Format("{0}/SaveFiles{1}{2}.twV0", Application.dataPath, SaveDateFile.instance.GetSaveFilesSuffix(), "/New_Setting");
        if (!File.Exists(file))
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[8013][1].Split('|')[0], DateFile.instance.massageDate[8013][1].Split('|')[1], false, false);
        }
    }

    private void UpdateNewGameButton()
    {
        // Start needs a non-empty surname and name, and every shown chosen ability must meet its
        // type requirement.
        newGameButton.interactable = DateFile.instance.newActorSurname != "" && DateFile.instance.newActorName != "" && AbilityIsOk();
    }

    public void ToNewGame()
    {
        string[] newGameMassage = DateFile.instance.massageDate[7002][2].Split('|');
        // When unspent points remain, a third line is appended to the confirmation text. The
        // window is opened with id 305.
        string massage = GetAbilityP() > 0 ? string.Format("{0}\n{1}", newGameMassage[1], newGameMassage[2]) : newGameMassage[1];
        YesOrNoWindow.instance.SetYesOrNoWindow(305, newGameMassage[0], massage, false, true);
    }

    public void BackToStartMenu()
    {
        // Hides the close button before handing control to DateFile's return to the start menu.
        closeButton.SetActive(false);
        DateFile.instance.BackToStartMenu(false);
    }

    public IEnumerator SetNewGameDate()
    {
        List<int> xxList = new List<int>
        {
            2001,2002,2003
            ,2004,2005,2006
            ,2007,2008,2009
        };
        DateFile.instance.xxList = new List<int>();
        // Draws all nine ids 2001..2009 without replacement, giving a random order. Id 2011 is
        // always appended last.
        for (int i = 0; i < 9; i++)
        {
            int ranId = UnityEngine.Random.Range(0, xxList.Count);
            DateFile.instance.xxList.Add(xxList[ranId]);
            xxList.Remove(xxList[ranId]);
        }
        DateFile.instance.xxList.Add(2011);
        // Every id in xxList gets a zeroed three-value array.
        DateFile.instance.xxPointValue = new Dictionary<int, int[]>();
        for (int i = 0; i < DateFile.instance.xxList.Count; i++)
        {
            DateFile.instance.xxPointValue.Add(DateFile.instance.xxList[i],new int[3]);
        }
        DateFile.instance.villageNameDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("VillageName_Date", DateFile.instance.villageNameDate, -1);

        // Builds 16 worlds and yields one frame after each, so the work is spread over at least 16
        // frames.
        for (int i = 0; i < 16; i++)
        {
            int ii = i;

            #region 计算建筑分布
            Dictionary<int, int[]> newBaseWorldDate = new Dictionary<int, int[]>();

            List<int> nullSect = new List<int>()
            { 0, 1 };

            List<int> allGang = new List<int>()
            { 2, 3, 4, 5, 6, 7, 8 };

            // The loop runs once. It adds one random group from 2..8 to the fixed groups 0 and 1,
            // so each world takes up to three parts.
            for (int ggg = 0; ggg < 1; ggg++)
            {
                int ranGgg = UnityEngine.Random.Range(0, allGang.Count);
                nullSect.Add(allGang[ranGgg]);
                allGang.Remove(allGang[ranGgg]);
            }

            for (int s = 0; s < nullSect.Count; s++)
            {
                int gg = nullSect[s];
                // Column 101 + group of the world row gives the part id. A value of -1 means the
                // world has no part for that group.
                int gangId = int.Parse(DateFile.instance.allWorldDate[ii][101 + gg]);
                if (gangId == -1)
                {
                    continue;
                }
                newBaseWorldDate.Add(gangId, new int[10]);
                newBaseWorldDate[gangId][1] = -1;
                newBaseWorldDate[gangId][3] = int.Parse(DateFile.instance.partWorldMapDate[gangId][91]);
            }

            // Dictionary.Add throws on an existing key, so baseWorldDate and the other DateFile
            // maps filled here must not already hold these worlds or parts.
            DateFile.instance.baseWorldDate.Add(ii, newBaseWorldDate);

            List<int> allWorldPart = new List<int>(DateFile.instance.baseWorldDate[ii].Keys);//世界内的势力
            int birthPart = -1;
            if (ii == DateFile.instance.newActorBirthPlaceId - 1)
            {
                // The birth world uses the third key of its part dictionary, so that world needs
                // three parts that are not -1.
                birthPart = allWorldPart[2];
            }
            #endregion

            for (int gg = 0; gg < allWorldPart.Count; gg++)
            {
                int partValue = allWorldPart[gg];//具体的势力

                Dictionary<int, string> gangValue = new Dictionary<int, string>(DateFile.instance.partWorldMapDate[partValue]);

                #region 渲染势力范围和地形
                // gangValue[98] is the grid side and gangValue[96] the border thickness.
                int worldWidth = int.Parse(gangValue[96]);
                int worldMapWidth = int.Parse(gangValue[98]);
                int worldMapCountInt = worldMapWidth * worldMapWidth;
                Dictionary<int, Dictionary<int, string>> newWorldValue = new Dictionary<int, Dictionary<int, string>>();


                List<int> worldMianEdge = new List<int>();//外围
                List<int> worldMianPlace = new List<int>();//内围

                for (int v = 0; v < worldMapCountInt; v++)
                {
                    newWorldValue.Add(v, new Dictionary<int, string>());
                    newWorldValue[v][999] = gangValue[97];
                    newWorldValue[v][98] = DateFile.instance.partWorldMapDate[partValue][0];
                    newWorldValue[v][84] = UnityEngine.Random.Range(0, 5).ToString();
                    // Cells within the border thickness of any side go to the edge list, the rest
                    // to the inner list. With side 10 and border 2, cells below 20, above 80, or
                    // in columns 0, 1, 8 or 9 are edge cells.
                    if (v < (worldMapWidth * worldWidth) || v > (worldMapCountInt - (worldMapWidth * worldWidth))
                        || v % worldMapWidth < worldWidth || v % worldMapWidth >= (worldMapWidth - worldWidth))
                    {
                        worldMianEdge.Add(v);
                    }
                    else
                    {
                        worldMianPlace.Add(v);
                    }

                }

                DateFile.instance.newWorldDate.Add(partValue, newWorldValue);

                if (int.Parse(DateFile.instance.partWorldMapDate[partValue][101]) == 0)
                {
                    // Parts whose field 101 is 0 get cell (n - 1) / 2. For a 9×9 grid that is 40,
                    // the middle cell. mianPlaceId takes the last such part's cell.
                    int minPalce = (worldMapCountInt - 1) / 2;
                    DateFile.instance.mianPlaceId = minPalce;
                    DateFile.instance.baseWorldDate[ii][partValue][0] = 1;
                    int sectTownLevel = int.Parse(DateFile.instance.partWorldMapDate[partValue][6]);
                    // With a positive level in field 6, that cell is reset to hold only field 999
                    // and leaves the inner list, so MakePlaceDate does not treat it as an inner
                    // place.
                    if (sectTownLevel > 0)
                    {
                        DateFile.instance.newWorldDate[partValue][minPalce] = new Dictionary<int, string>();
                        DateFile.instance.newWorldDate[partValue][minPalce][999] = sectTownLevel.ToString();
                        worldMianPlace.Remove(minPalce);
                    }
                }

                // MakePlaceDate receives the edge and inner cell lists and a flag that marks the
                // birth part.
                DateFile.instance.MakePlaceDate(ii, partValue, gangValue, worldMianPlace, worldMianEdge, DateFile.instance.villageNameDate, partValue == birthPart);
                #endregion

                #region 渲染地图
                Dictionary<int, int> placeShow = new Dictionary<int, int>();
                Dictionary<int, int> placeHome = new Dictionary<int, int>();
                Dictionary<int, Dictionary<int, int[]>> placeBuilingNum = new Dictionary<int, Dictionary<int, int[]>>();
                Dictionary<int, int[]> placeResource = new Dictionary<int, int[]>();

                for (int v = 0; v < worldMapCountInt; v++)
                {

                    #region 渲染显示
                    // Cells whose field 93 is positive are recorded as shown. The outer ring one
                    // cell wide is then forced to 1. The indexer is used there because Add would
                    // throw on a cell that is already recorded.
                    if (int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 93)) > 0)
                    {
                        placeShow.Add(v, int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 93)));
                    }
                    if (v < (worldMapWidth) || v > (worldMapCountInt - (worldMapWidth)) || v % worldMapWidth < 1 || v % worldMapWidth >= (worldMapWidth - 1))//开局展开边缘1格
                    {
                        placeShow[v] = 1;
                    }
                    #endregion

                    #region 渲染房屋
                    // A cell whose field 89 is 6 skips the rest of this iteration, so it gets no
                    // home, resource or gang data.
                    if (int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 89)) == 6)
                    {
                        continue;
                    }

                    if (int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 31)) != 0)
                    {
                        placeHome.Add(v, 0);

                        Dictionary<int, int[]> newNpcHomeDate = new Dictionary<int, int[]>();

                        // Field 32 squared gives the building count, so 3 gives 9 building slots
                        // of 20 ints each.
                        int homeNum = int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 32)) * int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 32));
                        for (int gh = 0; gh < homeNum; gh++)
                        {
                            newNpcHomeDate.Add(gh, new int[20]);
                        }
                        placeBuilingNum.Add(v, newNpcHomeDate);
                    }

                    int[] newRes = new int[9];
                    for (int rs = 0; rs < newRes.Length; rs++)
                    {
                        int randS = rs + 1;
                        int RSint = int.Parse(DateFile.instance.GetNewMapDate(partValue, v, randS));
                        // Field 9 is copied unchanged. Fields 1..8 may be re-rolled first.
                        if (randS == 9)
                        {
                            newRes[rs] = RSint;
                        }
                        else
                        {
                            int setInt = RSint;
                            // A negative value r gives a random multiple of 5 between |r|/2 and
                            // |r|. For example, -6 gives 3..6 × 5, i.e. 15..30.
                            if (RSint < 0)
                            {
                                setInt = UnityEngine.Random.Range(Mathf.Abs(RSint) / 2, Mathf.Abs(RSint) + 1) * 5;
                            }
                            else if (RSint != 0 && UnityEngine.Random.Range(0, 100) < 50)
                            {
                                setInt = Mathf.Max(UnityEngine.Random.Range(0, 100) < 35 ? RSint + ((1 + UnityEngine.Random.Range(0, 5)) * 5) : RSint - ((1 + UnityEngine.Random.Range(0, 5)) * 5), 0);
                            }
                            // Parts whose field 101 is 0 have fields 6, 7 and 8 zeroed.
                            if (int.Parse(DateFile.instance.partWorldMapDate[partValue][101]) == 0 && randS >= 6)
                            {
                                setInt = 0;
                            }
                            // Only changed values are written back into the cell data.
                            if (setInt != RSint)//根据随机结果存入新数据
                            {
                                DateFile.instance.newWorldDate[partValue][v][randS] = setInt.ToString();
                            }
                            // Stored amount is the value times a percentage, using integer
                            // division: 50% for fields 7 and 8, a random 25..50% for fields 1..6.
                            // For example, 30 at 40% gives 12.
                            newRes[rs] = (setInt * (randS >= 7 ? 50 : UnityEngine.Random.Range(25, 51))) / 100;
                        }

                    }
                    placeResource.Add(v, newRes);
                    #endregion

                    #region 渲染势力数据
                    int newMapgang = int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 94));
                    if (newMapgang > 0)
                    {
                        int sectType = int.Parse(DateFile.instance.presetGangDate[newMapgang][110]);
                        int newGangID = newMapgang;
                        // Preset types above 100 get a new id of part × 10000 + cell, which is
                        // written back into the cell. For example, part 12 and cell 345 give
                        // 120345. The name is the cell's name with two text fragments removed.
                        if (sectType > 100)
                        {
                            newGangID = partValue * 10000 + v;
                            DateFile.instance.newWorldDate[partValue][v][94] = newGangID.ToString();
                            DateFile.instance.gangDate.Add(newGangID, new Dictionary<int, string>());
                            DateFile.instance.gangDate[newGangID][0] = DateFile.instance.GetNewMapDate(partValue, v, 0).Replace(DateFile.instance.massageDate[10][0].Split('|')[0], "").Replace(DateFile.instance.massageDate[10][0].Split('|')[1], "");
                        }
                        else
                        {
                            DateFile.instance.gangDate.Add(newGangID, new Dictionary<int, string>());
                        }

                        // Each gang record holds its world, part, cell and original preset id.
                        DateFile.instance.gangDate[newGangID][11] = ii.ToString();
                        DateFile.instance.gangDate[newGangID][3] = partValue.ToString();
                        DateFile.instance.gangDate[newGangID][4] = v.ToString();
                        DateFile.instance.gangDate[newGangID][999] = newMapgang.ToString();
                        // Gang id 16 keeps its record but gets no members.
                        if (newGangID == 16)
                        {
                            continue;
                        }

                        // Ranks 1..9 come from presetGangGroupDate. A group count c creates c / 2
                        // + 1 members, so 5 gives 3 and 1 gives 1.
                        for (int sd = 0; sd < 9; sd++)
                        {
                            int newGangValue = int.Parse(DateFile.instance.presetGangGroupDate[sectType][sd + 1]);
                            Dictionary<int, string> newGangValueStr = DateFile.instance.presetGangGroupDateValue[newGangValue];
                            int gangInNum = int.Parse(newGangValueStr[1]);
                            if (gangInNum > 0)
                            {
                                gangInNum = gangInNum / 2 + 1;
                                for (int aa = 0; aa < gangInNum; aa++)
                                {
                                    int setGengder = int.Parse(newGangValueStr[101]);//性别
                                    int setAge = int.Parse(newGangValueStr[401]);//年龄
                                    // A positive preset age varies by up to ±25% (exclusive upper
                                    // bound), so 40 gives 30..49. A preset age of 0 or less falls
                                    // back to MakeRandAge.
                                    setAge = setAge > 0 ? (setAge + UnityEngine.Random.Range(-(setAge * 25) / 100, (setAge * 25) / 100)) : -1;
                                    setAge = setAge != -1 ? setAge : DateFile.instance.MakeRandAge();
                                    // Field 87 of the cell plus gender - 1 selects the base actor
                                    // template for the member.
                                    int newActor1 = int.Parse(DateFile.instance.GetNewMapDate(partValue, v, 87));
                                    int actor1Gender = setGengder > 0 ? setGengder : (UnityEngine.Random.Range(0, 100) < 50 ? 1 : 2);
                                    int newActor = DateFile.instance.MakeGangActor(newActor1 + actor1Gender - 1, newGangID, sd + 1, setAge, partValue, v, 0, 0, 0, "", -1, null, null, -1, 0, 0);
                                    int newActor2 = int.Parse(DateFile.instance.GetActorDate(newActor, 29, false));

                                    #region 能力
                                    // Members older than 14 have a 10% chance of the 4001/4002
                                    // feature change, unless they already have the gender's
                                    // 1001/1002 feature.
                                    if (setAge > 14)
                                    {
                                        if (UnityEngine.Random.Range(0, 100) < 10)
                                        {
                                            if (!DateFile.instance.GetActorFeature(newActor).Contains(actor1Gender == 1 ? 1001 : 1002))
                                            {
                                                DateFile.instance.ChangeActorFeature(newActor, 4001, 4002);
                                            }
                                        }
                                    }
                                    #endregion

                                    #region 家眷
                                    int toActorAge = setAge;
                                    // 25% of members get spouses. The count starts at 1 and each
                                    // of two 10% rolls adds one, so there are up to 3.
                                    int thisWifeCount = UnityEngine.Random.Range(0, 100) < 25 ? 1 : 0;
                                    if (thisWifeCount > 0)
                                    {
                                        for (int n = 0; n < 2; n++)
                                        {
                                            if (UnityEngine.Random.Range(0, 100) < 10)
                                            {
                                                thisWifeCount++;
                                            }
                                        }
                                        for (int w = 0; w < thisWifeCount; w++)
                                        {
                                            // Each spouse is 1..2 years older than the previous
                                            // one. For example, age 30 gives 31..32 for the first
                                            // spouse and 32..34 for the second.
                                            toActorAge += UnityEngine.Random.Range(1, 3);
                                            int sectType1 = int.Parse(newGangValueStr[804]);
                                            Dictionary<int, string> newWifeValueStr1 = DateFile.instance.presetGangGroupDateValue[int.Parse(DateFile.instance.presetGangGroupDate[sectType][sectType1])];
                                            int wifeGender1 = int.Parse(newWifeValueStr1[101]);
                                            int wfieGender = wifeGender1 > 0 ? wifeGender1 : (UnityEngine.Random.Range(0, 100) < 50 ? 1 : 2);
                                            int newWife2;
                                            // 75% of spouses are created with the member and
                                            // newActor2 passed in and linked with relation 302.
                                            // The rest are created independently and linked with
                                            // 308.
                                            if (UnityEngine.Random.Range(0, 100) < 75)
                                            {
                                                newWife2 = DateFile.instance.MakeGangActor(newActor1 + wfieGender - 1, newGangID, sectType1, toActorAge, partValue, v, 0, 0, newActor2, "", -1, null, null, -1, newActor, newActor);
                                                DateFile.instance.AddSocial(newActor, newWife2, 302);
                                            }
                                            else
                                            {
                                                newWife2 = DateFile.instance.MakeGangActor(newActor1 + wfieGender - 1, newGangID, sectType1, toActorAge, partValue, v, 0, 0, 0, "", -1, null, null, -1, 0, 0);
                                                DateFile.instance.AddSocial(newActor, newWife2, 308);
                                            }

                                            if (setAge > 14)
                                            {
                                                if (UnityEngine.Random.Range(0, 100) < 10)
                                                {
                                                    if (!DateFile.instance.GetActorFeature(newWife2).Contains(wfieGender == 1 ? 1001 : 1002))
                                                    {
                                                        DateFile.instance.ChangeActorFeature(newWife2, 4001, 4002);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    #region 生子
                                    // The child branch needs field 803 of the group to be non-zero
                                    // and field 2 of the actor to be 0. The chance is (age - 20) ×
                                    // 2 percent, so age 35 gives 30% and age 20 or under gives
                                    // none.
                                    if (int.Parse(newGangValueStr[803]) != 0 && int.Parse(DateFile.instance.GetActorDate(newActor, 2, false)) == 0)
                                    {
                                        if (UnityEngine.Random.Range(0, 100) < ((setAge - 20) * 2))//是否生子
                                        {
                                            // The child's rank is negated when field 802 is
                                            // non-zero.
                                            int newSn = int.Parse(newGangValueStr[802]) != 0 ? -(sd + 1) : sd + 1;
                                            // The child is up to 20 years younger (plus 0..5) for
                                            // gender 1, or up to 20 years older (minus 0..5)
                                            // otherwise, never under 15. Its gender is the
                                            // opposite of the member's.
                                            int SnAge = Mathf.Max((actor1Gender == 1 ? (setAge - UnityEngine.Random.Range(0, 21) + UnityEngine.Random.Range(0, 6)) : setAge + UnityEngine.Random.Range(0, 21) - UnityEngine.Random.Range(0, 6)), 15);
                                            int SnGender = actor1Gender == 1 ? 2 : 1;
                                            int newSn2 = DateFile.instance.MakeGangActor(newActor1 + SnGender - 1, newGangID, newSn, SnAge, partValue, v, 0, 0, 0, "", -1, null, null, -1, 0, 0);

                                            if (UnityEngine.Random.Range(0, 100) < 75)
                                            {
                                                if (!DateFile.instance.GetActorFeature(newActor).Contains(actor1Gender == 1 ? 1001 : 1002))
                                                {
                                                    if (!DateFile.instance.GetActorFeature(newSn2).Contains(SnGender == 1 ? 1001 : 1002))
                                                    {
                                                        DateFile.instance.ChangeActorFeature(newActor, 4001, 4002);
                                                        DateFile.instance.ChangeActorFeature(newSn2, 4001, 4002);
                                                    }
                                                }
                                            }

                                            DateFile.instance.AddSocial(newActor, newSn2, 309);

                                            #region 宗门内姻亲
                                            if (UnityEngine.Random.Range(0, 100) < 10)
                                            {
                                                DateFile.instance.MakeLover(int.Parse(newGangValueStr[804]), setAge, newActor1, newGangID, newActor, actor1Gender, partValue, v);
                                            }
                                            #endregion

                                            // Chance out of 20000 equals the product of both
                                            // actors' field 24. On success MakeChildren runs with
                                            // relation 303. Otherwise (age - 40) × 2 percent gives
                                            // relation 304. The younger age is passed, with the
                                            // gender-1 actor first.
                                            if (UnityEngine.Random.Range(0, 20000) < (int.Parse(DateFile.instance.GetActorDate(newActor, 24, true)) * int.Parse(DateFile.instance.GetActorDate(newSn2, 24, true))))
                                            {
                                                DateFile.instance.ChangeActorFeature(newSn2, 4001, 4002);
                                                DateFile.instance.ChangeActorFeature(newActor, 4001, 4002);
                                                DateFile.instance.MakeChildren(sectType, int.Parse(newGangValueStr[803]), setAge < SnAge ? setAge : SnAge, newActor1, newGangID, actor1Gender == 1 ? newActor : newSn2, actor1Gender == 1 ? newSn2 : newActor, 303, partValue, v);
                                            }
                                            else if (UnityEngine.Random.Range(0, 100) < ((setAge - 40) * 2))
                                            {
                                                DateFile.instance.MakeChildren(sectType, int.Parse(newGangValueStr[803]), setAge < SnAge ? setAge : SnAge, newActor1, newGangID, actor1Gender == 1 ? newActor : newSn2, actor1Gender == 1 ? newSn2 : newActor, 304, partValue, v);
                                            }
                                        }
                                        else if (UnityEngine.Random.Range(0, 100) < 25)
                                        {
                                            DateFile.instance.MakeLover(int.Parse(newGangValueStr[804]), setAge, newActor1, newGangID, newActor, actor1Gender, partValue, v);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                    #endregion
                }
                // The per-part results are stored only after all of the part's cells are
                // processed.
                DateFile.instance.mapPlaceShowDate.Add(partValue, placeShow);
                DateFile.instance.placeResource.Add(partValue, placeResource);
                DateFile.instance.baseHomeDate.Add(partValue, placeHome);
                DateFile.instance.homeBuildingsDate.Add(partValue, placeBuilingNum);
                #endregion
            }
            yield return DateFile.instance.waitForFrame;
        }
        // The lock toggles are saved here so the next visit to the screen restores them in Start.
        DateFile.instance.newActorHairColorLock = hairColorLock.isOn;
        DateFile.instance.newActorEyebrowsColorLock = eyebrowsColorLock.isOn;
        DateFile.instance.newActorBeardColorLock = beardColorLock.isOn;
        Loading.instance.newGameDate = false;
    }

    public IEnumerator MakeNewGameMianActor()
    {
        // Copies the pending screen settings into the live game settings. The birth world index is
        // 1-based id minus 1.
        DateFile.instance.ageTime = DateFile.instance.newActorAgeTime;
        DateFile.instance.enemyBorn = DateFile.instance.newActorEnemyBorn;
        DateFile.instance.enemySize = DateFile.instance.newActorEnemySize;
        DateFile.instance.xxLevel = DateFile.instance.newActorXXLevel;
        DateFile.instance.randomHeir = DateFile.instance.newActorRandomHeir;
        DateFile.instance.worldResource = DateFile.instance.newActorWorldResource;
        DateFile.instance.homeTypId = DateFile.instance.newActorHomeTypId;
        DateFile.instance.birthWorldId = DateFile.instance.newActorBirthPlaceId-1;
        DateFile.instance.mianWorldId = 15;
        DateFile.instance.mianPartId = 9999;
        DateFile.instance.dayTrun = 12;
        DateFile.instance.actorFamilyDate.Clear();

        // The birth place's rank 3 group supplies the team values (741) and the feature lists
        // (721, 731). The team list needs at least six entries for the stat loop below.
        int newGangValueId = DateFile.instance.GetGangValueId(DateFile.instance.newActorBirthPlaceId, 3);
        string[] newActorTeam = DateFile.instance.presetGangGroupDateValue[newGangValueId][741].Split('|');
        int thisNewActorBase = int.Parse(DateFile.instance.placeWorldDate[DateFile.instance.newActorBirthPlaceId][87]) + (DateFile.instance.newActorGender - 1);
        int newActor = DateFile.instance.MakeNewActor(thisNewActorBase, false, 0, -1, -1, newActorTeam, DateFile.instance.presetGangGroupDateValue[newGangValueId][721].Split('|'), DateFile.instance.presetGangGroupDateValue[newGangValueId][731].Split('|'), null, 0);
        // Birthday b adds feature 3000 + b, so birthday 5 adds 3005.
        DateFile.instance.NewActorFeatures(newActor, new List<int>() {(3000 + DateFile.instance.newActorBirthday)}, 0, 0, true, false);
        DateFile.instance.actorFamilyDate.Add(newActor);
        DateFile.instance.mianActorId = newActor;
        DateFile.instance.actorsDate[newActor][0] = DateFile.instance.newActorName;
        DateFile.instance.actorsDate[newActor][3] = "0";
        DateFile.instance.actorsDate[newActor][4] = "50";
        DateFile.instance.actorsDate[newActor][5] = DateFile.instance.newActorSurname;
        DateFile.instance.actorsDate[newActor][11] = DateFile.instance.newActorAge.ToString();

        #region 寿命
        // Lifespan is 45..50 by default, 35..40 for age time 0, 55..60 for 2 and 65..70 for 3,
        // with upper bounds exclusive. Fields 12 and 13 both get it.
        int newActorLifeTimeMax = UnityEngine.Random.Range(45, 51);
        switch (DateFile.instance.ageTime)
        {
            case 0:
                newActorLifeTimeMax = UnityEngine.Random.Range(35, 41);
                break;
            case 2:
                newActorLifeTimeMax = UnityEngine.Random.Range(55, 61);
                break;
            case 3:
                newActorLifeTimeMax = UnityEngine.Random.Range(65, 71);
                break;
        }
        DateFile.instance.actorsDate[newActor][13] = newActorLifeTimeMax.ToString();
        DateFile.instance.actorsDate[newActor][12] = newActorLifeTimeMax.ToString();
        #endregion

        DateFile.instance.actorsDate[newActor][16] = DateFile.instance.newActorGoodnessVaule.ToString();
        DateFile.instance.actorsDate[newActor][17] = DateFile.instance.newActorGenderChange.ToString();
        DateFile.instance.actorsDate[newActor][25] = DateFile.instance.newActorBirthday.ToString();
        DateFile.instance.actorsDate[newActor][207] = 1.ToString();
        DateFile.instance.actorsDate[newActor][208] = 1.ToString();
        DateFile.instance.actorsDate[newActor][401] = 50.ToString();
        DateFile.instance.actorsDate[newActor][402] = 0.ToString();
        DateFile.instance.actorsDate[newActor][403] = 0.ToString();
        DateFile.instance.actorsDate[newActor][404] = 0.ToString();
        DateFile.instance.actorsDate[newActor][405] = 0.ToString();
        DateFile.instance.actorsDate[newActor][406] = 1000.ToString();
        DateFile.instance.actorsDate[newActor][407] = 0.ToString();
        // The surname id saved in field 29 is a random key of actorSurnameDate, not the surname
        // text typed by the player.
        List<int> surnameId = new List<int>(DateFile.instance.actorSurnameDate.Keys);
        DateFile.instance.actorsDate[newActor][29] = surnameId[UnityEngine.Random.Range(0, surnameId.Count)].ToString();

        DateFile.instance.dayTime = DateFile.instance.GetMaxDayTime();

        string[] faceColorValue = new string[DateFile.instance.newActorFaceColorDate.Length];
        for (int i = 0; i < DateFile.instance.newActorFaceColorDate.Length; i++)
        {
            faceColorValue[i] = DateFile.instance.newActorFaceColorDate[i].ToString();
        }
        string[] faceImageValue = new string[DateFile.instance.newActorFaceDate.Length];
        for (int i = 0; i < DateFile.instance.newActorFaceDate.Length; i++)
        {
            faceImageValue[i] = DateFile.instance.newActorFaceDate[i].ToString();
        }
        DateFile.instance.actorsDate[newActor][15] = DateFile.instance.GetFaceCharm(DateFile.instance.newActorGender, DateFile.instance.newActorFaceDate).ToString();
        // The format has eight placeholders, and each string[] is passed as the params object
        // array. Both face arrays must hold at least 8 entries, or string.Format throws.
        DateFile.instance.actorsDate[newActor][995] = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", faceImageValue);
        DateFile.instance.actorsDate[newActor][996] = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", faceColorValue);
        DateFile.instance.acotrTeamDate[0] = newActor;
        DateFile.instance.actorsDate[newActor][305] = (DateFile.instance.MakeNewItem(73601, 0, 0, 50, 20)).ToString();
        DateFile.instance.AddSocial(newActor, DateFile.instance.MakeNewActor(101, false, 0, -1, -1, null, null, null, null, 20), 304);

        DateFile.instance.cricketBoxDate[0][1] = 71;
        DateFile.instance.cricketBoxDate[1][1] = 72;
        // Team value 0 gives 35..50, a negative value 20..35 and a positive value 50..65. The
        // results go to fields 61..66 in order.
        for (int i = 0; i < 6; i++)
        {
            int ranValue = int.Parse(newActorTeam[i]);
            if (ranValue == 0)
            {
                ranValue = UnityEngine.Random.Range(35, 51);
            }
            else if (ranValue < 0)
            {
                ranValue = UnityEngine.Random.Range(20, 36);
            }
            else
            {
                ranValue = UnityEngine.Random.Range(50, 66);
            }
            DateFile.instance.actorsDate[newActor][61 + i] = ranValue.ToString();
        }

        bool thisNewActorStr0 = false;
        bool thisNewActorStr1 = false;
        // Each chosen ability id applies its bonus. Unlisted ids do nothing. One frame is yielded
        // after the loop only when something was chosen.
        if (this.chooseAbility.Count > 0)
        {
            for (int i = 0; i < this.chooseAbility.Count; i++)
            {
                switch (this.chooseAbility[i])
                {
                    // Ids 0..5 each set one of fields 61..66 to 65..80. They do not map in order:
                    // 0→61, 1→63, 2→66, 3→62, 4→64, 5→65.
                    case 0:
                        DateFile.instance.actorsDate[newActor][61] = (UnityEngine.Random.Range(65, 81)).ToString();
                        break;
                    case 1:
                        DateFile.instance.actorsDate[newActor][63] = (UnityEngine.Random.Range(65, 81)).ToString();
                        break;
                    case 2:
                        DateFile.instance.actorsDate[newActor][66] = (UnityEngine.Random.Range(65, 81)).ToString();
                        break;
                    case 3:
                        DateFile.instance.actorsDate[newActor][62] = (UnityEngine.Random.Range(65, 81)).ToString();
                        break;
                    case 4:
                        DateFile.instance.actorsDate[newActor][64] = (UnityEngine.Random.Range(65, 81)).ToString();
                        break;
                    case 5:
                        DateFile.instance.actorsDate[newActor][65] = (UnityEngine.Random.Range(65, 81)).ToString();
                        break;
                    case 6:
                        // Adds a spouse from a random place 1..15 (rank 1 group), using the
                        // adjacent base template on the opposite side of the player's.
                        int newThisWifeBan = UnityEngine.Random.Range(0, 15) + 1;
                        int newSectValue = DateFile.instance.GetGangValueId(newThisWifeBan,1);
                        string[] newWifeTeam = DateFile.instance.presetGangGroupDateValue[newSectValue][741].Split('|');
                        string[] newWifeFeature = DateFile.instance.presetGangGroupDateValue[newSectValue][721].Split('|');
                        string[] newWifeFeatureLevel = DateFile.instance.presetGangGroupDateValue[newSectValue][731].Split('|');
                        int newWife = DateFile.instance.MakeNewActor(DateFile.instance.newActorGender == 1 ? thisNewActorBase+1 : thisNewActorBase-1, true, 0, 12, 900, newWifeTeam, newWifeFeature, newWifeFeatureLevel, null, 20);
                        DateFile.instance.NewActorFeatures(newWife, new List<int>() {(3000 + int.Parse(DateFile.instance.GetActorDate(newWife,25,false))) },0,0,true,true);
                        DateFile.instance.actorsDate[newWife][9] = newThisWifeBan.ToString();
                        DateFile.instance.actorsDate[newWife][16] = DateFile.instance.newActorGoodnessVaule.ToString();
                        DateFile.instance.actorFamilyDate.Add(newWife);
                        DateFile.instance.ChangeFavor(newWife, 60000, false, false);
                        DateFile.instance.AddSocial(newActor, newWife, 301);
                        break;
                    case 7:
                        // Overwrites field 15, which was set from face charm above.
                        DateFile.instance.actorsDate[newActor][15] = 900.ToString();
                        break;
                    case 8:
                        DateFile.instance.actorsDate[newActor][901] = 1.ToString();
                        break;
                    // Calls NewActorFeatures again with the birthday feature and the last argument
                    // true.
                    case 9:
                        DateFile.instance.NewActorFeatures(newActor, new List<int>() { (3000 + DateFile.instance.newActorBirthday) },0,0,true,true);
                        break;
                    case 100:
                        // Each of the five items comes in 3..5 copies.
                        DateFile.instance.GetItem(-999, new List<int[]>()
                        {
                            new int[]{ 11,UnityEngine.Random.Range(0,3)+3}
                            ,new int[]{ 12,UnityEngine.Random.Range(0,3)+3}
                            ,new int[]{ 13,UnityEngine.Random.Range(0,3)+3}
                            ,new int[]{ 14,UnityEngine.Random.Range(0,3)+3}
                            ,new int[]{ 15,UnityEngine.Random.Range(0,3)+3}
                        }, true, -1, 0);
                        break;
                    case 101:
                        // Field 406 gets 10000 instead of the 1000 set earlier.
                        DateFile.instance.actorsDate[newActor][406] = 10000.ToString();
                        break;
                    case 102:
                        DateFile.instance.GetItem(newActor, 73605, 1, true, -1, 0);
                        break;
                    case 103:
                        DateFile.instance.GetItem(-999, new List<int[]>()
                        {
                            new int[]{ 100504,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 100505,UnityEngine.Random.Range(0,2)}
                            ,new int[]{ 100514,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 100515,UnityEngine.Random.Range(0,2)}
                        }, true, -1, 0);
                        break;
                    case 104:
                        DateFile.instance.GetItem(-999, 83605, 1, true, -1, 0);
                        break;
                    case 105:
                        DateFile.instance.GetItem(-999, 76, 1, true, -1, 0);
                        break;
                    case 106:
                        int ranAlchemyTyp = UnityEngine.Random.Range(0, 6);
                        // Each item gets 0..2 copies, and one randomly chosen item gets at least
                        // 1.
                        DateFile.instance.GetItem(newActor, new List<int[]>()
                        {
                            new int[]{ 4205,UnityEngine.Random.Range(ranAlchemyTyp == 0?1:0,3)}
                            ,new int[]{ 4212,UnityEngine.Random.Range(ranAlchemyTyp == 1?1:0,3)}
                            ,new int[]{ 4219,UnityEngine.Random.Range(ranAlchemyTyp == 2?1:0,3)}
                            ,new int[]{ 4226,UnityEngine.Random.Range(ranAlchemyTyp == 3?1:0,3)}
                            ,new int[]{ 4233,UnityEngine.Random.Range(ranAlchemyTyp == 4?1:0,3)}
                            ,new int[]{ 4240,UnityEngine.Random.Range(ranAlchemyTyp == 5?1:0,3)}
                        }, true, -1, 0);
                        break;
                    case 107:
                        DateFile.instance.GetItem(-999, new List<int[]>()
                        {
                            new int[]{ 100106,1}
                            ,new int[]{ 100118,1}
                            ,new int[]{ 100130,1}
                            ,new int[]{ 100142,1}
                        }, true, -1, 0);
                        break;
                    case 108:
                        int[] rareItem = new int[] { 50809, 50909, 80809, 80818, 80827, 80909, 80918, 80927, 70209, 70309, 74009,60809, 60909, 61009, 61109, 61209, 61309, 61409, 61509, 61609, 61709, 61809, 61909, 62009, 62109 };
                        // One random entry from the list is made, given to the player, and has
                        // item fields 92 and 93 set.
                        int newItem = DateFile.instance.MakeNewItem(rareItem[UnityEngine.Random.Range(0, rareItem.Length)], 0, 0, 100, 20);
                        DateFile.instance.GetItem(newActor, newItem, 1, false, -1, 0);
                        DateFile.instance.ChangItemDate(newItem, 92, 900, false);
                        DateFile.instance.ChangItemDate(newItem, 93, 1800, false);

                        break;
                    case 109:
                        DateFile.instance.homeFavorAdd = 50;
                        break;
                    case 200:
                        List<int> newActorValue0 = new List<int>()
                        {
                            501,502,503,504
                        };
                        List<int> newActorValue01 = new List<int>();
                        // Shuffles the four fields. The one at position p gets 60..70 + 5p, but
                        // only if that is higher than its current value, so the last gets 75..85.
                        while (newActorValue0.Count > 0)
                        {
                            int ran1 = UnityEngine.Random.Range(0, newActorValue0.Count);
                            newActorValue01.Add(newActorValue0[ran1]);
                            newActorValue0.Remove(newActorValue0[ran1]);
                        }
                        for (int ii = 0; ii < newActorValue01.Count; ii++)
                        {
                            int newActorGongFa = UnityEngine.Random.Range(60, 71) + ii * 5;
                            if (newActorGongFa > int.Parse(DateFile.instance.actorsDate[newActor][newActorValue01[ii]]))
                            {
                                DateFile.instance.actorsDate[newActor][newActorValue01[ii]] = newActorGongFa.ToString();
                            }
                        }
                        break;
                    case 201:
                        List<int> newActorValue1 = new List<int>()
                        {
                            506,513,514,515
                        };
                        List<int> newActorValue11 = new List<int>();
                        while (newActorValue1.Count > 0)
                        {
                            int ran1 = UnityEngine.Random.Range(0, newActorValue1.Count);
                            newActorValue11.Add(newActorValue1[ran1]);
                            newActorValue1.Remove(newActorValue1[ran1]);
                        }
                        for (int ii = 0; ii < newActorValue11.Count; ii++)
                        {
                            int newActorGongFa = UnityEngine.Random.Range(60, 71) + ii * 5;
                            if (newActorGongFa > int.Parse(DateFile.instance.actorsDate[newActor][newActorValue11[ii]]))
                            {
                                DateFile.instance.actorsDate[newActor][newActorValue11[ii]] = newActorGongFa.ToString();
                            }
                        }
                        break;
                    case 202:
                        List<int> newActorValue2 = new List<int>()
                        {
                            505,509,510,516
                        };
                        List<int> newActorValue21 = new List<int>();
                        while (newActorValue2.Count > 0)
                        {
                            int ran1 = UnityEngine.Random.Range(0, newActorValue2.Count);
                            newActorValue21.Add(newActorValue2[ran1]);
                            newActorValue2.Remove(newActorValue2[ran1]);
                        }
                        for (int ii = 0; ii < newActorValue21.Count; ii++)
                        {
                            int newActorGongFa = UnityEngine.Random.Range(60, 71) + ii * 5;
                            if (newActorGongFa > int.Parse(DateFile.instance.actorsDate[newActor][newActorValue21[ii]]))
                            {
                                DateFile.instance.actorsDate[newActor][newActorValue21[ii]] = newActorGongFa.ToString();
                            }
                        }
                        break;
                    case 203:
                        List<int> newActorValue3 = new List<int>()
                        {
                            507,508,511,512
                        };
                        List<int> newActorValue31 = new List<int>();
                        while (newActorValue3.Count > 0)
                        {
                            int ran1 = UnityEngine.Random.Range(0, newActorValue3.Count);
                            newActorValue31.Add(newActorValue3[ran1]);
                            newActorValue3.Remove(newActorValue3[ran1]);
                        }
                        for (int ii = 0; ii < newActorValue31.Count; ii++)
                        {
                            int newActorGongFa = UnityEngine.Random.Range(60, 71) + ii * 5;
                            if (newActorGongFa > int.Parse(DateFile.instance.actorsDate[newActor][newActorValue31[ii]]))
                            {
                                DateFile.instance.actorsDate[newActor][newActorValue31[ii]] = newActorGongFa.ToString();
                            }
                        }
                        break;
                    case 204:
                        // These features are added after the loop.
                        thisNewActorStr0 = true;
                        break;
                    case 205:
                        thisNewActorStr1 = true;
                        break;
                    case 206:
                        DateFile.instance.GetItem(-999,new List<int[]>()
                        {
                            new int[]{ 3006,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3013,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3106,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3113,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3206,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3213,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3306,UnityEngine.Random.Range(1,3)}
                            ,new int[]{ 3313,UnityEngine.Random.Range(1,3)}
                        }, true, -1, 0);
                        break;
                    case 207:
                        List<int> newWeapon = new List<int>()
                        {
                            10006,10106,10206,10306,10406,10506
                        };
                        List<int> newWeapon1 = new List<int>()
                        {
                            3003,3103,3203,3303,3424,4003
                        };
                        // Picks three distinct indices. The same index is removed from both lists
                        // so the pairs stay aligned.
                        for (int ii = 0; ii < 3; ii++)
                        {
                            int ranWeapon = UnityEngine.Random.Range(0, newWeapon.Count);
                            DateFile.instance.GetItem(-999, newWeapon[ranWeapon], 1, true, -1, 0);
                            DateFile.instance.GetItem(-999, newWeapon1[ranWeapon], 1, true, -1, 0);
                            newWeapon.Remove(newWeapon[ranWeapon]);
                            newWeapon1.Remove(newWeapon1[ranWeapon]);
                        }
                        break;
                    case 208:
                        // Fields 601..603 each get 90..100.
                        DateFile.instance.actorsDate[newActor][601] = (90 + UnityEngine.Random.Range(0, 11)).ToString();
                        DateFile.instance.actorsDate[newActor][602] = (90 + UnityEngine.Random.Range(0, 11)).ToString();
                        DateFile.instance.actorsDate[newActor][603] = (90 + UnityEngine.Random.Range(0, 11)).ToString();
                        break;
                    case 209:

                        int[] beijingGongFa = new int[] { 520107, 530107, 590107 };
                        int[] xiangyangGongFa = new int[] { 520207, 530207, 540207, 570207 };
                        int[] luoshanGongFa = new int[] { 520307,540307 };
                        int[] jiuyouGongFa = new int[] { 520407,530407, 570407 };
                        int[] yiyunGongFa = new int[] { 520507,550507, 570507, 580507 };
                        int[] zhongshanGongFa = new int[] { 530607,580607, 590607 };
                        int[] dunhuangGongFa = new int[] { 520707,540707,570707 };
                        int[] fengxueGongFa = new int[] { 520807,530807,540807 };
                        int[] shuximengGongFa = new int[] { 520907,570907,580907, 590907 };
                        int[] jiangnanGongFa = new int[] { 521007, 551007 };
                        int[] youyuGongFa = new int[] { 521107,531107,581107 };
                        int[] chixiaGongFa = new int[] { 521207, 531207, 541207, 571207 };
                        int[] taozhuanGongFa = new int[] { 541307,561307,571307 };
                        int[] lingquGongFa = new int[] { 521407,531407,581407 };
                        int[] taizhiGongFa = new int[] { 531507,541507,551507 };

                        List<int[]> allWorldXinFa = new List<int[]>()
                        {
                            beijingGongFa,xiangyangGongFa,luoshanGongFa,jiuyouGongFa,yiyunGongFa
                            ,zhongshanGongFa,dunhuangGongFa,fengxueGongFa,shuximengGongFa,jiangnanGongFa
                            ,youyuGongFa,chixiaGongFa,taozhuanGongFa,lingquGongFa,taizhiGongFa
                        };
                        // The list is chosen by birth world index 0..14. The item id minus 500000
                        // is the entry passed to ChangeActorGongFa, so 520107 gives 20107.
                        int newGongFa = allWorldXinFa[DateFile.instance.birthWorldId][UnityEngine.Random.Range(0, allWorldXinFa[DateFile.instance.birthWorldId].Length)];
                        DateFile.instance.GetItem(newActor, newGongFa, 1, true, -1, 20);
                        DateFile.instance.ChangeActorGongFa(newActor, newGongFa - 500000, 100, 0, 0, false);
                        break;
                }
            }
            yield return DateFile.instance.waitForFrame;
        }
        if (thisNewActorStr0)
        {
            DateFile.instance.AddActorFeature(newActor, 5001);
        }
        if (thisNewActorStr1)
        {
            DateFile.instance.AddActorFeature(newActor, 5002);
        }

        // Field 508 is raised to a random 40..60 only if it is lower.
        int newActorMaxGongFa = (40 + UnityEngine.Random.Range(0, 21));
        if (int.Parse(DateFile.instance.GetActorDate(newActor, 508, false)) < newActorMaxGongFa)
        {
            DateFile.instance.actorsDate[newActor][508] = newActorMaxGongFa.ToString();
        }
        // Clears Loading.instance.newGameDate once the main actor is complete.
        Loading.instance.newGameDate = false;
    }
}
