// The start: does what BepInEx's chainloader and the game do around the plug-in, with the
// stand-ins of stubs/, then prints what the running objects hold.
using RoR2;
using UnityEngine;
using ZackArtificer;

// The game, before plug-ins load: its shader and its bodies.
new Shader("Hopoo Games/Deferred/Standard");
GameObject[] bodies = { Game.Body("CommandoBody", 8), Game.Body("MageBody", 10) };
// BepInEx's chainloader.
new GameObject("BepInEx_Manager").AddComponent<ZackArtificerPlugin>();
// The game's start.
BodyCatalog.Init(bodies);
Language[] languages = Game.Languages();
foreach (Language language in languages)
    language.LoadStrings();

SkinDef[] skins = BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("MageBody"))];
foreach (SkinDef skin in skins)
    Console.WriteLine($"MageBody skin {skin.name}: " + string.Join(", ", languages.Select(language => $"{language.name} \"{language.GetLocalizedStringByToken(skin.nameToken)}\"")));
SkinDef zack = skins[^1];
Material material = zack.rendererInfos[0].defaultMaterial;
Console.WriteLine($"material {material.name} with shader {material.shader?.name}");
Console.WriteLine($"mesh {zack.meshReplacements[0].mesh.name} on renderer {zack.meshReplacements[0].renderer.gameObject.name}");
Console.WriteLine($"icon {zack.icon?.name}; hides {zack.gameObjectActivations[0].gameObject.name}");

public static class Game
{
    // A body prefab whose model holds the game's default skin and its renderers: each even part
    // under the model, each odd part under the part before it, part 1 inactive.
    public static GameObject Body(string name, int renderers)
    {
        GameObject body = new GameObject(name), model = new GameObject("mdl" + name), part = null;
        model.transform.SetParent(body.transform);
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        model.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "skin" + name + "Default", nameToken = "SKIN_DEFAULT", rootObject = model } };
        for (int i = 0; i < renderers; i++)
        {
            Transform parent = i % 2 == 0 ? model.transform : part.transform;
            part = new GameObject(name + "Part" + i);
            part.transform.SetParent(parent);
            part.AddComponent<Renderer>();
            part.SetActive(i != 1);
        }
        return body;
    }

    public static Language[] Languages() => new[]
    {
        new Language("en", new Dictionary<string, string> { ["SKIN_DEFAULT"] = "Default" }),
        new Language("fr", new Dictionary<string, string> { ["SKIN_DEFAULT"] = "Par défaut" }),
    };
}
