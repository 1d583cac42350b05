// Plain stand-in for the game (namespace RoR2), which can't be had here: the body and skin
// catalogs, the skin types and the language, with only the members that the plug-in, the example
// and the tests call. Written from those callers and the plug-in's comments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1,
    }

    /// <summary>
    /// Runs actions once a resource is available: at once when it is, otherwise at MakeAvailable.
    /// </summary>
    public class ResourceAvailability
    {
        private readonly List<Action> waiting = new List<Action>();

        private bool available;

        public void CallWhenAvailable(Action action)
        {
            if (available)
                action();
            else
                waiting.Add(action);
        }

        public void MakeAvailable()
        {
            available = true;

            foreach (Action action in waiting)
                action();

            waiting.Clear();
        }
    }

    /// <summary>
    /// A body's index is its position among the body prefabs.
    /// </summary>
    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();

        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        /// <summary>
        /// The host's call: sets the game's body prefabs and makes the catalog available.
        /// </summary>
        public static void Init(GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;

            availability.MakeAvailable();
        }

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(p => p.name == bodyName);

        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.FindIndex(bodyPrefabs, p => p.name == bodyName);

        internal static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyPrefabs[(int)bodyIndex];
    }

    public static class SkinCatalog
    {
        /// <summary>
        /// The body's skins as they stand now on its model's ModelSkinController.
        /// </summary>
        public static SkinDef[] FindSkinsForBody(BodyIndex bodyIndex) =>
            BodyCatalog.GetBodyPrefab(bodyIndex).GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class UnlockableDef : ScriptableObject { }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;

        public string nameToken;

        public GameObject rootObject;

        public SkinDef[] baseSkins;

        public UnlockableDef unlockableDef;

        public SkinDefParams skinDefParams;
    }

    public class SkinDefParams : ScriptableObject
    {
        public GameObjectActivation[] gameObjectActivations;

        public CharacterModel.RendererInfo[] rendererInfos;

        public MeshReplacement[] meshReplacements;

        public CharacterModel.LightInfo[] lightReplacements;

        public MinionSkinReplacement[] minionSkinReplacements;

        public ProjectileGhostReplacement[] projectileGhostReplacements;

        public struct GameObjectActivation { }

        public struct MeshReplacement { }

        public struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;

            public SkinDef minionSkin;
        }

        public struct ProjectileGhostReplacement { }
    }

    public class CharacterModel
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;

            public ShadowCastingMode defaultShadowCastingMode;

            public bool ignoreOverlays;

            public Renderer renderer;
        }

        public struct LightInfo { }
    }

    /// <summary>
    /// A language: its own strings, given by the host, and the strings set by token on top.
    /// </summary>
    public class Language
    {
        private readonly Dictionary<string, string> ownStrings;

        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public Language(Dictionary<string, string> ownStrings) => this.ownStrings = ownStrings;

        /// <summary>
        /// The game's loader: loads the language's own strings afresh. Not inlined, so that the
        /// hook manager's detour holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            strings.Clear();

            foreach (KeyValuePair<string, string> pair in ownStrings)
                strings[pair.Key] = pair.Value;
        }

        public void SetStringByToken(string token, string text) => strings[token] = text;

        /// <summary>
        /// A token without a text reads as the token itself.
        /// </summary>
        public string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }
}
