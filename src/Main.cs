/*
 * Runs as the persistent game controller. Awake gets the strings, subtitles, audio, speech,
 * scenario and UI objects, loads settings and the auto-save state, and then either starts the
 * location already in the hierarchy or shows the main menu. All progress lives in one StatesState
 * object holding global variables, inventory ids, achievements, per-location object records and
 * hint bits; it is serialized to XML slot files and replaced by NewGame, LoadGame and
 * InvalidateGame. Locations are prefabs loaded by name, and each is exported into the state before
 * it is destroyed. Most lookups compare ints with string.GetHashCode() of names, so a name and its
 * id must come from the same string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using UnityEngine.UI;

using Base.Scene.Delineation;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

[Serializable]
public class Main : MonoBehaviour
{
    /// <summary>
    /// SettingsSave writes settings.xml to persistentDataPath, and SettingsLoad reads it back.
    /// </summary>
    private const string settingsFileName = "settings";
    private const string settingsFileExtension = ".xml";
    /// <summary>
    /// Slot files are states.xml for slot 0, and states plus a letter for other slots; see
    /// StatesGetFileName.
    /// </summary>
    private const string fileName = "states";
    private const string fileExtension = ".xml";
    /// <summary>
    /// Passed to Utils.BackupFile as the limit before each state save.
    /// </summary>
    private const int maxFilesToBackup = 8;
    private bool test;
    /// <summary>
    /// Set by the Authenticate callback and cleared by LogOutSocial. It decides whether achievement
    /// progress goes to the games service or to the Info pop-up.
    /// </summary>
    private bool authorization;


    // inventory configure
    List<InventoryObject> objectTypes;

    // audio
    AudioSource sfxAudioSource;
    /// <summary>
    /// MusicValidate adds both sources to this GameObject and sets them to loop. Music plays at 40%
    /// of the volume the sound-effect source gets.
    /// </summary>
    AudioSource musicAudioSource;
    /// <summary>
    /// Extra music scale set through MusicSetVolume and multiplied with the music-volume setting in
    /// MusicApplyVolume.
    /// </summary>
    float musicVolume = 1.0f;

    // settings
    Settings settings;

    // state
    string _storedEndScenario = null;
    /// <summary>
    /// The whole saved game. It is null only between StatesInvalidate and StatesValidate or a load,
    /// so most methods assume it is set.
    /// </summary>
    StatesState state;

    // actions
    [SerializeField] bool mobileMode = false;
    /// <summary>
    /// When false, StatesExportScene and StatesSave do nothing and return false.
    /// </summary>
    [SerializeField] bool save = true;
    [SerializeField] bool debugDraw = true;
    [SerializeField] bool startScenarios = true;
    public enum Lang
    {
        RU,
        EN
    }
    /// <summary>
    /// Active language. Awake and SettingsValidate set it, and VariablesFind reads it for the
    /// LANG_ENGLISH variable.
    /// </summary>
    public Lang language = Lang.RU;

    /// <summary>
    /// Name of the location most recently unloaded by UnloadGame.
    /// </summary>
    string previousLocationName;

    //
    // interface objects
    //
    static UIInterface uiInterface = null;
    /// <summary>
    /// Static handles behind the scene, ui, strings and other properties. Awake assigns most of
    /// them, and LoadLocation and UnloadGame replace sceneInterface.
    /// </summary>
    static Scene sceneInterface = null;
    static StringsInterface stringsInterface = null;
    static SubtitlesInterface subtitlesInterface = null;
    static SpeakInterface speakInterface = null;
    static AudioInterface audioInterface = null;
    static ScenarioInterface scenarioInterface = null;
    /// <summary>
    /// Set in Awake; instance returns it before trying a GameObject lookup.
    /// </summary>
    static Main mainInterface = null;
    //
    // statement
    //
    bool paused = false;

    /// <summary>
    /// Real time of the last pause, or -1 while running. OnApplicationPause uses it to add each
    /// pause length to pausedTime.
    /// </summary>
    float lastRealTimeWhenPaused = -1.0f;
    float pausedTime = 0.0f;

    
    /// <summary>
    /// PNG of the last screenshot, kept in memory until StatesSave writes it next to the slot file
    /// or DeleteStoredScreenshot clears it.
    /// </summary>
    byte[] screenshotBytes;


    //
    // ACHIEVEMENTS
    //
    [System.Serializable]
    public class AchievementGame
    {
        /// <summary>
        /// Lookup key. UnlockAchievement ids are compared with name.GetHashCode(), and the progress
        /// text is the string registered under that hash.
        /// </summary>
        public string name;
        public string idAchievement;
        /// <summary>
        /// Number of unlock steps. A value of 1 means one report of 100%; more means incremental
        /// reports.
        /// </summary>
        public int steps;
        /// <summary>
        /// Local progress, raised by UnlockingAchievement and never beyond steps.
        /// </summary>
        public int currentStep;
        /// <summary>
        /// Counts successful reports to the games service; it is raised in the SendAndroid
        /// callbacks.
        /// </summary>
        public int stepsSend;

        /// <summary>
        /// Parameterless constructor that XmlSerializer needs to rebuild entries when a state is
        /// loaded.
        /// </summary>
        public AchievementGame()
        {
            
        }

        public AchievementGame(string inName, string inIdAchievement, int inSteps)
        {
            name = inName;
            idAchievement = inIdAchievement;
            steps = inSteps;
        }
    }


    /// <summary>
    /// Starts sign-in once at startup. Awake calls this before the saved state is loaded.
    /// </summary>
    void AchievementsInitialize()
    {
        Authorization();
    }

    public void CreateAchievements()
    {
        // Every call appends entries to state.achievements and never checks for duplicates;
        // NewGame calls this once on a fresh state, StatesLoad on a state without any. These
        // names are also hashed for string lookups and for UnlockAchievement.
        AddAchievement("CatacombsGo", "YOUR_ACHIEVEMENT_ID_01", 1);
        AddAchievement("BoomMaker", "YOUR_ACHIEVEMENT_ID_02", 1);
        AddAchievement("GeniousConduct", "YOUR_ACHIEVEMENT_ID_03", 1);
        AddAchievement("FiveElement", "YOUR_ACHIEVEMENT_ID_04", 1);
        AddAchievement("BussinessMan", "YOUR_ACHIEVEMENT_ID_05", 1);
        AddAchievement("CharmingScience", "YOUR_ACHIEVEMENT_ID_06", 1);
        AddAchievement("AllYouNeedIsLove", "YOUR_ACHIEVEMENT_ID_07", 1);
        AddAchievement("GoToTheFuture", "YOUR_ACHIEVEMENT_ID_08", 1);
        AddAchievement("GoodTradition", "YOUR_ACHIEVEMENT_ID_09", 1);
        AddAchievement("GetItAll", "YOUR_ACHIEVEMENT_ID_10", 11);
        AddAchievement("TheEndOfTheWorld", "YOUR_ACHIEVEMENT_ID_11", 1);
        AddAchievement("EvelThoughts", "YOUR_ACHIEVEMENT_ID_12", 1);
        AddAchievement("LiluIsYourHelp", "YOUR_ACHIEVEMENT_ID_13", 1);
        AddAchievement("CatacombsRelique", "YOUR_ACHIEVEMENT_ID_14", 4);
        AddAchievement("WoodooPeople", "YOUR_ACHIEVEMENT_ID_15", 1);
        AddAchievement("OldFriends", "YOUR_ACHIEVEMENT_ID_16", 1);
        AddAchievement("Package", "YOUR_ACHIEVEMENT_ID_17", 1);
        AddAchievement("PulpFiction", "YOUR_ACHIEVEMENT_ID_18", 1);
        AddAchievement("SystemError", "YOUR_ACHIEVEMENT_ID_19", 1);
        AddAchievement("DoctorHouse", "YOUR_ACHIEVEMENT_ID_20", 1);
        AddAchievement("WiskeyForGuy", "YOUR_ACHIEVEMENT_ID_21", 1);
        AddAchievement("EvilMind", "YOUR_ACHIEVEMENT_ID_32", 1);
        AddAchievement("HighwayToHell", "YOUR_ACHIEVEMENT_ID_22", 1);
        AddAchievement("DejaVu", "YOUR_ACHIEVEMENT_ID_23", 1);
        AddAchievement("Anestetic", "YOUR_ACHIEVEMENT_ID_24", 1);
        AddAchievement("ThePurge", "YOUR_ACHIEVEMENT_ID_25", 1);
        AddAchievement("TheyAgain", "YOUR_ACHIEVEMENT_ID_26", 1);
        AddAchievement("WooHoo", "YOUR_ACHIEVEMENT_ID_27", 1);
        AddAchievement("HeKnows", "YOUR_ACHIEVEMENT_ID_28", 16);
        AddAchievement("Brains", "YOUR_ACHIEVEMENT_ID_29", 1);
        AddAchievement("StartUpIdea", "YOUR_ACHIEVEMENT_ID_30", 1);
        AddAchievement("FreedomStatue", "YOUR_ACHIEVEMENT_ID_31", 1);
    }

    public bool isAuthorization()
    {
        return authorization;
    }

    public void LogOutSocial()
    {
        // Выключить авторизацию в социальной сети
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        // Clearing the flag here takes effect at once. Later unlocks show progress locally instead
        // of sending it.
        authorization = false;
    }

    /// <summary>
    /// StatesLoad uses this to decide whether the loaded state still needs the achievement list.
    /// </summary>
    bool IsEmptyAchievements()
    {
        return state.achievements.Count == 0;
    }

    /// <summary>
    /// The id is the hash of an achievement name, matched by GetAchievementName. An id with no
    /// match is ignored.
    /// </summary>
    public void UnlockAchievement(int idAchievement)
    {
        string nameAchievement = GetAchievementName(idAchievement);
        if (nameAchievement != null)
        {
            UnlockingAchievement(nameAchievement);
        }
    }

    /// <summary>
    /// Authentication completes asynchronously, so authorization stays false until the callback
    /// runs with success.
    /// </summary>
    public void Authorization()
    {
        // Activate makes the Play Games platform the one behind Social before authentication
        // starts.
        PlayGamesPlatform.Activate();
        // Включить авторизацию в социальной сети
        Social.localUser.Authenticate((bool success) =>
        {
            authorization = success;
            Debug.Log("Authenticate: " + success);
        });
    }

    /// <summary>
    /// Linear scan that returns the first entry whose name hashes to the id, or null.
    /// </summary>
    public string GetAchievementName(int idAchievement)
    {
        foreach (AchievementGame nameAchievement in state.achievements)
        {
            if (idAchievement == nameAchievement.name.GetHashCode())
            {
                return nameAchievement.name;
            }
        }

        return null;
    }

    public void AchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void AddAchievement(string nameAchievement, string idAchievement, int steps = 1)
    {

        state.achievements.Add(new AchievementGame(nameAchievement, idAchievement, steps));
    }

    /// <summary>
    /// Raises the named achievement by one step and reports it. Once currentStep reaches steps,
    /// later calls return at once.
    /// </summary>
    public void UnlockingAchievement(string nameAchievement)
    {
        AchievementGame achievementGame = state.achievements.Find((AchievementGame n) => n.name == nameAchievement);

        if (achievementGame.currentStep >= achievementGame.steps)
        {
            return;
        }

        achievementGame.currentStep += 1;

        // Integer percentage. For GetItAll with 11 steps, the first step gives 100 / 11 = 9 and
        // the eleventh gives 100.
        int proc = (achievementGame.currentStep * 100) / achievementGame.steps;

        string id = achievementGame.idAchievement;

        // Progress is sent to the games service only when signed in. Otherwise the name and
        // percentage show in the Info pop-up, and only the local currentStep keeps it.
        if (authorization)
        {
             SendAndroid(ref achievementGame);
        }
        else
        {
			ShowAchievementProgress(strings.GetString(achievementGame.name.GetHashCode()), proc);
        }
    }

    /// <summary>
    /// Only reports progress and does not change currentStep. AchievementGame is a class, so the
    /// local copy and the lambdas refer to the same entry in state.achievements, and stepsSend
    /// grows there.
    /// </summary>
    public void SendAndroid(ref AchievementGame achievementGameIn)
    {
        AchievementGame achievementGame = achievementGameIn;

        // Single-step achievements are reported as 100% complete. Others are incremented by one
        // through the Play Games platform, which the cast in the else branch expects Social.Active
        // to be.
        if (achievementGame.steps == 1)
        {
            Social.ReportProgress(achievementGame.idAchievement, 100, (bool success) =>
            {
                if (success)
                {
                    achievementGame.stepsSend += 1;
                }
            });
        }
        else
        {
            (Social.Active as PlayGamesPlatform).IncrementAchievement(achievementGame.idAchievement, 1, (bool success) =>
            {
                if (success)
                {
                    achievementGame.stepsSend += 1;
                }
            });
        }
    }

    /// <summary>
    /// Reuses the UI control named Info. The percentage arrives as a whole number and is printed
    /// without decimals, for example "9%".
    /// </summary>
    void ShowAchievementProgress(string text, float proc)
    {
        Info info = ((UI)ui).GetControl<Info>("Info");
        info.SetText(text + ": " + proc + "%");
        info.Show(true, true);
    }

    
    //
    // HINTS
    //
    
    void HintsInitialize()
    {
        // state.hints == null allowed
    }

    /// <summary>
    /// Grows state.hints so the word holding the bit exists. Index 70 needs 70 / 32 + 1 = 3 words,
    /// and new words start at 0.
    /// </summary>
    void ValidateHint(int index)
    {
        int n = (index / 32) + 1;
        if(state.hints == null)
            state.hints = new List<uint>();
        while(state.hints.Count < n)
        {
            state.hints.Add(0);
        }
    }

    /// <summary>
    /// Returns true while the hint is still open, that is, its bit is clear or its word is not
    /// stored yet. Index 37 reads bit 5 of word 1. A null list counts every hint as open.
    /// </summary>
    bool ReadHint(int index)
    {
        int i = index / 32;
        int j = index % 32;
        if(state.hints == null || i < 0 || i >= state.hints.Count)
            return true;
        return !Utils.ReadBit(state.hints[i], j);
    }

    /// <summary>
    /// Marks a hint closed by setting its bit, growing the list first so the word exists. The uint
    /// is copied out and written back because list elements are values.
    /// </summary>
    void CloseHint(int index)
    {
        ValidateHint(index);
        int i = index / 32;
        int j = index % 32;
        uint h = state.hints[i];
        Utils.RaiseBit(ref h, j);
        state.hints[i] = h;
    }

    /// <summary>
    /// Returns the string at the first open hint index in 0..2047, so closing a hint moves on to
    /// the next indexed string. When all are closed, the translated noHint string is returned.
    /// </summary>
    public string HintsRead()
    {
        for(int i = 0; i < 2048; i++)
        {
            if(ReadHint(i))
            {
                return strings.GetStringByIndex(i);
            }
        }
        return strings.TranslateString("noHint");
    }

    /// <summary>
    /// Closes every hint index in the range the strings table gives for id, inclusive at both ends,
    /// so one call can close several lines of a hint.
    /// </summary>
    public void HintsClose(int id)
    {
        int a0 = strings.GetFirstStringIndex(id);
        int a1 = strings.GetLastStringIndex(id);
        if(a0 < 0)
        {
            Debug.LogError("Main-Hints::HintsClose: id not found");
        }
        for(int i = a0; i <= a1; i++)
        {
            CloseHint(i);
        }
    }

    //
    // INVENTORY
    //

    void InventoryInitialize(UI ui)
    {
        // The list is emptied first, so the type list exists even when the case has no item
        // sprites.
        objectTypes = new List<InventoryObject>();

        Sprite[] itemSprites = ui.Case().GetItemSprites();
        if (itemSprites == null)
            return;

        // One type is built per sprite-name prefix before the first underscore: key_0, key_1,
        // lamp_0 give the types key and lamp. Only neighbouring sprites are compared, so a prefix
        // that reappears after a different one adds a second type. Names without an underscore add
        // none.
        string lastPrefix = null;
        for (int i=0; i<itemSprites.Length; i++)
        {
            string prefix = null;
            if (itemSprites[i].name.IndexOf('_') >= 0)
                prefix = itemSprites[i].name.Remove(itemSprites[i].name.IndexOf('_'));
            if (prefix != null && lastPrefix != prefix)
            {
                lastPrefix = prefix;
                InventoryObject io = new InventoryObject();
                io.name = prefix;
                io.actions = new SceneObjectActions();
                objectTypes.Add(io);
            }
        }

        // Each type's default actions come from the Texts/preInventory list, keyed by the type
        // name.
        Delineation d = new Delineation();
        d.LoadList2("Texts/preInventory");

        for(int i=0; i<objectTypes.Count; i++)
        {
            d.SetDefault(objectTypes[i].actions, objectTypes[i].name);
        }
    }

    public int InventoryGetTypesCount()
    {
        return objectTypes.Count;
    }

    public InventoryObject InventoryGetType(int n)
    {
        return objectTypes[n];
    }

    /// <summary>
    /// Type ids are hashes of type names. Searching from the end returns the last type when two
    /// share a name.
    /// </summary>
    public InventoryObject InventoryFindType(int objectId)
    {
        for (int i=InventoryGetTypesCount()-1; i>=0; i--)
        {
            if (objectId == InventoryGetType(i).name.GetHashCode())
                return InventoryGetType(i);
        }
        return null;
    }

    /// <summary>
    /// Returns the type only if that id is currently held.
    /// </summary>
    public InventoryObject InventoryFind(int objectId)
    {
        foreach (int i in state.inventoryObjects)
        {
            if (objectId == i)
                return InventoryFindType(objectId);
        }
        return null;
    }

    /// <summary>
    /// Adds only ids that are not held yet and that match a known type, then scrolls the UI case to
    /// its end.
    /// </summary>
    public void InventoryAdd(int objectId)
    {
        if (InventoryFind(objectId) == null)
        {
            InventoryObject io = InventoryFindType(objectId);
            if (io != null)
            {
                state.inventoryObjects.Add(objectId);
                ui.ScrollCaseToEnd();
            }
        }
    }

    /// <summary>
    /// Removing an id that is not held still refreshes the actions and the case.
    /// </summary>
    public void InventoryRemove(int objectId)
    {
        state.inventoryObjects.Remove(objectId);
        ui.ValidateAction(objectId);
        ui.UpdateCase();
    }

    public int InventoryGetCount()
    {
        return state.inventoryObjects.Count;
    }

    public int InventoryGet(int n)
    {
        return state.inventoryObjects[n];
    }

    /// <summary>
    /// Every held id is expected to have a type; InventoryAdd only adds such ids.
    /// </summary>
    public List<string> InventoryGetNames()
    {
        List<string> names = new List<string>();
        foreach (int id in state.inventoryObjects)
        {
            names.Add(InventoryFindType(id).name);
        }
        return names;
    }

    /// <summary>
    /// numExportValues is the record size in StatesSceneState.sceneObjects: object id, visibility,
    /// animation id and a fourth value. In records written by this class, -1 in the second or third
    /// slot means not set.
    /// </summary>
    public enum Consts
    {
        numExportValues = 4
    }

    //
    // MUSIC
    //
    void MusicValidate()
    {
        // Creates the sources on first use, so MusicApplyVolume works even when settings are
        // applied before MusicInitialize, as happens in Awake.
        if (null == musicAudioSource)
        {
            musicAudioSource = gameObject.AddComponent<AudioSource>();
            musicAudioSource.loop = true;
        }
        if (null == sfxAudioSource)
        {
            sfxAudioSource = gameObject.AddComponent<AudioSource>();
            sfxAudioSource.loop = true;
        }
    }

    void MusicInitialize()
    {
        MusicValidate();
    }

    /// <summary>
    /// A source switches and restarts only when the location's clip differs from the current one. A
    /// location with the same clip keeps it playing without a break.
    /// </summary>
    void MusicOnLocationLoaded()
    {
        AudioClip music = scene.GetMusic();
        AudioClip soundEffect = scene.GetSoundEffect();

        if (soundEffect != sfxAudioSource.clip)
        {
            sfxAudioSource.clip = soundEffect;
            sfxAudioSource.Play();
        }

        if (music != musicAudioSource.clip)
        {
            musicAudioSource.clip = music;
            musicAudioSource.Play();
        }
    }

    /// <summary>
    /// Stops and clears the sound-effect loop, then switches music only if the clip differs. The
    /// next MusicOnLocationLoaded therefore sees a different effect clip and starts the location's
    /// effect again.
    /// </summary>
    public void MusicSetMusic(AudioClip music)
    {
        sfxAudioSource.Stop();
        sfxAudioSource.clip = null;

        if (music != musicAudioSource.clip)
        {
            musicAudioSource.clip = music;
            musicAudioSource.Play();
        }
    }

    /// <summary>
    /// Both sources scale with musicVolume times the music-volume setting. For example, musicVolume
    /// 1 and a stored settings.musicVolume of 0.25 give 0.75, so music plays at 0.3 and effects at
    /// 0.75.
    /// </summary>
    public void MusicApplyVolume()
    {
        MusicValidate();
        float vol = musicVolume * SettingsGetMusicVolume();
        musicAudioSource.volume = vol * 0.4f; // music
        sfxAudioSource.volume = vol; // sounds
    }

    public void MusicSetVolume(float volume)
    {
        musicVolume = Utils.Saturate(volume);
        MusicApplyVolume();
    }

    //
    // SETTINGS
    //

    [System.Serializable]
    public class Settings
    {
        public float volume;
        /// <summary>
        /// Stored inverted: SettingsSetMusicVolume writes 1 - value and the getter returns 1 -
        /// field. The default 0 of a fresh Settings therefore means full music volume.
        /// </summary>
        public float musicVolume;
        public bool subtitles;
        public Lang language;
        /// <summary>
        /// 0 is the kiddy interface; any other value is oldschool.
        /// </summary>
        public int interfaceType;
    }

    /// <summary>
    /// Builds defaults only when no settings exist, then always copies the language into the
    /// language field. On desktop, language.txt from streaming assets chooses RU or EN, defaulting
    /// to EN. On mobile the system language decides, and any other system language keeps the enum
    /// default RU.
    /// </summary>
    void SettingsValidate()
    {
        if (settings == null)
        {
            settings = new Settings();
            settings.volume = 1.0f;
            settings.subtitles = true;
            settings.interfaceType = 0;   // kiddy

            if (!isMobile)
            {
                settings.language = Lang.EN;
                string readLng = Utils.LoadFileFromStreamingAssets("language.txt");
                if (readLng == "RU")
                {
                    settings.language = Lang.RU;
                }
                if (readLng == "EN")
                {
                    settings.language = Lang.EN;
                }
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.English)
                {
                    settings.language = Lang.EN;
                }
                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    settings.language = Lang.RU;
                }
            }
        }

        language = settings.language;
    }

    /// <summary>
    /// Discards any settings so that SettingsValidate rebuilds the defaults. Awake then calls
    /// SettingsLoad, which may replace them from the file.
    /// </summary>
    void SettingsInitialize()
    {
        settings = null;
        SettingsValidate();
    }    

    public Lang SettingsGetLanguage()
    {
        return settings.language;
    }

    public void SettingsSetLanguage(Lang value)
    {
        settings.language = value;
        SettingsApplyLanguage();
    }

    /// <summary>
    /// Reloads the strings for the new language and refreshes displayed text through
    /// Utils.UpdateText.
    /// </summary>
    public void SettingsApplyLanguage()
    {
        language = settings.language;
        LoadStrings();
        Utils.UpdateText();
    }

    public bool SettingsGetSubtitles()
    {
        return settings.subtitles;
    }

    public void SettingsSetSubtitles(bool value)
    {
        settings.subtitles = value;
        SettingsApplySubtitles();
    }

    public void SettingsApplySubtitles()
    {
    }

    public float SettingsGetVolume()
    {
        return settings.volume;
    }

    public void SettingsSetVolume(float value)
    {
        settings.volume = value;
        SettingsApplyVolume();
    }

    public float SettingsGetMusicVolume()
    {
        return 1f - settings.musicVolume;
    }

    public void SettingsSetMusicVolume(float value)
    {
        settings.musicVolume = 1f - value;
        SettingsApplyVolume();
    }

    /// <summary>
    /// Targets other than the music sources may not exist yet, as during Awake, so each is checked
    /// for null.
    /// </summary>
    public void SettingsApplyVolume()
    {
        MusicApplyVolume();
        if (audio != null)
        {
            audio.ApplyVolume();
        }
        if (speak != null)
        {
            speak.ApplyVolume();
        }
        if (scene != null)
        {
            scene.ApplyVolume();
        }
    }

    public UIInterfaceType SettingsGetInterface()
    {
        if (settings.interfaceType == 0)
            return UIInterfaceType.kiddy;
        return UIInterfaceType.oldschool;
    }

    /// <summary>
    /// Any type other than kiddy is stored as 1.
    /// </summary>
    public void SettingsSetInterface(UIInterfaceType type)
    {
        settings.interfaceType = 1;
        if (type == UIInterfaceType.kiddy)
        {
            settings.interfaceType = 0;
        }
        SettingsApplyInterface();
    }

    public void SettingsApplyInterface()
    {
        if (scene != null)
            scene.ApplyInterface();
        if (ui != null)
            ui.ApplyInterface();
    }

    /// <summary>
    /// Writes settings.xml in persistentDataPath, replacing any existing file. Settings must be
    /// non-null here.
    /// </summary>
    public void SettingsSave()
    {
        string dataPath = Application.persistentDataPath + "/";
        // save my data
        XmlSerializer xmlFormater = new XmlSerializer(typeof(Settings));
        FileStream fs = new FileStream(dataPath + settingsFileName + settingsFileExtension, FileMode.Create);
        xmlFormater.Serialize(fs, settings);
        fs.Close();
    }

    /// <summary>
    /// Settings are set to null first, so a missing file leads SettingsValidate to fresh defaults.
    /// A file that is found is used as deserialized, and validation only copies its language out.
    /// </summary>
    void SettingsLoad()
    {
        settings = null;

        string dataPath = Application.persistentDataPath + "/";

        if (File.Exists(dataPath + settingsFileName + settingsFileExtension))
        {
            using (StreamReader sr = new StreamReader(dataPath + settingsFileName + settingsFileExtension, Encoding.UTF8, true))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                settings = (Settings)serializer.Deserialize(CreateSafeReader(sr));
            }
        }

        SettingsValidate();
        // On the first Awake this runs before audio, speak, scene and ui are assigned, so only the
        // music sources get the volume then.
        SettingsApplyVolume();
        SettingsApplyInterface();
    }

    /// <summary>
    /// Setting XmlResolver to null keeps the reader from resolving external resources, such as
    /// external DTDs or entities, while save and settings files are read.
    /// </summary>
    static XmlReader CreateSafeReader(TextReader reader)
    {
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        readerSettings.XmlResolver = null;
        return XmlReader.Create(reader, readerSettings);
    }

    //
    // STATES
    //
    [System.Serializable]
    public class StatesState
    {
        /// <summary>
        /// StatesSave writes this as local time in yyyy/MM/dd HH:mm:ss format, and
        /// StatesLoadTimeStamp reads it back.
        /// </summary>
        public string timeStamp;

        /// <summary>
        /// Hash of the current location name. OnLocationLoaded sets it, and
        /// StatesFindCurrentSceneName turns it back into a name.
        /// </summary>
        public int currentSceneId;
        /// <summary>
        /// Ids of set variables; VariablesAdd keeps them unique.
        /// </summary>
        public List<int> globalVariables;
        public List<int> inventoryObjects;
        public List<AchievementGame> achievements;
        public List<StatesSceneState> sceneStates;
        /// <summary>
        /// Closed-hint bits, 32 per word. May be null; see ValidateHint and ReadHint.
        /// </summary>
        public List<uint> hints;
    }

    [System.Serializable]
    public class StatesSceneState
    {
        public string sceneName;
        /// <summary>
        /// Set true once StatesExportScene has stored the whole scene. Records written for a
        /// location that was never exported leave it false.
        /// </summary>
        public bool completelyStored;
        /// <summary>
        /// Flat list of 4-int records; see Consts.numExportValues.
        /// </summary>
        public List<int> sceneObjects;
        public List<int> enableDialogs;
    }

    public string storedEndScenario {
        get {
            return _storedEndScenario;
        }
        set {
            _storedEndScenario = value;
        }
    }

    /// <summary>
    /// Dropping the state lets StatesValidate or StatesLoad build the next one.
    /// </summary>
    void StatesInvalidate()
    {
        state = null;
    }

    /// <summary>
    /// Only a null state is replaced, with one made of empty lists. An existing state is left as it
    /// is.
    /// </summary>
    void StatesValidate()
    {
        if (state == null)
        {
            state = new StatesState();
            state.globalVariables = new List<int>();
            state.inventoryObjects = new List<int>();
            state.achievements = new List<AchievementGame>();
            state.sceneStates = new List<StatesSceneState>();
            state.hints = new List<uint>();
        }
    }

    void StatesInitialize()
    {
        StatesInvalidate();
        StatesValidate();
    }

    /// <summary>
    /// Finds a name only if a scene state with that name exists. Such states are created by
    /// StatesExportScene or the toggle methods, so a location never exported gives null.
    /// </summary>
    public string StatesFindCurrentSceneName()
    {
        foreach (StatesSceneState sceneState in state.sceneStates)
        {
            if (state.currentSceneId == sceneState.sceneName.GetHashCode())
                return sceneState.sceneName;
        }
        return null;
    }

    /// <summary>
    /// Get-or-create: an unknown name adds a new empty scene state to the list, whereas
    /// StatesFindSceneState returns null.
    /// </summary>
    StatesSceneState StatesGetSceneState(string sceneName) { 
        foreach (StatesSceneState state in this.state.sceneStates)
        {
            if (sceneName == state.sceneName)
                return state;
        }
        StatesSceneState newState = new StatesSceneState();
        this.state.sceneStates.Add(newState);
        newState.sceneName = sceneName;
        newState.sceneObjects = new List<int>();
        newState.enableDialogs = new List<int>();
        return newState;
    }

    StatesSceneState StatesFindSceneState(string sceneName)
    {
        foreach (StatesSceneState state in this.state.sceneStates)
        {
            if (sceneName == state.sceneName)
                return state;
        }
        return null;
    }

    /// <summary>
    /// Both parameterless overloads use the current location's name and so need a loaded scene.
    /// </summary>
    StatesSceneState StatesGetSceneState() {
        return StatesGetSceneState(scene.GetLocationName());
    }

    StatesSceneState StatesFindSceneState()
    {
        return StatesFindSceneState(scene.GetLocationName());
    }

    /// <summary>
    /// Saving is refused while a scenario or dialog plays. It is allowed when no location is
    /// loaded.
    /// </summary>
    public bool StatesCanStoreOrSave()
    {
        if (scene != null)
        {
            if (scene.IsPlayScenario())
                return false;
            if (scene.Dialogs().IsPlay())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike StatesCanStoreOrSave, this returns false when there is no Scene object in the
    /// hierarchy.
    /// </summary>
    public bool StatesCanPlayGame()
    {
        if (null == FindObjectOfType<Scene>())
            return false;
        if (scene.IsPlayScenario())
            return false;
        if (scene.Dialogs().IsPlay())
            return false;
        return true;
    }

    /// <summary>
    /// Marks the location completely stored and fills its object records from a fresh export;
    /// dialogs export into the existing list. Returns false without changes when saving is off, no
    /// scene is loaded or a scenario or dialog plays.
    /// </summary>
    public bool StatesExportScene()
    {
        if (!save)
            return false;
        if (scene == null)
            return false;
        if (!StatesCanStoreOrSave())
            return false;

        StatesSceneState state = StatesGetSceneState();

        state.completelyStored = true;

        // The new list drops any records that StatesToggleObject or StatesSetAnimation stored for
        // this location earlier.
        state.sceneObjects = new List<int>();
        scene.Export(ref state.sceneObjects);

        scene.Dialogs().Export(ref state.enableDialogs);

        return true;
    }

    /// <summary>
    /// Applies stored records and dialogs to the loaded scene. Returns false when this location has
    /// no stored state.
    /// </summary>
    public bool StatesImportScene()
    {
        StatesSceneState state = StatesFindSceneState();

        if (state != null)
        {
            scene.Import(state.sceneObjects);

            scene.Dialogs().Import(state.enableDialogs);

            return true;
        }

        return false;
    }

    /// <summary>
    /// An empty name or the current location's name acts on the live object. Any other location
    /// gets its stored record changed instead.
    /// </summary>
    public void StatesToggleObject(string sceneName, int objectId, bool visible)
    {
        if (string.IsNullOrEmpty(sceneName) || sceneName == Main.scene.GetLocationName())
        {
            SceneObject sceneObject = scene.FindSceneObject(objectId);
            if (null != sceneObject)
            {
                // Clear runs only when hiding, and before the object is deactivated.
                if (!visible)
                    sceneObject.Clear();
                sceneObject.gameObject.SetActive(visible);
            }
            ui.ValidateAction(0); // refresh all actions
            return;
        }

        // The loop condition i + 4 < Count + 1 visits only complete records; with 8 ints it checks
        // i = 0 and i = 4. A match sets the visibility slot. Otherwise a new record of id,
        // visibility, -1, 0 is appended, with -1 leaving the animation unset.
        StatesSceneState sceneState = StatesGetSceneState(sceneName);

        // toggle
        for (int i = 0; i + (int)Consts.numExportValues < sceneState.sceneObjects.Count + 1; i += (int)Consts.numExportValues)
        {
            if (objectId == sceneState.sceneObjects[i])
            {
                sceneState.sceneObjects[i + 1] = visible ? 1 : 0;
                return;
            }
        }

        // add new elem
        sceneState.sceneObjects.Add(objectId);
        sceneState.sceneObjects.Add(visible ? 1 : 0);
        sceneState.sceneObjects.Add(-1);
        sceneState.sceneObjects.Add(0);
    }

    /// <summary>
    /// Splits the same way as StatesToggleObject. For the current location it plays the animation
    /// now and returns the timeout from PlayAnimation. For another location it only stores the
    /// animation id and returns 0.
    /// </summary>
    public float StatesSetAnimation(string sceneName, int objectId, int animationId, int objectZOrder)
    {
        if (string.IsNullOrEmpty(sceneName) || sceneName == Main.scene.GetLocationName())
        {
            SceneObject sceneObject = scene.FindSceneObject(objectId);

            if (null == sceneObject)
                return 0.0f;

            // A nonzero objectZOrder names another object whose z position and renderer
            // sortingOrder are copied to this one. Objects under a parent named SORTED are skipped
            // with a warning.
            if (objectZOrder != 0)
            {
                if (null != sceneObject.transform.parent && "SORTED" == sceneObject.transform.parent.gameObject.name)
                {
                    Debug.LogWarning("Cannot set order for SORTED object");
                }
                else
                {
                    SceneObject objectOrder = scene.FindSceneObject(objectZOrder);

                    Vector3 position = sceneObject.transform.position;
                    position.z = objectOrder.transform.position.z;
                    sceneObject.transform.position = position;

                    // The sorting order comes from the other object's own Renderer or, if it has
                    // none, from its model child via GetObject.
                    Renderer rendererOrder = objectOrder.GetComponent<Renderer>();
                    if (null == rendererOrder)
                        rendererOrder = objectOrder.GetObject<Renderer>("model");
                    if (null != rendererOrder)
                    {
                        int currentOrder = rendererOrder.sortingOrder;
                        Renderer renderer = sceneObject.GetComponent<Renderer>();
                        if (null != renderer)
                            renderer.sortingOrder = currentOrder;
                    }
                }
            }

            float timeOut = sceneObject.PlayAnimation(animationId);
            return timeOut;
        }

        StatesSceneState sceneState = StatesGetSceneState(sceneName);

        // toggle
        for (int i = 0; i + (int)Consts.numExportValues < sceneState.sceneObjects.Count + 1; i += (int)Consts.numExportValues)
        {
            if (objectId == sceneState.sceneObjects[i])
            {
                // Offset 2 of the record holds the animation id, as in a new record.
                sceneState.sceneObjects[i + 2] = animationId;
                return 0;
            }
        }

        // add new elem
        sceneState.sceneObjects.Add(objectId);
        // A new record leaves visibility at -1. StatesGetToggleObject reads that as hidden,
        // because only 1 counts as visible.
        sceneState.sceneObjects.Add(-1);
        sceneState.sceneObjects.Add(animationId);
        sceneState.sceneObjects.Add(0);
        return 0;
    }

    /// <summary>
    /// Delegates to the live scene object and returns false when it is not found.
    /// </summary>
    public bool StatesSkipAnimation(int objectId)
    {
        SceneObject sceneObject = scene.FindSceneObject(objectId);
        if (null != sceneObject)
        {
            return sceneObject.SkipAnimation();
        }
        return false;
    }

    public bool StatesListenAnimation(int objectId)
    {
        SceneObject sceneObject = scene.FindSceneObject(objectId);
        if (null != sceneObject)
        {
            return sceneObject.ListenAnimation();
        }
        return false;
    }

    /// <summary>
    /// A null or empty name means the current location, where the live activeSelf is returned. For
    /// another location only a stored visibility of exactly 1 counts, and an object with no record
    /// gives false.
    /// </summary>
    public bool StatesGetToggleObject(string sceneName, int objectId)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            sceneName = scene.GetLocationName();
        }

        if (sceneName == scene.GetLocationName())
        {
            SceneObject sceneObject = scene.FindSceneObject(objectId);
            if (null == sceneObject)
                return false;

            return sceneObject.gameObject.activeSelf;
        }

        StatesSceneState sceneState = StatesFindSceneState(sceneName);

        if (sceneState != null)
        {
            for (int i = 0; i + (int)Consts.numExportValues < sceneState.sceneObjects.Count + 1; i += (int)Consts.numExportValues)
            {
                if (objectId == sceneState.sceneObjects[i])
                {
                    return 1 == sceneState.sceneObjects[i + 1];
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Live objects must carry a BaseAnimatedSceneObject. Stored records match only when
    /// animationId equals the animation slot, which holds -1 when only visibility was recorded.
    /// </summary>
    public bool StatesGetAnimation(string sceneName, int objectId, int animationId)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            sceneName = scene.GetLocationName();
        }

        if (sceneName == scene.GetLocationName())
        {
            SceneObject sceneObject = scene.FindSceneObject(objectId);
            if (null == sceneObject)
                return false;

            BaseAnimatedSceneObject asceneObject = sceneObject.gameObject.GetComponent<BaseAnimatedSceneObject>();
            if (null == asceneObject)
                return false;

            return animationId == asceneObject.GetCurrentAnimation();
        }

        StatesSceneState sceneState = StatesFindSceneState(sceneName);

        if (sceneState != null)
        {
            for (int i = 0; i + (int)Consts.numExportValues < sceneState.sceneObjects.Count + 1; i += (int)Consts.numExportValues)
            {
                if (objectId == sceneState.sceneObjects[i])
                {
                    return animationId == sceneState.sceneObjects[i + 2];
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only null falls back to the current location here; an empty string is looked up as a name.
    /// </summary>
    public bool StatesFindCompletelyStoredLocationState(string sceneName)
    {
        if (sceneName == null)
        {
            sceneName = scene.GetLocationName();
        }

        StatesSceneState sceneState = StatesFindSceneState(sceneName);
        if (sceneState != null)
        {
            return sceneState.completelyStored;
        }

        return false;
    }

    /// <summary>
    /// Slot 0 is plain states; slot n appends the nth letter of the table, so slot 1 gives statesB
    /// and slot 3 gives statesD. Valid slots run from 0 to 15.
    /// </summary>
    string StatesGetFileName(int slot)
    {
        string fn = fileName;
        if (slot > 0)
        {
            string au = "ABCDEFGHIJKLMNOP";
            fn += au[slot];
        }
        return fn;
    }

    /// <summary>
    /// Writes the slot file after Utils.BackupFile, stamping the time just before serializing. On
    /// desktop, shotN.png (shot0.png for slot 0) is rewritten from screenshotBytes, or deleted when
    /// there are none.
    /// </summary>
    public bool StatesSave(int slot = 0)
    {
        if (!save)
            return false;
        if (!StatesCanStoreOrSave())
            return false;

        string dataPath = Application.persistentDataPath + "/";
        string fn = StatesGetFileName(slot);

        Utils.BackupFile(dataPath, fn, fileExtension, maxFilesToBackup);

        // save my data
        XmlSerializer xmlFormater = new XmlSerializer(typeof(StatesState));

        // FileMode.Create truncates an existing slot file.
        FileStream fs = new FileStream(dataPath + fn + fileExtension, FileMode.Create);

        state.timeStamp = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

        xmlFormater.Serialize(fs, state);
        fs.Close();

        if (!isMobile)
        {
            string filename = Application.persistentDataPath + "/shot" + slot + ".png";

            if (screenshotBytes == null)
            {
                File.Delete(filename);
            }
            else
            {
                fs = File.Open(filename, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(screenshotBytes);
                fs.Close();
            }
        }

        return true;
    }

    /// <summary>
    /// A slot can be loaded only when its file exists and no scenario or dialog is playing.
    /// </summary>
    public bool StatesCanLoad(int slot)
    {
        if (!StatesCanStoreOrSave())
            return false;

        string dataPath = Application.persistentDataPath + "/";
        string fn = StatesGetFileName(slot);

        if (!File.Exists(dataPath + fn + fileExtension))
            return false;

        return true;
    }

    /// <summary>
    /// Reads the whole slot file just for its timestamp. A missing file returns the null timestamp
    /// of an empty StatesState.
    /// </summary>
    public string StatesLoadTimeStamp(int slot)
    {
        StatesState tmp = new StatesState();

        string dataPath = Application.persistentDataPath + "/";
        string fn = StatesGetFileName(slot);

        if (File.Exists(dataPath + fn + fileExtension))
        {
            using (StreamReader sr = new StreamReader(dataPath + fn + fileExtension, Encoding.UTF8, true))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(StatesState));
                tmp = (StatesState)serializer.Deserialize(CreateSafeReader(sr));
            }
        }

        return tmp.timeStamp;
    }

    /// <summary>
    /// The state is dropped first, so a missing file yields a fresh empty state through
    /// StatesValidate.
    /// </summary>
    void StatesLoad(int slot = 0)
    {
        StatesInvalidate();

        string dataPath = Application.persistentDataPath + "/";
        string fn = StatesGetFileName(slot);

        if (File.Exists(dataPath + fn + fileExtension))
        {
            using (StreamReader sr = new StreamReader(dataPath + fn + fileExtension, Encoding.UTF8, true))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(StatesState));
                state = (StatesState)serializer.Deserialize(CreateSafeReader(sr));
            }
        }

        StatesValidate();
        // The auto slot that NewGame writes holds no achievements yet.
        if (IsEmptyAchievements())
            CreateAchievements();
    }

    //
    // VARIABLES
    //
    void VariablesInitialize()
    {
    }

    /// <summary>
    /// Ids are added only once.
    /// </summary>
    public void VariablesAdd(int id)
    {
        if (!VariablesFind(id))
            state.globalVariables.Add(id);
    }

    public void VariablesRemove(int id)
    {
        state.globalVariables.Remove(id);
    }

    /// <summary>
    /// Two ids are computed rather than stored: the hash of LANG_ENGLISH is true when the language
    /// is EN, and the hash of PROJECT_MOBILE follows isMobile. Other ids are looked up in the
    /// global variable list.
    /// </summary>
    public bool VariablesFind(int id)
    {
        if ("LANG_ENGLISH".GetHashCode() == id)
        {
            return Lang.EN == instance.language;
        }

        if ("PROJECT_MOBILE".GetHashCode() == id)
        {
            return isMobile;
        }

        foreach (int v in state.globalVariables)
        {
            if (id == v)
                return true;
        }
        return false;
    }

    //
    // debug
    //
    public bool GetDebugDraw()
    {
        return debugDraw;
    }

    //
    // action
    //
    public bool StartScenarios()
    {
        return startScenarios;
    }

    //
    // instance
    //
    public static bool isMobile
    {
        // False when no Main exists; otherwise the inspector's mobileMode flag.
        get {
            if (null == instance)
                return false;
            return instance.mobileMode;
        }
    }

    /// <summary>
    /// These properties only return the static fields. Each is null until Awake assigns it, and
    /// scene is null whenever no location is loaded.
    /// </summary>
    public static SceneInterface scene
    {
        get {
            return sceneInterface;
        }
    }

    public static UIInterface ui
    {
        get {
            return uiInterface;
        }
    }

    public static StringsInterface strings
    {
        get {
            return stringsInterface;
        }
    }

    public static SubtitlesInterface subtitles
    {
        get {
            return subtitlesInterface;
        }
    }

    public static SpeakInterface speak
    {
        get {
            return speakInterface;
        }
    }

    public static AudioInterface audio
    {
        get {
            return audioInterface;
        }
    }

    public static ScenarioInterface scenario
    {
        get {
            return scenarioInterface;
        }
    }

    public static Main instance
    {
        // Prefers the instance registered in Awake. Before that, it looks for a GameObject named
        // main and returns its Main component, or null.
        get {
            if (null != mainInterface)
                return mainInterface;
            GameObject mainObject = GameObject.Find("main");
            if (null == mainObject)
                return null;
            return mainObject.GetComponent<Main>();
        }
    }


    public string GetPreviousLocationName()
    {
        return previousLocationName;
    }

    // load location
    public void UnloadLocation()
    {
        // A scenario or dialog that is still playing is only logged. The unload goes ahead, and
        // StatesExportScene then skips storing the location.
        if (scene != null)
        {
            if (scene.IsPlayScenario() || scene.Dialogs().IsPlay())
            {
                Debug.LogError("LoadLocation on scenario/dialog active");
            }
        }

        UnloadGame();
    }

    public void LoadLocation(string name)
    {
        if (scene != null)
        {
            if (scene.IsPlayScenario() || scene.Dialogs().IsPlay())
            {
                Debug.LogError("LoadLocation on scenario/dialog active");
            }
        }

        // Unloading first exports and destroys the current location before the new one is created.
        UnloadGame();

        // An empty name leaves no location loaded.
        if (!string.IsNullOrEmpty(name))
        {
            UnityEngine.Object locationPrefab = Resources.Load("Prefabs/" + name);
            GameObject locationObject = (GameObject)Instantiate(locationPrefab);
            // The instance gets the bare location name instead of Unity's "(Clone)" suffix.
            locationObject.name = name;
            sceneInterface = locationObject.GetComponent<Scene>();

            OnLocationLoaded();
        }
    }

    //
    // application
    //
    public void Awake()
    {
        // Keeps the screen on and reports an app resume to AppMetrica.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AppMetrica.Instance.OnResumeApplication();

        // This choice is overwritten when SettingsInitialize runs SettingsValidate, which copies
        // settings.language into language.
        if (!isMobile)
        {
            string readLng = Utils.LoadFileFromStreamingAssets("language.txt");
            if (readLng == "RU")
            {
                language = Lang.RU;
            }
            if (readLng == "EN")
            {
                language = Lang.EN;
            }
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.English)
            {
                language = Lang.EN;
            }
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                language = Lang.RU;
            }
        }

        // The controller survives scene changes, and mainInterface makes instance return this
        // object.
        DontDestroyOnLoad(this);

        mainInterface = this;

        // setup interface objects
        Strings tempStrings   = Utils.FindOrCreatePrefabInstance<Strings>("strings");
        // These objects are published to the static properties only after the state is loaded, so
        // on first start the setup below sees those properties unset. InventoryInitialize takes
        // the UI object directly for this reason.
        Subtitles tempSubtitles= Utils.FindOrCreatePrefabInstance<Subtitles>("subtitles");
        Audio tempAudio       = Utils.FindOrCreatePrefabInstance<Audio>("audio");
        Speak tempSpeak       = Utils.FindOrCreatePrefabInstance<Speak>("speak");
        Scenario tempScenario = Utils.FindOrCreatePrefabInstance<Scenario>("scenario");
        UI tempUi             = Utils.FindOrCreatePrefabInstance<UI>("ui");

        // Settings come first. StatesLoad(0) below then replaces the empty state that
        // StatesInitialize creates, and it adds achievements only when the loaded state has none.
        SettingsInitialize();
        SettingsLoad();
        
        StatesInitialize();
        AchievementsInitialize();
        VariablesInitialize();
        HintsInitialize();
        InventoryInitialize(tempUi);

        MusicInitialize();

        StatesLoad(0);

        // initialization
        stringsInterface = tempStrings;
        // Each interface is assigned before its Initialize call and in this order, so when each
        // Initialize runs, the interfaces before it are already reachable through Main.
        tempStrings.Initialize();

        subtitlesInterface = tempSubtitles;
        tempSubtitles.Initialize();

        audioInterface = tempAudio;
        tempAudio.Initialize();

        speakInterface = tempSpeak;
        tempSpeak.Initialize();

        scenarioInterface = tempScenario;
        tempScenario.Initialize();

        uiInterface = tempUi;
        tempUi.Initialize();

        // Devices reporting under 600 MB of system memory get the quality level named Fastest, and
        // others get Fantastic. A name missing from QualitySettings.names changes nothing.
        if (SystemInfo.systemMemorySize < 600)
        {
            string[] qualityNames = QualitySettings.names;
            for (int i = 0; i < qualityNames.Length; i++)
            {
                if (qualityNames[i] == "Fastest")
                {
                    QualitySettings.SetQualityLevel(i, true);
                }
            }
        }
        else
        {
            string[] qualityNames = QualitySettings.names;
            for (int i = 0; i < qualityNames.Length; i++)
            {
                if (qualityNames[i] == "Fantastic")
                {
                    QualitySettings.SetQualityLevel(i, true);
                }
            }
        }

        // A location already placed in the open Unity scene is adopted as the current one;
        // otherwise the main menu is shown.
        sceneInterface = FindObjectOfType<Scene>();
        if (null != sceneInterface)
        {
            OnLocationLoaded();
        }
        else
        {
            ui.ShowMainMenu();
        }
    }

    /// <summary>
    /// Finds or creates the strings object again and reinitializes it for the current language
    /// before publishing it.
    /// </summary>
    public static void LoadStrings()
    {
        Strings tempStrings = Utils.FindOrCreatePrefabInstance<Strings>("strings");
        tempStrings.Initialize();
        stringsInterface = tempStrings;
    }

    public void NewGame()
    {
        // A loaded location is unloaded first, so that it is not exported into the new state.
        UnloadGame();
        // invalidate
        StatesInvalidate();
        StatesValidate();
        DeleteStoredScreenshot();
        // Slot 0 is overwritten with the empty state.
        StatesSave();
        CreateAchievements();

        // With no stored location name, ContinueGame starts Location00.
        ContinueGame();
    }

    /// <summary>
    /// Works like NewGame but adds no achievements and loads no location: the auto slot is replaced
    /// by an empty state.
    /// </summary>
    public void InvalidateGame()
    {
        // invalidate
        UnloadGame();
        StatesInvalidate();
        StatesValidate();
        DeleteStoredScreenshot();
        StatesSave();
    }

    public void UnloadGame()
    {
        // unload scene
        if (null != sceneInterface)
        {
            // Focus is cleared and the location exported while it still exists. SetActive(false)
            // hides it at once, because Destroy only takes effect at the end of the frame.
            ui.SetFocusedObject(null);
            previousLocationName = sceneInterface.GetLocationName();
            StatesExportScene();
            sceneInterface.gameObject.SetActive(false);
            Destroy(sceneInterface.gameObject);
            sceneInterface = null;
            ui.ApplyInterface();
        }

        // Audio and speech are removed and unused assets freed even when no location was loaded.
        if (audio != null)
        {
            audio.Remove();
        }
        if (speak != null)
        {
            speak.Remove();
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Uses the state's current location, or Location00 when none can be named.
    /// </summary>
    public void ContinueGame()
    {
        string loc = StatesFindCurrentSceneName();
        if (string.IsNullOrEmpty(loc))
        {
            loc = "Location00";
        }

        // load bootstrap scene
        LoadLocation(loc);
        ui.ApplyInterface();
    }

    /// <summary>
    /// There is nothing to continue when no current location is known or it is Location37B.
    /// </summary>
    public bool CanContinueGame()
    {
        string loc = StatesFindCurrentSceneName();
        if (loc == null)
            return false;
        if (loc == "Location37B")
            return false;
        return true;
    }

    /// <summary>
    /// UnloadGame exports the current location into the old state before that state is dropped, so
    /// the export does not reach the loaded slot.
    /// </summary>
    public void LoadGame(int slot)
    {
        UnloadGame();
        StatesInvalidate();
        StatesLoad(slot);
        ContinueGame();
    }

    /// <summary>
    /// Needs a MainCamera in the hierarchy. The current location id and the strings table's first
    /// string are both keyed by the hash of the location name. The scene is initialized before
    /// music and volume are applied.
    /// </summary>
    void OnLocationLoaded()
    {
        MainCamera camera = FindObjectOfType<MainCamera>();
        camera.SetFloating(sceneInterface.FloatingCamera);

        state.currentSceneId = sceneInterface.GetLocationName().GetHashCode();

        strings.SetFirstString(sceneInterface.GetLocationName().GetHashCode());

        sceneInterface.Initialize();

        MusicOnLocationLoaded();
        SettingsApplyVolume();

        ui.ApplyInterface();
    }

    public bool Paused()
    {
        return paused;
    }

    /// <summary>
    /// Pause length is added on resume. For example, pausing at 100 s and resuming at 130 s adds
    /// 30, so at 150 s TimeSinceAppStart gives 120.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        paused = pause;
        if (pause)
        {
            AppMetrica.Instance.OnPauseApplication();
            lastRealTimeWhenPaused = Time.realtimeSinceStartup;
        }
        else
        {
            if (lastRealTimeWhenPaused >= 0)
            {
                pausedTime += (Time.realtimeSinceStartup - lastRealTimeWhenPaused);
            }
            lastRealTimeWhenPaused = -1.0f;
        }
    }

    public float TimeSinceAppStart()
    {
        return Time.realtimeSinceStartup - pausedTime;
    }

    /// <summary>
    /// Only clears the in-memory PNG; the next desktop StatesSave then deletes the shot file.
    /// </summary>
    public void DeleteStoredScreenshot(int slot = 0)
    {
        screenshotBytes = null;
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels copies the finished frame. It then resamples
    /// the frame bilinearly to 340x190 and keeps the PNG bytes. The control is shown only
    /// afterwards, so it is not in the picture.
    /// </summary>
    IEnumerator TakeScreenshotEnumerator(int slot, UIControl uiControlToShow)
    {
        yield return new WaitForEndOfFrame();

        int realWidth = Screen.width;
        int realHeight = Screen.height;
        Texture2D screenshotTexture = new Texture2D(realWidth, realHeight, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0, 0, realWidth, realHeight), 0, 0);
        screenshotTexture.Apply();

        int scaledWidth = 340;
        int scaledHeight = 190;
        Texture2D scaledScreenshotTexture = new Texture2D(scaledWidth, scaledHeight, TextureFormat.RGB24, false);
        {
            Color[] texels = scaledScreenshotTexture.GetPixels(0);
            for (int j = 0; j < scaledHeight; j++)
            {
                for (int i = 0; i < scaledWidth; i++)
                {
                    // Pixel (i, j) samples the source at i/340 and j/190 of its size; for example,
                    // (170, 95) samples the center.
                    texels[i + j * scaledWidth] = screenshotTexture.GetPixelBilinear((float)i / scaledWidth, (float)j / scaledHeight);
                }
            }
            scaledScreenshotTexture.SetPixels(texels, 0);
            scaledScreenshotTexture.Apply();
        }

        screenshotBytes = scaledScreenshotTexture.EncodeToPNG();

        if (null != uiControlToShow)
            uiControlToShow.Show(true, true);
    }

    /// <summary>
    /// Screenshots are taken only on desktop, where saves write them to shotN.png.
    /// </summary>
    public void StoreScreenshot(int slot = 0)
    {
        if (!isMobile)
        {
            StartCoroutine(TakeScreenshotEnumerator(slot, null));
        }
    }

    /// <summary>
    /// On mobile the control is shown at once, without a screenshot.
    /// </summary>
    public void StoreScreenshotAndShowControl(UIControl uiControlToShow)
    {
        if (!isMobile)
        {
            StartCoroutine(TakeScreenshotEnumerator(0, uiControlToShow));
        }
        else
        {
            uiControlToShow.Show(true, true);
        }
    }

    /// <summary>
    /// Makes a numbered slot the auto slot by copying its file over states.xml. Slot 0 is already
    /// the auto slot, so nothing happens for it.
    /// </summary>
    public void ReplaceAutoWithNewSlot(int slotToLoad)
    {
        if (slotToLoad != 0)
        {
            File.Delete(Application.persistentDataPath + "/" + fileName + fileExtension);
            File.Copy(Application.persistentDataPath + "/" + StatesGetFileName(slotToLoad) + fileExtension, Application.persistentDataPath + "/" + fileName + fileExtension);
        }
    }
}
