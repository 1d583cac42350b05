using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SmoreSkins.Example
{
    /// <summary>
    /// The host's part, which the game and the mod loader play in a real run: builds the game's
    /// bodies, loads the plug-in, makes the body catalog available, loads the English language,
    /// then prints each body's skins.
    /// </summary>
    public static class Program
    {
        private static readonly (string bodyName, string[] rendererNames)[] bodyRenderers =
        {
            ("CommandoBody", new[] { "CommandoMesh", "GunMesh.001", "GunMesh" }),
            ("HuntressBody", new[] { "HuntressMesh", "HuntressScarfMesh", "BowMesh" }),
            ("Bandit2Body", new[] { "Bandit2BodyMesh", "Bandit2CoatMesh", "BanditShotgunMesh", "BanditPistolMesh", "Bandit2HatMesh", "Bandit2ArmsMesh", "Bandit2AccessoriesMesh" }),
            ("ToolbotBody", new[] { "ToolbotMesh", "RebarMesh" }),
            ("MageBody", new[] { "MageCapeMesh", "MageMesh" }),
            ("LoaderBody", new[] { "LoaderMechMesh", "PilotFemaleFoldedOverJumpsuit", "PilotFemaleMesh" }),
            ("MercBody", new[] { "MercMesh", "MercSwordMesh" }),
            ("EngiBody", new[] { "EngiMesh" }),
            ("EngiTurretBody", new[] { "EngiTurretMesh" }),
            ("EngiWalkerTurretBody", new[] { "EngiWalkerTurretMesh" }),
        };

        /// <summary>
        /// The game's body prefabs: each body's ModelLocator points at its model, which holds a
        /// ModelSkinController with one default skin and a child with a Renderer for each name.
        /// </summary>
        public static GameObject[] BuildBodies() => bodyRenderers.Select(b => BuildBody(b.bodyName, b.rendererNames)).ToArray();

        private static GameObject BuildBody(string bodyName, string[] rendererNames)
        {
            GameObject body = new GameObject(bodyName);

            GameObject model = new GameObject("mdl" + bodyName);

            model.transform.SetParent(body.transform);

            body.AddComponent<ModelLocator>().modelTransform = model.transform;

            SkinDef defaultSkin = ScriptableObject.CreateInstance<SkinDef>();

            defaultSkin.name = "skin" + bodyName + "Default";

            defaultSkin.nameToken = "DEFAULT_SKIN";

            defaultSkin.rootObject = model;

            model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };

            foreach (string rendererName in rendererNames)
            {
                GameObject child = new GameObject(rendererName);

                child.transform.SetParent(model.transform);

                child.AddComponent<Renderer>();
            }

            return body;
        }

        public static void Main()
        {
            GameObject[] bodies = BuildBodies();

            // The mod loader creates the plug-in; the engine runs its Start.
            new GameObject("BepInEx_Manager").AddComponent<SmoreSkinsPlugin>();

            BodyCatalog.Init(bodies);

            Language english = new Language(new Dictionary<string, string> { ["DEFAULT_SKIN"] = "Default" });

            english.LoadStrings();

            foreach (GameObject body in bodies)
            {
                Console.WriteLine(body.name);

                foreach (SkinDef skin in SkinCatalog.FindSkinsForBody(BodyCatalog.FindBodyIndex(body.name)))
                {
                    Console.WriteLine($"  {skin.name} \"{english.GetString(skin.nameToken)}\" icon: {skin.icon?.name ?? "none"}, base skin: {skin.baseSkins?[0].name ?? "none"}");

                    foreach (CharacterModel.RendererInfo info in skin.skinDefParams?.rendererInfos ?? Array.Empty<CharacterModel.RendererInfo>())
                        Console.WriteLine($"    {info.renderer.name}: {info.defaultMaterial.name} (shader: {info.defaultMaterial.shader?.name ?? "the bundle's own"})");

                    foreach (SkinDefParams.MinionSkinReplacement replacement in skin.skinDefParams?.minionSkinReplacements ?? Array.Empty<SkinDefParams.MinionSkinReplacement>())
                        Console.WriteLine($"    minion {replacement.minionBodyPrefab.name}: {replacement.minionSkin.name}");
                }
            }
        }
    }
}
