using BepInEx;
using BepInEx.Logging;
using MonoMod.RuntimeDetour;
using RoR2;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;


namespace ZackArtificer
{
    /// <summary>
    /// The GUID string identifies this plugin to BepInEx and to other mods, so changing it makes it
    /// a different plugin as far as they are concerned.
    /// </summary>
    [BepInPlugin("com.Veltetra.ZackArtificer", "Zack Artificer", "1.0.0")]
    [R2API.Utils.ManualNetworkRegistration]
    [EnigmaticThunder.Util.ManualNetworkRegistration]
    public class ZackArtificerPlugin : BaseUnityPlugin
    {
        // make a static reference to the instance of our BaseUnityPlugin
        internal static ZackArtificerPlugin Instance { get; private set; }     
        // make a static reference to the assetBundle
        private static AssetBundle assetBundle;
        // make a static reference to the plugin's ManualLogSource
        internal static BepInEx.Logging.ManualLogSource InstanceLogger { get; private set; }


        // The Awake() method is run at the very start when the game is initialized.
        private void Awake()
        {
            // set the static reference to this instance of the plugin
            Instance = this;
            InstanceLogger = Logger;

            // load the asset bundle from our assembly
            using (Stream assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZackArtificer.wondazackartificer"))
            {
                // The stream is disposed when the using block ends, after the bundle has been
                // loaded from it.
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // When the body catalog is available, then run the BodyCatalogInit() method to link skins from our mod to default characters
            RoR2.BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // Hook into RoR2's Language class's LoadStrings() method
            new Hook(typeof(Language).GetMethod("LoadStrings"), new Action<Action<Language>, Language>(LanguageLoadStrings)).Apply();

            // This runs after the bundle has been loaded, because the material is loaded from that
            // bundle.
            ReplaceShaders();
        }

        // Fixes the material shaders in some circumstances (and only for those circumstances)
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        private static void ReplaceShaders()
        {
            // The material is loaded and given the shader at startup, and the list holds on to it,
            // so it is the same loaded asset fetched by path again when the skin is built.
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Zack/Resources/ZackArtificerSkinBaseMat.mat", "Hopoo Games/Deferred/Standard"));
        }

        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            Material m = assetBundle.LoadAsset<Material>(materialPath);
            // The shader is looked up by name in the running game; if none matches, Shader.Find
            // returns null and the material ends up with no shader.
            m.shader = Shader.Find(shaderName);
            return m;
        }
        /// <summary>
        /// The original LoadStrings runs first so this token is added after the game's own strings
        /// for the language are loaded.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // run the original method
            orig(self);

            // The token must match the skin's nameToken exactly, and it is set for every language.
            self.SetStringByToken("VELTETRA_SKIN_ZACKARTIFICERSKINBASE_NAME", "Zack");
        }

        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {

        }

        // called once the body catalog is available
        private static void BodyCatalogInit()
        {
            // SkinDef's private Awake is replaced by a hook that never calls the original, so
            // creating the skin with CreateInstance runs none of its Awake logic.
            Hook noAwake = new Hook(typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), new Action<Action<SkinDef>, SkinDef>(Nothing));

            noAwake.Apply();
            AddMageBodyZackArtificerSkinBaseSkin();
            // The hook is undone right after the skin is built, so only SkinDefs created inside
            // this window skip Awake and every later one behaves normally.
            noAwake.Undo();
        }

        // takes a mesh, a material and an icon from our asset bundle
        // then gives them to a specific character from RoR2 to create a new skin for that character
        // when the skin is selected then the skinned character will have a new model texture

        // This method is for adding a skin to the mage body
        private static void AddMageBodyZackArtificerSkinBaseSkin()
        {
            // lets set the name of the body we want to give a skin to (the character)
            string bodyName = "MageBody";
            // this is what our skins name is going to be
            string skinName = "ZackArtificerSkinBase";

            // this can fail if the body can't be found or doesn't look the way we expect
            // so, we use a try/catch to safely check for if our new skin is being wrongly created
            try
            {
                // lets find the body prefab
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                // then, using that bodyprefab to determine characters default body
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                // grab their model locator's gameobject
                GameObject modelGameObject = modelLocator.modelTransform.gameObject;
                // and their model skin controller if they have one
                ModelSkinController skinController = modelGameObject.GetComponent<ModelSkinController>();
                // now, retrieve all of their renderer objects for their gameobject's renderer info in the new skin
                Renderer[] rendererInfos = modelGameObject.GetComponentsInChildren<Renderer>(true);


                // the default to make a skin is the following code...
                // this is where we create our new skin
                SkinDef mySkin = ScriptableObject.CreateInstance<SkinDef>();

                // first, we give the skin def an icon
                mySkin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\ZackArtificer\\Icons\\ZackArtificerSkinBaseIcon.png");
                // then, we name the skin def our pre-determined skin name
                mySkin.name = skinName;
                // then, we give it a nameToken
                mySkin.nameToken = "VELTETRA_SKIN_ZACKARTIFICERSKINBASE_NAME";
                // then, we set its root object to the character's model gameobject
                mySkin.rootObject = modelGameObject;

                // the characters are so similair, sharing the same model every skin uses, that we can use the base skin as
                // a foundation and build on it without removing any existing features that would normally cause problems if
                // we were trying to make a skin using an entirely different body as our foundation

                // and we specify what skins we want it to catagorize itself under, for the custom ui (and compatability with it)
                mySkin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0]
                };
                // most skins don't have an unlockableDef associated with them (it just skips checking for being unlocked)
                mySkin.unlockableDef = null;
                // hide the game object of the renderer at index 6 while this skin is applied
                mySkin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation()
                    {
                        // Indices 6 and 7 depend on the order GetComponentsInChildren returns the
                        // model's renderers, including inactive ones; if the model has fewer than
                        // eight renderers this throws and the catch logs it.
                        gameObject = rendererInfos[6].gameObject,
                        shouldActivate = false
                    }
                };

                // Because I decided that the mesh I will be replacing will not have multiple submesh materials we only have one 
                // element in the array for the materials.
                // Now we set the renderInfo of that model to what is in the renderInfos and we give all of them the materials we made in unity.
                // Make sure to set the defaultShadowCastingMode to "On"
                mySkin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Zack/Resources/ZackArtificerSkinBaseMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On, 
                        ignoreOverlays = false,
                        renderer = rendererInfos[7]
                    }
                };

                // then we plug in the model we imported from unity, the mesh
                mySkin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    // this line says the renderer at index 7 will have its mesh
                    // replaced by our mesh file
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\ZackArtificer\\Meshes\\Cube.002.mesh"),
                        renderer = rendererInfos[7]
                    }
                };

                // we aren't replacing anything else on the model with our new skin, so we can leave these as arrays of 0
                mySkin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                mySkin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

                // add our skin to the array of skins for the body we are making a new version of
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // The new skin goes last, so the existing skins keep their indices and the default
                // skin stays at index 0.
                skinController.skins[skinController.skins.Length - 1] = mySkin;
                // The controller's array was replaced by Array.Resize, so the catalog entry is
                // overwritten with the new array; without this the catalog would still hold the
                // old array without the new skin.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            // if adding the skin failed then we can use this to write a warning message into our r2logs to notify us
            catch (Exception ex)
            {
                // One missing or misshaped part of the body stops only this skin from being added;
                // the plugin itself still loads.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
        }
    }
}
