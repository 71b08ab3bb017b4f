/*
 * Checks that localized components follow the LocalizationManager's language: UI text, text
 * meshes, materials, activated objects and repeating sounds. The LanguageController found after
 * StartLobby steps through languages with Next and Prev and stores the index under the PlayerPrefs
 * key "Lang", with English at 0 and German at 1. Other tests cover a missing language file, how
 * text meshes are fitted into a given line length and count, and a key that switches with lobby
 * ownership.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : GameTest
{
    static LocalizationManager Loc => LocalizationManager.instance;

    /// <summary>
    /// A lineLength of -1 means no fitting. A starting font size of 40 lets the tests spot when the
    /// size is halved to 20.
    /// </summary>
    static LocalizedTextMesh Mesh(string key, int lineLength = -1, int lineCount = 1) =>
        Spawn<LocalizedTextMesh>(key, m =>
        {
            m.gameObject.AddComponent<TextMesh>().fontSize = 40;
            m.key = key; m.lineLength = lineLength; m.lineCount = lineCount;
        });

    /// <summary>
    /// A single short clip in a fresh array, so Assert.Same can tell the two languages' arrays
    /// apart.
    /// </summary>
    static AudioClip[] Clip(string name) => new[] { AudioClip.Create(name, 4410, 1, 44100, false) };

    [Fact]
    public void LanguageButtonSwitchesEveryLocalizedPartAndSavesTheChoice()
    {
        StartLobby();
        // The text starts fully transparent. The test expects alpha 1 once the localized string is
        // in place.
        var text = Spawn<LocalizedText>("Text", t => { t.gameObject.AddComponent<Text>().color = new Color(1, 1, 1, 0); t.key = "Options.Mute"; });
        var mesh = Mesh("Options.ON", 10);
        // Materials without a shader, named and compared only by reference.
        Material en = new Material((Shader)null) { name = "en" }, de = new Material((Shader)null) { name = "de" };
        var mat = Spawn<LocalizedMaterial>("Sign", m =>
        {
            m.gameObject.AddComponent<MeshRenderer>().sharedMaterial = en;
            m.materials = new[] { new LocalizedMaterial.LocMat { lang_Code = LocalizationManager.LangCodes.EN, mat = en },
                                  new LocalizedMaterial.LocMat { lang_Code = LocalizationManager.LangCodes.DE, mat = de } };
        });
        GameObject enObj = new GameObject("EN"), deObj = new GameObject("DE");
        Spawn<LocalizedActivator>("Activator", a =>
        {
            a.objs = new[] { enObj, deObj };
            // Each rule maps a language code to an index into objs. Only the matching object stays
            // active.
            a.rules = new[] { new LocalizedActivator.LocObj { lang_Code = LocalizationManager.LangCodes.EN, index = 0 },
                              new LocalizedActivator.LocObj { lang_Code = LocalizationManager.LangCodes.DE, index = 1 } };
        });
        AudioClip[] enClips = Clip("en"), deClips = Clip("de");
        var voice = Spawn<LocalizedRepeatingSoundController>("Voice", v =>
        {
            v.gameObject.AddComponent<RepeatingSoundController>();
            v.sounds = new[] { new LocalizedRepeatingSoundController.LocSound { lang_Code = LocalizationManager.LangCodes.EN, clips = enClips },
                               new LocalizedRepeatingSoundController.LocSound { lang_Code = LocalizationManager.LangCodes.DE, clips = deClips } };
        });
        // Gives the components time to apply the current language.
        Frames(2);
        Text label = text.GetComponent<Text>();
        Assert.Equal(("Mute", 1f), (label.text, label.color.a));
        Assert.Equal("ON", mesh.GetComponent<TextMesh>().text);
        Assert.True(enObj.activeSelf && !deObj.activeSelf);
        Assert.Same(enClips, voice.GetComponent<RepeatingSoundController>().SoundsToRepeat);

        var buttons = Object.FindObjectOfType<LanguageController>();
        // English to German: the button text, the saved index and every localized part change
        // together.
        buttons.Next();

        Assert.Equal("Deutsch", buttons.GetComponent<TextMesh>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("Lang"));
        Assert.Equal("Stumm", label.text);
        Assert.Equal("AN", mesh.GetComponent<TextMesh>().text);
        Assert.Same(de, mat.GetComponent<Renderer>().sharedMaterial);
        Assert.True(deObj.activeSelf && !enObj.activeSelf);
        Assert.Same(deClips, voice.GetComponent<RepeatingSoundController>().SoundsToRepeat);
        AssertNoErrors();
    }

    [Fact]
    public void SavedLanguageIsRestoredAndChoiceStopsAtBothEnds()
    {
        // Saved before StartLobby so the stored choice is read when the lobby starts.
        PlayerPrefs.SetInt("Lang", 1);
        StartLobby();
        var buttons = Object.FindObjectOfType<LanguageController>();
        TextMesh name = buttons.GetComponent<TextMesh>();
        Assert.Equal(("Deutsch", "Nächster Hinweis: "), (name.text, Loc.GetLocalizedValue("Room.Hints.NextHint")));

        // German is the last language, so Next leaves both the name and the saved index unchanged.
        buttons.Next();
        Assert.Equal(("Deutsch", 1), (name.text, PlayerPrefs.GetInt("Lang")));
        buttons.Prev();
        // The first Prev reaches English and the second stops there.
        buttons.Prev();
        Assert.Equal(("English", 0), (name.text, PlayerPrefs.GetInt("Lang")));
        Assert.Equal("Next Hint: ", Loc.GetLocalizedValue("Room.Hints.NextHint"));
        AssertNoErrors();
    }

    [Fact]
    public void MissingLanguageFileLeavesFallbackTextButKeepsActivatorChoice()
    {
        StartLobby();
        var mesh = Mesh("Options.OFF", 10);
        GameObject enObj = new GameObject("EN");
        Spawn<LocalizedActivator>("Activator", a =>
        {
            a.objs = new[] { enObj };
            // The index is left at 0, so the rule selects enObj.
            a.rules = new[] { new LocalizedActivator.LocObj { lang_Code = LocalizationManager.LangCodes.EN } };
        });
        Frames();

        // After a failed load the manager still reports ready, and the mesh shows the fallback
        // string instead of its key's value.
        Loc.LoadLocalizedText("XX.json");

        Assert.Contains("Error: Cannot find file!", Debug.Logs);
        Assert.True(Loc.GetIsReady());
        Assert.Equal("Localized text not found", mesh.GetComponent<TextMesh>().text);
        Assert.True(enObj.activeSelf);
    }

    [Fact]
    public void TextMeshHalvesFontOrWrapsWordsToFit()
    {
        StartLobby();
        // The sentence is 46 characters. At 30 per line it breaks after "where" (29 characters),
        // fits in two lines and keeps size 40.
        var wrapped = Mesh("TutorialManager.NoVR.LostItems", 30, 2);
        // At 20 per line it needs three lines ("Dropped items return" / "to where they were" /
        // "found."). The expected result matches halving the font to 20 and allowing 40
        // characters, which breaks after "were" at 39.
        var halved = Mesh("TutorialManager.NoVR.LostItems", 20, 2);
        // "Fullscreen" has 10 characters, more than 6. At half size it fits on one line, and the
        // German "Vollbild" (8) also stays at 20.
        var word = Mesh("Options.Game.Fullscreen", 6, 2);
        var plain = Mesh("Options.Game.Fullscreen");
        Frames();

        TextMesh w = wrapped.GetComponent<TextMesh>(), h = halved.GetComponent<TextMesh>(), o = word.GetComponent<TextMesh>();
        Assert.Equal(("Dropped items return to where\nthey were found.", 40), (w.text, w.fontSize));
        Assert.Equal(("Dropped items return to where they were\nfound.", 20), (h.text, h.fontSize));
        Assert.Equal(("Fullscreen", 20), (o.text, o.fontSize));
        Assert.Equal(40, plain.GetComponent<TextMesh>().fontSize);

        Object.FindObjectOfType<LanguageController>().Next();
        Frames();
        // "Fallengelassene Gegenstände" is 27 characters. Adding "kehren" would pass 30, so the
        // break comes there.
        Assert.Equal(("Fallengelassene Gegenstände\nkehren an ihren Platz zurück.", 40), (w.text, w.fontSize));
        Assert.Equal(("Vollbild", 20), (o.text, o.fontSize));
        AssertNoErrors();
    }

    [Fact]
    public void OwnerTextSwitchesKeyWhenLocalPlayerOwnsTheLobbyAndBackInAnotherOwnersLobby()
    {
        StartLobby();
        var owner = Spawn<ownerTextMeshChange>("StartLabel", c =>
        {
            c.gameObject.AddComponent<TextMesh>().fontSize = 40;
            // The setup expects a LocalizedTextMesh to be on the object already when
            // ownerTextMeshChange is added.
            LocalizedTextMesh m = c.GetComponent<LocalizedTextMesh>();
            m.key = "Options.OFF"; m.lineLength = 10;
            c.changeToKey = "Options.ON";
        });
        Frames();
        TextMesh t = owner.GetComponent<TextMesh>();
        Assert.Equal("OFF", t.text);

        // Owning the lobby switches the mesh to changeToKey.
        Net.CreateLobby();
        Frames(3);
        Assert.Equal("ON", t.text);

        Net.LeaveLobby();
        // In Ann's lobby the local player is not the owner, so the original key comes back.
        Net.JoinLobby(RemoteLobby("Ann").lobby.m_SteamID);
        Frames(3);
        Assert.Equal("OFF", t.text);
        AssertNoErrors();
    }
}
