/*
 * Checks the localisation service and the components that follow it. Start resets the world and
 * switches to a prebuilt language. Text is then read through the static GetText and HasKey, which
 * answer for the current language. Other tests cover character variants, fallbacks, the stored
 * language choice across a restart, full-file loading, label font and style changes, and the
 * StyledText and StyledImage refresh through StyleManager.
 */
using _jalbeRen.TACoreUtils.FileUtils;
using PRIBEVAN;
using PRIBEVAN.Localisation;
using PRIBEVAN.Style;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalisationTests
{
    static LocalisationService Start(string language, string persistentPath = null)
    {
        World.Start(persistentPath);
        LocalisationService.Instance.ChangeLanguagePrebuilt(language);
        return LocalisationService.Instance;
    }

    /// <summary>
    /// The greeting variant follows the ChosenCharacter global property. Changing it alters the
    /// next GetText result with no language reload.
    /// </summary>
    [Fact]
    public void PrebuiltLanguagesGiveTheirTextAndTheChosenCharactersVariant()
    {
        var loc = Start("English");
        Assert.Equal("Play", LocalisationService.GetText("Menu_Play"));
        Assert.Equal("Well done, Klaus!", LocalisationService.GetText("Child_Greeting"));
        GlobalProperties.Set("ChosenCharacter", "Lena");
        Assert.Equal("Well done, Lena!", LocalisationService.GetText("Child_Greeting"));

        // Switching language updates the Language property, and keys resolve against the new
        // prebuilt table.
        loc.ChangeLanguagePrebuilt("Arabic");
        Assert.Equal("Arabic", loc.Language);
        Assert.Equal("انيل اي تنسحأ", LocalisationService.GetText("Child_Greeting")); // visual order
        Assert.Equal("2 بعلا", LocalisationService.GetText("Menu_Play"));
        Assert.True(LocalisationService.HasKey("Menu_Play"));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void MissingKeysTranslationsAndVariantsTakeTheirFallbacks()
    {
        var loc = Start("English");
        // A key that exists in no table comes back as an error string rather than null.
        Assert.Equal("Error: Nope", LocalisationService.GetText("Nope"));
        Assert.False(LocalisationService.HasKey("Nope"));
        // Arguments matching no variant are tried again with the chosen character's.
        Assert.Equal("Never mind, Klaus.", LocalisationService.GetText("Child_Greeting", "Mood=Sad"));
        // An argument that matches no variant, even after falling back to the chosen character's
        // variant, returns an error naming the language, the key and the argument.
        Assert.Equal("Error. Missing \"English\" key: Child_Greeting|Mood=Happy", LocalisationService.GetText("Child_Greeting", "Mood=Happy"));
        // A key without variants ignores the argument and returns its plain text.
        Assert.Equal("Play", LocalisationService.GetText("Menu_Play", "Mood=Sad"));

        loc.ChangeLanguagePrebuilt("Arabic");
        Assert.Equal("Quit", LocalisationService.GetText("Menu_Quit")); // not translated: the previous language's text stays
        // An unknown language name is ignored and the current language stays Arabic.
        loc.ChangeLanguagePrebuilt("Klingon");
        Assert.Equal("Arabic", loc.Language);
    }

    /// <summary>
    /// Hindi is chosen first, so it is the stored choice. After the save finishes, a restart over
    /// the same folder loads Hindi back. A start without that folder has no stored choice and falls
    /// back to the default, English.
    /// </summary>
    [Fact]
    public void TheChosenLanguageIsStoredAndTheDefaultIsUsedWhenNoneIs()
    {
        var loc = Start("Hindi");
        Assert.Equal("English", loc.DefaultLanguage);
        Assert.Equal("खेिलए", LocalisationService.GetText("Menu_Play")); // the short i drawn before its consonant
        Assert.Equal("िस्थित", LocalisationService.GetText("Menu_Quit"));

        Assert.True(World.RunWhileFilesWork(TAFileUtils.Instance.SaveController.AllSavesFinished)); // the save file is written
        World.Start(World.PersistentPath);
        Assert.Equal("Hindi", LocalisationService.GetLanguage());
        Assert.Equal("खेिलए", LocalisationService.GetText("Menu_Play")); // loaded at the start
        World.Start();
        Assert.Equal("English", LocalisationService.GetLanguage());
        Assert.Equal("Play", LocalisationService.GetText("Menu_Play"));
    }

    /// <summary>
    /// Credits_Title is missing from the prebuilt English table and appears only after
    /// ChangeLanguageFull. The load runs as a coroutine, so frames have to pass before the key
    /// exists.
    /// </summary>
    [Fact]
    public void FullLanguageLoadsTheFullFileThroughItsCoroutine()
    {
        var loc = Start("English");
        Assert.False(LocalisationService.HasKey("Credits_Title"));
        loc.ChangeLanguageFull("English");
        UnityStandIn.RunFrames(3);
        Assert.Equal("Credits", LocalisationService.GetText("Credits_Title"));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    /// <summary>
    /// The label starts inactive so its key is set before it activates, with the original font and
    /// a Bold|Italic style. Each language change then swaps the text and either applies that
    /// language's override font and style or returns to the original ones.
    /// </summary>
    [Fact]
    public void LanguageChangeUpdatesLabelFontsAndStyles()
    {
        World.Start();
        var loc = LocalisationService.Instance;
        var original = Resources.Load<TMP_FontAsset>("Fonts & Materials/Stanberry SDF");
        var go = new GameObject("Label");
        go.SetActive(false);
        var text = go.AddComponent<TextMeshProUGUI>();
        text.font = original;
        text.fontStyle = FontStyles.Bold | FontStyles.Italic;
        var label = go.AddComponent<LocalisedLabel>();
        JsonUtility.FromJsonOverwrite("{\"_localisationKey\":\"Menu_Play\"}", label);
        go.SetActive(true);
        UnityStandIn.RunFrame();

        loc.ChangeLanguagePrebuilt("Arabic"); // override table; italics dropped
        Assert.Equal("2 بعلا", text.text);
        Assert.Equal("NotoSansArabic SDF", text.font.name);
        Assert.Equal(FontStyles.Bold, text.fontStyle);

        loc.ChangeLanguagePrebuilt("Hindi"); // no override font: the original comes back; bold dropped
        Assert.Equal("खेिलए", text.text);
        Assert.Same(original, text.font);
        Assert.Equal(FontStyles.Normal, text.fontStyle);

        // Italic is set by hand here. The expected Bold|Italic afterwards matches the style the
        // label started with.
        text.fontStyle = FontStyles.Italic;
        loc.ChangeLanguagePrebuilt("English"); // no override: the original font; the original bold is added back
        Assert.Equal("Play", text.text);
        Assert.Same(original, text.font);
        Assert.Equal(FontStyles.Bold | FontStyles.Italic, text.fontStyle);
        // UpdateUI reports false for a language it cannot apply.
        Assert.False(LocalisationService.UpdateUI("Klingon", label));
    }

    /// <summary>
    /// The JSON fills the font, shadow and outline settings, and the font object is assigned in
    /// code afterwards. One frame applies the setting to the Text and its Shadow. Later changes to
    /// the setting are pushed by InvokeOnStyleChanged, which is expected to apply the new size and
    /// to create the Outline once it is enabled.
    /// </summary>
    [Fact]
    public void StyledTextTakesItsSettingAtStartAndOnStyleChanged()
    {
        World.Start();
        var setting = ScriptableObject.CreateInstance<TextStyleSetting>();
        JsonUtility.FromJsonOverwrite("{\"fontSetting\":{\"size\":32,\"style\":\"Bold\",\"color\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1}}," +
            "\"shadowSetting\":{\"enabled\":true,\"color\":{\"r\":0,\"g\":0,\"b\":1,\"a\":1},\"distance\":{\"x\":2,\"y\":-2}}," +
            "\"outlineSetting\":{\"enabled\":false}}", setting);
        setting.FontSetting.Font = new Font("Title");
        var go = new GameObject("Title");
        var styled = go.AddComponent<StyledText>();
        styled.Graphic = go.AddComponent<Text>();
        styled.TextStyleSetting = setting;
        UnityStandIn.RunFrame();

        var text = styled.Graphic;
        Assert.Equal(("Title", 32, FontStyle.Bold, Color.red), (text.font.name, text.fontSize, text.fontStyle, text.color));
        Assert.Equal((Color.blue, new Vector2(2, -2)), (styled.Shadow.effectColor, styled.Shadow.effectDistance));
        Assert.Null(go.GetComponent<Outline>()); // a disabled setting adds no component

        setting.FontSetting.Size = 20;
        setting.OutlineSetting.Enabled = true;
        setting.OutlineSetting.Distance = new Vector2(3, 3);
        StyleManager.InvokeOnStyleChanged();
        Assert.Equal(20, text.fontSize);
        Assert.Equal(new Vector2(3, 3), go.GetComponent<Outline>().effectDistance);
    }

    /// <summary>
    /// The setting carries a colour but no sprite, so the image keeps its own sprite and only takes
    /// the colour. Enabled shadow and outline settings create both effects. Once the setting has a
    /// sprite, a style change replaces the image's sprite with it.
    /// </summary>
    [Fact]
    public void StyledImageTakesItsSettingAndKeepsItsSpriteWhenTheSettingHasNone()
    {
        World.Start();
        var setting = ScriptableObject.CreateInstance<ImageStyleSetting>();
        JsonUtility.FromJsonOverwrite("{\"imageSetting\":{\"color\":{\"r\":0,\"g\":1,\"b\":0,\"a\":1}},\"shadowSetting\":{\"enabled\":true},\"outlineSetting\":{\"enabled\":true}}", setting);
        var go = new GameObject("Icon");
        var image = go.AddComponent<Image>();
        var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        image.sprite = sprite;
        var styled = go.AddComponent<StyledImage>();
        styled.Graphic = image;
        styled.ImageStyleSetting = setting;
        UnityStandIn.RunFrame();
        Assert.Same(sprite, image.sprite);
        Assert.Equal(Color.green, image.color);
        Assert.NotNull(styled.Shadow);
        Assert.NotNull(styled.Outline);

        var other = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        setting.ImageSetting.Sprite = other;
        StyleManager.InvokeOnStyleChanged();
        Assert.Same(other, image.sprite);
    }
}
