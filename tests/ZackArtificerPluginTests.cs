/*
 * Runs the plug-in against the stubbed game and checks what it leaves behind. Each test builds
 * body prefabs with Game.Body and passes them to Start, which fills BodyCatalog, adds
 * ZackArtificerPlugin and captures what the plug-in logged. The tests check the added MageBody
 * skin and its shaded material, the "Zack" name in every language after LoadStrings, and the
 * warning and unchanged catalog when MageBody is missing or too small. They also check the two
 * network-registration attributes on the plug-in class.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using ZackArtificer;

// The game's state is static, so the tests of this one class run one after another.
public class ZackArtificerPluginTests
{
    /// <summary>
    /// This is the nameToken the added skin must carry, and each Language is asked for its text.
    /// </summary>
    private const string NameToken = "VELTETRA_SKIN_ZACKARTIFICERSKINBASE_NAME";

    // The game fills its catalog, then BepInEx adds the plug-in; the catalog became available
    // with the first test, so the plug-in does its catalog work at once. Returns the console.
    private static string Start(params GameObject[] bodies)
    {
        // Init replaces the prefabs and skins each time, so every test sees only the bodies it
        // passes.
        BodyCatalog.Init(bodies);
        StringWriter console = new StringWriter();
        TextWriter stdout = Console.Out;
        // Console.Out is swapped only around AddComponent, so the returned text holds just the
        // plug-in's log lines, and the finally restores it even if adding throws.
        Console.SetOut(console);
        try
        {
            new GameObject("BepInEx_Manager").AddComponent<ZackArtificerPlugin>();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return console.ToString();
    }

    [Fact]
    public void StartAddsTheSkinToMageBodyWithTheShadedMaterial()
    {
        Shader shader = new Shader("Hopoo Games/Deferred/Standard");
        GameObject mage = Game.Body("MageBody", 8);
        // An empty capture means the plug-in logged no warning or error for this setup.
        Assert.Equal("", Start(Game.Body("CommandoBody", 8), mage));

        GameObject model = mage.GetComponent<ModelLocator>().modelTransform.gameObject;
        SkinDef[] skins = model.GetComponent<ModelSkinController>().skins;
        // The model's array and the catalog's entry for MageBody, index 1 as the second body
        // passed, must be one object, so both see the same skins.
        Assert.Same(skins, BodyCatalog.skins[1]);
        Assert.Equal(2, skins.Length);
        SkinDef skin = skins[1];
        Assert.Equal(("ZackArtificerSkinBase", NameToken), (skin.name, skin.nameToken));
        Assert.Equal(@"Assets\SkinMods\ZackArtificer\Icons\ZackArtificerSkinBaseIcon.png", skin.icon.name);
        Assert.Same(model, skin.rootObject);
        Assert.Same(skins[0], Assert.Single(skin.baseSkins));
        SkinDef.GameObjectActivation hidden = Assert.Single(skin.gameObjectActivations);
        // With 8 renderers, the model's depth-first walk visits MageBodyPart0 to MageBodyPart7 in
        // number order, because each odd part sits under the even part before it. The inactive
        // Part1 is the only one a walk without inactive objects would skip.
        Assert.Equal(("MageBodyPart6", false), (hidden.gameObject.name, hidden.shouldActivate));
        SkinDef.MeshReplacement mesh = Assert.Single(skin.meshReplacements);
        Assert.Equal((@"Assets\SkinMods\ZackArtificer\Meshes\Cube.002.mesh", "MageBodyPart7"), (mesh.mesh.name, mesh.renderer.gameObject.name));
        CharacterModel.RendererInfo info = Assert.Single(skin.rendererInfos);
        // The renderer info and the mesh replacement must point at the same renderer, Part7.
        Assert.Equal((mesh.renderer, ShadowCastingMode.On), (info.renderer, info.defaultShadowCastingMode));
        Assert.Equal("Assets/Zack/Resources/ZackArtificerSkinBaseMat.mat", info.defaultMaterial.name);
        // Shader.Find returns the Shader registered by name at construction, so this must be the
        // one created at the top of this test.
        Assert.Same(shader, info.defaultMaterial.shader);
        // The hook that skipped SkinDef's Awake was undone.
        Assert.Throws<NullReferenceException>(() => ScriptableObject.CreateInstance<SkinDef>());
    }

    [Fact]
    public void EveryLanguageNamesTheSkinZack()
    {
        Start(Game.Body("MageBody", 8));
        foreach (Language language in Game.Languages())
        {
            // LoadStrings rebuilds the table from the game strings alone, so "Zack" shows only if
            // the plug-in's strings are set during or after this call.
            language.LoadStrings();
            Assert.Equal("Zack", language.GetLocalizedStringByToken(NameToken));
            // A missing token comes back as itself, so this proves the game's own strings still
            // load next to the skin's.
            Assert.NotEqual("SKIN_DEFAULT", language.GetLocalizedStringByToken("SKIN_DEFAULT"));
        }
    }

    [Theory]
    [InlineData("MageBody", 7)]
    [InlineData("CommandoBody", 8)]
    public void ABodyThatDoesNotFitIsLoggedAndThePluginStillLoads(string bodyName, int renderers)
    {
        string console = Start(Game.Body(bodyName, renderers));

        Assert.Contains("[Warning:Zack Artificer] Failed to add \"ZackArtificerSkinBase\" skin to \"MageBody\"", console);
        // The catalog's one body must keep only its default skin.
        Assert.Single(Assert.Single(BodyCatalog.skins));
        Language language = Game.Languages()[0];
        language.LoadStrings();
        Assert.Equal("Zack", language.GetLocalizedStringByToken(NameToken));
    }

    [Fact]
    public void ThePluginCarriesBothNetworkMarkers()
    {
        // GetCustomAttributes(false) reads only attributes declared on the class, and matching by
        // full type name needs neither library's types here.
        IEnumerable<string> markers = typeof(ZackArtificerPlugin).GetCustomAttributes(false).Select(attribute => attribute.GetType().FullName);
        Assert.Contains("R2API.Utils.ManualNetworkRegistrationAttribute", markers);
        Assert.Contains("EnigmaticThunder.Util.ManualNetworkRegistrationAttribute", markers);
    }
}
