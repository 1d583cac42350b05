/*
 * Each test rebuilds the example's game and checks the skins the plug-in leaves behind. StartGame
 * resets the shared state in a fixed order: config file, console capture, a fresh catalog
 * availability, the bodies, the plug-in (whose Start runs inside AddComponent), then
 * BodyCatalog.Init. The helpers read skins back through SkinCatalog, which returns each model's
 * ModelSkinController array as it stands, so "added" skins are everything after the default that
 * BuildBody puts at index 0. Warnings are checked as text in the captured console output.
 */
using RoR2;
using SmoreSkins.Example;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace SmoreSkins.Tests
{
    /// <summary>
    /// Each test starts a fresh game as the example does. The plug-in and the stand-ins keep static
    /// state, so the tests stay in this one class, which xunit runs one test at a time.
    /// </summary>
    public class SmoreSkinsPluginTests
    {
        /// <summary>
        /// Must equal the path the plug-in base class builds from the plug-in's GUID, so the file
        /// written or deleted here is the one its ConfigFile reads.
        /// </summary>
        private const string ConfigPath = "BepInEx/config/com.Valbenix.SmoreSkins.cfg";

        /// <summary>
        /// A new writer per test, since xunit makes a new class instance for each test; the plug-in
        /// logger's lines land here once the console is redirected.
        /// </summary>
        private readonly StringWriter log = new StringWriter();

        /// <summary>
        /// Builds the example's bodies (changed by 'alter'), starts the plug-in with the given
        /// config file (none when null) and makes the body catalog available.
        /// </summary>
        private GameObject[] StartGame(Func<GameObject[], GameObject[]> alter = null, string config = null)
        {
            // File.Delete throws when the directory is missing but does nothing for a missing
            // file, so the directory is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));

            // Removes entries that the previous test's Bind calls wrote, so each test starts from
            // no file unless it passes one.
            File.Delete(ConfigPath);

            if (config != null)
                File.WriteAllText(ConfigPath, config);

            // Redirected before the plug-in starts, so warnings written during Start and Init are
            // captured too.
            Console.SetOut(log);

            // The previous test's availability is already marked available and would run new
            // actions at once; a fresh one holds them until Init below, on this test's bodies.
            BodyCatalog.availability = new ResourceAvailability();

            GameObject[] bodies = Program.BuildBodies();

            // With no alter, or an alter that returns null, the built bodies are used unchanged.
            bodies = alter?.Invoke(bodies) ?? bodies;

            // Comes before Init, as in the example, so any action Start hands to CallWhenAvailable
            // waits for these bodies.
            new GameObject("BepInEx_Manager").AddComponent<SmoreSkinsPlugin>();

            BodyCatalog.Init(bodies);

            return bodies;
        }

        private static GameObject Model(GameObject body) => body.GetComponent<ModelLocator>().modelTransform.gameObject;

        /// <summary>
        /// FindBodyIndex gives -1 for an absent name and GetBodyPrefab then indexes out of range,
        /// so call this only for bodies still in the catalog.
        /// </summary>
        private static SkinDef[] Skins(string bodyName) => SkinCatalog.FindSkinsForBody(BodyCatalog.FindBodyIndex(bodyName));

        private static SkinDef[] AddedSkins(GameObject[] bodies) => bodies.SelectMany(b => Skins(b.name).Skip(1)).ToArray();

        private static string[] AddedSkinNames(string bodyName) => Skins(bodyName).Skip(1).Select(s => s.name).ToArray();

        [Fact]
        public void Start_GivesEachListedMaterialTheGamesStandardShader()
        {
            GameObject[] bodies = StartGame();

            Shader standard = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();

            // Distinct because skins share materials, e.g. the Bandit skin uses MatInvertShotgun
            // for two renderers and MatInvertBandit2 for three.
            Material[] materials = AddedSkins(bodies).SelectMany(s => s.skinDefParams.rendererInfos).Select(i => i.defaultMaterial).Distinct().ToArray();

            Assert.Equal(17, materials.Length);

            // Addressables returns one instance per key, so this compares against the very shader
            // the plug-in loaded; the names come in order of first use.
            Assert.Equal(new[] { "Cracked", "Watermelon" }, materials.Where(m => m.shader != standard).Select(m => m.name));
        }

        [Fact]
        public void Skins_AreAddedToEachBodyAfterItsDefault()
        {
            GameObject[] bodies = StartGame();

            Assert.Equal(new[] { "CommandoCrackedDef", "CommandoOceanicDef" }, AddedSkinNames("CommandoBody"));
            Assert.Equal(new[] { "HuntressVoidtouchedDef" }, AddedSkinNames("HuntressBody"));
            Assert.Equal(new[] { "BanditEnlightenedDef" }, AddedSkinNames("Bandit2Body"));
            Assert.Equal(new[] { "MulTGraphite", "MulTPSGDef", "MulTSlateleaf", "MulTSmoreDef" }, AddedSkinNames("ToolbotBody"));
            Assert.Equal(new[] { "ArtificerMintedDef" }, AddedSkinNames("MageBody"));
            Assert.Equal(new[] { "LoaderMelonDef" }, AddedSkinNames("LoaderBody"));
            Assert.Equal(new[] { "MercenaryDyingstarDef" }, AddedSkinNames("MercBody"));
            Assert.Equal(new[] { "EngineerMoltenDef" }, AddedSkinNames("EngiBody"));
            Assert.Equal(new[] { "EngineerMoltenTurretDef" }, AddedSkinNames("EngiTurretBody"));
            Assert.Equal(new[] { "EngineerMoltenTurretWalkerDef" }, AddedSkinNames("EngiWalkerTurretBody"));

            GameObject bandit = bodies.Single(b => b.name == "Bandit2Body");

            // Index 1 is the first skin after the default.
            SkinDef enlightened = Skins("Bandit2Body")[1];

            Assert.Same(Skins("Bandit2Body")[0], Assert.Single(enlightened.baseSkins));
            Assert.Same(Model(bandit), enlightened.rootObject);
            Assert.Equal(new[] { "Bandit2BodyMesh:MatInvertBandit2", "Bandit2CoatMesh:MatInvertBanditCoat", "BanditShotgunMesh:MatInvertShotgun", "BanditPistolMesh:MatInvertShotgun",
                                 "Bandit2HatMesh:MatInvertBanditCoat", "Bandit2ArmsMesh:MatInvertBandit2", "Bandit2AccessoriesMesh:MatInvertBandit2" },
                         enlightened.skinDefParams.rendererInfos.Select(i => i.renderer.name + ":" + i.defaultMaterial.name));
            // The renderers must be the components already on the model's children, not new ones
            // with matching names.
            Assert.All(enlightened.skinDefParams.rendererInfos, i => Assert.Contains(i.renderer, Model(bandit).GetComponentsInChildren<Renderer>(true)));
        }

        [Fact]
        public void EngiSkin_GivesItsTurretsTheTurretSkins()
        {
            StartGame();

            SkinDefParams.MinionSkinReplacement[] replacements = Skins("EngiBody")[1].skinDefParams.minionSkinReplacements;

            Assert.Equal(2, replacements.Length);
            Assert.Same(BodyCatalog.FindBodyPrefab("EngiTurretBody"), replacements[0].minionBodyPrefab);
            Assert.Same(Skins("EngiTurretBody")[1], replacements[0].minionSkin);
            Assert.Same(BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"), replacements[1].minionBodyPrefab);
            Assert.Same(Skins("EngiWalkerTurretBody")[1], replacements[1].minionSkin);
        }

        [Fact]
        public void Language_NamesEachSkinAndKeepsTheGamesStrings()
        {
            GameObject[] bodies = StartGame();

            // The Commando token is also in the game's own strings, to check which text wins after
            // loading.
            Language english = new Language(new Dictionary<string, string>
            {
                ["DEFAULT_SKIN"] = "Default",
                ["VALBENIX_SKIN_COMMANDOCRACKEDDEF_NAME"] = "the game's text",
            });

            // LoadStrings clears and refills from the own strings, so the skin names and the
            // "Cracked" override below only hold if they are set after this refill.
            english.LoadStrings();

            SkinDef[] added = AddedSkins(bodies);

            // 14 = Commando 2 + Toolbot 4 + one each for the other eight bodies.
            Assert.Equal(14, added.Length);
            Assert.All(added, s => Assert.NotEqual(s.nameToken, english.GetString(s.nameToken)));
            Assert.Equal("Melon", english.GetString(Skins("LoaderBody")[1].nameToken));
            Assert.Equal("Cracked", english.GetString("VALBENIX_SKIN_COMMANDOCRACKEDDEF_NAME"));
            Assert.Equal("Default", english.GetString("DEFAULT_SKIN"));
        }

        [Fact]
        public void Config_WithoutAFile_IsWrittenWithAnEntryForEachConfigurableSkin()
        {
            StartGame();

            string[] lines = File.ReadAllLines(ConfigPath);

            // 14 added skins but 12 entries, so two skins get no config entry; the check below
            // names one of them. Bind writes booleans in lower case.
            Assert.Equal(12, lines.Count(l => l == "Enabled = true"));
            Assert.DoesNotContain("[EngineerMoltenTurretDef]", lines);
        }

        [Fact]
        public void Config_DisabledSkin_IsLeftOut()
        {
            // Written before the plug-in starts, so Bind reads "false" through the bool converter
            // instead of writing a default.
            GameObject[] bodies = StartGame(config: "[CommandoOceanicDef]\nEnabled = false\n");

            Assert.Equal(new[] { "CommandoCrackedDef" }, AddedSkinNames("CommandoBody"));
            // One fewer than the full 14.
            Assert.Equal(13, AddedSkins(bodies).Length);
            // A disabled skin produces no warning.
            Assert.Empty(log.ToString());
        }

        [Fact]
        public void MissingBody_IsLoggedAndTheOtherSkinsAreAdded()
        {
            StartGame(bodies => bodies.Where(b => b.name != "MageBody").ToArray());

            Assert.Contains("[Warning:SmoreSkins] Failed to add \"ArtificerMintedDef\" skin because \"MageBody\" doesn't exist", log.ToString());
            // The Loader skin is still added after the Mage one fails.
            Assert.Equal(new[] { "LoaderMelonDef" }, AddedSkinNames("LoaderBody"));
        }

        [Fact]
        public void MissingComponents_AreLogged()
        {
            // A bare GameObject of the same name has no ModelLocator.
            StartGame(bodies => bodies.Select(b => b.name == "HuntressBody" ? new GameObject("HuntressBody") : b).ToArray());

            Assert.Contains("Failed to add \"HuntressVoidtouchedDef\" skin to \"HuntressBody\" because it doesn't have \"ModelLocator\" component", log.ToString());

            // A second game in the same test; the log keeps the first game's lines, and StartGame
            // resets the rest.
            StartGame(bodies =>
            {
                GameObject merc = new GameObject("MercBody");

                merc.AddComponent<ModelLocator>().modelTransform = new GameObject("mdlMercBody").transform;

                return bodies.Select(b => b.name == "MercBody" ? merc : b).ToArray();
            });

            Assert.Contains("Failed to add \"MercenaryDyingstarDef\" skin to \"MercBody\" because it doesn't have \"ModelSkinController\" component", log.ToString());
        }

        [Fact]
        public void RenamedRenderer_LeavesTheSkinsUnchangedAndLogsTheElement()
        {
            StartGame(bodies =>
            {
                // The hat is element 4 of the Bandit renderer list, counting from 0, which the
                // expected message names.
                Model(bodies.Single(b => b.name == "Bandit2Body")).GetComponentsInChildren<Renderer>(true).Single(r => r.name == "Bandit2HatMesh").name = "Hat";

                return bodies;
            });

            // Only the default is left: the failing Bandit skin is not added at all.
            Assert.Single(Skins("Bandit2Body"));
            Assert.Contains("Field causing issue: Renderer Infos, element: 4", log.ToString());
            Assert.Contains("There is no renderer with the name \"Bandit2HatMesh\"", log.ToString());
        }

        [Fact]
        public void EmptySkins_LogBaseSkins()
        {
            StartGame(bodies =>
            {
                // With no skins there is no default to serve as base skin 0.
                Model(bodies.Single(b => b.name == "LoaderBody")).GetComponent<ModelSkinController>().skins = Array.Empty<SkinDef>();

                return bodies;
            });

            Assert.Empty(Skins("LoaderBody"));
            Assert.Contains("Field causing issue: Base Skins, element: 0", log.ToString());
        }

        [Fact]
        public void WithoutTurretBodies_EngiSkinIsNotAdded()
        {
            // Removes both turret bodies, which the Engineer skin's first minion replacement
            // refers to.
            StartGame(bodies => bodies.Where(b => !b.name.Contains("Turret")).ToArray());

            Assert.Single(Skins("EngiBody"));
            Assert.Contains("Field causing issue: Minion Skin Replacements, element: 0", log.ToString());
            Assert.Contains("Body \"EngiTurretBody\" doesn't exist", log.ToString());
        }
    }
}
