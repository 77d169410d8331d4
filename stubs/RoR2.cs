// Stand-in for the game's own classes (namespace RoR2): not the game, only the members that the
// plug-in, the start and the tests use.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// No members are declared here, while the game's BodyIndex names None as -1, which is also
    /// what FindBodyIndex gives here for an unknown prefab through Array.IndexOf.
    /// </summary>
    public enum BodyIndex { }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        public static readonly ResourceAvailability availability = new ResourceAvailability();

        // The game fills the catalog with its body prefabs, each with its model's skins, and
        // makes it available.
        public static void Init(params GameObject[] bodies)
        {
            bodyPrefabs = bodies;
            skins = bodies.Select(body => body.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins).ToArray();
            availability.MakeAvailable();
        }

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(body => body.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
    }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
                callback();
            else
                onAvailable += callback;
        }

        public void MakeAvailable()
        {
            if (available)
                return;
            available = true;
            onAvailable?.Invoke();
        }
    }

    public class Language
    {
        public readonly string name;
        private readonly Dictionary<string, string> gameStrings;
        private Dictionary<string, string> strings = new Dictionary<string, string>();

        public Language(string name, Dictionary<string, string> gameStrings)
        {
            this.name = name;
            this.gameStrings = gameStrings;
        }

        // Loads this language's own game strings afresh, dropping what the table held.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings() => strings = new Dictionary<string, string>(gameStrings);

        public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

        public string GetLocalizedStringByToken(string token) => strings.GetValueOrDefault(token, token);
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // The game's own skins come with their rootObject set; the game's Awake works on it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake() => _ = rootObject.transform;

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        public struct MeshReplacement
        {
            public Mesh mesh;
            public Renderer renderer;
        }

        public struct MinionSkinReplacement { }

        public struct ProjectileGhostReplacement { }
    }

    public class UnlockableDef : ScriptableObject { }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }
}
