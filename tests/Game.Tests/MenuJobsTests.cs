/*
 * Drives the game with scripted player input and checks the main menu, system settings, new game,
 * save and load. The class fixture plays one new game into slot 1 once, before any test. It stores
 * the values and screen text it saw and the game state after the turn-end save, and the new-game
 * and load tests compare against those. Every other test boots a fresh run with Restart, which
 * reads slot 1 and the settings file from disk. Slots 2 and 3 are built as copies of slot 1's
 * files and removed afterwards, either in finally blocks or by the menu's own delete. The tests
 * therefore expect slot 2 to be absent when they start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The main menu, the system settings, a new game, saving and loading, each from the
/// start as a player types it. One new game, made in slot 1 and saved, is shared; every other test starts the game
/// again (as a new run of the player would) and leaves slot 1 as it found it.</summary>
public class MenuJobsTests : IClassFixture<MenuJobsTests.NewGameInSlot1>
{
    /// <summary>From the start to the main menu: the logo, "press to start", the welcome message closed.</summary>
    static readonly string[] ToMenu = { "wait 15", "MainMenu.HidStartMask", "wait 1.5", "OnClick.Index", "wait 0.5" };

    /// <summary>
    /// Folder of one save slot, numbered from 1; for example Slot(3) is SaveFiles/Date_3 under
    /// Application.dataPath.
    /// </summary>
    static string Slot(int index) { return Path.Combine(Application.dataPath, "SaveFiles", "Date_" + index); }

    /// <summary>A new run of the game on the save files there are.</summary>
    static string Restart(params string[] lines)
    {
        // Settle runs before the new boot, and only then are the caller's lines played. The
        // returned text is what those lines produce, which is the screen dump when they end with
        // "show".
        Play.Settle();
        Start.Boot();
        return Play.Then(lines);
    }

    /// <summary>The main actor, where and when the game is, and what the actor and the warehouse hold.</summary>
    static string GameState()
    {
        DateFile d = DateFile.instance;
        int actor = d.mianActorId;
        // Items are ordered by id so that dictionary order cannot change the string; each item
        // reads as "id name xcount". The warehouse is read as holder -999.
        string Items(int holder) => string.Join(",", d.actorItemsDate[holder].OrderBy(i => i.Key).Select(i => i.Key + " " + d.GetItemDate(i.Key, 0, false) + " x" + i.Value));
        // The whole state is one string, so a reload only passes the comparison if every part
        // matches exactly, down to item order and the turn and time counters.
        return $"actor {actor} {d.GetActorName(actor)} age {d.GetActorDate(actor, 11, false)}; world {d.mianWorldId} part {d.mianPartId} place {d.mianPlaceId};"
            + $" year {d.year} turn {d.dayTrun} time {d.dayTime}; items {Items(actor)}; warehouse {Items(-999)}";
    }

    /// <summary>Slot 1 from the menu: a new game with chosen values (a random name first, then a typed one), its
    /// first event answered, then a turn ended, which saves the game.</summary>
    public class NewGameInSlot1
    {
        /// <summary>
        /// xUnit builds the fixture once for the class, so these readonly fields are snapshots
        /// taken during that single play-through.
        /// </summary>
        public readonly string randomSurname, randomName, screen, saved;
        public readonly int[] chosenFace, chosenColours;
        public readonly Dictionary<int, string> actor;
        public readonly int birthWorldId, homeTypId, eventId;
        public readonly string villageWorld, actorMenu;
        public readonly int[] settings;
        public readonly bool eventShown;
        public readonly string scene, errors, savingErrors;

        public NewGameInSlot1()
        {
            Play.Run(ToMenu);
            // SetLoadIndex on an empty slot opens the new-game window, and OnClick.Index confirms
            // it. RandName then fills DateFile's new-actor name, which is read before the typed
            // name replaces it.
            Play.Then("MainMenu.SetLoadIndex 1", "wait 0.5", "OnClick.Index", "wait 0.5", "NewGame.RandName");
            randomSurname = DateFile.instance.newActorSurname;
            randomName = DateFile.instance.newActorName;
            Play.Then(
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann",
                "NewGame.actorGenderToggle[1].isOn = true", "NewGame.SetGender 2", "NewGame.SetBodyTyp 1",
                "NewGame.ageSlider.value = 25", "NewGame.SetAge", "NewGame.birthdaySlider.value = 5", "NewGame.SetBirthday",
                "NewGame.RandFace", "NewGame.SetFaceIdUp 1,2", "NewGame.SetFaceIdDown 2,3", "NewGame.SetFaceColorTyp 0,3",
                "NewGame.goodnessSlider.value = 0.9", "NewGame.UpdateGoodnessSlider",
                "NewGame.SetAbilityIcon 101", "NewGame.SetAbilityIcon 0",
                "NewGame.placeToggles[6].isOn = true", "NewGame.homeTypToggles[1].isOn = true",
                "NewGame.SetAgetTime 2", "NewGame.SetEnemyBorn 1", "NewGame.SetHomeAttack 2", "NewGame.SetHeirWeaken 1",
                "NewGame.SetRandomHeir 1", "NewGame.SetWorldResource 1");
            // The arrays are cloned so that later writes into DateFile's own arrays cannot change
            // what the tests compare against.
            chosenFace = (int[])DateFile.instance.newActorFaceDate.Clone();
            chosenColours = (int[])DateFile.instance.newActorFaceColorDate.Clone();
            // After the confirm and a 15 second wait, the first event of the new game is on
            // screen; this text is what NewGameJob checks for the wake-up message.
            screen = Play.Then("NewGame.newGameButton.OnPointerClick", "wait 0.5", "OnClick.Index", "wait 15", "show");
            DateFile d = DateFile.instance;
            scene = SceneManager.GetActiveScene().name;
            // The actor's data is copied before the event answer and the turn end can change the
            // live dictionary.
            actor = new Dictionary<int, string>(d.actorsDate[d.mianActorId]);
            birthWorldId = d.birthWorldId;
            homeTypId = d.homeTypId;
            villageWorld = d.GetGangDate(16, 11); // the Taiwu village's province
            // The order matches the expected {2,1,2,1,1,1}. SetAgetTime 2 gives ageTime 2,
            // SetEnemyBorn 1 gives enemyBorn 1, and SetHomeAttack 2 shows up as enemySize 2.
            // SetHeirWeaken 1 gives xxLevel 1, and the random heir and world resource choices each
            // give 1.
            settings = new[] { d.ageTime, d.enemyBorn, d.enemySize, d.xxLevel, d.randomHeir, d.worldResource };
            eventId = MassageWindow.instance.mianEventDate[2];
            eventShown = MassageWindow.instance.massageWindow.activeSelf;
            // Errors are joined here, before the event is answered, and joined again after saving.
            // NewGameJob checks the first string and SaveAndLoadJob checks the second.
            errors = string.Join("\n", Engine.Errors);
            // the first event answered with its keys, the item it gives taken, then the turn ended (the game saves)
            Play.Then("Input.Press Alpha1", "wait 0.5", "Input.Press Alpha1", "wait 0.5", "GetItemWindow.CloseWindow", "wait 1");
            // The actor menu's screen text is kept for its goodness label, which the new-game test
            // expects to read "Selfish".
            actorMenu = Play.Then("ActorMenu.ShowActorMenu false", "wait 1", "show", "ActorMenu.CloseActorMenu", "wait 0.5");
            // The turn-end button is confirmed and given 10 seconds; that turn end is what writes
            // slot 1's save files.
            Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10");
            // This state, taken right after the save, is what loading slot 1 must reproduce
            // exactly.
            saved = GameState();
            savingErrors = string.Join("\n", Engine.Errors);
        }
    }

    readonly NewGameInSlot1 game;

    /// <summary>
    /// xUnit passes the one shared fixture to every test instance of this class.
    /// </summary>
    public MenuJobsTests(NewGameInSlot1 game) { this.game = game; }

    [Fact]
    public void MainMenuJob_LogoSlotsTutorialDeleteAndQuit()
    {
        // a second save to delete: slot 1's files in slot 3
        Directory.CreateDirectory(Slot(3));
        // Overwrite is on, so an earlier copy in slot 3 does not stop the test from having a
        // second save to delete.
        foreach (string file in Directory.GetFiles(Slot(1))) File.Copy(file, Path.Combine(Slot(3), Path.GetFileName(file)), true);

        // the logo fades in and out, then the title and "press to start" show
        Restart();
        float logo = 0f;
        // The loop polls at most 60 half-second waits, about 30 seconds, until "press to start"
        // shows. It keeps the highest logo alpha seen, which must reach 1 and end at 0. The
        // instance is checked for null because the menu may not exist yet right after boot.
        for (int i = 0; i < 60 && !(MainMenu.instance && MainMenu.instance.startText.activeSelf); i++)
        {
            Play.Then("wait 0.5");
            if (MainMenu.instance) logo = Mathf.Max(logo, MainMenu.instance.logo.alpha);
        }
        string menu = Play.Then("show");
        Assert.Equal(1f, logo);
        Assert.Equal(0f, MainMenu.instance.logo.alpha);
        Assert.Contains("MainMenu/startText: Press to start", menu);
        Assert.Contains("MainMenu/nameText1: LiAnn", menu);
        Assert.Contains("MainMenu/nameText2: Empty slot", menu);
        // Slot 3 now holds slot 1's files, so it lists the same actor.
        Assert.Contains("MainMenu/nameText3: LiAnn", menu);

        Play.Then("MainMenu.HidStartMask", "wait 1.5");
        Assert.False(MainMenu.instance.startMask.activeSelf);
        Assert.False(MainMenu.instance.startText.activeSelf);

        string tutorial = Play.Then("OnClick.Index", "wait 0.5", "MainMenu.ShowTeachingWindow", "wait 0.5", "show");
        Assert.True(MainMenu.instance.teachingWindow.activeSelf);
        Assert.Contains("MainMenu/teachingNameText,0: Moving", tutorial);
        Assert.Contains("YesOrNoWindow/yesOrNoMassage: Try the tutorial first.", tutorial);

        // DeleteSaveFile counts slots from 0, so 2 here is the third slot; the assertions after
        // the confirm show Slot(3) removed and the third name reading "Empty slot".
        string delete = Play.Then("OnClick.Index", "wait 0.5", "MainMenu.DeleteSaveFile 2", "wait 0.5", "show");
        Assert.Contains("YesOrNoWindow/yesOrNoTitle: Delete save", delete);
        string after = Play.Then("OnClick.Index", "wait 0.5", "show");
        Assert.False(Directory.Exists(Slot(3)));
        Assert.Contains("MainMenu/nameText3: Empty slot", after);
        Assert.False(MainMenu.instance.deleteButton3.activeSelf);
        Assert.Contains("MainMenu/nameText1: LiAnn", after);

        // Quitting needs the confirm click; only after it is Application.quitting set.
        Play.Then("MainMenu.CloseGame", "wait 0.5", "OnClick.Index");
        Assert.True(Application.quitting);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MainMenu_ASlotWithoutFilesIsShownEmpty()
    {
        // This test depends on every other test having removed slot 2.
        Assert.False(Directory.Exists(Slot(2)));
        string menu = Restart(ToMenu.Concat(new[] { "show" }).ToArray());

        Assert.Contains("MainMenu/nameText2: Empty slot", menu);
        Assert.Equal("", MainMenu.instance.timeText2.text);
        Assert.Equal("", MainMenu.instance.playerSeatText2.text);
        // Each game-setting label of an empty slot shows ">-<".
        Assert.All(MainMenu.instance.loadSetText2, t => Assert.Contains(">-<", t.text));
        Assert.False(MainMenu.instance.deleteButton2.activeSelf);
        Assert.False(MainMenu.instance.actor2Face.activeSelf);
        Assert.Contains("MainMenu/nameText1: LiAnn", menu);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SystemSettingsJob_SavedOnCloseAndReadBackAtTheNextStart()
    {
        // Slider values are tenths: BGM 3 is shown as 30% and stored as 0.3. SE is set to 6 but
        // also switched off, so its text reads 0% while 0.6 is still stored. Resolution option 1
        // is 1600 × 900.
        string screen = Restart(ToMenu.Concat(new[]
        {
            "MainMenu.ShowSystemSetting",
            "SystemSetting.BGMVolumeSlider.value = 3", "SystemSetting.SetBGMVolume",
            "SystemSetting.SEVolumeSlider.value = 6", "SystemSetting.SetSEVolume",
            "SystemSetting.SEOffToggle.isOn = true", "SystemSetting.SetSEOff",
            "SystemSetting.setFullScreen.isOn = false",
            "SystemSetting.setResolution.value = 1",
            "SystemSetting.DamageValueToggle.isOn = true", "SystemSetting.ShowTaiwuToggle.isOn = true",
            "SystemSetting.itemSortToggle[1].isOn = true", "SystemSetting.itemSortToggle[2].isOn = true",
            "show", "SystemSetting.CloseSettingWindow",
        }).ToArray());
        Assert.Contains("SystemSetting/BGMVolumeText: 30%", screen);
        Assert.Contains("SystemSetting/SEVolumeText: 0%", screen);
        Assert.Contains("SystemSetting/setResolution/captionText: 1600 × 900", screen);
        Assert.False(SystemSetting.instance.SystemSettingWindow.activeSelf);
        // Closing the settings window writes the settings file that the next run reads back.
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "SaveFiles", "Game_Setting.twV0")));

        Screen.SetResolution(1920, 1080, true); // a new run starts on the machine's own screen
        string next = Restart("wait 1", "show");
        DateFile d = DateFile.instance;
        Assert.Equal(0.3f, d.BGMVolume, 3);
        Assert.Equal(0.6f, d.SEVolume, 3);
        Assert.False(d.BGMOff);
        Assert.True(d.SEOff);
        Assert.False(d.fullScreen);
        Assert.True(d.showDamage);
        Assert.True(d.showTaiwuName);
        Assert.Equal(new[] { 1, 2 }, d.itemSortLists);
        Assert.True(SystemSetting.instance.DamageValueToggle.isOn);
        Assert.False(SystemSetting.instance.HeidTaiwuToggle.isOn);
        // Only sort toggles 1 and 2 were set, and these match itemSortLists {1, 2}.
        Assert.Equal(new[] { false, true, true }, SystemSetting.instance.itemSortToggle.Select(t => t.isOn));
        Assert.Equal(new[] { 1600, 900 }, new[] { d.screenWidth, d.screenheight });
        Assert.Equal(new[] { 1600, 900 }, new[] { Screen.width, Screen.height });
        Assert.Equal(3f, SystemSetting.instance.BGMVolumeSlider.value);
        Assert.True(SystemSetting.instance.SEOffToggle.isOn);
        Assert.False(SystemSetting.instance.setFullScreen.isOn);
        Assert.Contains("SystemSetting/BGMVolumeText: 30%", next);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NewGameJob_TheMainActorIsMadeFromTheChoices()
    {
        // This is only the error text captured up to the first event.
        Assert.Equal("", game.errors);
        Assert.Equal("Main", game.scene);
        Assert.Equal(1001, game.eventId);
        Assert.True(game.eventShown);
        Assert.Contains("MassageWindow/massageText: LiAnn wakes up in an old shrine.", game.screen);

        // a random name: a surname of the table, a given name for the gender then chosen (a man)
        Assert.Contains(DateFile.instance.actorSurnameDate.Values, row => row[0] == game.randomSurname);
        // RandName ran before SetGender 2, so the random given name comes from the rows marked
        // "1".
        Assert.Contains(DateFile.instance.actorNameDate.Values, row => row[0] == game.randomName && row[1] == "1");

        Dictionary<int, string> a = game.actor;
        Assert.Equal(new[] { "Li", "Ann" }, new[] { a[5], a[0] });
        Assert.Equal("2", DateFile.instance.presetActorDate[int.Parse(a[997])][14]); // a woman
        Assert.Equal("25", a[11]);
        Assert.Equal("5", a[25]);
        // The goodness slider value 0.9 is stored in the actor as 900, which the actor menu labels
        // "Selfish".
        Assert.Equal("900", a[16]);
        Assert.Contains("/goodnessText: Selfish", game.actorMenu);
        Assert.Equal(string.Join("|", game.chosenFace), a[995]);
        Assert.Equal("1", a[995].Split('|')[0]); // body type
        Assert.Equal(string.Join("|", game.chosenColours), a[996]);
        Assert.Equal("3", a[996].Split('|')[0]);
        Assert.Equal("10000", a[406]); // rich family
        Assert.InRange(int.Parse(a[61]), 65, 80); // strong body
        Assert.Equal(6, game.birthWorldId); // the Elm province
        // Choosing place toggle 6 gives both the birth province and the village province 6.
        Assert.Equal("6", game.villageWorld);
        Assert.Equal(1, game.homeTypId);
        Assert.Equal(new[] { 2, 1, 2, 1, 1, 1 }, game.settings);
    }

    [Fact]
    public void NewGame_TheLastChoicesComeBackAndTheStartButtonIsShutWithoutAFullName()
    {
        // the last new game's choices (slot 1's) are read back at the next start: the window opens on them
        string window = Restart(ToMenu.Concat(new[] { "MainMenu.SetLoadIndex 2", "wait 0.5", "OnClick.Index", "wait 0.5", "show" }).ToArray());
        Assert.Equal(new[] { "Li", "Ann" }, new[] { NewGame.instance.inputSurname.text, NewGame.instance.inputName.text });
        Assert.Equal(new[] { 7, 900, 25, 1 }, new[] { DateFile.instance.newActorBirthPlaceId, DateFile.instance.newActorGoodnessVaule,
            DateFile.instance.newActorAge, DateFile.instance.newActorHomeTypId });
        Assert.Equal(game.chosenFace, DateFile.instance.newActorFaceDate);
        Assert.Contains("NewGame/goodnessMassage: Selfish", window);
        Assert.Contains("NewGame/placeNameText: Elm Province town: Elm Town", window);
        Assert.Contains("NewGame/birthPlaceNameText: Elm", window);
        Assert.Contains("NewGame/homeTypText: Craft home", window);
        Assert.True(NewGame.instance.newGameButton.interactable);
        // Either name field left empty shuts the start button.
        Play.Then("NewGame.inputName.text = \"\"");
        Assert.False(NewGame.instance.newGameButton.interactable);
        // a click on the shut button does nothing
        Play.Then("NewGame.newGameButton.OnPointerClick", "wait 0.5");
        Assert.False(YesOrNoWindow.instance.yesOrNoWindow.gameObject.activeSelf);
        Play.Then("NewGame.inputName.text = Ann", "NewGame.inputSurname.text = \"\"");
        Assert.False(NewGame.instance.newGameButton.interactable);
        Play.Then("NewGame.inputSurname.text = Li");
        Assert.True(NewGame.instance.newGameButton.interactable);
        Assert.Contains("YesOrNoWindow/yesOrNoTitle: Start a new game", Play.Then("NewGame.newGameButton.OnPointerClick", "wait 0.5", "show"));
        // refused and asked again while the window still slides away: it stays open for the answer
        Play.Then("YesOrNoWindow.CloseYesOrNoWindow", "NewGame.newGameButton.OnPointerClick", "wait 0.5");
        Assert.True(YesOrNoWindow.instance.yesOrNoWindow.gameObject.activeSelf);
    }

    [Fact]
    public void SaveAndLoadJob_TheSlotListsTheGameAndLoadingBringsItBack()
    {
        Assert.Equal("", game.savingErrors);
        Assert.True(File.Exists(Path.Combine(Slot(1), "TW_Save_Date_0.twV0")));
        string menu = Restart(ToMenu.Concat(new[] { "show" }).ToArray());
        Assert.Contains("MainMenu/nameText1: LiAnn", menu);
        Assert.Contains("MainMenu/samsaraText1: No. 1 year / No. 1 life", menu);
        Assert.Equal(new[] { "Long life", "Some foes", "Many raids", "Normal heir", "Normal land", "Random heir" },
            MainMenu.instance.loadSetText1.Select(t => System.Text.RegularExpressions.Regex.Replace(t.text, "<[^>]+>", "")));
        Assert.True(MainMenu.instance.actor1Face.activeSelf);
        Assert.True(MainMenu.instance.deleteButton1.activeSelf);

        // Choosing a slot that has a save loads it straight into the Main scene, with no confirm.
        Play.Then("MainMenu.SetLoadIndex 1", "wait 15");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(game.saved, GameState());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SaveSlots_DamagedOrAbsentSaveFilesAreListedEmpty()
    {
        string save = File.ReadAllText(Path.Combine(Slot(1), "TW_Save_Date_0.twV0"));
        // The save date file is text: a "_sDATA" head followed by JSON, which Damaged edits.
        Assert.StartsWith("_sDATA{", save);
        try
        {
            // a save without its actor's name, its play time or its place (damaged), and a slot whose save date is gone
            ListedEmpty(Damaged(save, "_mainActorName"), Damaged(save, "_playTime"));
            ListedEmpty(Damaged(save, "_playerSeatName"), null);

            // choosing the slot without a save starts a new game there, in the menu
            Play.Then("MainMenu.SetLoadIndex 3", "wait 1");
            Assert.True(MainMenu.instance.startGameWindow.activeSelf);
            Assert.Equal(3, SaveDateFile.instance.dateId);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }
        finally
        {
            Play.Settle();
            // Slots 2 and 3 are removed even when an assertion fails, so the empty-slot test still
            // finds slot 2 absent.
            foreach (int slot in new[] { 2, 3 }) if (Directory.Exists(Slot(slot))) Directory.Delete(Slot(slot), true);
        }
    }

    static string Damaged(string save, string field)
    {
        // Only a field whose value is a quoted string without inner quotes is matched; for example
        // "_playTime":"abc" becomes "_playTime":null. A field with another kind of value is left
        // as it is.
        return System.Text.RegularExpressions.Regex.Replace(save, "\"" + field + "\":\"[^\"]*\"", "\"" + field + "\":null");
    }

    /// <summary>Slots 2 and 3 hold slot 1's files with these save dates (null: none), and the menu lists them empty.</summary>
    static void ListedEmpty(string save2, string save3)
    {
        string[] saves = { save2, save3 };
        for (int i = 0; i < 2; i++)
        {
            string slot = Slot(i + 2);
            Directory.CreateDirectory(slot);
            // Every file of slot 1 is copied with overwrite on, so the second call can reuse the
            // folders the first call made.
            foreach (string file in Directory.GetFiles(Slot(1))) File.Copy(file, Path.Combine(slot, Path.GetFileName(file)), true);
            // Passing null leaves the slot without a save date file; otherwise the given text
            // replaces it.
            if (saves[i] == null) File.Delete(Path.Combine(slot, "TW_Save_Date_0.twV0"));
            else File.WriteAllText(Path.Combine(slot, "TW_Save_Date_0.twV0"), saves[i]);
        }
        // A fresh run is needed so that the menu reads the newly written slots.
        string menu = Restart(ToMenu.Concat(new[] { "show" }).ToArray());
        Assert.Contains("MainMenu/nameText1: LiAnn", menu);
        Assert.Contains("MainMenu/nameText2: Empty slot", menu);
        Assert.Contains("MainMenu/nameText3: Empty slot", menu);
        Assert.False(MainMenu.instance.deleteButton2.activeSelf);
        Assert.False(MainMenu.instance.deleteButton3.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SetColoer_ColoursATextWithItsTagFromTextColorDate()
    {
        // The colour tag for id 10005 is the second comma-separated field of that id's row in the
        // data file.
        string tag = File.ReadAllLines(Path.Combine(Application.dataPath, "Data", "TextColor_Date.txt"))
            .First(line => line.StartsWith("10005,")).Split(',')[1];

        Assert.Equal(tag + "Ann</color>", DateFile.instance.SetColoer(10005, "Ann"));
        // With the third argument true, a text's existing colour tags are replaced rather than
        // wrapped, as the second assertion shows.
        Assert.Equal(tag + "Ann</color>", DateFile.instance.SetColoer(10005, "<color=#FFFFFFFF>Ann</color>", true));
    }

    [Fact]
    public void SaveDateAndActorLife_WrittenAndReadBackEqualThroughSaveDateFile()
    {
        Restart(ToMenu.Concat(new[] { "MainMenu.SetLoadIndex 1", "wait 15" }).ToArray());
        try
        {
            SaveDateFile.instance.dateId = 2; // the loaded game saved again into slot 2, as the save threads write it
            Play.Then("SaveDateFile.SaveGameDate", "wait 1");
            // Each save file opens with a six-character head: "_sDATA" for the save date file and
            // "_aLief" for file 8, the actor lives.
            Assert.Equal("_sDATA", Head(Path.Combine(Slot(2), "TW_Save_Date_0.twV0")));
            Assert.Equal("_aLief", Head(Path.Combine(Slot(2), "TW_Save_Date_8.twV0")));

            // FillDate builds fresh objects from the game now loaded. Serialising both these and
            // the objects read back from slot 2 to JSON compares their contents rather than their
            // references.
            DateFile.SaveDate saveDate = new DateFile.SaveDate();
            saveDate.FillDate();
            DateFile.ActorLife actorLife = new DateFile.ActorLife();
            actorLife.FillDate();
            Assert.NotEmpty(actorLife._actorLife);
            Assert.Equal(JsonConvert.SerializeObject(saveDate), JsonConvert.SerializeObject(SaveDateFile.instance.LoadSaveDate(2)));
            Assert.Equal(JsonConvert.SerializeObject(actorLife), JsonConvert.SerializeObject(SaveDateFile.instance.LoadActorLife(2)));
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            Play.Settle();
            // Slot 2 is removed even on failure, because other tests expect it to be absent.
            if (Directory.Exists(Slot(2))) Directory.Delete(Slot(2), true);
        }
    }

    static string Head(string file)
    {
        // This reads the first six bytes as UTF-8; a file shorter than six bytes makes GetString
        // throw.
        return System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(file), 0, 6);
    }
}
