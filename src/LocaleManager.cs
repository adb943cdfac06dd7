/*
 * Supplies translated text for UI, tutorial, story and tech strings. Init builds name-to-enum maps
 * for the four text enums, loads the English and Russian tech table, and loads the tutorial
 * strings for the persisted language. StartUp or the public Init(lang) then loads the general and
 * story arrays for a language. General, tutorial and story lookups use the enum's integer value as
 * an index into an array read from an XML config, fall back to the enum name when no text exists,
 * and pass every result through nickname substitution.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



public enum LocaleType {
	GENERAL,
    TUTORIAL,
    STORY,
    TECH,
}

public class LocaleManager : AManager<LocaleManager> {
	
    /// <summary>
    /// Text that starts with two of these characters is a template: both characters are stripped,
    /// and NICKNAME_IN_TEXT is replaced by the user's name.
    /// </summary>
    private const char CHARS_BEFORE_NICKNAME = '$';
    private const string NICKNAME_IN_TEXT = "[nickname]";

	public SystemLanguage CurrentLang {
		get;
		private set;
	}
	
	/// <summary>
	/// Built lazily on first access; each value is the language's name as the player should see it.
	/// </summary>
	Dictionary<SystemLanguage, string> avaliableLanguages;
	public Dictionary<SystemLanguage, string> AvaliableLanguages {
		get {
			if (avaliableLanguages == null) {
				avaliableLanguages = new Dictionary<SystemLanguage, string> {
					{SystemLanguage.English, "English"},
					{SystemLanguage.Russian, "Русский"},
				};
			} 
			return avaliableLanguages;
		}

	}
	
	/// <summary>
	/// Maps each enum member's name to the member, so string keys from UI text or format arguments
	/// can be turned into array indexes.
	/// </summary>
	public Dictionary<string, Txt> StringToTxtDictionary;
    public Dictionary<string, StoryTxt> StringToStoryTxtDict;
    public Dictionary<string, Tutorial_Txt> StringToTutorialTxtDict;
    public Dictionary<string, Tech_Txt> StringToTechTxtDict;

    /// <summary>
    /// Keyed first by language, then by tech text id; it is built only when the techlocale file
    /// loads.
    /// </summary>
    Dictionary<SystemLanguage, Dictionary<Tech_Txt, string>> techTextsDictionary;

    string[] currentLocale;
    string[] currentTutorialLocale;
    string[] currentStoryLocale;

    public int NumWordsInLocale {
        get {
            return currentLocale.Length;
        }
    }

    /// <summary>
    /// Loads general and story texts for the persisted language; Init has already loaded the
    /// tutorial texts.
    /// </summary>
    public override void StartUp() {
        SystemLanguage curLanguage = AManager<PersistenceManager>.Instance.Language;
        LoadLocalFilesByLang(curLanguage);
        InitStoryLocalFiles(curLanguage);
    }

    /// <summary>
    /// Switches only the general and story texts to another language; tutorial and tech texts are
    /// not reloaded here.
    /// </summary>
    public void Init(SystemLanguage localeLang) {
        LoadLocalFilesByLang(localeLang);
        InitStoryLocalFiles(localeLang);
    }

    protected override void Init() {
        DDOnLoad.Add(gameObject);
        MakeStringsToTxtDictionaries();
        InitTechLocale();
        InitTutorialLocalFiles();
        base.Init();
    }

    /// <summary>
    /// Every member of each enum, NONE included, gets an entry under its ToString name.
    /// </summary>
    void MakeStringsToTxtDictionaries() {
        StringToTxtDictionary = new Dictionary<string, Txt>();
        var allTextsEnum = Enum.GetValues(typeof(Txt));

        foreach (var uiText in allTextsEnum) {
            StringToTxtDictionary[uiText.ToString()] = (Txt) uiText;
        }

        StringToStoryTxtDict = new Dictionary<string, StoryTxt>();
        allTextsEnum = Enum.GetValues(typeof(StoryTxt));

        foreach (var storyTxt in allTextsEnum) {
            StringToStoryTxtDict[storyTxt.ToString()] = (StoryTxt) storyTxt;
        }

        StringToTutorialTxtDict = new Dictionary<string, Tutorial_Txt>();
        allTextsEnum = Enum.GetValues(typeof(Tutorial_Txt));

        foreach (var ttxt in allTextsEnum) {
            StringToTutorialTxtDict[ttxt.ToString()] = (Tutorial_Txt) ttxt;
        }

        StringToTechTxtDict = new Dictionary<string, Tech_Txt>();
        allTextsEnum = Enum.GetValues(typeof(Tech_Txt));

        foreach (var ttxt in allTextsEnum) {
            StringToTechTxtDict[ttxt.ToString()] = (Tech_Txt) ttxt;
        }
    }

    void InitTechLocale() {
        var techLocaleLoader = new XMLLoader<TechLocaleEntry>();
        List<TechLocaleEntry> techLocaleEntries = techLocaleLoader.Load("techlocale");
        if (techLocaleEntries == null) {
            Debug.LogError("Unable to load techlocale file!");
            return;
        }

        techTextsDictionary = new Dictionary<SystemLanguage, Dictionary<Tech_Txt, string>> {
            {SystemLanguage.English, new Dictionary<Tech_Txt, string>()},
            {SystemLanguage.Russian, new Dictionary<Tech_Txt, string>()}
        };

        // Each entry supplies both translations for one id, and Dictionary.Add throws on a
        // repeated id, so every id must appear only once in the file.
        foreach (TechLocaleEntry techLocaleEntry in techLocaleEntries) {
            techTextsDictionary[SystemLanguage.English].Add(techLocaleEntry.id, techLocaleEntry.en);
            techTextsDictionary[SystemLanguage.Russian].Add(techLocaleEntry.id, techLocaleEntry.ru);
        }
    }
	
	void LoadLocalFilesByLang(SystemLanguage lang) {
		// CurrentLang keeps the requested language even when that language has no file and English
		// is loaded instead; for example, French loads enLocale while CurrentLang stays French.
		CurrentLang = lang;
		string fileToLoad;
		switch (lang) {
		    case SystemLanguage.English:
                fileToLoad = "enLocale";
				break;
		    case SystemLanguage.Russian:
                fileToLoad = "ruLocale";
				break;
		    default:
			    fileToLoad = "enLocale";
				break;
		}
        currentLocale = LoadLocalesFromFile(fileToLoad);
	}

    public void InitTutorialLocalFiles() {
        // Reads the persisted language rather than taking a parameter, so tutorial texts use
        // whatever language was stored when Init ran.
        SystemLanguage lang = AManager<PersistenceManager>.Instance.Language;
        string fileToLoad;
        switch (lang) {
            case SystemLanguage.English:
                fileToLoad = "enTutorialLocale";
                break;
            case SystemLanguage.Russian:
                fileToLoad = "ruTutorialLocale";
                break;
            default:
                fileToLoad = "enTutorialLocale";
                break;
        }
        currentTutorialLocale = LoadLocalesFromFile(fileToLoad);
    }

    public void InitStoryLocalFiles(SystemLanguage lang) {
        string fileToLoad;
        switch (lang) {
            case SystemLanguage.English:
                fileToLoad = "enStoryLineLocale";
                break;
            case SystemLanguage.Russian:
                fileToLoad = "ruStoryLineLocale";
                break;
            default:
                fileToLoad = "enStoryLineLocale";
                break;
        }
        currentStoryLocale = LoadLocalesFromFile(fileToLoad);
    }

    public string Text(string txtId) {
        var localeTxt = Txt.NONE;
        // When the lookup gives NONE, the id itself comes back, so literal text that is not a key
        // passes through unchanged.
        StringToTxtDictionary.TryGetValue(txtId, out localeTxt);
        if (localeTxt == Txt.NONE) {
            return txtId;
        }
        return Text(localeTxt);
    }
	
	public string Text(Txt enum_str) {
        // The enum's integer value indexes currentLocale, so the locale file's entries must be
        // ordered by enum value. Value 5 reads currentLocale[5]; if the file holds only 5 entries,
        // the enum name is returned instead.
        var intVal = (int) enum_str;

        // Until StartUp or Init(lang) has loaded an array, the enum name is shown.
        if (currentLocale == null) {
            return enum_str.ToString();
        }

        if (intVal < 0 || intVal >= currentLocale.Length) {
            return enum_str.ToString();
        }
        return ReplaceNicknameIfExist(currentLocale[intVal]);
	}

    public string TutorialText(string ttxtId) {
        var localeTxt = Tutorial_Txt.NONE;
        StringToTutorialTxtDict.TryGetValue(ttxtId, out localeTxt);
        if (localeTxt == Tutorial_Txt.NONE) {
            return ttxtId;
        }
        return TutorialText(localeTxt);
    }

    /// <summary>
    /// Same index-and-fallback scheme as Text(Txt), applied to the tutorial array.
    /// </summary>
    public string TutorialText(Tutorial_Txt tutorialTxt) {
        var intVal = (int)tutorialTxt;

        if (currentTutorialLocale == null) {
            return tutorialTxt.ToString();
        }
        if (intVal < 0 || intVal >= currentTutorialLocale.Length) {
            return tutorialTxt.ToString();
        }
        return ReplaceNicknameIfExist(currentTutorialLocale[intVal]);
    }

    public string StoryText(string stxtId) {
        var localeTxt = StoryTxt.NONE;
        StringToStoryTxtDict.TryGetValue(stxtId, out localeTxt);
        if (localeTxt == StoryTxt.NONE) {
            return stxtId;
        }
        return StoryText(localeTxt);
    }

    /// <summary>
    /// Same index-and-fallback scheme as Text(Txt), applied to the story array.
    /// </summary>
    public string StoryText(StoryTxt storyTxt) {
        var intVal = (int)storyTxt;

        if (currentStoryLocale == null) {
            return storyTxt.ToString();
        }
        if (intVal < 0 || intVal >= currentStoryLocale.Length) {
            return storyTxt.ToString();
        }
        return ReplaceNicknameIfExist(currentStoryLocale[intVal]);
    }

    /// <summary>
    /// Format string must look like ("{0}, {1}, {2}", "Txt_AD_ADCLICKSFOR1STREWARD", 1, 10) : 
    /// First param — string with format
    /// Rest of params - format arguments
    /// </summary>
    /// <param name="text">Format string.</param>
    /// <param name="localeType">Type of locale where all params must be found and translated</param>
    /// <returns>Formatted text</returns>
    public string FormatText(string text, LocaleType localeType = LocaleType.GENERAL) {
        // Splits on every comma, so the format string is only the text before the first comma, and
        // any comma inside it starts an argument. For example, "{0} x{1}, K, 3" gives the format
        // "{0} x{1}" with arguments Text("K") and Text("3"); "3" is not a key, so it stays "3".
        string[] texts = text.Split(',');
        string formatString = texts[0];

        string[] formatArgs = new string[texts.Length - 1];
        for (int i = 1; i < texts.Length; i++) {
            // Arguments are trimmed and translated; the format string is neither.
            string oneOfFormatArg = texts[i].Trim();
            switch (localeType) {
                case LocaleType.GENERAL:
                    oneOfFormatArg = Text(oneOfFormatArg);
                    break;
                case LocaleType.TUTORIAL:
                    oneOfFormatArg = TutorialText(oneOfFormatArg);
                    break;
                case LocaleType.STORY:
                    oneOfFormatArg = StoryText(oneOfFormatArg);
                    break;
                case LocaleType.TECH:
                    oneOfFormatArg = TechText(oneOfFormatArg);
                    break;
            }
            formatArgs[i - 1] = oneOfFormatArg;
        }
        // With n pieces after the first comma, the format may reference only {0} to {n-1}, because
        // string.Format throws on a higher index.
        return string.Format(formatString, formatArgs);
    }

    public string TechText(Tech_Txt techTxt) {
        // Picks the table from the device's system language rather than CurrentLang, and uses
        // English when that language has no table.
        var systemLang = techTextsDictionary.ContainsKey(Application.systemLanguage) ? Application.systemLanguage : SystemLanguage.English;
        return ReplaceNicknameIfExist(techTextsDictionary[systemLang][techTxt]);
    }

    public string TechText(string ttxtId) {
        var localeTxt = Tech_Txt.NONE;
        StringToTechTxtDict.TryGetValue(ttxtId, out localeTxt);
        if (localeTxt == Tech_Txt.NONE) {
            return ttxtId;
        }
        return TechText(localeTxt);
    }

    public string GetLanguageName(SystemLanguage language) {
        // Languages outside the list report the English name.
        if (!AvaliableLanguages.ContainsKey(language)) {
            return AvaliableLanguages[SystemLanguage.English];
        }
        return AvaliableLanguages[language];
    }

    string ReplaceNicknameIfExist(string text) {
        // Needs at least two characters with both leading ones equal to '$'. For example,
        // "$$Hello, [nickname]" becomes "Hello, " followed by the user name, while "Hello,
        // [nickname]" is returned unchanged.
        if (text.Length < 2 || text[0] != CHARS_BEFORE_NICKNAME || text[1] != CHARS_BEFORE_NICKNAME) {
            return text;
        }
        return text.Remove(0, 2).Replace(NICKNAME_IN_TEXT, AManager<GameControl>.Instance.UserData.userName);
    }

    string[] LoadLocalesFromFile(string fileToLoad) {
        var localesLoader = new XMLLoader<string>(); 
        string xmlData = AManager<PersistenceManager>.Instance.LoadConfigFile(fileToLoad);
        // A missing file yields an empty array, so every lookup into it falls back to the enum
        // name.
        if (xmlData == null) {
            return new string[0];
        }
        // Each list item is one localized string, and its position in the file becomes its index.
        List<string> allLocales = localesLoader.LoadFromString(xmlData);

        string[] allLocAr = new string[allLocales.Count];
        for (int i = 0; i < allLocAr.Length; i++) {
            allLocAr[i] = allLocales[i];
        }

        return allLocAr;
    }   

}
